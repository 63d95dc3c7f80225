/*
 * Turns a single slider angle into an animated scene: the clamp holding a potted plant tilts to
 * that angle, then the plant stem and its roots bend over a duration that grows with the angle,
 * while the leaves wiggle and a stopwatch runs. Start fetches the scene references, builds the
 * one-tab UI, zeroes both bends and subscribes to UIManager parameter changes. After that, work is
 * driven by OnParameterChange. Each slider change stops any running coroutines and starts
 * RotateClamp and BendRootAndPlant, which share potRotationValue and read the current clamp
 * rotation and bend angles as their starting points.
 */
using System.Collections;
using System.Collections.Generic;
using PelmeLix;
using UnityEngine;

public class GARNOVO100706_Geotropism : MonoBehaviour
{
    private string[] tabs = { "tab1Name" };       //THE TABS IN THE UI - CLASSIFICATION OF PARAMETERS

    #region MEGABEND SCRIPT REFERENCE                                      //MEGABEND SCRIPT IS USED BECAUSE MEGATRIS IS BENDING THE ORIGINAL
    MegaBend megaBend_plant;                                               //BENDS THE PLANT STEM
    MegaBend megaBend_root;                                                //BENDS ALL THE ROOTS OF THE PLANT
    #endregion MEGABEND SCRIPT REFERENCE

    #region MASTER BEND REFERENCE
    public GameObject go_plant;                                            //USED TO BEND THE PLANT
    public GameObject go_root;                                             //USED TO BEND THE ROOTS OF THE PLANT
    #endregion MASTER BEND REFERENCE

    #region CLAMP ANGLE REFERENCE
    private Transform tr_clamp;                                       //USED TO ROTATE THE CLAMP IN ORDER TO SHOW THE GEOTROPISM
    #endregion CLAMP ANGLE REFERENCE

    #region REFERENCE TO INITIAL AND FINAL ANGLES - USED TO LERP THE EFFECT
    /// <summary>
    /// Initial values are re-read from the MegaBend components each time BendRootAndPlant starts,
    /// so a bend cut short by a new slider change continues from wherever it was stopped.
    /// </summary>
    private float initialRootAngle = 0f;                               //USED TO LERP THE ROOT ANGLE EFFECT DURING GEOTROPISM
    private float initialPlantAngle = 0f;                              //USED TO LERP THE PLANT ANGLE EFFECT DURING GEOTROPISM
    private float finalRootAngle = 0f;                                 //USED TO LERP THE ROOT ANGLE EFFECT DURING GEOTROPISM
    private float finalPlantAngle = 0f;                                //USED TO LERP THE PLANT ANGLE EFFECT DURING GEOTROPISM
    #endregion REFERENCE TO INITIAL AND FINAL ANGLES - USED TO LERP THE EFFECT

    #region MEGA WAVING REFERENCE - TO STOP PLANT FROM WIGGLING DURING START AND END                          
    /// <summary>
    /// Wiggle components on the main stem and on individual leaf stems. EnablePlantWiggling and
    /// DisablePlantWiggling switch their animate flags together, so the plant waves during a bend
    /// and stays still before and after it.
    /// </summary>
    private MegaWaving megawave_mainStem;
    private MegaWaving megawave_stem2;
    private MegaWaving megawave_stem7;
    private MegaWaving megawave_stem3;
    private MegaWaving megawave_stem6;
    private MegaWaving megawave_stem4;
    private MegaWaving megawave_stem5;
    private MegaWaving megawave_stem8;
    private MegaWaving megawave_stem9;
    private MegaWaving megawave_stem10;
    private MegaWaving megawave_leaf1;

    #endregion MEGA WAVING REFERENCE - TO STOP PLANT FROM WIGGLING DURING START AND END

    #region DEFAULT STUFF
    private ParameterData parameters;
    private int sourceSelectionId;
    /// <summary>
    /// Holds the slider reading in degrees when OnParameterChange sets it. BendRootAndPlant then
    /// overwrites it in place with that value divided by 9, so it is reloaded from the slider on
    /// every change.
    /// </summary>
    private float potRotationValue = 0f;
    /// <summary>
    /// Name of the rotation slider. It is used to create the slider, to look up its value in
    /// parameters.slider and to filter OnParameterChange, so all three uses must match.
    /// </summary>
    private string str_potRotateSlider = "rotateClamp";
    /// <summary>
    /// Start and target eulerAngles for RotateClamp. Only the x component of the target is changed
    /// per run, so the target's y and z keep the values captured in SetInitialParameters.
    /// </summary>
    private Vector3 vec3_initialClampAngle;
    private Vector3 vec3_finalClampAngle;
    Vector3 vec3_temp;
    Vector3 vec3_temp2;
    #endregion DEFAULT STUFF

