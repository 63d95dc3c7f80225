/*
 * Drives a four-tab irrigation scene. Tabs 1 and 3 show the sprinkler and drip layouts over their
 * land, and tabs 2 and 4 show each system's working close up. Start builds a tab with a start and
 * a stop world-space button for each tab, then subscribes to the UI events. A tab change moves the
 * camera, resets the running state through OnStop and fades the land in or out. A button press
 * goes through OnParameterChange to OnStart or OnStop for the current tab, and those two methods
 * keep a tab's start and stop buttons in opposite enabled states.
 */
using UnityEngine;
using System.Collections;

using PelmeLix;
using DG.Tweening;

public class GARNOVO080106_ModernMethodsOfIrrigation : MonoBehaviour {

	private ParameterData parameter;

	public Transform[] tr_followTransforms, tr_cameraLocations, tr_cameraTargets;
	public GameObject go_sprinklerSystem, go_dripSystem;
	public Animator anim_sprinkler;
	public ParticleSystem[] ps_sprinklers;
	public ParticleSystem ps_drip;
	public MeshRenderer mr_landSprinkler, mr_landDrip;
	public Material mat_waterFlow;

	// identifiers
	private int currentTab = 1;
	/// <summary>
	/// Indexed by tab number minus one: tab 1 uses sprinklerSystem, start1 and stop1, and so on up
	/// to tab 4 with working2, start4 and stop4.
	/// </summary>
	private string[] str_tabs = new string[] { "sprinklerSystem", "working1", "dripSystem", "working2" },
					 str_starts = new string[]{ "start1", "start2", "start3", "start4" },
					 str_stops = new string[]{ "stop1", "stop2", "stop3", "stop4" };

	/// <summary>
	/// Offset from the followed transform for each tab, shared by that tab's start and stop buttons
	/// so both sit at the same spot.
	/// </summary>
	private Vector3[] vec_buttonOffsets = new Vector3[] { 10 * Vector3.up, 2 * Vector3.up, 10 * Vector3.up, 0.2f * Vector3.right };

	#region INITIALISATION
	void Start () {
		CreateUI ();
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
		UnsubscribeEvents ();
	}

	private void CreateUI() {
		for (int i = 0; i < 4; i++) {
			UIManager.AddTab (str_tabs [i]);

			UIManager.AddWorldSpaceButton (str_tabs [i], str_starts [i], tr_followTransforms [i], vec_buttonOffsets [i], null);
			UIManager.AddWorldSpaceButton (str_tabs [i], str_stops [i], tr_followTransforms [i], vec_buttonOffsets [i], null);
		}

		// Read only after every button has been added, and every later start and stop lookup by
		// key goes through it.
		parameter = UIManager.GetParameterData ();
	}

	private void SetInitialParameters() {
		mat_waterFlow.SetFloat ("_IsCurrentFlowing", 0);
		anim_sprinkler.speed = 0;

		// Only the start buttons are enabled at launch; each stop button is enabled by OnStart
		// once its start has been pressed.
		for (int i = 0; i < 4; i++) parameter.worldSpaceButton [str_stops [i]].Disable ();
	}

