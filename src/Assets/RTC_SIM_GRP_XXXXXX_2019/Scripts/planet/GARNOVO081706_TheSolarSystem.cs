/*
 * Adds one tab for the whole system and one for each of the eight planets, and on a tab change
 * moves the camera to the matching transform in tr_cameraLocations. After the system view's
 * 1-second move, the camera's orbit radius is reset to the range read at start. A camera-change
 * handler shows the sun label only when the camera is within 100 units of this object.
 */
using UnityEngine;

public class GARNOVO081706_TheSolarSystem : MonoBehaviour
{
	[HeaderAttribute("Camera")]
	[SerializeField] Transform [] tr_cameraLocations;
	[SerializeField] Transform tr_cameraTarget;

	[HeaderAttribute("Sun")]
	[SerializeField] GameObject go_sunLabel;

	float maxCameraRadius;
	float minCameraRadius;

	string [] str_tabs = {"solarSystem", "mercury", "venus", "earth", "mars", "jupiter", "saturn", "uranus", "neptune"};

	void Start ()
	{
		CreateUI();
		SubscribeEvents();
		// Runs after subscribing and reads CameraManager's orbit radius range, which is used later
		// to restore the system view.
		SetInitialParameters();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void CreateUI()
	{
		for (int i = 0, _length = str_tabs.Length; i < _length; i++)
		{
			PelmeLix.UIManager.AddTab(str_tabs[i]);
		}
		// Shows a tip one second after start.
		Invoke("ShowTip", 1f);
	}

	void ShowTip()
	{
		PelmeLix.UIManager.ShowTip(1);
	}

	void SubscribeEvents()
	{
		PelmeLix.UIManager.OnTabChange += OnTabChange;
		CameraManager.OnCameraChange += OnCameraChange;
	}

	void SetInitialParameters()
	{
		maxCameraRadius = CameraManager.orbitRadius.maximum;
		minCameraRadius = CameraManager.orbitRadius.minimum;

		OnCameraChange();
	}

	void UnsubscribeEvents()
	{
		PelmeLix.UIManager.OnTabChange -= OnTabChange;
		CameraManager.OnCameraChange -= OnCameraChange;
	}

	void OnTabChange(int _prevTab, int _currentTab)
	{
		// With nine entries, tabs run from 1 to 9, so 10 returns early without cancelling pending
		// invokes.
		if(_currentTab == str_tabs.Length + 1) // The tabs are off screen.
		{
			return;
		}

		// Drops a pending tip or orbit-radius change from an earlier tab.
		CancelInvoke();

		// Array has planets in formation solarSystem(0), then mercury..., but currentTab start with 1. So first decrment the index.
		_currentTab -= 1;

		// tr_cameraLocations must follow str_tabs' order, with the system view at index 0.
		if(_currentTab == 0) // Camera to view entire solar system
		{
			CameraManager.ChangeCameraTarget(tr_cameraLocations[_currentTab], tr_cameraTarget, 1f, false, true);
			// Runs 1.1 seconds later, just after the 1-second camera move ends.
			Invoke("ChangeCameraOrbitRadiusForTab1", 1.1f);
		}
		else
		{
			PelmeLix.UIManager.ShowTip(1);
			CameraManager.ChangeCameraTarget(tr_cameraLocations[_currentTab], tr_cameraTarget, 1f, false, true);
		}
	}

	void ChangeCameraOrbitRadiusForTab1()
	{
		float minOrbitRadius = minCameraRadius;
		float maxOrbitRadius = maxCameraRadius;
		CameraManager.SetCameraOrbitRadius(minOrbitRadius, maxOrbitRadius, 3000);
	}

	void OnCameraChange()
	{
		float distance = Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position);
		// The label hides past 100 units of distance from this object.
		if(distance > 100)
		{
			go_sunLabel.SetActive(false);
		}
		else
		{
			go_sunLabel.SetActive(true);
		}
	}
}