    // Use this for initialization
    void Start()
    {
        // Order matters here. SetInitialParameters uses the MegaBend and clamp references fetched
        // by GetReferences, and OnParameterChange reads parameters, which CreateUI fills before
        // the event is subscribed.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // Removes the handler from the static UIManager event so it no longer calls into this
        // destroyed component.
        UnsubscribeEvents();
    }

    /// <summary>
    /// GameObject.Find takes absolute scene paths, so if an object is renamed or moved, Find
    /// returns null and the chained GetComponent throws. go_plant and go_root are public fields and
    /// must be assigned before Start runs. The clamp lookup uses transform.Find, which searches
    /// below this object instead.
    /// </summary>
    private void GetReferences()
    {
        #region REFERNCE FROM HIERARCHY
        //Wigglers references
        megawave_stem2 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach/leaf_1/stem2").GetComponent<MegaWaving>();
        megawave_stem7 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach2/leaf_6/stem7").GetComponent<MegaWaving>();
        megawave_stem3 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach3/leaf_2/stem3").GetComponent<MegaWaving>();
        megawave_stem6 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach4/leaf_5/stem6").GetComponent<MegaWaving>();
        megawave_stem4 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach5/leaf_3/stem4").GetComponent<MegaWaving>();
        megawave_stem5 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach6/leaf_4/stem5").GetComponent<MegaWaving>();
        megawave_stem8 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach7/leaf_7/stem8").GetComponent<MegaWaving>();
        megawave_stem10 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach9/leaf_9/stem10").GetComponent<MegaWaving>();
        megawave_leaf1 = GameObject.Find("Setup/Stand_Clamp/plant_with_pot_bottomless/stem1/polySurface1/leaves/Attach10/leaf_10/leaf 1").GetComponent<MegaWaving>();
        megaBend_plant = go_plant.GetComponent<MegaBend>();
        megaBend_root = go_root.GetComponent<MegaBend>();
        megawave_mainStem = go_plant.GetComponent<MegaWaving>();

        //Clamp
        tr_clamp = transform.Find("Setup/Stand_Clamp");
        #endregion REFERNCE FROM HIERARCHY
    }

