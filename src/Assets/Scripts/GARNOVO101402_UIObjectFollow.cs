/*
 * Each frame, places this object at a followed transform's position plus an offset, converted
 * through the main camera's WorldToScreenPoint when convertToScreenSpace is set.
 */
using UnityEngine;

public class GARNOVO101402_UIObjectFollow : MonoBehaviour
{
	#region PUBLIC_VARS
	#endregion
	#region PRIVATE_VARS

	//ASSIGN IN INSPECTOR
	[SerializeField] private Transform tr_ToFollow;
	[SerializeField] private Vector3 offset;
	[SerializeField] private bool convertToScreenSpace;
	#endregion

	#region UNITY_CALLBACKS
	private void Update()
	{
		SetPos();
	}
	#endregion
	#region PRIVATE_FUNCTIONS
	private void SetPos()
	{
		Vector3 _pos = tr_ToFollow.position + offset;
		if (convertToScreenSpace)
		{
			transform.position = Camera.main.WorldToScreenPoint(_pos);
		}
		else
		{
			transform.position = _pos;
		}
	}
	#endregion


	#region COROUTINES
	#endregion
	#region PRIVATE_CLASSES
	#endregion
}
