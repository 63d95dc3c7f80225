/*
 * Shows one cell model per tab and moves the camera to that tab's location over 1 s, with a tip 1
 * s after start or after any tab change.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO080801_StructureOfDifferentTypesOfCells : MonoBehaviour {

	#region STRINGVARIABLES
	string[] str_tabs = new string[4] {"sphericalRedBloodCell", "spindleShapedMuscleCells",
										"longBranchedNerveCell", "spikedLymphosites"};
	#endregion									
	#region TRANSFORM_INITIALZATION
	public GameObject[] go_cells;
	public Transform[] tr_camLocations;

	#endregion
	#region BUILTINMETHODS

	// Use this for initialization
	void Start ()
	{
		CreateUI();
		SubscribeEvents();
		Invoke("ShowTip",1);
	}

	void OnDestroy ()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region CUSTOMMETHODS

	void CreateUI ()
	{
		for (int i = 0; i < 4; i++)
		{
			UIManager.AddTab(str_tabs[i]);
		}
	}

	void SubscribeEvents ()
	{
		UIManager.OnTabChange += OnTabChange;
	}

	void UnsubscribeEvents ()
	{
		UIManager.OnTabChange -= OnTabChange;
	}


	/// <summary>
	/// Tab numbers start at 1, so tab 2 uses go_cells[1] and tr_camLocations[1]; CancelInvoke drops
	/// any pending tip so only the newest one shows.
	/// </summary>
	void OnTabChange(int _prev, int _current)
	{
        CancelInvoke();
		CameraManager.ChangeCameraLocation(tr_camLocations[_current - 1],1f,true,true);
		
		go_cells[_prev-1].SetActive(false);
		go_cells[_current-1].SetActive(true);
		Invoke("ShowTip",1);
	}

	void ShowTip()
	{
		UIManager.ShowTip (1);
	}


	#endregion
}
