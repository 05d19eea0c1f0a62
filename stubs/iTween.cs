// Stand-in for iTween's iTweenPath: a component holding a named path of nodes; each path is
// registered by its name when its component awakes.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    static readonly Dictionary<string, iTweenPath> sPaths = new Dictionary<string, iTweenPath>();

    public string pathName = string.Empty;
    public List<Vector3> nodes = new List<Vector3>();

    void Awake() { sPaths[pathName] = this; }

    /// <summary>A new array of the named path's nodes on each call, or null for an unknown name.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path;
        return sPaths.TryGetValue(requestedName, out path) ? path.nodes.ToArray() : null;
    }
}
