/*
 * Runs a two-tab rahat scene in which each tab has its own start button and its own three-step
 * speed slider, and the two sliders mirror each other. Pressing start locks all of these controls
 * and drives the cow, rahat and water-flow animations at rates scaled by the slider. While it
 * runs, Update switches the waterfall particles on and off by their position. After a wait that
 * depends on the speed, SetInitialParameters restores the idle state. Switching to tab 2 fades the
 * land, plant and well materials out over about a second, and any other tab fades them back in and
 * makes them opaque.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PelmeLix;

public class GARNOVO080109_TraditionalMethodsOfIrrigationRahat : MonoBehaviour {

	private ParameterData param;

	// identifiers
	private int currentTab = 1;
	private float rotSpeed = 30;
	private string str_tabRahat = "rahat", str_tabWorking = "working";
	private string[] str_buttonStart = new string[]{ "start", "start2"},
					 str_sliderSpeed = new string[]{ "speedOfCattle", "speedOfCattle2"};
	/// <summary>
	/// Labels for slider values 1, 2 and 3.
	/// </summary>
	private List<string> str_sliderText = new List<string>{ "low", "medium", "high" };

	// parts of the object
	public Transform tr_gearVertical, tr_gearHorizontal, tr_bigWheel;
	public ParticleSystem[] ps_waterfall;
	public Animation anim_rahatation;
	public GameObject go_land, go_plant, go_well;

	// animators
	public Animator anim_cowWalk;
	public Animator anim_waterFlow;

	// fade in-out variables
	private Material mat_land, mat_plant, mat_well;

	// control variables
	private bool isRotating, isIrrigating;

	// support variables
	private float restartFlag = 1;

	#region INITIALIZATION
	void Start () {
		CreateUI ();
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() { 
		UnsubscribeEvents ();
	}

	private void CreateUI() {
		//creating tab
		UIManager.AddTab (str_tabRahat);
		UIManager.AddTab (str_tabWorking);

		//creating start button
		UIManager.AddWorldSpaceButton (str_tabRahat, str_buttonStart [0], tr_gearVertical, new Vector3(0, 10, 0));
		UIManager.AddWorldSpaceButton (str_tabWorking, str_buttonStart [1], tr_gearVertical, new Vector3(0, 10, 0));

		//creating speed slider
		UIManager.AddSlider (str_tabRahat, str_sliderSpeed[0], string.Empty, 1, 3, 1, 1, null, str_sliderText);
		UIManager.AddSlider (str_tabWorking, str_sliderSpeed[1], string.Empty, 1, 3, 1, 1, null, str_sliderText);

		//getting parameters data
		param = UIManager.GetParameterData ();

		Invoke ("delayedTip", 0.1f);
	}

	private void SetInitialParameters() {
		//resetting the START button
		param.worldSpaceButton [str_buttonStart [0]].Enable ();
		param.worldSpaceButton [str_buttonStart [1]].Enable ();

		//resetting the SPEED slider
		param.slider [str_sliderSpeed [0]].interactable = true;
		param.slider [str_sliderSpeed [1]].interactable = true;

		//resetting control variables
		isRotating = isIrrigating = false;

		//disabling the animators
		anim_cowWalk.speed = 0;
		anim_waterFlow.speed = 0;

		// Setting speed to 0 freezes each clip of the Animation component in place rather than
		// stopping it.
		foreach (AnimationState anim in anim_rahatation)
			anim.speed = 0;

		//getting material of objects for fading
		mat_land = go_land.GetComponent<MeshRenderer> ().material;
		mat_plant = go_plant.GetComponent<MeshRenderer> ().material;
		mat_well = go_well.GetComponent<MeshRenderer> ().material;

		foreach (ParticleSystem ps in ps_waterfall) ps.Stop ();
	}

	private void delayedTip() { UIManager.ShowTip (1); }

	private void SubscribeEvents() {
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	private void UnsubscribeEvents() {
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}
	#endregion

	#region UPDATE LOOP
	void Update () {
		if (isRotating) {
			// Checks only the first six waterfall systems. Each one plays while its transform is
			// between y 3.5 and 4.0 with z below 6, and stops once z passes 6. For example, y 3.8
			// and z 5 plays, z 6.5 stops, and y 3.2 with z 5 leaves the system as it was.
			for (int i = 0; i < 6; i++) {
				if ((ps_waterfall [i].transform.position.y > 3.5f) && (ps_waterfall [i].transform.position.y < 4.0f) && (ps_waterfall [i].transform.position.z <  6.0f)) ps_waterfall [i].Play ();
				else if (ps_waterfall [i].transform.position.z > 6.0f) ps_waterfall [i].Stop ();
			}
		}
	}
	#endregion

	#region TAB OPERATIONS
	private void OnParameterChange(string _param) {
		// Only the current tab's controls are matched. For a speed change, the index 2-currentTab
		// picks the other tab's slider: tab 1 copies its value to speedOfCattle2 and tab 2 copies
		// to speedOfCattle, so both show the same speed.
		if (_param == str_buttonStart [currentTab - 1]) StartCoroutine (OnStart ());
		else if (_param == str_sliderSpeed [currentTab - 1]) param.slider [str_sliderSpeed [2-currentTab]].value = param.slider [str_sliderSpeed [currentTab - 1]].value;
	}

	private void OnTabChange(int _prevTab, int _currentTab) {
		currentTab = _currentTab;

		// Stopping by name halts any fades running in the opposite direction, so two coroutines
		// don't fight over a material's alpha.
		if (_currentTab == 2) {
			StopCoroutine ("FadeIn");
			StartCoroutine ("FadeOut", mat_land);
			StartCoroutine ("FadeOut", mat_plant);
			StartCoroutine ("FadeOut", mat_well);
		}

		else {
			StopCoroutine ("FadeOut");
			StartCoroutine ("FadeIn", mat_land);
			StartCoroutine ("FadeIn", mat_plant);
			StartCoroutine ("FadeIn", mat_well);
		}

		CameraManager.ResetCamera ();
	}

	private void MakeOpaque() {
		Utilities.ChangeRenderMode (mat_land, BlendMode.Opaque);
		Utilities.ChangeRenderMode (mat_plant, BlendMode.Opaque);
		Utilities.ChangeRenderMode (mat_well, BlendMode.Opaque);
	}

	private IEnumerator FadeOut(Material mat) {
		// Fade mode is set before the alpha drops. The loop adds frame time to i, so the lerp runs
		// for about one second, and the final assignment lands exactly on alpha 0.
		Utilities.ChangeRenderMode (mat, BlendMode.Fade);
		Color startColour = mat.color, endColour = new Color (mat.color.r, mat.color.g, mat.color.b, 0.0f);

		float i = 0;

		while (i < 1.0f) {
			i += Time.deltaTime;
			mat.color = Color.Lerp (startColour, endColour, i);

			yield return null;
		}
		mat.color = endColour;
	}

	/// <summary>
	/// Starts from the material's current alpha, so a fade-in that interrupts a fade-out carries on
	/// from the partial value. The switch to opaque comes only after alpha reaches 1.
	/// </summary>
	private IEnumerator FadeIn(Material mat) {
		Color startColour = mat.color, endColour = new Color (mat.color.r, mat.color.g, mat.color.b, 1.0f);

		float i = 0;

		while (i < 1.0f) {
			i += Time.deltaTime;
			mat.color = Color.Lerp (startColour, endColour, i);

			yield return null;
		}
		mat.color = endColour;

		Utilities.ChangeRenderMode (mat, BlendMode.Opaque);
	}
	#endregion

	#region PRODUCT FUNCTIONS
	private IEnumerator OnStart() {
		// Both tabs' buttons and sliders are locked for the whole run, whichever tab started it.
		param.worldSpaceButton [str_buttonStart[0]].Disable ();
		param.worldSpaceButton [str_buttonStart [1]].Disable ();

		param.slider [str_sliderSpeed[0]].interactable = false;
		param.slider [str_sliderSpeed[1]].interactable = false;

		isRotating = true;

		// Rates scale with the slider value v from 1 to 3: water flow v/3, cow walk 0.5v and rahat
		// clips 0.3v. At v = 3 these are 1, 1.5 and 0.9. Play(0, 0, 0) restarts layer 0 from the
		// beginning.
		anim_waterFlow.speed = param.slider [str_sliderSpeed [currentTab - 1]].value / 3;
		anim_waterFlow.Play (0, 0, 0);

		anim_cowWalk.speed = 0.5f * param.slider [str_sliderSpeed [currentTab - 1]].value;

		foreach (AnimationState anim in anim_rahatation) 
			anim.speed = 0.3f * param.slider [str_sliderSpeed [currentTab - 1]].value;

		// The run lasts 80/(3v) seconds, which is about 26.7 s at low, 13.3 s at medium and 8.9 s
		// at high.
		yield return new WaitForSeconds (80.0f / (3 * param.slider [str_sliderSpeed [currentTab - 1]].value));

		isRotating = false;

		// The reset re-enables the controls, zeroes the animation speeds and stops every waterfall
		// system.
		SetInitialParameters ();
	}
	#endregion
}
