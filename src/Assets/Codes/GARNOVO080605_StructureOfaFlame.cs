/*
 * Adds one tab at start and handles no events or controls.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO080605_StructureOfaFlame : MonoBehaviour {

	#region BUILTINMETHODS
	void Start ()
	{
		CreateUI();
	}

	void CreateUI()
	{
		UIManager.AddTab("structureOfAFlame");
	}

	#endregion

}
