using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

/// <summary>
/// Runs the solar cooker: the solarCooker tab with a sunlight slider, start and stop buttons and a
/// thermometer, plus the working tab. A run goes start, pot placed inside, timer, cooked rice, then
/// the pot placed outside.
/// </summary>
public class GARNOVO101405_SolarCooker : MonoBehaviour {

    [Header("UI")]
    public		List<Sprite>					sprites_sunlight;					//Sprites of icons in slider that indicate slider value
    public		Animation						anim_popupMessage;					//End message
    public		Vector3							vec_thermometerOffset;				//Local offset of thermometer bubble
    public		Vector3							vec_startButtonOffset;				//Local offset of start button
    public		Vector3							vec_stopButtonOffset;				//Local offset of stop button

    [Header("3D elements")]
    public		Transform						tr_cameraSetup;						//Camera setup is parent of two Empty GO those are used as target and MainCameraLocation
    public		Transform						tr_potTop;							//Pank (top lid) of pot
    public		Transform						tr_glass;							//Glass of cooker
    public		Vector3							vec_potSetupEndPosition;			//Local position of pot setup object after placePotInsideCooker is finished (followind the end of animation)
    public		Vector3							vec_potEndPosition;					//Save as above, but local position of tr_potTop

    [Header("Scripts")]
    public		GARNOVO101405_SolarCookerWithPot	scr_solarCookerWithPot;				//this component is attached to Pot
    public		GARNOVO101405_Sunrays				scr_sunrays;						//Script used for sunrays

    string										str_solarCooker = "solarCooker";	//2nd tab id
    string										str_sunlight = "sunlightSolarCooker";	//Parameter of slider
    string										str_start = "start";				//Parameter of start button
    string										str_stop = "stop";					//Parameter of stop button
    string										str_thermometer = "thermometer";	//Parameter of temperatureBubble
    List<string>								str_sunlightIntensity = new List<string> { "low", "medium", "high" };	//Labels of slider

    ParameterData								parameterData;

    string										str_working = "working";			//3rd tab id

    CanvasGroup									cg_temperature;						//Feature of PelmeLix.TemperatureBubbleHandler
    Transform									tr_cameraLocation;					//=== tr_cameraSetup.GetChild(1);
    Transform									tr_cameraTarget;					//=== tr_cameraSetup.GetChild(0);
    Transform									tr_solarCooker;						//== scr_solarCookerWithPot
    Transform									tr_potSetup;						//Parent of tr_potTop
    Transform									tr_thermometer;

    float										minSunlight;						//Holds minimum value of sunlight intensity
    float										maxSunlight;						//Holds maximmum value of sunlight intensity
    float										defaultSunlight;					//Holds default valuge sunlight intensity

    float										estimatedTimeToCookInHours;			//Estimated time to cook for sunlight intensity

    string										placePotInside = "PlacePotInsideCooker";	//ID for animation, PlacePotInside
    string										placePotOutside = "PlacePotOutsideCooker";	//ID for animation, PlacePotOutside

    Vector3										vec_initialPotPos;					//Initial local position of tr_potTop for resetting
    Vector3										vec_initialPotSetupPos;				//Initial local position of tr_potSetup for resetting
    Vector3										vec_initialGlassEuler;				//Initial local rotation of tr_glass for resetting


    /// <summary>
    /// SetInitialParameters must come first, because CreateUI reads the sunlight range and
    /// tr_solarCooker; otherwise they would still be 0 and null.
    /// </summary>
    void Start(){
        SetInitialParameters();
        CreateUI();
        SubscribeEvents();
    }

    void OnDestroy(){
        UnsubscribeEvents();
    }

    /// <summary>
    /// Removing a handler that is not subscribed does nothing, so running this again in OnDestroy
    /// is harmless.
    /// </summary>
    void OnDisable(){
        UnsubscribeEvents();
    }

    // To set initial parameter and referene that are to be used in this script
    void SetInitialParameters(){
        
        tr_cameraLocation = tr_cameraSetup.GetChild(1);
        tr_cameraTarget = tr_cameraSetup.GetChild(0);

        tr_solarCooker = scr_solarCookerWithPot.transform;
        tr_potSetup = tr_potTop.parent;

        vec_initialPotPos = tr_potTop.localPosition;
        vec_initialGlassEuler = tr_glass.localEulerAngles;
        vec_initialPotSetupPos = tr_potSetup.localPosition;
        
        minSunlight = 0.1f;
        maxSunlight = 1f;
        defaultSunlight = 0.5f;
        // Cooking time is the inverse of sunlight: 0.5 gives 2 hours, and the slider range of 0.1
        // to 1 gives 10 down to 1 hour.
        estimatedTimeToCookInHours = (1f / defaultSunlight);
    }

    void CreateUI(){
        
        UIManager.AddTab(str_solarCooker);
        UIManager.AddSlider(str_solarCooker, str_sunlight, string.Empty, minSunlight, maxSunlight, defaultSunlight, 1, sprites_sunlight, str_sunlightIntensity);
        UIManager.AddWorldSpaceButton(str_solarCooker, str_start, tr_potTop, vec_startButtonOffset);            //2nd last paramter is Sprite[], currently left null
        UIManager.AddWorldSpaceButton(str_solarCooker, str_stop, tr_solarCooker, vec_stopButtonOffset);
        UIManager.AddTemperatureBubble(str_solarCooker, str_thermometer, 30f, 140f, 30f, tr_solarCooker, vec_thermometerOffset);
        
        UIManager.AddTab(str_working);

        parameterData = UIManager.GetParameterData();

        // Only Start is usable at first; OnStart swaps the two buttons.
        parameterData.worldSpaceButton[str_stop].Disable();
    }

