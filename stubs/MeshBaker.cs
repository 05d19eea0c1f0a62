// Stand-in for the Mesh Baker plugin (texture atlas and combined mesh baking): nothing is drawn;
// the bake records which objects and materials were combined.
using System.Collections.Generic;
using UnityEngine;

public class MB2_TextureBakeResults : ScriptableObject
{
    public List<Material> materials = new List<Material>();
}

public class MB3_TextureBaker : MonoBehaviour
{
    public List<GameObject> objsToMesh = new List<GameObject>();
    public MB2_TextureBakeResults textureBakeResults { get; set; }
    public Material resultMaterial { get; set; }
    public void CreateAtlases() { }
    public List<GameObject> GetObjectsToCombine() { return objsToMesh; }
}

public class MB3_MeshBaker : MonoBehaviour
{
    public MB2_TextureBakeResults textureBakeResults { get; set; }
    public void ClearMesh() { }
    public void AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs, bool disableRendererInSource) { }
    public void Apply() { }
}
