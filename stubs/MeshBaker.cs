// Stand-in for the Mesh Baker plugin (texture atlas and combined mesh baking): nothing is drawn;
// the bake records which objects and materials were combined.
using System.Collections.Generic;
using UnityEngine;

/// <summary>What an atlas bake made: the material the combined mesh is drawn with.</summary>
public class MB2_TextureBakeResults : ScriptableObject
{
    public Material resultMaterial;
}

public class MB3_TextureBaker : MonoBehaviour
{
    public List<GameObject> objsToMesh = new List<GameObject>();
    public MB2_TextureBakeResults textureBakeResults { get; set; }
    public Material resultMaterial { get; set; }

    public void CreateAtlases()
    {
        textureBakeResults.resultMaterial = resultMaterial;
    }

    public List<GameObject> GetObjectsToCombine() { return objsToMesh; }
}

/// <summary>Objects are added to (or deleted from) the mesh, and Apply builds it: combinedObjects
/// and combinedMaterial then tell what the combined mesh holds.</summary>
public class MB3_MeshBaker : MonoBehaviour
{
    readonly List<GameObject> mObjects = new List<GameObject>();
    public MB2_TextureBakeResults textureBakeResults { get; set; }
    public List<GameObject> combinedObjects = new List<GameObject>();
    public Material combinedMaterial;

    public void ClearMesh()
    {
        mObjects.Clear();
        combinedObjects = new List<GameObject>();
        combinedMaterial = null;
    }

    public void AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs, bool disableRendererInSource)
    {
        if (gos != null) mObjects.AddRange(gos);
        if (deleteGOs != null) mObjects.RemoveAll(go => System.Array.IndexOf(deleteGOs, go) >= 0);
    }

    public void Apply()
    {
        combinedObjects = new List<GameObject>(mObjects);
        combinedMaterial = textureBakeResults.resultMaterial;
    }
}
