/*
 * Each frame, in edit mode too, copies the world positions of this object's first two children
 * into the material's _StartPosition and _EndPosition vectors, with w set to 1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FillStartEndSetter : MonoBehaviour {

	MeshRenderer mr_mesh;

	void Start () {
		mr_mesh = gameObject.GetComponent<MeshRenderer> ();
	}
	
	void Update () {
		mr_mesh.material.SetVector ("_StartPosition", new Vector4(transform.GetChild(0).position.x,
																transform.GetChild(0).position.y,
																transform.GetChild(0).position.z,
																1));
		
		mr_mesh.material.SetVector ("_EndPosition", new Vector4(transform.GetChild(1).position.x,
																transform.GetChild(1).position.y,
																transform.GetChild(1).position.z,
																1));
	}
}
