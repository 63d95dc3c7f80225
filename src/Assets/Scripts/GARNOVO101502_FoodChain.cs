/*
 * Adds four tabs to the UIManager and shows its first two tips shortly after the scene starts.
 * Switching tabs shows one of three food chain setups, or all of them, and moves the camera to
 * that tab's viewpoint. All scene objects are found by path in Start before the tab-change handler
 * is subscribed, because the handler needs them. Each tab switch first cancels any tips still
 * waiting from the previous tab, then hides every setup before showing the new one.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO101502_FoodChain : MonoBehaviour
{
	#region PRIVATE_VARIABLES
	string[] tabs = { "tab1Name", "tab2Name", "tab3Name", "tab4Name" };
	/// <summary>
	/// Each transform is found by its path under this object in GetReferences; renaming or moving a
	/// child in the hierarchy leaves its field null.
	/// </summary>
	System.Collections.Generic.List<string> str_foodChainNature = new System.Collections.Generic.List<string>(){"AllFoodChain", "ForestFoodChain", "GrassLandFoodChain", "PondFoodChain"};
    ParameterData parameters;
    string str_foodChain = " ";
    Transform tr_cameraLocation, tr_cameraTarget, tr_cameraLocation2, tr_cameraTarget2, tr_cameraLocation3, tr_cameraTarget3, tr_cameraLocation4, tr_cameraTarget4;
    Transform tr_forestFoodChain, tr_grassLandFoodChain , tr_pondFoodChain;
	Transform tr_canvas, tr_canvas2, tr_canvas3;
    #endregion PRIVATE_VARIABLES

    #region UNITY_CALLBACKS
    void Start ()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}
	#endregion UNITY_CALLBACKS

	#region PRIVATE_FUNCTIONS

	void GetReferences ()
	{
		tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
        tr_cameraLocation2 = transform.Find("CameraSetup/CameraLocation2");
        tr_cameraTarget2 = transform.Find("CameraSetup/CameraTarget2");
        tr_cameraLocation3 = transform.Find("CameraSetup/CameraLocation3");
        tr_cameraTarget3 = transform.Find("CameraSetup/CameraTarget3");
        tr_cameraLocation4 = transform.Find("CameraSetup/CameraLocation4");
        tr_cameraTarget4 = transform.Find("CameraSetup/CameraTarget4");

        tr_forestFoodChain = transform.Find("Setup/Forest Food Chain");
        tr_grassLandFoodChain = transform.Find("Setup/GrassLand Food Chain");
        tr_pondFoodChain = transform.Find("Setup/Pond Food Chain");

	}


	void CreateUI()
	{
		int _numberOfTab = tabs.Length;

		for (int i = 0; i < _numberOfTab ; i++)
		{
			UIManager.AddTab (tabs[i]);
		}

        parameters = UIManager.GetParameterData ();
	}


	void SetInitialParameters ()
	{
        // Invoke calls the method by its name as a string, so renaming ShowTip1 or ShowTip2 stops
        // these calls without a compile error. Tip 1 appears after 1 s and tip 2 after 3 s.
        Invoke("ShowTip1", 1);
        Invoke("ShowTip2", 3);
	}

    private void ShowTip1()
    {
        UIManager.ShowTip(1);
    }

    void ShowTip2()
    {
        UIManager.ShowTip(2);
    }

	void SubscribeEvents ()
	{
        UIManager.OnTabChange += OnTabChange;
	}

	/// <summary>
	/// Removes the handler from the UIManager event, so tab changes made after this object is
	/// destroyed do not reach it.
	/// </summary>
	void OnDestroy ()
	{
		UnsubscribeEvents ();
	}

	void UnsubscribeEvents ()
	{
        UIManager.OnTabChange -= OnTabChange;
	}


    /// <summary>
    /// Tab 1 shows all three setups. Tabs 2, 3 and 4 show only the forest, grassland and pond
    /// setups, each with its own camera pair. Any other tab number changes nothing. CancelInvoke
    /// comes first, so a tip still pending from the tab being left (for example tip 3, 5 s into tab
    /// 2) cannot appear over the new tab.
    /// </summary>
    private void OnTabChange(int _previousTab, int _currentTab)
    {
        if (_currentTab == 1) {
            CancelInvoke();
            Reset();
            tr_forestFoodChain.gameObject.SetActive(true);
            tr_grassLandFoodChain.gameObject.SetActive(true);
            tr_pondFoodChain.gameObject.SetActive(true);

            // Tab 1 activates its setups before moving the camera, and the other tabs do it the
            // other way round. Each pair of calls comes from the same frame.
            CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
            Invoke("ShowTip1", 1);
            Invoke("ShowTip2", 3);
        }
        else if (_currentTab == 2)
        {
            CancelInvoke();
            Reset();
            CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 1f, false, true);
            tr_forestFoodChain.gameObject.SetActive(true);
            Invoke("ShowTip1", 1);
            Invoke("ShowTip2", 3);
            Invoke("ShowTip3", 5f);
        }
        else if (_currentTab == 3)
        {
            CancelInvoke();
            Reset();
            CameraManager.ChangeCameraTarget(tr_cameraLocation3, tr_cameraTarget3, 1f, false, true);
            tr_grassLandFoodChain.gameObject.SetActive(true);
            Invoke("ShowTip1", 1);
        }
        else if (_currentTab == 4)
        {
            CancelInvoke();
            Reset();
            CameraManager.ChangeCameraTarget(tr_cameraLocation4, tr_cameraTarget4, 1f, false, true);
            tr_pondFoodChain.gameObject.SetActive(true);
            Invoke("ShowTip1", 1);
        }
    }

    /// <summary>
    /// Hides all three setups, so every branch of OnTabChange can then turn on only the ones it
    /// needs.
    /// </summary>
    private void Reset()
    {
        tr_forestFoodChain.gameObject.SetActive(false);
        tr_grassLandFoodChain.gameObject.SetActive(false);
        tr_pondFoodChain.gameObject.SetActive(false);
    }

    private void ShowTip3()
    {
        UIManager.ShowTip (3);
    }
    #endregion PRIVATE_FUNCTIONS
}
