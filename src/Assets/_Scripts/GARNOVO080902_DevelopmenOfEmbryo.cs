/*
 * Runs a four-tab embryo-development view: the first tab scrubs an animation clip with a progress
 * slider and a play/pause button, and each tab has its own scene object, camera window and
 * orbit/pan limits. Tab changes from UIManager stop any pending invokes and the slider coroutine,
 * move the camera, and then SwitchTab activates the matching tab object. While tab 0 plays,
 * MoveSlider advances the slider and starts over when it reaches the end. Going straight from tab
 * 0 to tab 2 first fast-forwards the slider at twenty times speed, then flies the camera to the
 * uterus view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using PelmeLix;
using DG.Tweening;

public class GARNOVO080902_DevelopmenOfEmbryo : MonoBehaviour
{
	/// <summary>
	/// Per-tab scene root, camera placement and pan limits; the two pan vectors are passed as x and
	/// y pan ranges to CameraManager.SetCameraPan.
	/// </summary>
	[System.Serializable]
	struct Tab
	{
		public GameObject go;
		public Transform tr_cameraLocation;
		public Transform tr_cameraTarget;
		public Vector2 vec2_xPan;
		public Vector2 vec2_yPan;
	}

	[Header("Tabs")]
	[SerializeField] Tab[] tabs;

	[Header("Zygote")]
	[SerializeField] Animation anim_zygoteToEmbryo;

	[SerializeField] Transform tr_cameraLocationForUterus;
	[SerializeField] Transform tr_cameraLocationForZygote;
	[SerializeField] Transform tr_cameraTargetForUterus;

	string[] str_tabs = new string[] { "zygoteToEmbryo", "ballOfCells", "developingEmbryo", "foetus" };

	string str_progress = "progress";
	string str_playPause = "playPause";

	/// <summary>
	/// Fourteen stage labels handed to the progress slider alongside its 0 to 4 range.
	/// </summary>
	List<string> ls_zygoteStages = new List<string>() {
		"UnfertilizedEgg",
		"FertilizedEgg",
		"2-cellStage",
		"2-cellStage",
		"2-cellStage",
		"2-cellStage",
		"4-cellStage",
		"4-cellStage",
		"multiCellStage",
		"multiCellStage",
		"multiCellStage",
		"multiCellStage",
		"blastocyst",
		"blastocyst"
	};

	string[] str_playPauseNames = new string[] { "pause", "play" };

	ParameterData parameterData;

	string str_zygoteToEmbryo = "GARNOVO080902_ZygoteToEmbryo";

	float lengthOfAnimation;
	float animationSpeed = 1f;
	float superFastAnimationSpeed = 20f;

	bool isPlaying = true;
	bool shouldUpdateSlider = true;

	int numberOfTabs;

	int minProgressDays = 0;
	int maxProgressDays = 4;

	/// <summary>
	/// Zero-based tab indices; OnTabChange subtracts 1 from the values UIManager reports.
	/// </summary>
	short currentTab, previousTab;

	void Start()
	{
		// CreateUI must run first because it fetches parameterData, which SwitchTab uses.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void CreateUI()
	{
		numberOfTabs = str_tabs.Length;
		for(int i = 0; i < numberOfTabs; i++)
		{
			UIManager.AddTab(str_tabs[i]);
		}

		UIManager.AddSlider(str_tabs[0], str_progress, string.Empty, minProgressDays, maxProgressDays, minProgressDays, 1, null, ls_zygoteStages);
		UIManager.AddWorldSpaceButton(str_tabs[0], str_playPause, new Vector3(0f, MasterScript.instance.GetComponent<RectTransform>().sizeDelta.y / 4f, 0f), null, str_playPauseNames);

		parameterData = UIManager.GetParameterData();
	}

	void SetInitialParameters()
	{
		numberOfTabs = tabs.Length;
		for(int i = 0; i < numberOfTabs; i++)
		{
			tabs[i].go.SetActive(i == currentTab);
		}

		// The clip length sets how long one full slider sweep takes in MoveSlider.
		lengthOfAnimation = Utilities.GetAnimationLength(anim_zygoteToEmbryo, str_zygoteToEmbryo);

		SwitchTab();
	}

	void SwitchTab()
	{
		for(int i = 0; i < numberOfTabs; i++)
		{
			tabs[i].go.SetActive(i == currentTab);
		}

		SetCameraProperties();

		if(currentTab == 0)
		{
			isPlaying = true;
			parameterData.slider[str_progress].value = 0;
			// Started by name so PauseSliderAndAnimation can stop it with
			// StopCoroutine("MoveSlider").
			StartCoroutine("MoveSlider");
			parameterData.worldSpaceButton[str_playPause].Reset();
			parameterData.worldSpaceButton[str_playPause].Enable();
		}
	}

	void SetCameraProperties()
	{
		// Default orbit is a full horizontal turn and ±90° vertically; tabs 0 and 2 are narrowed
		// to ±60° horizontally and -60° to 90° vertically.
		float minXRotation = -360f, maxXRotation = 360f, minYRotation = -90f, maxYRotation = 90f;

		if(currentTab == 0 || currentTab == 2)
		{
			minXRotation = -60f;
			maxXRotation = 60f;
			minYRotation = -60f;
			maxYRotation = 90f;
		}

		CameraManager.orbitAngle.x.minimum = minXRotation;
		CameraManager.orbitAngle.x.maximum = maxXRotation;
		CameraManager.orbitAngle.y.minimum = minYRotation;
		CameraManager.orbitAngle.y.maximum = maxYRotation;

		CameraManager.SetCameraPan(tabs[currentTab]
			.vec2_xPan.x, tabs[currentTab].vec2_xPan.y, tabs[currentTab].vec2_yPan.x, tabs[currentTab].vec2_yPan.y);
	}

	IEnumerator MoveSlider()
	{
		while(true)
		{
			// Resumes from the current slider position by mapping its 0 to 4 value to 0 to 1, e.g.
			// value 2 gives 0.5.
			float _t = Utilities.GetLinearValue((float)minProgressDays, (float)maxProgressDays, 0f, 1f, parameterData.slider[str_progress].value);
			while(_t < 1)
			{
				while(!shouldUpdateSlider) { yield return null; }
				// At speed 1 a full sweep lasts one clip length; with a 10 s clip the fast speed
				// of 20 finishes in 0.5 s.
				_t += Time.deltaTime / lengthOfAnimation * animationSpeed;
				parameterData.slider[str_progress].value = Mathf.Lerp((float)minProgressDays, (float)maxProgressDays, _t);
				yield return null;
			}

			// Only the tab 0 to tab 2 path sets the fast speed, so this branch ends the sweep by
			// leaving for the uterus view instead of looping.
			if(animationSpeed == superFastAnimationSpeed)
			{
				Utilities.PauseAnimation(anim_zygoteToEmbryo, str_zygoteToEmbryo);
				
				SwitchToTab3();

				yield break;
			}
			else
			{
				parameterData.slider[str_progress].value = 0;//start again after completion
			}
		}
	}

	void SwitchToTab3()
	{
		CameraManager.ChangeCameraTarget(tr_cameraLocationForUterus, tr_cameraTargetForUterus, 1f,false, true);
		// Waits for the 1 s camera move before switching to the tab's own camera window.
		Invoke("ChangeCameraWindow", 1f);
	}

	void SubscribeEvents()
	{
		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
		InputManager.OnUIClick += OnUIClick;
		InputManager.OnUIRelease += OnUIRelease;
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
		InputManager.OnUIClick -= OnUIClick;
		InputManager.OnUIRelease -= OnUIRelease;
	}

	void OnTabChange(int _prevTab, int _currentTab)
	{
		// Clears any pending ChangeCameraWindow or SwitchTab and the running MoveSlider from the
		// previous tab.
		CancelInvoke();
		StopAllCoroutines();

		previousTab = (short)(_prevTab - 1);
		currentTab = (short)(_currentTab - 1);

		animationSpeed = 1f;

		//Conditions for camera camera switch(animation)
		if (previousTab == 0 && currentTab == 1)
		{
			anim_zygoteToEmbryo.Stop();
			// Moves the camera to the zygote first, then to tab 1's own window once the 1 s move
			// ends.
			CameraManager.ChangeCameraTarget(tr_cameraLocationForZygote, anim_zygoteToEmbryo.transform,1f,false, true);
			Invoke("ChangeCameraWindow", 1f);
		}
		//super speed
		else if(previousTab == 0 && currentTab == 2)//Conditions added to remove unnecessary camera moves
		{
			animationSpeed = superFastAnimationSpeed;
			StartCoroutine("MoveSlider");
		}
		else
		{
			ChangeCameraWindow();
		}
	}

	void ChangeCameraWindow()
	{
		CameraManager.ChangeCameraWindow(tabs[currentTab].tr_cameraLocation, tabs[currentTab].tr_cameraTarget, 0.5f, true);
		// Tab objects and camera limits switch 0.1 s after the 0.5 s window move begins.
		Invoke("SwitchTab", 0.1f);
	}

	void OnParameterChange(string _parameter)
	{
		if(_parameter == str_progress)
		{
			OnProgressChange();
		}
		else if(_parameter == str_playPause)
		{
			OnPlayPause();
		}
	}

	void OnProgressChange()
	{
		// Maps the slider's 0 to 4 range onto 0 to 99% of the clip, e.g. value 2 on a 10 s clip
		// seeks to 4.95 s.
		float _t = Utilities.GetLinearValue((float)minProgressDays, (float)maxProgressDays, 0f,
			lengthOfAnimation * 0.99f, parameterData.slider[str_progress].value);
		anim_zygoteToEmbryo[str_zygoteToEmbryo].time = _t;
	}

	void OnPlayPause()
	{
		isPlaying = !isPlaying;
		if(isPlaying)
		{
			ResumeSliderAndAnimation();
		}
		else
		{
			PauseSliderAndAnimation();
		}
	}

	void ResumeSliderAndAnimation()
	{
		Utilities.ResumeAnimation(anim_zygoteToEmbryo, str_zygoteToEmbryo, 1f);
		StartCoroutine("MoveSlider");
	}

	void PauseSliderAndAnimation()
	{
		StopCoroutine("MoveSlider");
		Utilities.PauseAnimation(anim_zygoteToEmbryo, str_zygoteToEmbryo);
	}

	void OnUIClick()
	{
		if(InputManager.GetUIPointerData().pressingObject == null)
		{
			return;
		}
		
		if (InputManager.GetUIPointerData().pressingObject.name == "Slider")
		{
			// Pauses while the slider is held so the coroutine does not fight the user's drag.
			PauseSliderAndAnimation();
		}
	}

	void OnUIRelease()
	{
		if (InputManager.GetUIPointerData().pressedObject == null)
		{
			return;
		}

		// Resumes on release only if playback was on, so a paused view stays paused after
		// dragging.
		if (InputManager.GetUIPointerData().pressedObject.name == "Slider" && isPlaying)
		{
			ResumeSliderAndAnimation();
		}
	}
}
