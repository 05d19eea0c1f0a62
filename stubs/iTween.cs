// Stand-in for iTween's iTweenPath: a component holding a named path of nodes.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = string.Empty;
    public List<Vector3> nodes = new List<Vector3>();

    public static Vector3[] GetPath(string requestedName) { return null; }
}
