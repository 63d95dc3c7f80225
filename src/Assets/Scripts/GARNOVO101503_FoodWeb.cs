/*
 * Adds a single tab to the UIManager when the scene starts; nothing else is set up.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO101503_FoodWeb : MonoBehaviour
{
    #region PRIVATE_VARIABLES
    string tabName = "tab1Name";
	#endregion PRIVATE_VARIABLES

	#region UNITY_CALLBACKS
	void Start ()
	{
		CreateUI();
	}
    #endregion UNITY_CALLBACKS

    #region PRIVATE_FUNCTIONS
    void CreateUI()
	{
		UIManager.AddTab (tabName);
	}
	#endregion PRIVATE_FUNCTIONS
}
