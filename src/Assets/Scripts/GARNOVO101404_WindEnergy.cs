using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;																		//Use PelmeLix namespace for using all necessary field regarding PelmeLix
/// <summary>
/// Owns the wind speed that the turbines read, builds the windmillFarm and windmillWorking tabs,
/// and swaps two material sets between opaque and transparent as the tabs change.
/// </summary>
public class GARNOVO101404_WindEnergy : MonoBehaviour {

	[Header("Camera")]
	[SerializeField]							Transform[]					tr_cameraTargets;							//Array of position of camera target. Refer to window id
	[SerializeField]							Transform[]					tr_cameraLocations;							//Array of position of camera location. Refer to window id

	[Header("Materials")]
	[SerializeField]							Material[]					mat_toFade;									//Array of materials that are to be Faded to transparent OR rendering mode as FADE
	[SerializeField]							Material[]					mat_toOpaque;								//Array of materials that are to be made OPAQUE OR rendering mode as TRANSPARENT

	[Header("Nacelle")]
	[SerializeField]							Transform					tr_nacelleCover;							//Refers to cover of nacelle that pops up while showing open nacelle
	[SerializeField]							GameObject					go_nacelleLabel;							//Label that indicates nacelle and shown at start
	[SerializeField]							GameObject					go_nacellePartsLabel;						//Label indicating parts of nacelle and shown after nacelle is opened
		
	[Header("Light")]
	[SerializeField]							Transform					tr_lightPole;
	[SerializeField]							Material					mat_wire;
	
	[Header("Wind")]
	[SerializeField]							ParticleSystem				ps_wind;
	
	/// <summary>
	/// Starts at 0 and eases toward desiredWindSpeed, so the turbines spin up from rest when the
	/// scene starts.
	/// </summary>
	[HideInInspector]							public float				currentWindSpeed;								//holds increment of wind speed value on each update
	
												string						str_windmillFarm = "windmillFarm";				//windmillFarm tab ID
												string						str_windSpeedInTab1 = "windSpeedInTab1";		//Parameter id of slider for tab 1, ie windmillFarm
												List<string>				str_windSpeeds = new List<string> { "low", "medium", "high" };	//list of labels on both slider

												string						str_windmillWorking = "windmillWorking";		//windmillWorking tab ID
												string						str_windSpeedInTab2 = "windSpeedInTab2";		//Parameter id of slider for tab 2, ie windmillWorking
												
												string						str_nacelle = "nacelle";						//Parameter id of toggle for showing nacelle, that is available on tab 2

												ParameterData				parameterData;									//Properties inside parameterData are used to easily assign value to Slider, Toggle and other components

												/// <summary>
												/// Both sliders and every speed-to-effect mapping
												/// below use this 0.05 to 1 range.
												/// </summary>
												float						minWindSpeed = 0.05f;							//Use these wind speed value wherever required
												float						maxWindSpeed = 1f;
												float						defaultWindSpeed = 0.5f;
												float						desiredWindSpeed;								//Desired value for smooth transition

												Coroutine					cr_makeTransparent;								//Coroutine handler for making opaque material transparent
												Coroutine					cr_makeOpaque;									//Coroutine handler for making transparent material opaque

												int							shaderId_masterSpeed;							//Stores shader ID such that it can be used instead of String value while manipulating shader value. This is optimized method
												int							shaderId_mainTint;
												int							shaderId_color;
												
												Light						lt_street;										//Refers to point light and lens flare near street light.
												LensFlare					lf_street;
												
												Color						col_initialTintWire;							//Used to store initial value to reset in OnDestroy
												Color						col_initialWire;
												
												Animation					anim_openNacelle;								//Refers to animation component of nacelle object
												string						str_openNacelle = "GARNOVO101404_OpenNacelle";		//Name of animation on nacelle object
												Vector3						vec_initialPositionOfNacelleCover;				//Store initial position of nacelle cover
												bool						isShowNacelle;									//toggler value: for open and close of nacelle
												
												ParticleSystem.MainModule	psMain_wind;									//refers to main module of wind particle, used to change simulation speed
												
												bool						isLabelsOnBeforeOpeningNacelle;                 //use to get status lebel of lebel i.e. off or on, while opening nacell in turbine windmill tab
												int							numberOfWindBatches;							//number of batches wind particles are grouped into. Can be used to change value of wind particles