	private void SubscribeEvents() {
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	private void UnsubscribeEvents() {
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}
	#endregion

	#region TAB BAR OPERATIONS
	private void OnParameterChange(string _parameter) {
		// Only the current tab's keys are checked, so tab 2 reacts to start2 and stop2 and ignores
		// the other tabs' buttons.
		if (_parameter == str_starts [currentTab-1]) OnStart ();
		else if (_parameter == str_stops [currentTab - 1]) OnStop ();
	}

	private void OnTabChange(int _previousTab, int _currentTab) {
		// Set before CameraSetup and SceneSetup, which both read it, so they configure the tab
		// being entered.
		currentTab = _currentTab;
		CameraSetup ();
		StartCoroutine (SceneSetup ());
	}

	private void CameraSetup() {
		CameraManager.ChangeCameraTarget (tr_cameraLocations [currentTab - 1], tr_cameraTargets [currentTab - 1], 2.0f, false, false);

		// Tabs 1 and 3 get identical orbit limits, while tabs 2 and 4 get smaller radius ranges
		// for their close-up views.
		switch (currentTab) {
		case 1: 
			CameraManager.orbitRadius = new CameraManager.Radius (70, 125, 100);
			CameraManager.orbitAngle = new CameraManager.Vec2_Range (-360, 360, 10, 90);
			break;

		case 2: 
			CameraManager.orbitRadius = new CameraManager.Radius (3, 15, 7);
			CameraManager.orbitAngle = new CameraManager.Vec2_Range (-360, 360, 0, 60);
			break;

		case 3: 
			CameraManager.orbitRadius = new CameraManager.Radius (70, 125, 100);
			CameraManager.orbitAngle = new CameraManager.Vec2_Range (-360, 360, 10, 90);
			break;

		case 4: 
				CameraManager.orbitRadius = new CameraManager.Radius (0.5f, 1, 1);
				CameraManager.orbitAngle = new CameraManager.Vec2_Range (-60, 60, -20, 20);
				break;
		}
	}

	private IEnumerator SceneSetup() {
		// Runs with the new currentTab, so it zeroes the shared sprinkler animation and water-flow
		// value and re-enables the entered tab's start button.
		OnStop ();

		// Both land materials go into Fade mode so the alpha tweens below take effect.
		Utilities.ChangeRenderMode (mr_landSprinkler.material, BlendMode.Fade);
		Utilities.ChangeRenderMode (mr_landDrip.material, BlendMode.Fade);

		// Tabs 1 and 3 fade their land to alpha 1, wait out the one-second tween, then set both
		// land materials back to opaque. Tabs 2 and 4 fade their land to alpha 0 and leave it in
		// Fade mode.
		switch (currentTab) {
		case 1:
			go_sprinklerSystem.SetActive (true);
			go_dripSystem.SetActive (false);

			mr_landSprinkler.material.DOFade (1, 1).Play ();

			yield return new WaitForSeconds (1.0f);

			Utilities.ChangeRenderMode (mr_landSprinkler.material, BlendMode.Opaque);
			Utilities.ChangeRenderMode (mr_landDrip.material, BlendMode.Opaque);

			break;

		case 2: 
				go_sprinklerSystem.SetActive (true);
				go_dripSystem.SetActive (false);

				mr_landSprinkler.material.DOFade (0, 1).Play ();

				yield return null;

				break;

		case 3:
				go_sprinklerSystem.SetActive (false);
				go_dripSystem.SetActive (true);

				mr_landDrip.material.DOFade (1, 1).Play ();

				yield return new WaitForSeconds (1.0f);

				Utilities.ChangeRenderMode (mr_landSprinkler.material, BlendMode.Opaque);
				Utilities.ChangeRenderMode (mr_landDrip.material, BlendMode.Opaque);

				break;

		case 4: 
				go_sprinklerSystem.SetActive (false);
				go_dripSystem.SetActive (true);

				mr_landDrip.material.DOFade (0, 1).Play ();

				yield return null;

				break;
		}
	}
	#endregion

	#region PRODUCT FUNCTIONS
	private void OnStart() {
		// The start button is disabled here and the stop button is enabled at the end, so a
		// running system can't be started again until it is stopped.
		parameter.worldSpaceButton [str_starts [currentTab - 1]].Disable ();

		// The shared water-flow material is switched on for every tab, the drip tabs included.
		mat_waterFlow.SetFloat ("_IsCurrentFlowing", 1);

		switch (currentTab) {
		case 1:
			// Plays the first 12 sprinkler particle systems, so ps_sprinklers needs at least 12
			// entries.
			for (int i = 0; i < 12; i++) ps_sprinklers [i].Play ();
			break;

		case 2: 
			// Only the close-up tab runs the sprinkler animation; OnStop sets its speed back to 0.
			anim_sprinkler.speed = 1;
			for (int i = 0; i < 12; i++) ps_sprinklers [i].Play ();
			// A tip appears only on the working tabs 2 and 4.
			UIManager.ShowTip (1);
			break;

		case 3:
			ps_drip.Play ();
			break;

		case 4: 
			ps_drip.Play ();
			UIManager.ShowTip (1);
			break;
		}

		parameter.worldSpaceButton [str_stops [currentTab - 1]].Enable ();
	}

	private void OnStop() {
		parameter.worldSpaceButton [str_stops [currentTab - 1]].Disable ();

		// The animation speed and the water-flow value are reset whatever the tab.
		anim_sprinkler.speed = 0;
		mat_waterFlow.SetFloat ("_IsCurrentFlowing", 0);

		switch (currentTab) {
		case 1:
			for (int i = 0; i < 12; i++) ps_sprinklers [i].Stop ();
			break;

		case 2: 
			for (int i = 0; i < 12; i++) ps_sprinklers [i].Stop ();
			break;

		case 3:
			ps_drip.Stop ();
			break;

		case 4: 
			ps_drip.Stop ();
			break;
		}

		parameter.worldSpaceButton [str_starts [currentTab - 1]].Enable ();
	}
	#endregion
}
