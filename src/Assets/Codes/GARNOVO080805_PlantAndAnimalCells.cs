using UnityEngine;
using PelmeLix;

public class GARNOVO080805_PlantAndAnimalCells : MonoBehaviour {

	[System.Serializable]
	public struct Tab
	{
		public string name;
		public GameObject go_model;
		public Transform tr_cameraLocation;
		public Transform tr_cameraTarget;
		public Vector2 vec2_panX, vec2_panY;

		/// <summary>
		/// Hiding only deactivates the model and leaves the camera where it is.
		/// </summary>
		public void SetModelTo(bool _active)
		{
			go_model.SetActive(_active);

			// when tab is activated, also set camera target and camera pan to its values
			if(_active)
			{
				//camera position and rotation
				CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.01f);

				//camera angle
				CameraManager.SetCameraPan(vec2_panX.x , vec2_panX.y , vec2_panY.x, vec2_panY.y);
			}
		}
	}

	[SerializeField] Tab[] tabs;
	int numberOfTabs;
	/// <summary>
	/// Starts at 0 to match tabs[0], which SetInitialParameters activates.
	/// </summary>
	short currenTab;

	string str_plantCell = "plantCell";
	string str_animalCell = "animalCell";

	void Start ()
	{
		numberOfTabs = tabs.Length;
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void CreateUI ()
	{
		for (int i = 0; i < numberOfTabs; i++)
		{
			UIManager.AddTab(tabs[i].name);
		}
	}

	void SetInitialParameters()
	{
		//init camera for planttab
		tabs[0].SetModelTo(true);

		//deactivate rest
		for (int i = 1; i < numberOfTabs; i++)
		{
			tabs[i].SetModelTo(false);
		}
	}

	void SubscribeEvents ()
	{
		UIManager.OnTabChange += OnTabChange;
	}

  void OnDestroy ()
	{
		UnsubscribeEvents();
	}

	void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= OnTabChange;
	}

	void OnTabChange(int _previousTab, int _currentTab)
	{
		//if its third tab then we do nothing because we show both models in same tab
		if(_currentTab == 3)
			return;
		
		tabs[(int)currenTab].SetModelTo(false);

		// Tab numbers are 1-based, so tab 1 selects tabs[0].
		currenTab = (short)(_currentTab - 1);

		//setup tabs for camera and model
		tabs[(int)currenTab].SetModelTo(true);
	}
}
