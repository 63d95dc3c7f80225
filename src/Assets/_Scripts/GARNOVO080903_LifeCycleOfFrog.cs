/*
 * Shows one frog-life-cycle model per tab: every inspector-defined tab becomes a UI tab, only the
 * first model starts visible, and each tab change hides the shown model and reveals the selected
 * one. On a tab change the camera is snapped to the CameraSetup/CameraLocation child, and tabs 2
 * to 4 as reported also show a tip.
 */
using UnityEngine;
using DG.Tweening;
using PelmeLix;

public class GARNOVO080903_LifeCycleOfFrog : MonoBehaviour
{
	[System.Serializable]
	struct tabElements
	{
		public string tabName;
		public GameObject Model;

		/// <summary>
		/// Passing a camera location snaps the camera there in 0.001 s before the model's
		/// visibility is set.
		/// </summary>
		public void LoadSelectedModel(bool _isActive, Transform _cameraLocation = null)
		{
			if(_cameraLocation != null)
			{
				CameraManager.ChangeCameraLocation(_cameraLocation, 0.001f, true, true);
			}

			Model.SetActive(_isActive);
		}
	}

    Transform tr_cameraLocation;
	int currentTab;

	ParameterData parameter;

	[SerializeField]
	tabElements[] tabs;

	void Start()
    {
        GetReference();

        CreateUI();

		SetInitialParameters();

		SubscribeEvents();
    }

	#region INITIALIZATION
	void GetReference()
    {
        // Tab changes need this camera point; it returns null if the child path is missing.
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

	void CreateUI()
	{
		int tabsCount = tabs.Length;
		for(int i = 0; i < tabsCount; i++)
		{
			UIManager.AddTab(tabs[i].tabName);
		}

		parameter = UIManager.GetParameterData();
	}

	void SetInitialParameters()
	{
		int tabsCount = tabs.Length;

		tabs[0].LoadSelectedModel(true);

		for (int i = 1; i < tabsCount; i++)
		{
			tabs[i].LoadSelectedModel(false);
		}
	}
	#endregion

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}

	void OnParameterChange(string _parameter)
	{
	}

	void OnTabChange(int _previousTab, int _currentTab)
	{
		if (_currentTab < _currentTab+1)
		{
			// currentTab still holds the previously shown index here, so this hides the old model.
			tabs[currentTab].LoadSelectedModel(false, tr_cameraLocation);

			// UIManager reports tabs starting at 1, so this converts to an array index.
			currentTab = _currentTab - 1;

			tabs[currentTab].LoadSelectedModel(true, tr_cameraLocation);
		}

        if(_currentTab == 2 || _currentTab == 3 || _currentTab == 4)
        {
            UIManager.ShowTip(1);
        }
	}
}