	/// <summary>
	/// GetReferences must run before SetInitialParameters, which reads the wire colors through the
	/// shader IDs. CreateUI must run before the handlers are subscribed, because they index
	/// parameterData.
	/// </summary>
	void Start(){
		
		GetReferences ();		//Get references of necessary components
		CreateUI ();			//Create user interface from PelmeLix.UIManager
		SubscribeEvents ();		//Subscribee events that are required to use
		SetInitialParameters ();//set intitial parameters such as vectors, values, etc
	}

	/// <summary>
	/// Material assets keep changes made during play, so the materials are put back to their tab 1
	/// look here.
	/// </summary>
	void OnDestroy(){
		
		UnsubscribeEvents ();	//Unsubscribe events that were previously subscribed
		ResetMaterials ();		//Reset material values such as alpha value of transparency
	}

	//Reset material values such as alpha value of transparency
	void ResetMaterials(){

		ResetWireMaterial ();
		ResetFadeMaterials ();
		ResetOpaqueMaterials ();
	}

	void ResetWireMaterial(){
		
		// A speed of 0 stops the current animation in the wire.
		mat_wire.SetFloat(shaderId_masterSpeed, 0f);
		mat_wire.SetColor (shaderId_mainTint, col_initialTintWire);
		mat_wire.SetColor (shaderId_color, col_initialWire);
	}

