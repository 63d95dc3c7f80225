/*
 * Shows one of four limb skeletons chosen from a UI toggle group, each with its own camera pair
 * and orbit-radius range. Start finds the transforms, builds a single tab holding the toggle
 * group, and subscribes to parameter changes. Every parameter change reads the selected index,
 * hides all four models, enables one, snaps the camera with zero duration, and 0.1 s later sets
 * the orbit-radius limits.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100903_HomologousOrgans : MonoBehaviour
{
    #region Private Variables-Transforms
    Transform tr_cameraLocation;
    Transform tr_cameraTarget;

    Transform tr_cameraLocation2;
    Transform tr_cameraTarget2;

    Transform tr_cameraLocation3;
    Transform tr_cameraTarget3;

    Transform tr_cameraLocation4;
    Transform tr_cameraTarget4;

    //Fossils
    Transform tr_birdWing;
    Transform tr_humanhand;
    Transform tr_frogLimb;
    Transform tr_lizardLimb;
    #endregion Private Variables-Transforms


    #region Private Variables-Others
    // Keys for UI Elements
    string str_homologousOrgans = " ";
    /// <summary>
    /// List order fixes the toggle indices 0 to 3 that OnParameterChange branches on.
    /// </summary>
    List<string> str_differentHomologousOrgans = new List<string> { "humanHand", "birdWing", "frogHand", "lizardHand" };
    int toggleSelected;

    ParameterData parameters;

    // Tab
    string tab = "tab1Name"; 
    #endregion Private Variables-Others


    #region MonoBehaviour Functions
    // Use this for initialization
    void Start()
    {
        // References are found before subscribing, so a parameter change never reaches null
        // transforms.
        GetReferences();
        CreateUI();
        SubscribeEvents();
    }
    #endregion MonoBehaviour Functions


    #region Called in Start
    void GetReferences()
    {
        // Transforms
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");

        tr_cameraLocation2 = transform.Find("CameraSetup/CameraLocation2");
        tr_cameraTarget2 = transform.Find("CameraSetup/CameraTarget2");

        tr_cameraLocation3 = transform.Find("CameraSetup/CameraLocation3");
        tr_cameraTarget3 = transform.Find("CameraSetup/CameraTarget3");

        tr_cameraLocation4 = transform.Find("CameraSetup/CameraLocation4");
        tr_cameraTarget4 = transform.Find("CameraSetup/CameraTarget4");


        tr_humanhand = transform.Find("Setup/Human_hand_Skeleton");
        tr_birdWing = transform.Find("Setup/Bird_Wing_Skeleton");
        tr_frogLimb = transform.Find("Setup/Frog_hand");
        tr_lizardLimb = transform.Find("Setup/Lizard_Hand_Skeleton");

    }
    #endregion Called in Start

    #region Called in OnDestroy
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion Called in OnDestroy


    #region UI
    void CreateUI()
    {
        // Add Tab
        UIManager.AddTab(tab);

        // Add toggles
        UIManager.AddToggleGroup(tab, str_homologousOrgans, str_differentHomologousOrgans);

        // Get Parameters
        parameters = UIManager.GetParameterData();

        // Show tip after a delay of 0.1f
        Invoke("ShowTip", 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip();
    }
    #endregion UI

    #region Event Handelers
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;

    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;

    }

    void OnParameterChange(string _parameter)
    {

        // Reads the toggle group under the same key passed to AddToggleGroup, whichever parameter
        // actually changed.
        toggleSelected = parameters.toggleGroup[str_homologousOrgans].selected;

        // Show images according to the selected toggle
        if (toggleSelected == 0)
        {
            DisableAllFossils();
            DisplayHumanHandFossil();

            // A duration of 0 snaps the camera, which is why the orbit change needs only the short
            // 0.1 s delay.
            CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0f, false);

            // Each model gets its own radius range, from 0.6–1 here down to 0.04–0.06 for the
            // lizard.
            StartCoroutine(ChangeCameraOrbitRadius(.6f, 1));
        }

        else if (toggleSelected == 1)
        {
            DisableAllFossils();
            DisplayBirdWing();

            CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 0f, false);

            StartCoroutine(ChangeCameraOrbitRadius(.3f, .5f));
        }

        else if (toggleSelected == 2)
        {
            DisableAllFossils();
            DisplayFrogLimb();

            CameraManager.ChangeCameraTarget(tr_cameraLocation3, tr_cameraTarget3, 0f, false);

            StartCoroutine(ChangeCameraOrbitRadius(.1f, .16f));
        }

        else
        {
            // Any index other than 0, 1 or 2 falls through to the lizard.
            DisableAllFossils();
            DisplayLizardLimb();

            CameraManager.ChangeCameraTarget(tr_cameraLocation4, tr_cameraTarget4, 0f, false);

            StartCoroutine(ChangeCameraOrbitRadius(.04f, .06f));
        }
    }

    // Coroutine. Called to delay the orbit radius change because we need to wait for camera target change first.
    System.Collections.IEnumerator ChangeCameraOrbitRadius(float _min, float _max)
    {
        // Earlier coroutines are not stopped. Each waits the same 0.1 s, so the most recent
        // selection's limits are applied last.
        yield return new WaitForSeconds(.1f);

        CameraManager.orbitRadius.maximum = _max;
        CameraManager.orbitRadius.minimum = _min;
    }
    #endregion Event Handelers

    #region Showing Fossils Logic
    /// <summary>
    /// Clears all four before one is enabled, so exactly one model is visible after each change.
    /// </summary>
    void DisableAllFossils()
    {
        tr_humanhand.gameObject.SetActive(false);
        tr_birdWing.gameObject.SetActive(false);
        tr_frogLimb.gameObject.SetActive(false);
        tr_lizardLimb.gameObject.SetActive(false);
    }

    void DisplayHumanHandFossil()
    {
        tr_humanhand.gameObject.SetActive(true);
    }

    void DisplayBirdWing()
    {
        tr_birdWing.gameObject.SetActive(true);
    }

    void DisplayFrogLimb()
    {
        tr_frogLimb.gameObject.SetActive(true);
    }

    void DisplayLizardLimb()
    {
        tr_lizardLimb.gameObject.SetActive(true);
    }
    #endregion Showing Fossils Logic
}