    void SubscribeEvents(){
        
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParametersChange;
    }

    void UnsubscribeEvents(){
        
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParametersChange;
    }

    /// <summary>
    /// Tab 1 resets the simulation and tab 2 shows the sunrays; other tabs change nothing here.
    /// </summary>
    void OnTabChange(int _prev, int _next){
        
        if(_next == 1)
            ShowSimulation();
        else if(_next == 2)
            ShowSunrays();
    }

    void OnParametersChange(string _parameterName){
        
        if(_parameterName == str_sunlight)
            OnSunlightChange(parameterData.slider[str_sunlight].value);

        else if(_parameterName == str_start)
            OnStart();

        else if(_parameterName == str_stop)
            OnStop();
    }

    void ShowSimulation(){
        
        StopAllCoroutines();
        // Cancelling ShowCookedRice keeps a stopped or abandoned run from showing cooked rice
        // later.
        CancelInvoke("ShowCookedRice");
        CancelInvoke("PrepareForWorkingTab");

        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f);
        // ShowSunrays cancels this pending Reset, and this method cancels a pending
        // PrepareForWorkingTab, so only the last chosen tab gets set up.
        Invoke("Reset", 0.1f);
    }

    void ShowSunrays(){
        
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f);
        CancelInvoke("Reset");
        CancelInvoke("ShowCookedRice");

        Invoke("PrepareForWorkingTab", 0.1f);
    }

    void PrepareForWorkingTab(){
        
        UIManager.HideStopWatch();
        anim_popupMessage.gameObject.SetActive(false);
        parameterData.worldSpaceButton[str_start].Disable();
        parameterData.worldSpaceButton[str_stop].Disable();

        // The pot is set straight to its end position rather than animated, as if the placing
        // animation had finished.
        tr_potSetup.localPosition = vec_potSetupEndPosition;
        tr_potTop.localPosition = vec_potEndPosition;
        
        anim_popupMessage.gameObject.SetActive(false);

        scr_solarCookerWithPot.StopPotAnimation(placePotInside);
        scr_solarCookerWithPot.StopPotAnimation(placePotOutside);
        scr_solarCookerWithPot.ChangeRice(true, false);

        scr_sunrays.Reset();
        scr_sunrays.ShowSunraysAfterSeconds(0.7f);
    }

    void OnSunlightChange(float _sliderValue){
        
        parameterData.slider[str_sunlight].value = _sliderValue;
        // The slider minimum of 0.1 keeps this at most 10 and away from a division by zero.
        estimatedTimeToCookInHours = 1f / _sliderValue;
    }

    public void OnStart(){
        
        DisableSlider();
        parameterData.worldSpaceButton[str_start].Disable();
        parameterData.worldSpaceButton[str_stop].Enable();
        PlacePotInsideCooker();
    }

    public void OnStop(){
        
        ShowSimulation();
    }

    void PlacePotInsideCooker(){
        
        scr_solarCookerWithPot.PlayPotAnimation(placePotInside);
    }

    void PlacePotOutsideCooker(){
        
        scr_solarCookerWithPot.PlayPotAnimation(placePotOutside);
    }

    /// <summary>
    /// Runs once the pot is inside. Real seconds are five times the hours: at sunlight 0.5, the 2
    /// hours run for 10 s, after which ShowCookedRice fires.
    /// </summary>
    public void StartTimer(){

        float _totalTimeMultiplier = estimatedTimeToCookInHours * 5f;

        UIManager.ShowStopWatch(estimatedTimeToCookInHours, _totalTimeMultiplier);
        Invoke("ShowCookedRice", _totalTimeMultiplier);
        ChangeTemperature(_totalTimeMultiplier);
    }

    void ShowCookedRice(){
        
        scr_solarCookerWithPot.ChangeRice(false, true);
        anim_popupMessage.gameObject.SetActive(true);
        anim_popupMessage.Play();

        // When this animation ends, the pot calls back to show the proceed button.
        scr_solarCookerWithPot.PlayPotAnimation(placePotOutside);
        parameterData.worldSpaceButton[str_stop].Enable();
    }
    
    void ChangeTemperature(float _timeToCook){
        
        // With 10 s of cooking this passes 3.
        float _temperatureMultiplier = _timeToCook * 0.3f;

        parameterData.temperatureBubble[str_thermometer].ChangeTemperature(140f, _temperatureMultiplier, false);
    }

    void Reset(){

        CameraManager.isPanRequired = true;

        // Opens the orbit to a full turn both ways for free viewing.
        CameraManager.orbitAngle.x.minimum = - 360f;
        CameraManager.orbitAngle.x.maximum = 360f;

        UIManager.HideStopWatch();
        anim_popupMessage.gameObject.SetActive(false);
        parameterData.worldSpaceButton[str_start].Enable();
        parameterData.worldSpaceButton[str_stop].Disable(); 
        parameterData.temperatureBubble[str_thermometer].Reset();

        tr_potSetup.localPosition = vec_initialPotSetupPos;
        tr_potTop.localPosition = vec_initialPotPos;
        tr_glass.localEulerAngles = vec_initialGlassEuler;
       
        EnableSlider();
        scr_sunrays.Reset();
        scr_solarCookerWithPot.StopPotAnimation(placePotInside);
        scr_solarCookerWithPot.StopPotAnimation(placePotOutside);
        scr_solarCookerWithPot.ChangeRice(true, false);
    }

    void EnableSlider(){
        
        parameterData.slider[str_sunlight].interactable = true;
    }

    void DisableSlider(){
        
        parameterData.slider[str_sunlight].interactable = false;
    }

    public void ShowProceedButton(){
        
        UIManager.ShowProceedButton(true);
    }
}