	void ResetFadeMaterials(){
		
		// mat_toFade goes back to opaque with full alpha and mat_toOpaque back to transparent with
		// zero alpha, which is how tab 1 leaves them. The _Mode values 0 and 3 are the Standard
		// shader's Opaque and Transparent modes.
		for (int i = 0 ; i < mat_toFade.Length ; i++) { //Since mat_toFade could be array of materials, loop is used to all matrial in array
			Color _col;												
			_col = mat_toFade [i].color; 					
			_col.a = 1f;
			mat_toFade [i].SetColor ("_Color", _col);				//Sets (in loop)alpha=1f (FullyOpaque). Value 0 represents full transparency
			mat_toFade [i].SetFloat ("_Mode", 0f);
			mat_toFade [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			mat_toFade [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			mat_toFade [i].SetInt ("_ZWrite", 1);
			mat_toFade [i].DisableKeyword ("_ALPHABLEND_ON");
			mat_toFade [i].EnableKeyword ("_ALPHATEST_ON");
			mat_toFade [i].EnableKeyword ("_ALPHAPREMULTIPLY_ON");
			mat_toFade [i].renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;
		}
	}

	void ResetOpaqueMaterials(){
		
		for(int i = 0 ; i < mat_toOpaque.Length ; i++){	//Since mat_toOpaque could be array of materials, loop is used to all material in array
			Color _col;
			_col = mat_toOpaque [i].color;
			_col.a = 0f;
			mat_toOpaque [i].SetColor ("_Color", _col);				//Sets (in loop)alpha=0f (FullyTransparent). Value 1 represents full Opaque (Opacity)
			mat_toOpaque [i].SetFloat ("_Mode", 3f);
			mat_toOpaque [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			mat_toOpaque [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			mat_toOpaque [i].SetInt ("_ZWrite", 0);
			mat_toOpaque [i].DisableKeyword ("_ALPHATEST_ON");
			mat_toOpaque [i].EnableKeyword ("_ALPHABLEND_ON");
			mat_toOpaque [i].DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			mat_toOpaque [i].renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
		}
	}

	void GetReferences(){
		
		shaderId_masterSpeed = Shader.PropertyToID ("_MasterSpeed");			//get the property id of materials using its name string
		shaderId_mainTint = Shader.PropertyToID ("_MainTint");
		shaderId_color = Shader.PropertyToID ("_Color");
		
		anim_openNacelle = tr_nacelleCover.GetComponent<Animation>();			//anim of nacelle cover
		// The light pole needs a Light on child 5 and a LensFlare on child 6.
		lt_street = tr_lightPole.GetChild (5).GetComponent<Light>();			//street lights
		lf_street = tr_lightPole.GetChild (6).GetComponent<LensFlare>();		//lens flare
		
		// MainModule is a struct, but setting its properties writes straight through to ps_wind.
		psMain_wind = ps_wind.main;												//particle system obj
	}

	//This create UI. It add tabs and their components using PelmeLix.UIManager
	void CreateUI(){
		
		UIManager.AddTab (str_windmillFarm);															//Add windmillFarm tab
		// Both sliders share the same range, default and labels. OnTab1 and OnTab2 copy the value
		// across, so one speed carries between the tabs.
		UIManager.AddSlider (str_windmillFarm, str_windSpeedInTab1, 									//add slider on windmillFarm Tab for showing wind speed
		                     string.Empty, minWindSpeed, maxWindSpeed, defaultWindSpeed, 2, null, str_windSpeeds);
		
		UIManager.AddTab (str_windmillWorking);
		UIManager.AddSlider (str_windmillWorking, str_windSpeedInTab2, 									//add slider on windmillWorking Tab for showing windspeed
		                     string.Empty, minWindSpeed, maxWindSpeed, defaultWindSpeed, 2, null, str_windSpeeds);
		UIManager.AddToggle (str_windmillWorking, str_nacelle, false);									//add toggle on windmillWorking Tab, used to show nacelle
		parameterData = UIManager.GetParameterData ();													//Get instance of ParameterData to use for easy and consistent access to UI component
	}

	void SetInitialParameters(){
		
		vec_initialPositionOfNacelleCover = tr_nacelleCover.localPosition;			//this is local position of nacelleCover
		desiredWindSpeed = defaultWindSpeed;										//set desired windspeed to defaut
		
		col_initialTintWire = mat_wire.GetColor (shaderId_mainTint);				//get colors to variable, to use it later to reset
		col_initialWire = mat_wire.GetColor (shaderId_color);
	}

	void SubscribeEvents(){

		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
	}

	void UnsubscribeEvents(){

		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
	}

	/// <summary>
	/// A switch to tab 3 leaves everything as it is: pending invokes, running fades and the camera
	/// are untouched. Tab 1 sets up the farm view, and any other tab sets up the working view.
	/// </summary>
	void OnTabChange(int _prevTab, int _currentTab){
		
		if (_currentTab == 3)
			return;

		// Clearing pending invokes drops a queued OnTab1, OnTab2 or delayed label from an earlier
		// switch, so quick tab changes do not run stale setup. Stopping a fade part way is fine
		// because each new fade starts from the material's current color.
		CancelInvoke ();							//inside Unity Event calls "void CancelInvoke(void)" cancel all invocations started by the script
		StopAllCoroutines ();						//we call this at tab change to stop any coroutines running in background, Unity MonoBehaviour function

		if (_currentTab == 1) {						//get which tab is selected by the User
			CameraManager.ChangeCameraTarget (tr_cameraLocations [0], tr_cameraTargets [0], 2f, false, true);					//Change target and look towards location, using cameraHandler scripts, to Windmill form
			Invoke ("OnTab1", 0.1f);													//Set up windmillFarm tab shortly after the camera starts moving
		} 
		else{																						//Similar to '1' statement, this is else case of it, means user is on tab 2
			// The camera arrays need at least three entries: 0 is the farm, 1 the working view and
			// 2 the nacelle.
			if (isShowNacelle)															//if nacelle isshowing goto nacelle target and location looking at it
				CameraManager.ChangeCameraTarget (tr_cameraLocations [2], tr_cameraTargets [2], 2f, false, true);
			else																		//if nacelle is not showing, goto windmill working view
				CameraManager.ChangeCameraTarget (tr_cameraLocations [1], tr_cameraTargets [1], 2f, false, true);
			Invoke ("OnTab2", 0.1f);													//Set up windmillWorking tab shortly after the camera starts moving
		}
	}

	void OnTab1(){													//Called shortly after tab 1 is selected
		
		// isShowNacelle stays true here, so OnTab2 opens the nacelle again on return and the
		// toggle state still matches.
		if (isShowNacelle)											//If nacelle is showing on tab 2, close it in tab 1
			CloseNacelle ();

		// Tab 1 is the reverse of tab 2: mat_toFade becomes opaque and mat_toOpaque becomes
		// transparent. The array names describe what tab 2 does to them.
		StartCoroutine (MakeOpaqueCoroutine (mat_toFade, 1f, 1f));							//We have 2 materials array, this one contains material for all opaque material present inside ground farm
																							//This function run in multiple frames (however quickly) until material is made opaque
		StartCoroutine (MakeTransparentCoroutine (mat_toOpaque, 0f, 1f));					//This array contains material for blue windmills, such that they need to fade
																							//This function also run in multiple frames until material alpha=0 (ie. fully transparent)
		StartCoroutine (MakeWireFadeCoroutine (0f, 1f));									//Wire is the material that carries animation of current in Second tab,
																							//we make it fade, similar to above 2, which runs in multiple frame

		lf_street.enabled = false;															//Disable lens flare for street light
		ps_wind.Stop (true, ParticleSystemStopBehavior.StopEmittingAndClear);				//Wind particles are stopped on as we reach to tab 1
		
		parameterData.slider[str_windSpeedInTab1].value = parameterData.slider[str_windSpeedInTab2].value;	//Copy value of slider on tab 1 from slider on tab2
		
		CameraManager.isPanRequired = true;																	//Enable camera pan (ie user can drag from anywhere to pan around view)
	}

	/// <summary>
	/// Fades alpha while the material is still in transparent mode and switches to opaque settings
	/// only at the end; switching first would hide the fade. _timeToChange must be above 0.
	/// </summary>
	IEnumerator MakeOpaqueCoroutine(Material[] _mat, float _finalAlpha, float _timeToChange){
		
		int _length = _mat.Length;
		Color[] _startColor = new Color[_length];
		Color[] _endColor = new Color[_length];
		for (int i = 0 ; i < _length ; i++) {
			_startColor[i] = _mat[i].color;
			_endColor[i] = _startColor[i];			//copying color components from startColor 
			_endColor[i].a = _finalAlpha;			//assigning final value of alphain endcolor, while keeping original r,g and b value
		}
		
		// With _timeToChange set to 1 at 60 frames per second, the fade takes about 60 frames. _t
		// overshoots 1 on the last frame, but Lerp clamps it, so the final color is the end color.
		float _t = 0f;								//thia value is incremented each frame, untile it is = 1f, and once it  is 1f, loop is exited
		while (_t < 1f) {							//used for Lerp function
			_t += Time.deltaTime / _timeToChange;
			for (int i = 0; i < _length; i++) {
				// Color32.Lerp converts the colors to 8-bit channels, so each step is rounded to
				// 1/255 before it comes back as a Color.
				_mat [i].SetColor ("_Color", Color32.Lerp (_startColor [i], _endColor [i], _t));	//Gradually changes the alpha value, until it reaches _finalAlpha
			}
			// Any value other than a special yield instruction just waits one frame, the same as
			// null.
			yield return true;						//Unity specific method, run in coroutines, run coorutine in more than one frame if they contains yield		
		}
		
		for (int i = 0; i < _length; i++) {
			_mat [i].SetFloat ("_Mode", 0f);							//Finally, when alpha value reaches _finalAlpha, we need to re adjust material properties to be Opaque rendering mode
			_mat [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			_mat [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			_mat [i].SetInt ("_ZWrite", 1);
			_mat [i].DisableKeyword ("_ALPHABLEND_ON");						//Disable keywords that are related to transparency
			_mat [i].EnableKeyword ("_ALPHATEST_ON");						//Enable keywords that are related to opaque rendering mode
			_mat [i].EnableKeyword ("_ALPHAPREMULTIPLY_ON");
			_mat [i].renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;	//Set render queue type to Geometry, as related to OPAQUE render mode
		}
	}
	
	/// <summary>
	/// Changes only the alpha of the wire's tint and main color; the wire keeps its render mode.
	/// </summary>
	IEnumerator MakeWireFadeCoroutine(float _finalAlpha, float _timetoChange){
		
		Color _startTintColor = mat_wire.GetColor(shaderId_mainTint);
		Color _endTintColor = _startTintColor;
		_endTintColor.a = _finalAlpha;											//assigning final value of alpha means _finalAlpha
		
		Color _startColor = mat_wire.GetColor(shaderId_color);
		Color _endColor = _startColor;
		_endColor.a = _finalAlpha;
		
		float _t = 0f;														//Variable that is incremented to 1 gradually, over coroutines functions run in multiple frame updates
		while (_t < 1f) {													//following a pattern similar to MakeTransparentCoroutine and MakeOpaqueCoroutine, except this is more customized
			_t += Time.deltaTime / _timetoChange;							//and there won't any extra property assignment to the matrial since it has default value
			mat_wire.SetColor (shaderId_mainTint, Color.Lerp (_startTintColor, _endTintColor, _t));
			mat_wire.SetColor (shaderId_color, Color.Lerp (_startColor, _endColor, _t));
			yield return null;
		}
	}

	void OnTab2(){															//Important method that runs when tab 2 is selected
		
		if (isShowNacelle)													//if nacelle is already opened on tab1, open it now, when tab 2 is selected
			OpenNacelle ();
		else{																//else show a label that indicates, there is more to the windmill ie. nacelle
			go_nacelleLabel.SetActive (true);
			go_nacellePartsLabel.SetActive (false);
		}

		StartCoroutine (MakeTransparentCoroutine (mat_toFade, 0f, 1f));		//This function run in multiple frames until material alpha=0 (ie. fully transparent)

		StartCoroutine (MakeOpaqueCoroutine (mat_toOpaque, 1f, 1f));		//Similar to above, except final alpha =1 (fully opaque)

		StartCoroutine (MakeWireFadeCoroutine (1f, 1f));					//Make wire visible, so that user can see animation of current flowing
		
		lf_street.enabled = true;											//Enable lens flare for street light
		ps_wind.Play();														//Play wind particle thsat were stopped to reduce cost in earlier tab
		
		parameterData.slider[str_windSpeedInTab2].value = parameterData.slider[str_windSpeedInTab1].value;	//Copy wind speed value of slider from tab 1, to slider of tab 2
		
		CameraManager.isPanRequired = false;								//Disable user pan camera view, such that user does not get confused while it is rotateing or something else involving camera change and target
	}

	/// <summary>
	/// Switches to transparent settings before fading, the opposite order to MakeOpaqueCoroutine,
	/// so the alpha drop shows from the first frame.
	/// </summary>
	IEnumerator MakeTransparentCoroutine(Material[] _mat, float _finalAlpha, float _timeToChange){
		
		int _length = _mat.Length;
		Color[] _startColor = new Color[_length];
		Color[] _endColor = new Color[_length];
		for (int i = 0; i < _length; i++) {									//This function has similar working to other corouting functions, applying color alpha change gradually over multiple frames
			_startColor [i] = _mat [i].color;								//assigning color of material array in loop
			_endColor [i] = _startColor [i];
			_endColor [i].a = _finalAlpha;									//change only alpha, use same color as of start
			_mat[i].SetFloat ("_Mode", 3f);						//Before the alpha change starts, material properties are adjusted to be Transparent rendering mode
			_mat [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);	//setting float play vital role in changing material properties
			_mat [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			_mat [i].SetInt ("_ZWrite", 0);
			_mat [i].DisableKeyword ("_ALPHATEST_ON");						//Disable keywords that are related to opaque rendering mode
			_mat [i].EnableKeyword ("_ALPHABLEND_ON");						//Enable keywords that are related to transparency
			_mat [i].DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			_mat [i].renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;	//Set render queue type to Transparent, as related to TRANSPARENT render mode
		}
		
		float _t = 0f;												//Means, turn color mat from startColor to endcolor (only alpha change is gradually made) until _t is NOT 1f
		while (_t < 1f) {											//It means, _t  = 0.5, mat color = lerp between start color and end color at alpha = 0.5
			_t += Time.deltaTime / _timeToChange;
			for (int i = 0; i < _length; i++) {
				_mat [i].SetColor ("_Color", Color32.Lerp (_startColor [i], _endColor [i], _t));
			}
			yield return true;
		}
	}

	/// <summary>
	/// Parameter names other than these three are ignored.
	/// </summary>
	void OnParameterChange(string _parameter){		//OnParameterChange is invoked by PelmeLix.UIManager class

		if (_parameter == str_windSpeedInTab1) {	//when slider wind speed in windmillFarm tab is changed
			OnWindSpeedChanged (parameterData.slider [str_windSpeedInTab1].value);	//pass Curent slider value
			UIManager.ShowTip (1);					//Show tip number one
		}
		else if (_parameter == str_windSpeedInTab2) {	//when slider wind speed in windmillWorking tab is changed
			OnWindSpeedChanged (parameterData.slider [str_windSpeedInTab2].value);
			UIManager.ShowTip (1);				//Show tip number one
		}
		else if (_parameter == str_nacelle) {			//When Toggle on tab 2 is changed
			OnNacelleToggle ();
		}
	}

	void OnWindSpeedChanged(float _sliderValue){		//Only invoked when user changes value of slider

		desiredWindSpeed = _sliderValue;				//currentWindSpeed moves towards this value gradually in Update, giving a smooth transition
	}

	void Update(){
		
		// Each frame closes deltaTime*5 of the remaining gap. At 60 fps that is about 8%, leaving
		// roughly 0.5% of the gap after one second. Mathf.Lerp clamps t at 1, so a frame longer
		// than 0.2 s jumps straight to the target.
		currentWindSpeed = Mathf.Lerp (currentWindSpeed, desiredWindSpeed, Time.deltaTime*5f);		//Lerps currentWindSpeed towards desiredWindSpeed, this is regular Unity Update function
		ChangeBulbIntensity();																		//Changes bulb intensity and lens flare brightness as per currentWindSpeed
		ChangeWireCurrentSpeed();																	//Changes speed of current in wire as per currentWindSpeed
		ChangeWindParticleSpeed();																	//Changes speed of wind particle as per currentWindSpeed
	}

	void ChangeBulbIntensity(){
		
		lt_street.intensity = Utilities.GetLinearValue(minWindSpeed, maxWindSpeed, 3f, 8f, currentWindSpeed);				//uses linear formula to change bulb intensity as per wind speed,
																															//maps value of windspeed from 3 to 8, for min to max value of windspeed

		lf_street.brightness = Utilities.GetLinearValue(minWindSpeed, maxWindSpeed, 0f, 2f, currentWindSpeed);				//changes bulb intensity of lens flare by mapping 0 to 2 for windspeed of min to max
	}

	void ChangeWireCurrentSpeed(){

		float _masterSpeed = Utilities.GetLinearValue(minWindSpeed, maxWindSpeed, 0f, 10f, currentWindSpeed);				//uses linear formula to map value of wind speed from 0 (ie no speed) to 10 (high sped) to match with windspeed x
																															//thus change speed of current in wire
		mat_wire.SetFloat(shaderId_masterSpeed, _masterSpeed);																//speed value from _masterSpeeed is set to material's shader
	}

	void ChangeWindParticleSpeed(){

		psMain_wind.simulationSpeed = Utilities.GetLinearValue(minWindSpeed, maxWindSpeed, 0.08f, 1f, currentWindSpeed);	//uses linear formula to map wind speed from 0.08 to 1, such that is can be use for simulation speed of wind particle
	}

	/// <summary>
	/// Cancelling invokes drops a label still queued from the last open or close, so only the
	/// labels for the new state appear.
	/// </summary>
	void OnNacelleToggle(){
		
		CancelInvoke ();
		isShowNacelle = !isShowNacelle;																//flips value of isShowNacelle

		if (isShowNacelle) {
			CameraManager.ChangeCameraTarget (tr_cameraLocations [2], tr_cameraTargets [2], 2f, false, true);		//nacelle is to be shown, change view to nacelle
			OpenNacelle ();																							//we must open nacelle
			// Must be read before ShowLabel(true), so that closing the nacelle restores the user's
			// own label setting.
			isLabelsOnBeforeOpeningNacelle = UIManager.IsLabelsOn ();
			UIManager.ShowLabel (true);
		} 
		else {																										//else on plain language if nacelle is showing
			CameraManager.ChangeCameraTarget (tr_cameraLocations [1], tr_cameraTargets [1], 2f, false, true);		//Changeview to not show nacelle
			CloseNacelle ();
			UIManager.ShowLabel (isLabelsOnBeforeOpeningNacelle);
		}
	}

	void OpenNacelle(){
		
		go_nacelleLabel.SetActive (false);
		Utilities.PlayAnimation (anim_openNacelle, str_openNacelle, 1f);			//plays the nacelle opening animation (move nacelle cover up)
		// The parts label waits 2 s for the cover to open; a toggle or tab change before then
		// cancels it.
		Invoke ("ShowNacellePartsLabel", 2f);										//this invoiced tells what parts of nacelle is visible on the screen
	}

	void ShowNacellePartsLabel(){
		
		go_nacellePartsLabel.SetActive (true);
		UIManager.ShowTip (2);
	}

	void CloseNacelle(){
		
		go_nacellePartsLabel.SetActive (false);
		Utilities.PlayAnimationInReverse (anim_openNacelle, str_openNacelle, -1f);	//plays the nacelle opening animation in reverse (move nacelle cover down)
		
		Invoke ("ShowNacelleLabel", 2f);											//show nacelle label after the cover has closed, thus it won't get
																					//visually confusing
	}
	
	void ShowNacelleLabel(){
		
		go_nacelleLabel.SetActive (true);
	}
}
