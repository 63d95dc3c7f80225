/*
 * Runs an interactive biogas plant simulation, driven by two UI tabs: a slurry-quantity slider and
 * four world-space buttons, with events from UIManager routed into the simulation. Pressing pour
 * sets the gas particle settings from the bucket count, plays the first bucket clip and starts
 * coroutines that grow the slurry layers only while isPouring is set. The pour and remove
 * sequences advance through parameterless methods (StartPouring, PouringEnded, PourExcessSlurry,
 * RemoveSlurryFinished and others) that this class never calls itself, so their order comes from
 * whatever triggers them while the clips play. After the last bucket, PlayTimerAndGas runs the
 * stopwatch, darkens and grows the slurry, pushes overflow into slurry[6] and then offers the
 * stove and remove buttons. Reset puts back the transforms, scales and colours captured at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO101403_BioGas : MonoBehaviour {

	/// <summary>
	/// Indexed by currentTab (tab number minus one), so this array and tr_cameraLocation need one
	/// entry per camera tab.
	/// </summary>
	[SerializeField]
	Transform[] tr_cameraTarget;
	[SerializeField]
	Transform[] tr_cameraLocation;
	/// <summary>
	/// For each tab, x and y are passed as the first two arguments of CameraManager.SetCameraPan;
	/// vec2_yPanForTabs fills the last two.
	/// </summary>
	[SerializeField]
	Vector2[] vec2_xPanForTabs;
	[SerializeField]
	Vector2[] vec2_yPanForTabs;

	[Header ("Environment")]
	[SerializeField]
	GameObject go_environment;
	/// <summary>
	/// Faded between opaque and transparent on tab switches; accessing .material gives each
	/// renderer its own material instance.
	/// </summary>
	[SerializeField]
	MeshRenderer[] mr_environment;


	[Header ("Slurry")]
	[SerializeField]
	public List<Slurry> slurry;
	/// <summary>
	/// OnDestroy writes the captured start colour back into these two materials.
	/// </summary>
	[SerializeField]
	Material mat_slurry;
	[SerializeField]
	Material mat_slurryAtTop;

	[Header ("Particle Systems")]
	public ParticleSystem ps_slurryPour;					//spawned from bucket tip
	public ParticleSystem ps_excessSlurry;					//spawned from bucket for excess slurry

	[Header ("Transforms")]
	public Transform tr_cameraSetup;						//camera target transform for working condition
	public Transform tr_bucketSetup;						//parent for all buckets

	[Header ("Gas positions")]
	public Vector3 vec_minGasPos;							
	public Vector3 vec_maxGasPos;

	[Header ("Buckets")]
	public float defaultBucketLevel;

	[Header ("Showel")]
	public Transform tr_showel;
	public Transform tr_cowdung;
	[Header ("Plant")]
	public Transform tr_outletSurface;

	[Header ("World space buttons")]
	public Transform tr_pourButtonTarget;					//level at where the 'Pour' button should be shown in working condition
	public Transform tr_removeSlurryButtonTarget;			//level at where the 'Remove Slurry' button should be shown in working condition
	public Transform tr_switchOnStoveButtonTarget;			//stove transform at where the 'Switch on the stove' button should be shown
	public Transform tr_resetButtonTarget;					//level at where the 'Reset' button should be shown in working condition
	public Vector3 vec_pourButtonOffset;					//offset between tr_pourButtonTarget and worldspace button
	public Vector3 vec_removeSluuryButtonOffset;			//offset between tr_removeSlurryButtonTarget and worldspace button
	public Vector3 vec_switchOnStoveButtonOffset;			//offset between tr_switchOnStoveButtonTarget and worldspace button
	public Vector3 vec_resetButtonOffset;					//offset between tr_resetButtonTarget and worldspace button

	//=========================

	string str_biogasPlant = "biogasPlant";
	string str_working = "working";
	string str_slurryQuantity = "slurryQuantity";
	List<string> str_slurryQuantities = new List<string> () { "low", "medium", "high" };
	string str_pour = "pour";
	string str_removeSlurry = "removeSlurry";
	string str_switchOnStove = "switchOnStove";
	string str_reset = "reset";

	//=========================

	ParameterData parameterData;

	Animation anim_gas;
	/// <summary>
	/// Indexed by currentBucket, so five clips cover the largest bucket count the slider can give.
	/// </summary>
	string[] str_bucketPourAnimations = {
		"GARNOVO101403_BucketPour0","GARNOVO101403_BucketPour1","GARNOVO101403_BucketPour2","GARNOVO101403_BucketPour3","GARNOVO101403_BucketPour4"
	};
	string str_removeSlurryAnimation = "GARNOVO101403_RemoveExcessSlurry";
	string str_removeSlurryStartAnimation = "GARNOVO101403_RemoveExcessSlurryStart";
	string str_removeSlurryFinishedAnimation = "GARNOVO101403_RemoveExcessSlurryFinished";
	/// <summary>
	/// Liquid in the last child of tr_bucketSetup; it rises by 0.1 for each excess pour.
	/// </summary>
	LiquidVolumeAnimator excessSlurryInBucket;

	/// <summary>
	/// Grandchild of slurry[2]; the surface gas is moved to its position while the slurry grows.
	/// </summary>
	Transform tr_smokeReference;

	MeshRenderer mr_slurry;
	MeshRenderer mr_slurryAtTop;
	Color col_initialSlurryColor;
	int shaderId_horizonColor;

	Vector3[] vec_initialBucketPosition;
	Vector3[] vec_initialSlurryLocalScale;
	Quaternion[] vec_initialBucketRotation;

	Vector3 vec_initialShowelPosition;
	Vector3 vec_initialCowdungLocalScale;
	Quaternion vec_initialShowelRotation;

	Vector3 vec_initialOuletSurfacePosition;

	/// <summary>
	/// Bucket count from 1 to 5, set by OnSlurryChange and used as the number of pours, the gas
	/// lerp input and the number of removal cycles.
	/// </summary>
	int numberOfBuckets;
	int currentBucket;
	int numberOfTimesRemoved;
	float slurryRemoveAmount;
	/// <summary>
	/// Gate read every frame by SlurryIncrement; growth happens only while this is true.
	/// </summary>
	bool isPouring;

	//=========================

	[Header ("Gas or fire")]
	[SerializeField]
	Gas gasAtTop;
	[SerializeField]
	Gas gasAtSurfaceOfSlurry;	
	[SerializeField]
	Gas boilingSlurry;
	[SerializeField]
	Gas stoveFire;

	//=========================

	short currentTab;

	//=========================

	void Start () {
		// Order matters: SetInitialParameters needs parameterData from CreateUI and the references
		// found by GetReferences.
		CreateUI ();
		GetReferences ();
		SetInitialParameters ();
		SubscribeEvents ();
	}

	void OnDestroy () {
		mat_slurry.color = col_initialSlurryColor;
		mat_slurryAtTop.SetColor (shaderId_horizonColor, col_initialSlurryColor);
		// Unsubscribing from the static UIManager events keeps them from calling into a destroyed
		// object.
		UnsubscribeEvents ();
	}

	void CreateUI () {
		UIManager.AddTab (str_biogasPlant);
		UIManager.AddTab (str_working);

		// Value range 0 to 1 starting at 0, labelled with the three quantity names.
		UIManager.AddSlider (str_working, str_slurryQuantity, string.Empty, 0, 1, 0, 2, null, str_slurryQuantities);
		UIManager.AddWorldSpaceButton (str_working, str_pour, tr_pourButtonTarget, vec_pourButtonOffset);
		UIManager.AddWorldSpaceButton (str_working, str_removeSlurry, tr_removeSlurryButtonTarget, vec_removeSluuryButtonOffset);
		UIManager.AddWorldSpaceButton (str_working, str_switchOnStove, tr_switchOnStoveButtonTarget, vec_switchOnStoveButtonOffset);
		UIManager.AddWorldSpaceButton (str_working, str_reset, tr_resetButtonTarget, vec_resetButtonOffset);

		//-----------------------

		parameterData = UIManager.GetParameterData ();
	}

	void GetReferences () {
		anim_gas = GetComponent<Animation> ();
		// The path below the last bucket child must exist, or GetComponent is called on a null
		// result.
		excessSlurryInBucket = tr_bucketSetup.GetChild (tr_bucketSetup.childCount - 1).Find ("Bucket_With_Liquid/Bucket_Liquid").GetComponent<LiquidVolumeAnimator> ();
		tr_smokeReference = slurry [2].tr_slurry.GetChild (0).GetChild (0);
	}

	void SetInitialParameters () {
		shaderId_horizonColor = Shader.PropertyToID ("_horizonColor");

		//-----------------------

		parameterData.worldSpaceButton [str_removeSlurry].Disable ();

		parameterData.worldSpaceButton [str_switchOnStove].Disable ();

		parameterData.worldSpaceButton [str_reset].Disable ();

		SetGases ();
		GetBucketInitialParameters ();
		GetSlurryInitialParameters ();
		GetShowelInitialParameters ();

		//=========================

		numberOfBuckets = 1;
		currentBucket = 0;
		numberOfTimesRemoved = 0;
		slurryRemoveAmount = 0;
		isPouring = false;

		// The overflow layer stays hidden until IncrementExcessSlurry finds the top layer above
		// 30.
		slurry [6].Disable ();

		gasAtSurfaceOfSlurry.SetPosition (tr_smokeReference.position);
		excessSlurryInBucket.level = 0;

		// Slider value 0 gives one bucket, matching the slider's start value.
		OnSlurryChange (0);

		Invoke ("ShowTip1", 1);
	}

	void ShowTip1 () {
		UIManager.ShowTip (1);
	}

	/// <summary>
	/// Caches each particle system's modules; this must run before any SetProperties call.
	/// </summary>
	void SetGases () {
		gasAtTop.SetGas ();
		gasAtSurfaceOfSlurry.SetGas ();
		boilingSlurry.SetGas ();
		stoveFire.SetGas ();
	}

	void GetBucketInitialParameters () {
		int _length = tr_bucketSetup.childCount;
		vec_initialBucketPosition = new Vector3[_length];
		vec_initialBucketRotation = new Quaternion[_length];
		// Indices follow child order, which ResetBucket relies on when restoring.
		for (int i = 0; i < _length; i++) {
			vec_initialBucketPosition [i] = tr_bucketSetup.GetChild (i).localPosition;
			vec_initialBucketRotation [i] = tr_bucketSetup.GetChild (i).localRotation;
		}
	}

	void GetSlurryInitialParameters () {
		int _length = slurry.Count;
		vec_initialSlurryLocalScale = new Vector3[_length];
		for (int i = 0; i < _length; i++) {
			vec_initialSlurryLocalScale [i] = slurry [i].GetLocalScale ();
		}

		mr_slurry = slurry [0].tr_slurry.GetChild (0).GetComponent<MeshRenderer> ();
		mr_slurryAtTop = slurry [0].tr_slurry.GetChild (0).GetChild (0).GetComponent<MeshRenderer> ();

		// Taken from the shared material so ResetSlurry and OnDestroy can undo ChangeSlurryColor.
		col_initialSlurryColor = mr_slurry.sharedMaterial.color;
	}

	void GetShowelInitialParameters () {
		vec_initialShowelPosition = tr_showel.localPosition;
		vec_initialShowelRotation = tr_showel.localRotation;
		vec_initialCowdungLocalScale = tr_cowdung.localScale;

		vec_initialOuletSurfacePosition = tr_outletSurface.localPosition;
	}

	void SubscribeEvents () {
		UIManager.OnTabChange += OnTabChange;

		UIManager.OnParametersChange += OnParameterChange;
	}

	void UnsubscribeEvents () {
		UIManager.OnTabChange -= OnTabChange;

		UIManager.OnParametersChange -= OnParameterChange;
	}

	/// <summary>
	/// Tab 3 is ignored; any other tab n maps to index n-1, so tab 1 gives 0 and tab 2 gives 1.
	/// CancelInvoke drops any pending tip, switch or reset before the camera moves, and the switch
	/// follows 0.1 s later.
	/// </summary>
	void OnTabChange (int _prevTab, int _currentTab) {
		if (_currentTab == 3){
			return;
		}

		CancelInvoke ();
		currentTab = (short)(_currentTab - 1);

		CameraManager.ChangeCameraTarget (tr_cameraLocation [currentTab], tr_cameraTarget [currentTab], 0.5f, false, true);
		Invoke ("SwitchTab", 0.1f);
	}

	/// <summary>
	/// Every tab switch resets the whole simulation first. Index 0 gives full orbit and fades the
	/// house in; other tabs limit the orbit and fade it out. The opposite fade is stopped by name
	/// so the two never write alpha together.
	/// </summary>
	void SwitchTab () {
		this.Reset ();
		CameraManager.SetCameraPan (vec2_xPanForTabs [currentTab].x, vec2_xPanForTabs [currentTab].y, vec2_yPanForTabs [currentTab].x, vec2_yPanForTabs [currentTab].y);

		if (currentTab == 0) {
			CameraManager.orbitAngle.x.minimum = -360;
			CameraManager.orbitAngle.x.maximum = 360;

			CameraManager.orbitRadius.minimum = 10;
			CameraManager.orbitRadius.maximum = 25;

			StopCoroutine ("MakeHomeTransparentCoroutine");
			StartCoroutine ("MakeHomeOpaqueCoroutine");
		} else {
			CameraManager.orbitAngle.x.minimum = -80;
			CameraManager.orbitAngle.x.maximum = 80;

			CameraManager.orbitRadius.minimum = 10;
			CameraManager.orbitRadius.maximum = 20;

			StopCoroutine ("MakeHomeOpaqueCoroutine");
			StartCoroutine ("MakeHomeTransparentCoroutine");
		}

		Invoke ("ShowTip1", 1);
	}

	/// <summary>
	/// Puts each material into the Standard shader's fade setup (mode 3, alpha blending, no depth
	/// write, queue 3000), then lowers alpha to 0 over about 0.5 s. Lerp clamps _t, so an overshoot
	/// on the last frame is harmless. The object is deactivated at the end.
	/// </summary>
	IEnumerator MakeHomeTransparentCoroutine () {
		int _length = mr_environment.Length;
		Color[] _startColor = new Color[_length];
		Color[] _endColor = new Color[_length];
		for (int i = 0; i < _length; i++) {
			_startColor [i] = mr_environment [i].material.color;
			_endColor [i] = _startColor [i];
			_endColor [i].a = 0;

			mr_environment [i].material.SetFloat ("_Mode", 3);
			mr_environment [i].material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			mr_environment [i].material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			mr_environment [i].material.SetInt ("_ZWrite", 0);
			mr_environment [i].material.DisableKeyword ("_ALPHATEST_ON");
			mr_environment [i].material.EnableKeyword ("_ALPHABLEND_ON");
			mr_environment [i].material.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			mr_environment [i].material.renderQueue = 3000;
		}

		float _t = 0;
		while (_t < 1) {
			_t += Time.deltaTime / 0.5f;
			for (int i = 0; i < _length; i++) {
				mr_environment [i].material.SetColor ("_Color", Color32.Lerp (_startColor [i], _endColor [i], _t));
			}
			yield return true;
		}

		go_environment.SetActive (false);
	}

	IEnumerator MakeHomeOpaqueCoroutine () {
		// Activated first so the fade-in is visible.
		go_environment.SetActive (true);
		int _length = mr_environment.Length;
		Color[] _startColor = new Color[_length];
		Color[] _endColor = new Color[_length];
		for (int i = 0; i < _length; i++) {
			_startColor [i] = mr_environment [i].material.color;
			_endColor [i] = _startColor [i];
			_endColor [i].a = 1;
		}

		float _t = 0;
		while (_t < 1) {
			_t += Time.deltaTime / 0.5f;
			for (int i = 0; i < _length; i++) {
				mr_environment [i].material.SetColor ("_Color", Color32.Lerp (_startColor [i], _endColor [i], _t));
			}
			yield return true;
		}

		// Once alpha reaches 1, the materials return to opaque mode 0 with depth write and queue
		// 2000.
		for (int i = 0; i < _length; i++) {
			mr_environment [i].material.SetFloat ("_Mode", 0);
			mr_environment [i].material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			mr_environment [i].material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			mr_environment [i].material.SetInt ("_ZWrite", 1);
			mr_environment [i].material.DisableKeyword ("_ALPHABLEND_ON");
			mr_environment [i].material.EnableKeyword ("_ALPHATEST_ON");
			mr_environment [i].material.EnableKeyword ("_ALPHAPREMULTIPLY_ON");
			mr_environment [i].material.renderQueue = 2000;
		}
	}

	void OnParameterChange (string _parameter) {
		if (_parameter == str_slurryQuantity) {
			OnSlurryChange (parameterData.slider [str_slurryQuantity].value);
		} else if (_parameter == str_pour) {
			OnPour ();
		} else if (_parameter == str_removeSlurry) {
			OnRemoveSlurry ();
		} else if (_parameter == str_switchOnStove) {
			OnStoveOn ();
		} else if (_parameter == str_reset) {
			OnReset ();
		}
	}

	/// <summary>
	/// Splits 0 to 1 into five bands of 0.2; for example, 0.5 gives 3 buckets and 0.8 gives 5.
	/// </summary>
	void OnSlurryChange (float _sliderValue) {
		if (_sliderValue < 0.2f) {
			numberOfBuckets = 1;
		} else if (_sliderValue < 0.4f) {
			numberOfBuckets = 2;
		}else if (_sliderValue < 0.6f) {
			numberOfBuckets = 3;
		}else if (_sliderValue < 0.8f) {
			numberOfBuckets = 4;
		} else {
			numberOfBuckets = 5;
		}
	}

	public void OnPour () {
		// The slider is locked so the bucket count cannot change mid-run; ResetParameters unlocks
		// it.
		parameterData.slider [str_slurryQuantity].interactable = false;
		parameterData.worldSpaceButton [str_pour].Disable ();
		parameterData.worldSpaceButton [str_reset].Enable ();

		currentBucket = 0;

		gasAtTop.SetProperties (numberOfBuckets);
		gasAtSurfaceOfSlurry.SetProperties (numberOfBuckets);
		boilingSlurry.SetProperties (numberOfBuckets);
		// The stove fire uses a single burst rather than a continuous rate.
		stoveFire.SetProperties (numberOfBuckets, true);

		CheckAndPlayBucketPour ();
		// The growth coroutines start right away but wait on isPouring, so layers only grow during
		// pours.
		CreateSlurry ();
	}

	void CheckAndPlayBucketPour () {
		// Guards against indexing past the last clip once every bucket has poured.
		if (currentBucket < numberOfBuckets) {
			anim_gas.Play (str_bucketPourAnimations [currentBucket]);
		}
	}

	/// <summary>
	/// Each entry except the overflow layer gets a fill time of maxScale.y * 5.5 / 25 seconds; a y
	/// of 25 gives 5.5 s. Slurry is a struct, so the rebuilt copy is written back into the list and
	/// a copy is passed to the coroutine.
	/// </summary>
	void CreateSlurry () {
		int _length = slurry.Count;
		var noOfSecondsperDay = 5.5f;

		for (int i = 0; i < _length-1; i++) {
			Slurry _slurry = new Slurry ();
			_slurry.tr_slurry = slurry [i].tr_slurry;
			_slurry.maxScale = slurry [i].maxScale;
			_slurry.SetTime (slurry [i].maxScale.y * noOfSecondsperDay / 25f);
			slurry [i] = _slurry;
			StartCoroutine ("SlurryIncrement", slurry[i]);
		}
	}

	/// <summary>
	/// The start scale is read when the coroutine begins. _t only advances on frames where
	/// isPouring is set, so a layer reaches maxScale after time seconds of actual pouring across
	/// all buckets. A time of 0 makes _t infinite and snaps the layer to full.
	/// </summary>
	IEnumerator SlurryIncrement (Slurry _slurry) {
		float _t = 0;
		Vector3 _startScale = _slurry.GetLocalScale ();
		Vector3 _endScale = _slurry.maxScale;

		while (_t < 1) {
			if (!isPouring) {
				yield return true;
				continue;
			}

			_slurry.Enable ();

			_t += Time.deltaTime / _slurry.time;
			_slurry.SetLocalScale (Vector3.Lerp (_startScale, _endScale, _t));

			gasAtSurfaceOfSlurry.SetPosition (tr_smokeReference.position);

			yield return true;
		}
	}

	void StartPouring () {
		isPouring = true;
	}

	void StopPouring () {
		isPouring = false;
	}

	void PlaySlurryParticle () {
		ps_slurryPour.Play ();
	}

	void StopSlurryParticle () {
		ps_slurryPour.Stop ();
	}

	void PouringEnded () {
		// One bucket is done; the next clip plays if any remain.
		currentBucket++;
		CheckAndPlayBucketPour ();
		StartGasIfAllBucketFinished ();
	}

	void StartGasIfAllBucketFinished () {
		if (currentBucket == numberOfBuckets) {
			// Stopping by name halts every SlurryIncrement still running, so unfinished layers
			// keep their current height.
			StopCoroutine ("SlurryIncrement");
			StartCoroutine ("PlayTimerAndGas");
		}
	}

	/// <summary>
	/// Three simulated days at 10 s each give a 30 s run, shown as 72 hours on the stopwatch.
	/// Colour changes across all 30 s. Day one only waits; days two and three grow layers 0–5
	/// toward their targets.
	/// </summary>
	IEnumerator PlayTimerAndGas () {
		float _noOfDays = 3;
		float _noOfSecondsperDay = 10;			//- speeds the general process (makes easier for the student to see)
		float _noOfHours = 24 * _noOfDays;
		float _completeInSeconds = _noOfDays * _noOfSecondsperDay;

		Vector3[] _startScale = new Vector3[6];
		Vector3[] _endScale = new Vector3[6];

		// About 90% across and 40% up the screen; Screen.width / 10 is integer division, so a
		// width of 1920 gives x = 1728.
		UIManager.ShowStopWatch (_noOfHours, _completeInSeconds, new Vector2 (Screen.width - Screen.width / 10, Screen.height / 2.5f), new Vector3 (1, 1, 1));

		StartCoroutine ("ChangeSlurryColor", _completeInSeconds);

		yield return new WaitForSeconds (_noOfSecondsperDay);

		UIManager.ShowTip (2);

		for (int i = 0; i < 6; i++) {
			_startScale [i] = slurry [i].GetLocalScale ();
			_endScale [i] = _startScale [i];
			// Layer 2 shrinks to 80% of its height while the others grow to 162%; for example, y =
			// 10 ends at 16.2.
			if (i == 2) {
				_endScale [i].y = _startScale [i].y * 0.8f;
			} else {
				_endScale [i].y = _startScale [i].y * 1.62f;
			}
		}

		gasAtTop.Play ();
		gasAtSurfaceOfSlurry.Play ();
		boilingSlurry.Play ();

		float _t = 0;
		float _requiredTime = _noOfSecondsperDay;

		while (_t < 1) {
			_t += Time.deltaTime / _requiredTime;
			// The first 10 s covers only 30% of the change and the last 10 s covers the remaining
			// 70%, so growth speeds up. A start y of 10 with an end of 16.2 reaches 11.86 after
			// this phase.
			var _percent = Mathf.Lerp (0, 0.3f, _t);
			for (int i = 0; i < 6; i++) {
				slurry [i].SetLocalScale (Vector3.Lerp (_startScale [i], _endScale [i], _percent));
			}
			IncrementExcessSlurry ();
			gasAtSurfaceOfSlurry.SetPosition (tr_smokeReference.position);
			yield return true;
		}

		_t = 0;
		_requiredTime = _noOfSecondsperDay;

		while (_t < 1) {
			_t += Time.deltaTime / _requiredTime;
			var _percent = Mathf.Lerp (0.3f, 1, _t);
			for (int i = 0; i < 6; i++) {
				slurry [i].SetLocalScale (Vector3.Lerp (_startScale [i], _endScale [i], _percent));
			}
			IncrementExcessSlurry ();
			gasAtSurfaceOfSlurry.SetPosition (tr_smokeReference.position);
			yield return true;
		}

		ShowFireOrRemoveButton ();
		UIManager.ShowTip (3);
	}

	IEnumerator ChangeSlurryColor (float _timeToChange) {
		Color _startColor = mr_slurry.sharedMaterial.color;
		// Fixed target colour for digested slurry.
		Color _endColor = new Color (0.263f, 0.271f, 0.11f, 0.91f);

		float _t = 0;
		while (_t < 1) {
			_t += Time.deltaTime / _timeToChange;
			// Written to the shared materials, so every renderer using them changes together.
			mr_slurry.sharedMaterial.color = Color.Lerp (_startColor, _endColor, _t);
			mr_slurryAtTop.sharedMaterial.SetColor (shaderId_horizonColor, Color.Lerp (_startColor, _endColor, _t));
			yield return true;
		}
	}

	/// <summary>
	/// Layers 0, 4 and 5 are capped at height 30. Any height of layer 5 above 30 is added to
	/// slurry[6]'s maxScale.y, and slurry[6] is shown. PlayTimerAndGas sets absolute scales each
	/// frame, so the clamp does not build up: a lerped y of 34 gives an overflow of 4. Without
	/// overflow, slurry[6] is set to its maxScale.
	/// </summary>
	void IncrementExcessSlurry () {
		var _slurryScale = slurry [6].maxScale;
		var _initialScale = slurry [0].GetLocalScale ();
		var _middleScale = slurry[4].GetLocalScale ();
		var _initialTopScale = slurry [5].GetLocalScale ();

		if (_initialTopScale.y > 30) {
			slurry [6].Enable ();
			_slurryScale.y += _initialTopScale.y - 30f;
			slurry [0].SetLocalScale (new Vector3 (_initialScale.x, 30, _initialScale.z));
			slurry [4].SetLocalScale (new Vector3 (_middleScale.x, 30, _middleScale.z));
			slurry [5].SetLocalScale (new Vector3 (_initialTopScale.x, 30, _initialTopScale.z));
		}
		slurry [6].SetLocalScale (_slurryScale);
	}

	void ShowFireOrRemoveButton () {
		parameterData.worldSpaceButton [str_switchOnStove].Enable ();
		
		// The remove button appears only when the overflow layer is above its maxScale.
		if (slurry [6].GetLocalScale ().y > slurry [6].maxScale.y) {
			parameterData.worldSpaceButton [str_removeSlurry].Enable ();
		}
	}

	public void OnRemoveSlurry () {
		parameterData.worldSpaceButton [str_removeSlurry].Disable ();

		RemoveSlurry ();
	}

	void RemoveSlurry () {
		if (slurry [6].GetLocalScale ().y > slurry [6].maxScale.y) {
			// The excess is split evenly over the bucket count, so numberOfBuckets removal cycles
			// bring the layer back to maxScale; an excess of 6 with 3 buckets removes 2 each time.
			slurryRemoveAmount = (slurry [6].GetLocalScale ().y - slurry [6].maxScale.y) / numberOfBuckets;
			numberOfTimesRemoved = 0;

			anim_gas.Play (str_removeSlurryStartAnimation);
		}
	}

	void PlayRemoveSlurry () {
		anim_gas.Play (str_removeSlurryAnimation);
	}

	void DecrementExcessSlurry () {
		// Restarting means each call lowers from the current height by one share over 0.3 s.
		StopCoroutine ("DecreaseExcessSlurry");
		StartCoroutine ("DecreaseExcessSlurry");
	}

	IEnumerator DecreaseExcessSlurry () {
		float _t = 0;
		float _requiredTime = 0.3f;

		var _startScale = slurry [6].GetLocalScale ();
		var _endScale = _startScale - new Vector3 (0, slurryRemoveAmount, 0);
		while (_t < 1) {
			_t += Time.deltaTime / _requiredTime;
			slurry [6].SetLocalScale (Vector3.Lerp (_startScale, _endScale, _t));
			yield return true;
		}

		// The layer is hidden once it is back at or below its base height.
		if (slurry [6].GetLocalScale ().y <= slurry [6].maxScale.y) {
			slurry [6].Disable ();
		}
	}

	void PourExcessSlurry () {
		ps_excessSlurry.Play ();
		StopCoroutine ("IncreaseExcessBucketLevel");
		StartCoroutine ("IncreaseExcessBucketLevel");
	}

	IEnumerator IncreaseExcessBucketLevel () {
		float _t = 0;
		float _requiredTime = 0.3f;
		var _startLevel = excessSlurryInBucket.level;
		// Each excess pour raises the bucket level by 0.1 over 0.3 s.
		var _endScale = _startLevel + 0.1f;
		while (_t < 1) {
			_t += Time.deltaTime / _requiredTime;
			excessSlurryInBucket.level = Mathf.Lerp (_startLevel, _endScale, _t);
			yield return true;
		}

		if (slurry [6].GetLocalScale ().y <= slurry [6].maxScale.y) {
			slurry [6].Disable ();
		}
	}

	void RemoveSlurryFinished () {
		numberOfTimesRemoved++;
		// The finishing clip plays after one removal cycle per bucket.
		if (numberOfTimesRemoved == numberOfBuckets) {
			anim_gas.Play (str_removeSlurryFinishedAnimation);
		}
	}

	public void OnStoveOn () {
		parameterData.worldSpaceButton [str_switchOnStove].Disable ();

		stoveFire.Play ();

		UIManager.ShowProceedButton (true);
	}

	void OnReset () {
		// The camera moves back first, and Reset runs 0.1 s later through Invoke.
		CameraManager.ChangeCameraWindow (tr_cameraLocation [currentTab], tr_cameraTarget [currentTab], 0.5f, true);
		Invoke ("Reset", 0.1f);
	}

	void Reset () {
		// All coroutines stop first, so no growth, fade or colour loop can overwrite the restored
		// state.
		StopAllCoroutines ();
		StopAnimationAndParticleSystem ();
		UIManager.HideStopWatch ();

		ResetParameters ();
		ResetBucket ();
		ResetSlurry ();
		ResetShowel ();

		parameterData.worldSpaceButton [str_pour].Enable ();
		parameterData.worldSpaceButton [str_reset].Disable ();
	}

	void StopAnimationAndParticleSystem () {
		anim_gas.Stop ();
		ps_slurryPour.Stop (true);
		gasAtSurfaceOfSlurry.Stop ();
		gasAtTop.Stop ();
		boilingSlurry.Stop ();
		stoveFire.Stop ();
		ps_excessSlurry.Stop (true);
	}

	void ResetParameters () {
		parameterData.worldSpaceButton [str_switchOnStove].Disable ();
		parameterData.worldSpaceButton [str_removeSlurry].Disable ();
		parameterData.slider [str_slurryQuantity].interactable = true;

		currentBucket = 0;
		numberOfTimesRemoved = 0;
		slurryRemoveAmount = 0;
		isPouring = false;

		slurry [6].Disable ();

		gasAtSurfaceOfSlurry.SetPosition (tr_smokeReference.position);
		excessSlurryInBucket.level = 0;
	}

	void ResetBucket () {
		int _length = tr_bucketSetup.childCount;
		for (int i = 0; i < _length; i++) {
			tr_bucketSetup.GetChild (i).localPosition = vec_initialBucketPosition [i];
			tr_bucketSetup.GetChild (i).localRotation = vec_initialBucketRotation [i];
		}
	}

	void ResetSlurry () {
		int _length = slurry.Count;
		for (int i = 0; i < _length; i++) {
			slurry [i].SetLocalScale (vec_initialSlurryLocalScale [i]);
			// Every layer is hidden, including the overflow layer; only SlurryIncrement or
			// IncrementExcessSlurry shows them again.
			slurry [i].Disable ();
		}
		mr_slurry.sharedMaterial.color = col_initialSlurryColor;
		mr_slurryAtTop.sharedMaterial.SetColor (shaderId_horizonColor, col_initialSlurryColor);
	}

	void ResetShowel () {
		tr_showel.localPosition = vec_initialShowelPosition;
		tr_showel.localRotation = vec_initialShowelRotation;
		tr_cowdung.localScale = vec_initialCowdungLocalScale;
		tr_outletSurface.localPosition = vec_initialOuletSurfacePosition;
	}

	/// <summary>
	/// A value type: SetTime changes only the copy it is called on, while the Transform is shared,
	/// so scale and active changes reach the same object from any copy.
	/// </summary>
	[System.Serializable]
	public struct Slurry{
		public Transform tr_slurry;
		public Vector3 maxScale;
		public float time;

		public Vector3 GetLocalScale () {
			return tr_slurry.localScale;
		}

		public void SetLocalScale (Vector3 _localScale) {
			tr_slurry.localScale = _localScale;
		}

		public void SetTime (float _time) {
			time = _time;
		}

		public void Enable () {
			tr_slurry.gameObject.SetActive (true);
		}

		public void Disable () {
			tr_slurry.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The lerp fraction is (buckets - 1) / 4, so 1 bucket gives the minimum, 3 gives the midpoint
	/// and 5 gives the maximum. Start delay uses (buckets - 4) / 4, and Mathf.Lerp clamps, so only
	/// 5 buckets (fraction 0.25) rises above minStartDelay.
	/// </summary>
	[System.Serializable]
	public struct Gas{
		public ParticleSystem ps;									//particle system reference
		public float minStartLifetime, maxStartLifeTime;			//when boxes are full startLifetime becomes maxStartLifeTime otherwise it changes proportionally when boxes are not full.
		public float minStartSpeed, maxStartSpeed;					//when boxes are full startSpeed becomes maxStartSpeed otherwise it changes proportionally when boxes are not full.
		public float minRateOverTime, maxRateOverTime;				//when boxes are full rateOverTime becomes maxRateOverTime otherwise it changes proportionally when boxes are not full.
		public float minStartDelay, maxStartDelay;					//when boxes with cow dung are full startDelay becomes maxStartDelay otherwise it changes proportionally 
		ParticleSystem.MainModule psMain;							//main module of particle system
		ParticleSystem.EmissionModule psEmission;					//emission module of particle system
		bool changeStartLifetime;
		bool changeStartSpeed;
		bool changeStartDelay;
		bool changeEmissionRate;

		/// <summary>
		/// Module structs act as handles to the particle system, so settings made on the cached
		/// copies apply to ps.
		/// </summary>
		public void SetGas () {
			psMain = ps.main;
			psEmission = ps.emission;
		}

		public void SetProperties (int _numberOfBuckets, bool _isBurstActive = false) {					//sets the properties of particle system proportionally to level of cow dung buckets
			psMain.startLifetime = Mathf.Lerp (minStartLifetime, maxStartLifeTime, (_numberOfBuckets - 1) / 4f);
			psMain.startSpeed = Mathf.Lerp (minStartSpeed, maxStartSpeed, (_numberOfBuckets - 1) / 4f);
			psMain.startDelay = Mathf.Lerp (minStartDelay, maxStartDelay, (_numberOfBuckets - 4) / 4f);
			if (!_isBurstActive) {
				psEmission.rateOverTime = Mathf.Lerp (minRateOverTime, maxRateOverTime, (_numberOfBuckets - 1) / 4f);
			} else {
				// The rate lerp is truncated to a short and used as the count of one burst at time
				// 0: one cycle, 0.01 s interval.
				var _noOfParticles = (short)Mathf.Lerp (minRateOverTime, maxRateOverTime, (_numberOfBuckets - 1) / 4f);
				ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[] { 
					new ParticleSystem.Burst (0f, _noOfParticles, _noOfParticles, 1, 0.01f)
				};
				psEmission.SetBursts (bursts);
			}
		}

		public void Play () {
			ps.Play ();
		}

		public void SetPosition (Vector3 _worldPos) {
			ps.transform.position = _worldPos;
		}

		public void Stop () {
			ps.Stop (true);
		}
	}
}
