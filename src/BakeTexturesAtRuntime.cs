using UnityEngine;


/*
This script shows how a set of materials can be baked into a single atlas and then a combined mesh can be generated.
*/
public class BakeTexturesAtRuntime : MonoBehaviour
{
		public GameObject target;
		float elapsedTime;

		void OnGUI ()
		{
				GUILayout.Label ("Time to bake textures: " + elapsedTime);
				if (GUILayout.Button ("Combine textures & build combined mesh")) {
						MB3_MeshBaker mm = target.GetComponent<MB3_MeshBaker> ();
						MB3_TextureBaker tc = target.GetComponent<MB3_TextureBaker> ();
						// Each click gets a new results object and a new material, so the atlas is
						// built from scratch.
						tc.textureBakeResults = ScriptableObject.CreateInstance<MB2_TextureBakeResults> ();
						tc.resultMaterial = new Material (Shader.Find ("Diffuse"));
						// Real time is used so the measurement spans only CreateAtlases, whatever
						// the timeScale.
						float startTime = Time.realtimeSinceStartup;
						tc.CreateAtlases ();
						elapsedTime = Time.realtimeSinceStartup - startTime;
						// Clearing first leaves only this bake's objects in the combined mesh.
						mm.ClearMesh ();
						// Assigned before objects are added so the mesh uses the atlas just built.
						mm.textureBakeResults = tc.textureBakeResults;
						mm.AddDeleteGameObjects (tc.GetObjectsToCombine ().ToArray (), null, true);
						mm.Apply ();
				}
		}
}
