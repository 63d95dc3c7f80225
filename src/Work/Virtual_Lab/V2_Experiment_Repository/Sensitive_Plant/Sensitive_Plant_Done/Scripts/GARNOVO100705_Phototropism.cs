/*
 * Runs a light-direction lesson in which one slider picks where the light sits. Each slider change
 * moves the camera, places the sun light at the matching spot, and bends the plant's MegaBend
 * toward the light over a computed time while a stopwatch is shown. Start resolves scene objects,
 * builds the UI, zeroes the bend and stops the wiggle, then subscribes OnParameterChange;
 * OnDestroy removes that subscription. InitiatePhototropism drives each change, and
 * MovePlantTowardsLight switches the MegaWaving wiggle on for the length of a bend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using TMPro;
using DG.Tweening;

public class GARNOVO100705_Phototropism : MonoBehaviour
{
    /// <summary>
    /// Only index 0 of the MegaBend components found on go_plant is driven.
    /// </summary>
    MegaBend[] megaBend_plant;
    MegaWave megawave_mainStem;
    MegaWaving megawave_stem2;
    MegaWaving megawave_stem7;
    MegaWaving megawave_stem3;
    MegaWaving megawave_stem6;
    MegaWaving megawave_stem4;
    MegaWaving megawave_stem5;
    MegaWaving megawave_stem8;
    MegaWaving megawave_stem9;
    MegaWaving megawave_stem10;
    MegaWaving megawave_leaf1;

    string str_time;

    Transform tr_cameraLocation;
    Transform tr_cameraTarget;
    Transform tr_moveSunLight;
    public ParticleSystem ps_sunlight;

    string[] tabs = new string[] { "tab1Name" };

    string str_sourceLightSlider = "SourceLight";

    List<string> ls_sourceSupply = new List<string>
    {
        "Left",
        "Center",
        "Right"
    };

    ParameterData parameters;

    /// <summary>
    /// Both come from the same slider value: sourceSelectionId sets the plant's bend and sourceId
    /// places the light.
    /// </summary>
    int sourceSelectionId;
    int sourceId;

    public GameObject go_plant;
    public GameObject go_stem;

    float initialPlantAngle;
    float temp;
    float finalPlantAngle;
    /// <summary>
    /// Bend duration in seconds, recomputed on each slider change and also read by the loop in
    /// MovePlantTowardsLight.
    /// </summary>
    float overTime = 5f;
    float finalTime;

    Vector3 vec3_plantSize;

    Vector3 vec3_initialSunLightAngle;
    Vector3 vec3_finalSunLightAngle;
    Vector3 vec3_temp2;
    Vector3 vec3_temp3;
    Vector3 vec3_initialSunLightPosition;
    Vector3 vec3_finalSunLightPosition;


    IEnumerator ienum_displayTimer;

    // Start is called before the first frame update
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Initializes all objects
    /// </summary>
    void GetReferences()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
        tr_moveSunLight = transform.Find("Setup/SunLight");

        // These absolute scene paths must match the hierarchy; if an object is renamed, Find
        // returns null and the GetComponent call throws.
        megawave_stem2 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach/leaf_1/stem2").GetComponent<MegaWaving>();
        megawave_stem7 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach2/leaf_6/stem7").GetComponent<MegaWaving>();
        megawave_stem3 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach3/leaf_2/stem3").GetComponent<MegaWaving>();
        megawave_stem6 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach4/leaf_5/stem6").GetComponent<MegaWaving>();
        megawave_stem4 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach5/leaf_3/stem4").GetComponent<MegaWaving>();
        megawave_stem5 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach6/leaf_4/stem5").GetComponent<MegaWaving>();
        megawave_stem8 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach7/leaf_7/stem8").GetComponent<MegaWaving>();
        megawave_stem9 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach8/leaf_8/stem9").GetComponent<MegaWaving>();
        megawave_stem10 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach9/leaf_9/stem10").GetComponent<MegaWaving>();
        megawave_leaf1 = GameObject.Find("Setup/Plant_With_Pot/stem1/polySurface1/leaves/Attach10/leaf_10/leaf 1").GetComponent<MegaWaving>();

        megaBend_plant = go_plant.GetComponents<MegaBend>();
        megawave_mainStem = go_plant.GetComponent<MegaWave>();
    }

    /// <summary>
    /// Creates all UI
    /// </summary>
    void CreateUI()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIManager.AddTab(tabs[i]);
        }

        parameters = UIManager.GetParameterData();

        // The slider runs from 0 to 10 and starts at 5, with Left, Center and Right labels; 5 maps
        // to a bend angle of 0 in InitiatePhototropism.
        UIManager.AddSlider(tabs[0], str_sourceLightSlider, string.Empty, 0f, 10f, 5f, 0, null, ls_sourceSupply);

        ps_sunlight.Play();

        // The tip is invoked by name after 0.1 s, so renaming ShowTip breaks the call.
        Invoke("ShowTip", 0.1f);
    }

    /// <summary>
    /// Shows the first tooltip
    /// </summary>
    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Called when slider value is changed
    /// </summary>
    void OnParameterChange(string _parameterName)
    {
        // Only the light slider reacts; other parameter names are ignored.
        if (_parameterName == str_sourceLightSlider)
        {
            CameraManager.MoveCameraTo(Views.Perspective);
            InitiatePhototropism();
            UIManager.ShowTip(2);
        }
    }

    /// <summary>
    /// Sets all initial parameters
    /// </summary>
    void SetInitialParameters()
    {
        // The bend starts at 0 and the wiggle stays off until the first slider change.
        megaBend_plant[0].angle = 0f;
        initialPlantAngle = megaBend_plant[0].angle;

        DisablePlantWiggling();

        vec3_initialSunLightPosition = tr_moveSunLight.position;
        // The final position and angle start as copies of the current ones, so MoveSunLightSource
        // only has to change x and z.
        vec3_finalSunLightPosition = vec3_initialSunLightPosition;
        vec3_initialSunLightAngle = tr_moveSunLight.eulerAngles;
        vec3_finalSunLightAngle = tr_moveSunLight.eulerAngles;
    }

    /// <summary>
    /// Subscribes to all events
    /// </summary>
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// Unsubscribes/Remove all events bindings
    /// </summary>
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Initiates the phototropism effect
    /// </summary>
    void InitiatePhototropism()
    {
        // The cast drops any fractional slider value.
        sourceSelectionId = (int)parameters.slider[str_sourceLightSlider].value;

        // Cancels a bend still in progress, so the next one starts from the angle the plant had
        // reached, which is read just below.
        StopAllCoroutines();

        UIManager.HideStopWatch();

        // Started by a name string, so the method must keep the name MoveSunLightSource.
        StartCoroutine("MoveSunLightSource");
        initialPlantAngle = megaBend_plant[0].angle;

        // Slider 0 gives 300, 5 gives 0 and 10 gives -300, with a step of 60.
        finalPlantAngle = (300 - (60 * sourceSelectionId));

        if (initialPlantAngle - finalPlantAngle > 150 || initialPlantAngle - finalPlantAngle < -150)
        {
            overTime = 10;
        }
        else
        {
            overTime = 5;
        }

        // From here on, the duration is whatever Utilities.GetLinearValue returns for the absolute
        // angle change, called with range arguments 0 to 600 and 0 to 20.
        overTime = Utilities.GetLinearValue(0f, 600f, 0f, 20f, Mathf.Abs(finalPlantAngle - initialPlantAngle));

        // The stopwatch receives 2.4 times the duration as its first argument: a 10 s bend passes
        // 24 and 10.
        TimeLapsedToBendPlant(overTime * 2.4f, overTime);
        StartCoroutine(MovePlantTowardsLight(initialPlantAngle, finalPlantAngle, overTime));
    }

    /// <summary>
    /// Moves the sunlight source
    /// </summary>
    IEnumerator MoveSunLightSource()
    {
        sourceId = (int)parameters.slider[str_sourceLightSlider].value;

        float initialTime = Time.time;
        finalTime = 2f;
        vec3_initialSunLightPosition = tr_moveSunLight.position;
        vec3_initialSunLightAngle = tr_moveSunLight.eulerAngles;


        // Slider 0 puts the light at x -5 with z rotation 90; slider 10 puts it at x 5 with z
        // rotation 0.
        vec3_finalSunLightPosition.x = sourceId - 5;
        vec3_finalSunLightAngle.z = 90 - (9 * sourceId);

        // Lerp with t = 1 returns the target, so the light jumps there in one frame and the
        // coroutine ends after a single yield.
        tr_moveSunLight.position = Vector3.Lerp(vec3_initialSunLightPosition, vec3_finalSunLightPosition, 1f);
        tr_moveSunLight.eulerAngles = Vector3.Lerp(vec3_initialSunLightAngle, vec3_finalSunLightAngle, 1f);
        yield return null;
    }

    /// <summary>
    /// Waits for certain time during which the plant will bend towards the sunlight source 
    /// </summary>
    IEnumerator MovePlantTowardsLight(float _fromAngle, float _toAngle, float _overTime)
    {
        float _startTime = Time.time;

        EnablePlantWiggling();
        // Loops for overTime seconds while Mathf.Lerp clamps the fraction; the wiggle is switched
        // off only when the loop completes, not when StopAllCoroutines cancels it, and the next
        // bend turns it on again.
        while (Time.time < _startTime + overTime)
        {
            megaBend_plant[0].angle = Mathf.Lerp(_fromAngle, _toAngle, (Time.time - _startTime) / _overTime);

            yield return null;
        }

        DisablePlantWiggling();
    }

    /// <summary>
    /// Disables the utility UI
    /// </summary>
    void DiasableStopWatch()
    {
        UIManager.HideStopWatch();
    }

    /// <summary>
    /// Allows plant to wiggle 
    /// </summary>
    void EnablePlantWiggling()
    {
        // Turns on the main stem's MegaWave and all ten MegaWaving parts; DisablePlantWiggling
        // switches the same set off.
        megawave_mainStem.animate = true;
        megawave_stem2.animate = true;
        megawave_stem3.animate = true;
        megawave_stem4.animate = true;
        megawave_stem5.animate = true;
        megawave_stem6.animate = true;
        megawave_stem7.animate = true;
        megawave_stem8.animate = true;
        megawave_stem9.animate = true;
        megawave_stem10.animate = true;
        megawave_leaf1.animate = true;
    }

    /// <summary>
    /// Disables plant wiggling
    /// </summary>
    void DisablePlantWiggling()
    {
        megawave_mainStem.animate = false;
        megawave_stem2.animate = false;
        megawave_stem3.animate = false;
        megawave_stem4.animate = false;
        megawave_stem5.animate = false;
        megawave_stem6.animate = false;
        megawave_stem7.animate = false;
        megawave_stem8.animate = false;
        megawave_stem9.animate = false;
        megawave_stem10.animate = false;
        megawave_leaf1.animate = false;
    }

    /// <summary>
    /// Shows the utility UI for some time so as to allow plant to bend
    /// </summary>
    void TimeLapsedToBendPlant(float _hours, float _time)
    {
        if (ienum_displayTimer != null)
        {
            StopCoroutine(ienum_displayTimer);
        }

        // Every band of the angle change passes the same two received arguments on to
        // ShowStopWatch.
        if (finalPlantAngle - initialPlantAngle < 61 && finalPlantAngle - initialPlantAngle > -61)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 121 && finalPlantAngle - initialPlantAngle > -121)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 181 && finalPlantAngle - initialPlantAngle > -181)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 241 && finalPlantAngle - initialPlantAngle > -241)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 301 && finalPlantAngle - initialPlantAngle > -301)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 361 && finalPlantAngle - initialPlantAngle > -361)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 421 && finalPlantAngle - initialPlantAngle > -421)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 481 && finalPlantAngle - initialPlantAngle > -481)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle < 541 && finalPlantAngle - initialPlantAngle > -541)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
    }

    /// <summary>
    /// Grows the plant while the sunlight is on
    /// </summary>
    void IncreasePlantSize()
    {
        vec3_temp2 = new Vector3(0.0002f, 0.0002f, 0.0002f);
        vec3_temp3 = new Vector3(1f, 1f, 1f);
        vec3_plantSize = new Vector3(0f, 0.0001f, 0f);

        // While the sunlight particles play, each call adds 0.0002 to every scale axis and raises
        // the stem by 0.0001, until the squared scale magnitude reaches 3, that of (1,1,1).
        if (ps_sunlight.isPlaying)
        {
            if (go_stem.transform.localScale.sqrMagnitude < vec3_temp3.sqrMagnitude)
            {
                go_stem.transform.localScale += vec3_temp2;
                go_stem.transform.position += vec3_plantSize;
            }
        }
    }
}
