/*
 * Simulates rain collecting into groundwater, on two tabs: a full khadin model and a
 * cross-section. Both tabs have start and reset buttons under separate keys, but each pair is
 * always shown or hidden together, so both tabs stay in the same state. Starting turns on the
 * rain, scales up the reservoirs, and runs a chain of coroutines. These fill the surface-to-ground
 * flow image, then the groundwater image, with the well tweens starting part way through. The
 * reset buttons appear at the end. Reset kills the well tweens and sets every scale, image fill
 * and rain object back to empty.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

public class GARNOVO101610_TraditionalWaterHarvesting : MonoBehaviour
{
	#region PUBLIC_VARIABLES
    /// <summary>
    /// These images are assigned in the Inspector and filled from 0 to 1 through fillAmount.
    /// </summary>
    public Image img_groundWater;
    public Image img_flowWaterFromSurfaceToGround;
    #endregion PUBLIC_VARIABLES

    #region PRIVATE_VARIABLES
    string[] tabs = { "tab1Name", "tab2Name" };
	string str_startRainTab1 = "startRainTab1";
	string str_startRainTab2 = "startRainTab2";
	string str_resetTab1 = "resetTab1";
	string str_resetTab2 = "resetTab2";
    ParameterData parameters;
	/// <summary>
	/// This starts at 1 to match the first tab, so a change notice for tab 1 at startup is ignored.
	/// </summary>
	int currentTab = 1;
    /// <summary>
    /// This is used as the DOTween duration in seconds: reservoirs and wells take 30 s to reach
    /// their target scale.
    /// </summary>
    int speedWaterLevel = 30;
    Transform tr_cameraLocation, tr_cameraTarget;
    Transform tr_khadinSystemCS, tr_khadinSystemFull, tr_cloud, tr_rain;
    Transform tr_wellWaterLevel, tr_groundWaterLevel;
    Transform tr_waterWellCS, tr_waterWellFull, tr_waterReservoirCS, tr_waterReservoirFull, tr_rainCS, tr_rainFull;
    Transform tr_camTargetTab1, tr_camTargetTab2, tr_camLocationTab1, tr_camLocationTab2;
    /// <summary>
    /// ResetAll kills these well tweens by reference.
    /// </summary>
    Tweener tw_waterWellCS, tw_waterWellFull;  // to kill
    #endregion PRIVATE_VARIABLES

    #region UNITY_CALLBACKS
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    #endregion UNITY_CALLBACKS

    #region PRIVATE_FUNCTIONS

    void GetReferences()
	{
		tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
        tr_khadinSystemCS = transform.Find("Setup/Khadin_System_CS");
        tr_khadinSystemFull = transform.Find("Setup/Khadin_System_Full");
        tr_cloud = transform.Find("Setup/Cloud");
        tr_rain = transform.Find("Setup/Rain");
        tr_wellWaterLevel = transform.Find("Setup/WellWaterLevel");
        tr_groundWaterLevel = transform.Find("Setup/GroundWaterLevel");
        tr_waterReservoirCS = transform.Find("Setup/Khadin_System_CS/Water_Reservoir");
        tr_waterReservoirFull = transform.Find("Setup/Khadin_System_Full/Water_Reservoir");
        tr_waterWellCS = transform.Find("Setup/Khadin_System_CS/Water_Well");
        tr_waterWellFull = transform.Find("Setup/Khadin_System_Full/Water_Well");
        tr_camTargetTab1 = transform.Find("CameraSetup/CameraTarget");
        tr_camTargetTab2 = transform.Find("CameraSetup/CameraTargetTab2");
        tr_camLocationTab1 = transform.Find("CameraSetup/CameraLocation");
        tr_camLocationTab2 = transform.Find("CameraSetup/CameraLocationTab2");
        tr_rainCS = transform.Find("Setup/Rain_CS");
        tr_rainFull = transform.Find("Setup/Khadin_System_Full/Rain_Full");
    }

	void CreateUI()
	{
		UIManager.AddTab (tabs [0]);
		UIManager.AddTab (tabs [1]);

		// Both tabs' buttons follow the same btn_startRain and btn_reset transforms, offset by (1,
		// 1, 0).
		UIManager.AddWorldSpaceButton (tabs [0], str_startRainTab1, transform.Find("Setup/btn_startRain"), new Vector3(1, 1, 0));
		UIManager.AddWorldSpaceButton (tabs [0], str_resetTab1, transform.Find("Setup/btn_reset"), new Vector3(1, 1, 0));

		UIManager.AddWorldSpaceButton (tabs [1], str_startRainTab2, transform.Find("Setup/btn_startRain"), new Vector3(1, 1, 0));
		UIManager.AddWorldSpaceButton (tabs [1], str_resetTab2, transform.Find("Setup/btn_reset"), new Vector3(1, 1, 0));

        parameters = UIManager.GetParameterData();
        Invoke("ShowTip", 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Reset stays hidden until a rain run has finished.
    /// </summary>
    void SetInitialParameters()
	{
        HideButton(str_resetTab1);
        HideButton(str_resetTab2);
    }

    void SubscribeEvents()
    {
		UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
		UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // A notice for the tab already shown is ignored.
        if (currentTab == _currentTab) { return; }
        currentTab = _currentTab;

        // Any tab number other than 1 or 2 only updates currentTab.
        if (currentTab == 1)
        {
            tr_khadinSystemCS.gameObject.SetActive(false);
            tr_khadinSystemFull.gameObject.SetActive(true);
            CameraManager.ChangeCameraTarget(tr_camLocationTab1, tr_camTargetTab1, 1f, false, true);
        }
        else if (currentTab == 2)
        {
            tr_khadinSystemCS.gameObject.SetActive(true);
            tr_khadinSystemFull.gameObject.SetActive(false);
            CameraManager.ChangeCameraTarget(tr_camLocationTab2, tr_camTargetTab2, 1f, false, true);
            UIManager.ShowTip(1);
        }
    }

    void OnParameterChange(string _parameter)
	{
		// The start key of either tab begins the same run. Both start buttons are hidden so the
		// run cannot be started again from the other tab.
		if (_parameter == str_startRainTab1 || _parameter == str_startRainTab2)
		{
			StartRainAndCollectGroundWater ();
			HideButton (str_startRainTab1);
			HideButton (str_startRainTab2);
		}
		else if (_parameter == str_resetTab1 || _parameter == str_resetTab2)
		{
			ResetAll ();
			HideButton (str_resetTab1);
			HideButton (str_resetTab2);
		}
	}

    void StartRainAndCollectGroundWater()
	{
		tr_rainCS.gameObject.SetActive (true);
		tr_rainFull.gameObject.SetActive (true);

		IncreaseWaterInReservoir ();

		// The coroutine is started by its name as a string, so that name must match the method.
		StartCoroutine ("FlowOfWaterFromSurfaceToGround");
	}

    void IncreaseWaterInReservoir()
    {
        tr_waterReservoirCS.DOScaleY(1, speedWaterLevel).Play();
        tr_waterReservoirFull.DOScaleY(1, speedWaterLevel).Play();
    }

    /// <summary>
    /// Waits 5 s, then fills the flow image over 20 s. At 60 fps each frame adds about 1/1200.
    /// </summary>
    IEnumerator FlowOfWaterFromSurfaceToGround ()
	{
		yield return new WaitForSeconds (5);
	
		float _waterFlowTime = 0;
		while (_waterFlowTime < 1)
		{
			_waterFlowTime += Time.deltaTime / 20;
            img_flowWaterFromSurfaceToGround.fillAmount = Mathf.Lerp(0, 1, _waterFlowTime);
			yield return null;
		}

		StartCoroutine ("IncreaseGroundWaterLevel");
	}

    /// <summary>
    /// The groundwater image fills over 10 s, and the well tweens start 6 s into it. So the reset
    /// buttons appear about 35 s after start (5 + 20 + 10), while the wells still have 26 s of
    /// their 30 s tween left. Because 6 s comes before 10 s, both well tweens exist by the time
    /// reset can be pressed.
    /// </summary>
    IEnumerator IncreaseGroundWaterLevel()
    {
        float _waterFlowTime = 0;

        Invoke("IncreaseWellWaterLevel", 6f);

        while (_waterFlowTime < 1)
        {
            _waterFlowTime += Time.deltaTime / 10;
            img_groundWater.fillAmount = Mathf.Lerp(0, 1, _waterFlowTime);
            yield return null;
        }
        ShowButton(str_resetTab1);
        ShowButton(str_resetTab2);
    }

    void IncreaseWellWaterLevel()
    {
        tw_waterWellCS = tr_waterWellCS.DOScaleY(5, speedWaterLevel);
        tw_waterWellCS.Play();

        tw_waterWellFull = tr_waterWellFull.DOScaleY(5, speedWaterLevel);
        tw_waterWellFull.Play();
    }

    /// <summary>
    /// Kill(false) stops each tween without jumping to its end value, so the scales set just after
    /// it hold.
    /// </summary>
    void ResetAll()
	{
        tw_waterWellFull.Kill(false);
        tw_waterWellCS.Kill(false);

        // A y scale of 0 hides the water completely, which matches the starting state the tweens
        // scale up from.
        tr_waterWellCS.localScale = new Vector3(1f, 0, 1f);
        tr_waterWellFull.localScale = new Vector3(1f, 0, 1f);

        tr_waterReservoirCS.localScale = new Vector3(1, 0, 1);
        tr_waterReservoirFull.localScale = new Vector3(1, 0, 1);

		tr_rainCS.gameObject.SetActive (false);
		tr_rainFull.gameObject.SetActive (false);

		img_flowWaterFromSurfaceToGround.fillAmount = 0;
        img_groundWater.fillAmount = 0;

        ShowButton(str_startRainTab1);
		ShowButton(str_startRainTab2);
    }

    /// <summary>
    /// The button is looked up by the key given to AddWorldSpaceButton, so these keys must match
    /// those in CreateUI.
    /// </summary>
    void HideButton(string _buttonKey)
    {
        parameters.worldSpaceButton[_buttonKey].Disable();
    }

    void ShowButton(string _buttonKey)
    {
        parameters.worldSpaceButton[_buttonKey].Enable();
    }

    #endregion PRIVATE_FUNCTIONS
}
