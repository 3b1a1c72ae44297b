/*
 * Merges the meshes found under each GameObject in Objects into one mesh on this object. Combine
 * walks every MeshFilter, groups each submesh by the material its MeshRenderer assigns to it, and
 * combines each group into one temporary single-submesh mesh. It then merges those temporary
 * meshes into this object's MeshFilter, either as one submesh per material or as a single submesh.
 * Finally it destroys the temporary meshes and gives this object's MeshRenderer the collected
 * materials.
 */
using UnityEngine;
using System.Collections;


public class CombineMeshes : MonoBehaviour {

	public GameObject[] Objects = null;
		

	
	
	// Public interface.
	public void Combine(bool same_mat){
		ArrayList materials = new ArrayList();
		ArrayList combineInstanceArrays = new ArrayList();
		
		foreach(GameObject go in Objects) {
			if (!go) continue;
			
		 	MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
		
		
			foreach (MeshFilter mf in meshFilters) {
				MeshRenderer mr = mf.GetComponent<MeshRenderer>();
				
				// A filter with no renderer, or whose material count differs from its submesh
				// count, is logged and skipped, so its geometry is left out of the result.
				if (!mr) {
					Utils.U3DP_Debug(Utils.DebugType.Error, "MeshFilter does not have a coresponding MeshRenderer.");
				} else if (mr.sharedMaterials.Length != mf.sharedMesh.subMeshCount) {
					Utils.U3DP_Debug(Utils.DebugType.Error, "Mismatch between material count and submesh count. Is this the correct MeshRenderer?");
				} else {
					for (int s = 0; s < mf.sharedMesh.subMeshCount; s++) {
						int materialArrayIndex = 0;
						#region materialArrayIndex
						// This is a linear search by reference; if nothing matches, the index ends
						// equal to Count and a new group is appended at that index. Example: with
						// materials [A,B], a submesh using C ends the loop at 2, and C becomes
						// group 2.
						for (materialArrayIndex = 0; materialArrayIndex < materials.Count; materialArrayIndex++) {
							if (materials[materialArrayIndex] == mr.sharedMaterials[s]) break;
						} 
						if (materialArrayIndex == materials.Count){
							materials.Add(mr.sharedMaterials[s]);
							combineInstanceArrays.Add(new ArrayList ());
						}
						#endregion

						CombineInstance ci = new CombineInstance ();
						#region combine instance
						// Each instance carries its renderer's local-to-world matrix, so the
						// combined vertices are baked into world coordinates.
						ci.transform = mr.transform.localToWorldMatrix;
						ci.subMeshIndex = s;
						ci.mesh = mf.sharedMesh;
						(combineInstanceArrays[materialArrayIndex] as ArrayList).Add (ci);
						#endregion
					}
				}
			}
		}

		MeshFilter mesh_thing = gameObject.GetComponent<MeshFilter>();
		if (!mesh_thing)  mesh_thing = gameObject.AddComponent<MeshFilter>();
		
		Mesh[] meshes = new Mesh[materials.Count];
		CombineInstance[] combineInstances = new CombineInstance[materials.Count];
		
		for (int m = 0 ; m < materials.Count ; m++){
			CombineInstance[] combineInstanceArray = (combineInstanceArrays[m] as ArrayList).ToArray(typeof(CombineInstance )) as CombineInstance[];
			meshes[m] = new Mesh();
			// Each group is merged into one submesh with its transforms applied.
			meshes[m].CombineMeshes(combineInstanceArray,true,true);
			
			combineInstances[m] = new CombineInstance();
			combineInstances[m].mesh = meshes[m];
			combineInstances[m].subMeshIndex = 0;
		}
		
		mesh_thing.sharedMesh = new Mesh();
		// When same_mat is false, submesh m of the result matches materials[m]; when it is true,
		// everything becomes one submesh. Matrices are off because the transforms were already
		// applied.
		if(same_mat == false)
		{
			mesh_thing.sharedMesh.CombineMeshes (combineInstances,false,false);
		}else{
			mesh_thing.sharedMesh.CombineMeshes (combineInstances,true,false);	
		}
		mesh_thing.sharedMesh.Optimize();
		
		// destroy other meshes
		foreach (Mesh oldMesh in meshes) {
			// The temporary group meshes are no longer needed once they are copied into the
			// result.
			oldMesh.Clear();
			DestroyImmediate(oldMesh);
		}
		
		MeshRenderer renderer = gameObject.GetComponent<MeshRenderer> ();
		if (!renderer)  renderer = gameObject.AddComponent<MeshRenderer>();
		
		Material[] materialsArray = (materials.ToArray(typeof(Material )) as Material[]);
		if(same_mat == false)
		{
			renderer.materials = materialsArray;
		}else
		{
			// With same_mat, only the first material collected is used for the whole mesh.
			renderer.material = materialsArray[0];
		}
		
	}
}