    private void CreateUI()
    {
        UIManager.AddTab(tabs[0]);
        // The bend math in BendRootAndPlant divides this value by 9 and then by 10 minus the
        // result, so it is built around the 0 to 90 numbers passed here.
        UIManager.AddSlider(tabs[0], str_potRotateSlider, "degree", 0, 90, 0);

        // Keeps the shared parameter data so that OnParameterChange can later read the slider
        // value by name.
        parameters = UIManager.GetParameterData();
        // The delayed call is made by method name, so the string must stay in step with ShowTip.
        Invoke("ShowTip", 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// This method resets the bend angles of the plant and roots, stops the wiggling and stores the clamp angle.
    /// </summary>
    private void SetInitialParameters()
    {
        //Roots and Stem Angles
        megaBend_plant.angle = 0;
        initialPlantAngle = megaBend_plant.angle;
        megaBend_root.angle = 0;
        initialRootAngle = megaBend_root.angle;

        //Disable Plant Wiggling
        DisablePlantWiggling();

        //Clamp
        vec3_initialClampAngle = tr_clamp.eulerAngles;
        vec3_finalClampAngle = tr_clamp.eulerAngles;
    }

    /// <summary>
    /// This method subscribes to events
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// This method unsubscribes to the events
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// This method reads the pot rotation from the slider and starts the geotropism.
    /// </summary>
    /// <param name="_parameterName"></param>
    private void OnParameterChange(string _parameterName)
    {
        // Other parameter names are ignored. Tip 2 appears once the clamp rotation and the bend
        // have been started.
        if (_parameterName == str_potRotateSlider)
        {
            potRotationValue = parameters.slider[str_potRotateSlider].value;
            InitiateGeotropism();
            UIManager.ShowTip(2);
        }
    }

    /// <summary>
    /// This method initates the bendgin of plant and roots.
    /// </summary>
    private void InitiateGeotropism()
    {
        // Cancels any clamp rotation or bend still running, so a new slider value restarts both
        // animations from the current clamp rotation and bend angles instead of running two tweens
        // on the same values.
        StopAllCoroutines();

        //Hide the timer
        UIManager.HideStopWatch();
        // The order of these two starts matters. StartCoroutine runs RotateClamp up to its first
        // yield straight away, so RotateClamp copies potRotationValue in degrees into the clamp
        // target before BendRootAndPlant divides it by 9.
        StartCoroutine("RotateClamp");
        CameraManager.MoveCameraTo(Views.Right);
        CameraManager.ZoomCameraTo(8f);
        StartCoroutine("BendRootAndPlant");
    }

    /// <summary>
    /// This IEnumerator rotates the clamp to the value provided by the slider in the UI
    /// </summary>
    /// <returns></returns>
    IEnumerator RotateClamp()
    {
        // A linear one-second tween from the clamp's current rotation to the target x. For
        // example, with the slider at 60 and the clamp at 0, x reaches 30 after half a second.
        float _startTime = Time.time;
        float _endTime = 1f;
        vec3_initialClampAngle = tr_clamp.eulerAngles;
        vec3_finalClampAngle.x = potRotationValue;
        while (Time.time < _startTime + _endTime)
        {
            tr_clamp.eulerAngles = Vector3.Lerp(vec3_initialClampAngle, vec3_finalClampAngle, (((Time.time - _startTime) / _endTime)));
            yield return null;
        }
    }


    /// <summary>
    /// This IEnumerator bends the roots and plant
    /// </summary>
    /// <returns></returns>
    IEnumerator BendRootAndPlant()
    {
        // Maps the 0 to 90 degree slider range onto 0 to 10; for example, 45 degrees gives 5.
        potRotationValue = potRotationValue / 9;

        float _initialTime = Time.time;
        float _finalTime = 5f;
        // Duration in seconds. With p = the value above, t = p / (10 - p), and Mathf.Lerp clamps t
        // to 0..1. So p 0 gives 5 s, p 2 (18 degrees) gives t 0.25 and 8.75 s, and p 5 (45
        // degrees) gives t 1 and 20 s. Any angle above 45 degrees also gives 20 s; at p 10 the
        // float division yields infinity, which Lerp also clamps to 20 s.
        _finalTime = Mathf.Lerp(5,20, potRotationValue / (10 - potRotationValue));

        initialPlantAngle = megaBend_plant.angle;
        // The stem bends the opposite way to the roots and much further. For p 5 the stem target
        // is -225 and the root target 37.5; for p 10 they are -450 and 75.
        finalPlantAngle = -potRotationValue * 45;
        initialRootAngle = megaBend_root.angle;
        finalRootAngle = potRotationValue * 7.5f;

        // Passes one fifth of the duration as the hours value, which is 1 to 4 across the 5 to 20
        // s range, followed by the duration itself.
        ShowTimer(_finalTime/5, _finalTime);
        EnablePlantWiggling();
        // Stem and roots use the same normalised time, so both bends finish together once the
        // duration has passed.
        while (Time.time < _initialTime + _finalTime)
        {
            megaBend_plant.angle = Mathf.Lerp(initialPlantAngle, finalPlantAngle, (Time.time - _initialTime) / _finalTime);
            megaBend_root.angle = Mathf.Lerp(initialRootAngle, finalRootAngle, (Time.time - _initialTime) / _finalTime);
            yield return null;
        }
        // Wiggling stops as soon as the bend ends, while the stopwatch stays visible for one more
        // second.
        Invoke("DiasableStopWatch", 1f);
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
    /// Sets the animate flag on the wiggle components fetched in GetReferences.
    /// </summary>
    void EnablePlantWiggling()
    {
        megawave_mainStem.animate = true;
        megawave_stem2.animate = true;
        megawave_stem3.animate = true;
        megawave_stem4.animate = true;
        megawave_stem5.animate = true;
        megawave_stem6.animate = true;
        megawave_stem7.animate = true;
        megawave_stem8.animate = true;
        megawave_stem10.animate = true;
        megawave_leaf1.animate = true;
    }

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
        megawave_stem10.animate = false;
        megawave_leaf1.animate = false;
    }

    /// <summary>
    /// Compares the planned stem bend (final minus initial angle) against widening bands from ±2 up
    /// to ±405. Whichever band is reached, the stopwatch is shown with the given hours value and
    /// duration.
    /// </summary>
    void ShowTimer(float _hours, float _time)
    {
        if (finalPlantAngle - initialPlantAngle > -2f && finalPlantAngle - initialPlantAngle < 2f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -5f && finalPlantAngle - initialPlantAngle < 5f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -11f && finalPlantAngle - initialPlantAngle < 11f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -23f && finalPlantAngle - initialPlantAngle < 23f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -45f && finalPlantAngle - initialPlantAngle < 45f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -90f && finalPlantAngle - initialPlantAngle < 90f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -135f && finalPlantAngle - initialPlantAngle < 135f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -225f && finalPlantAngle - initialPlantAngle < 225f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -270f && finalPlantAngle - initialPlantAngle < 270f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -315f && finalPlantAngle - initialPlantAngle < 315f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else if (finalPlantAngle - initialPlantAngle > -360f && finalPlantAngle - initialPlantAngle < 360f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
        else if (finalPlantAngle - initialPlantAngle > -405f && finalPlantAngle - initialPlantAngle < 405f)
        {
            UIManager.ShowStopWatch(_hours, _time);
        }

        else
        {
            UIManager.ShowStopWatch(_hours, _time);
        }
    }
}
