/*
 * Shows one flame source at a time, chosen from a four-item toggle group, and moves the camera to
 * that source's viewpoint. A tip is scheduled 1 s after start; any parameter change cancels it and
 * shows the tip for the chosen source instead.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO080604_DifferentTypesOfFlames : MonoBehaviour {

	ParameterData parameter;

	#region STRINGVARIABLES
	string str_tabFlames = "flames";
	string str_selectSource = "selectSource";

	List<string> str_flameList = new List<string>() {"keroseneLamp", "candle", "kitchenStove",
														"bunsenBurner"};
	#endregion
	
	#region GAMOBJECTS
	public GameObject[] go_flames;
	
	public Transform[] tr_camLocations;
	public Transform[] tr_camTargets;
	#endregion
	#region BUILTINMETHODS

	void Start ()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy ()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region CUSTOMMETHODS

	void CreateUI ()
	{
		UIManager.AddTab(str_tabFlames);
		UIManager.AddToggleGroup(str_tabFlames, str_selectSource, str_flameList);
		parameter = UIManager.GetParameterData();
		
   }
	
	void SetInitialParameters()
	{
		Invoke("ShowTip",1);
	}
	
	void ShowTip()
	{
		UIManager.ShowTip (1);
	}

	void SubscribeEvents ()
	{
		UIManager.OnParametersChange += OnParameterChange;
		
	}

	void UnsubscribeEvents ()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	#endregion

	#region EVENTHANDLERS

	void OnParameterChange (string _parameter)
	{
        CancelInvoke();
		// The selected index picks the matching camera location and target, so tr_camLocations,
		// tr_camTargets and go_flames must follow the order of str_flameList.
		CameraManager.ChangeCameraTarget(tr_camLocations[parameter.toggleGroup[str_selectSource].selected], tr_camTargets[parameter.toggleGroup[str_selectSource].selected],0.5f);
        // The bound of 4 matches the four sources; only the selected flame stays active.
        for (int i = 0; i < 4; i++)
        {
            go_flames[i].SetActive(i == parameter.toggleGroup[str_selectSource].selected);
        }
		// Tips are numbered from 1, so the bunsen burner (index 3) shows tip 4.
		UIManager.ShowTip(parameter.toggleGroup[str_selectSource].selected + 1);

    }

	#endregion
}
