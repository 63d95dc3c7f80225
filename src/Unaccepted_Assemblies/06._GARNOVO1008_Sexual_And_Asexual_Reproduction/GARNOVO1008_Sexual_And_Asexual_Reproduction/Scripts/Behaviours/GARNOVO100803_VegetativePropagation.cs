using UnityEngine;
using PelmeLix;

/// <summary>
/// Two tabs. In the potato tab the user waters two cottons, places the potatoes and watches the
/// buds grow, with a reset afterwards. The bryophyllum tab only switches objects and the camera.
/// </summary>
public class GARNOVO100803_VegetativePropagation : MonoBehaviour
{
    #region Public Variables
    [Header("Camera")]
    [SerializeField]
    Transform[] tr_cameraTargets;
    [SerializeField]
    Transform[] tr_cameraLocations;
    [SerializeField]
    Transform tr_cameraLocationForZoomInTab1;

    [Header("Potatoes")]
    [SerializeField]
    Transform tr_potatoSetup;

    [Header("Trough cottons")]
    [SerializeField]
    MeshRenderer[] mr_cottons;
    [SerializeField]
    Color col_wetCotton;

    [Header("Reagent bottle")]
    [SerializeField]
    LiquidVolumeAnimator liquid_reagentBottle;

    [Header("Dropper")]
    [SerializeField]
    Transform tr_dropper;

    [Header("Tab game objects")]
    [SerializeField]
    GameObject[] go_tabs;
    #endregion Public Variables

    #region Private Variables
    ParameterData parameterData;

    // Potato animation
    Animation anim_placePotatoes;

    // Potatoes
    Transform[] tr_potatoes;                // 2 potatoes
    /// <summary>
    /// Captured once in GetReferences as local values; ResetTab1 restores the potatoes to them.
    /// </summary>
    Vector3[] vec_initialPositionsOfPotatoes; // Will be used to the reset position of the potatoes
    Quaternion[] qt_initialRotationsOfPotatoes; // Will be used to the reset rotation of the potatoes

    // Potato 1 buds
    Transform[] tr_potato1Buds;     // 5 buds
    Vector3[] vec_initialScalesOfPotato1Buds;
    /// <summary>
    /// Stays null until potatoes are placed for the first time; StopCoroutines checks for that.
    /// </summary>
    Coroutine[] cr_scaleBuds;    // Used to change the scale of the petato buds

    // Cotton in the troughs
    Color col_initialCotton;    // Used to store the initial color of cotton
    Coroutine cr_changeMaterialColorOfCotton;   // Coroutine that changes cotton color to wet cotton

    // Reagent bottle
    float initialLiquidLevelInReagentBottle;    // Used to store the initial liquid level of the bottle
    Coroutine cr_changeLiquidLevelOfReagentBottle;  // Coroutine that changes the reagent bottle liquid level

    // Dropper
    Animation anim_dropWater;
    Vector3 vec_initialPositionOfDropper;   // Used to store the initial position of dropped

    LiquidVolumeAnimator liquid_dropper;      // Dropped liquid
    ParticleSystem ps_waterDrop; // Drops shown when dropper drops water on the cotton

    Coroutine cr_changeLiquidLevelOfDropper; // COroutine that changes dropper liquid level

    // Tabs
    short currentTab;

    // Others
    string str_potato = "potato";
    string str_dropWater = "dropWater";
    string str_placePotatoes = "placePotatoes";

    string str_reset = "reset";
    string str_bryophyllum = "bryophyllum";
    string str_placePotatoesAnimationaName = "GARNOVO100803_PlacePotatoes";
    string str_dropWaterAnimationName = "GARNOVO100803_DropWater";

    /// <summary>
    /// Must not exceed the child count of tr_potatoSetup, because GetChild throws for an index out
    /// of range.
    /// </summary>
    int numberOfPotatoes = 2;
    int numberOfPotato1Buds = 5;
    #endregion Private Variables

    #region MonoBehaviour Functions


    // Use this for initialization
    void Start()
    {
        // SetInitialParameters hides buttons through parameterData, so it must run after CreateUI.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }    
    #endregion MonoBehaviour Functions

    #region Called in Start
    void GetReferences()
    {
        // Animation
        anim_placePotatoes = tr_potatoSetup.GetComponent<Animation>();

        // Potatoes
        tr_potatoes = new Transform[numberOfPotatoes];
        vec_initialPositionsOfPotatoes = new Vector3[numberOfPotatoes];
        qt_initialRotationsOfPotatoes = new Quaternion[numberOfPotatoes];

        for (int _index = 0; _index < numberOfPotatoes; _index++)
        {
            // The first two children of the setup are taken as the potatoes, in order. The buds
            // are the first five children of potato 0.
            tr_potatoes[_index] = tr_potatoSetup.GetChild(_index);
            vec_initialPositionsOfPotatoes[_index] = tr_potatoes[_index].localPosition;
            qt_initialRotationsOfPotatoes[_index] = tr_potatoes[_index].localRotation;
        }

        // Potato 1 buds
        tr_potato1Buds = new Transform[numberOfPotato1Buds];
        vec_initialScalesOfPotato1Buds = new Vector3[numberOfPotato1Buds];

        for (int _index = 0; _index < numberOfPotato1Buds; _index++)
        {
            tr_potato1Buds[_index] = tr_potatoes[0].GetChild(_index);
            vec_initialScalesOfPotato1Buds[_index] = tr_potato1Buds[_index].localScale;
        }

        // Cotton in the troughs
        col_initialCotton = mr_cottons[0].material.color;

        // Reagent bottle
        initialLiquidLevelInReagentBottle = liquid_reagentBottle.level;

        // Dropper
        anim_dropWater = tr_dropper.GetComponent<Animation>();

        // A world position, not a local one; ResetTab1 restores it the same way.
        vec_initialPositionOfDropper = tr_dropper.position;

        // Depends on child order: child 2 holds the liquid and child 3 the drop particles.
        // Reordering the dropper's children breaks both lookups.
        liquid_dropper = tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
        ps_waterDrop = tr_dropper.GetChild(3).GetComponent<ParticleSystem>();
    }
    #endregion Called in Start

    #region UI
    void CreateUI()
    {
        // Add Tab for the Tab1 - Vegetative Propagation
        UIManager.AddTab(str_potato);

        // Add World Space Buttons to show in the Tab1
        UIManager.AddWorldSpaceButton(str_potato, str_dropWater, tr_dropper, new Vector3(0, .75f, 0));
        UIManager.AddWorldSpaceButton(str_potato, str_placePotatoes, tr_potatoSetup, new Vector3(0, 1f, 0));
        UIManager.AddWorldSpaceButton(str_potato, str_reset, tr_potatoSetup, new Vector3(0, .6f, 0));

        // Add Tab for the Tab2 Bryophyllum
        UIManager.AddTab(str_bryophyllum);

        // Get access to other UI elements like world space buttons
        parameterData = UIManager.GetParameterData();
    }
    #endregion UI

    #region Scene and Parameter flow
    // Set any initial parameters, camera, etc
    void SetInitialParameters()
    {
        // Only the drop-water button starts visible. The sequence is drop water, then place
        // potatoes, then reset.
        HideButton(str_placePotatoes);
        HideButton(str_reset);

        SwitchTabGameObjects();
    }

    /// <summary>
    /// go_tabs is read for indices 0 and 1 only: 1 - currentTab flips 0 to 1 and 1 to 0.
    /// </summary>
    void SwitchTabGameObjects()
    {
        // Make the game object related to current scene visible
        go_tabs[currentTab].SetActive(true);

        // Hide the non related game objects
        go_tabs[1 - currentTab].SetActive(false);
    }
    #endregion Scene and Parameter flow


    #region Event Subscription
    void SubscribeEvents()
    {
        // Event that handles tab change
        UIManager.OnTabChange += OnTabChange;

        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;

        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion Event Subscription


    #region Event Handelers
    /// <summary>
    /// Tabs arrive numbered from 1. Tab 3 would give index 2, making 1 - currentTab equal -1 in
    /// SwitchTabGameObjects, so it is ignored.
    /// </summary>
    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Don't execute this for tab3
        if (_currentTab == 3)
            return;

        // Stop all the coroutines
        StopCoroutines();

        // Set the current tab and maintain -1 because tab indexes are starting from 0
        currentTab = (short)(_currentTab - 1);

        Reset();
    }

    void StopCoroutines()
    {
        // InvokeRepeating is not a coroutine, so StopAllCoroutines leaves DecrementLevelInDropper
        // running; CancelInvoke below is still needed.
        StopAllCoroutines();
        CancelInvoke("DecrementLevelInDropper");
        Utilities.CancelExecution(cr_changeLiquidLevelOfReagentBottle);
        Utilities.CancelExecution(cr_changeLiquidLevelOfDropper);
        Utilities.CancelExecution(cr_changeMaterialColorOfCotton);

        // Null before the first PlacePotatoes.
        if (cr_scaleBuds == null)
            return;

        for (int _index = 0, _length = cr_scaleBuds.Length; _index < _length; _index++)
        {
            Utilities.CancelExecution(cr_scaleBuds[_index]);
        }
    }

    void Reset()
    {
        // Reset all the variables in the current tab
        if (currentTab == 0)
            ResetTab1();

        // Switch the related game objects
        SwitchTabGameObjects();

        // Hide the stop watch
        UIManager.HideStopWatch();

        // tr_cameraLocations and tr_cameraTargets are indexed by tab and need at least two
        // entries.
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab], tr_cameraTargets[currentTab], 1f, false);

        // Set 1.1 s later so it follows the 1 s camera move. It is invoked by name.
        Invoke("SetCameraOrbitRadius", 1.1f);
    }

    void ResetTab1()
    {
        // Stop the playing animation to place potatoes
        anim_placePotatoes.Stop();

        // Set the potatoes in their position and rotation
        for (int _index = 0; _index < numberOfPotatoes; _index++)
        {
            tr_potatoes[_index].localPosition = vec_initialPositionsOfPotatoes[_index];
            tr_potatoes[_index].localRotation = qt_initialRotationsOfPotatoes[_index];
        }

        // Set buds to the initial sale
        for (int _index = 0; _index < numberOfPotato1Buds; _index++)
        {
            tr_potato1Buds[_index].localScale = vec_initialScalesOfPotato1Buds[_index];
        }

        // Set the cotton to initial color
        mr_cottons[0].material.color = col_initialCotton;
        // Both cottons go back to the colour read from cotton 0, so both are expected to start
        // with the same colour.
        mr_cottons[1].material.color = col_initialCotton;

        // Set the reagent bottle to initial level
        liquid_reagentBottle.level = initialLiquidLevelInReagentBottle;

        // Set dropper to initial position
        tr_dropper.position = vec_initialPositionOfDropper;

        // Set dropper dropping liquid to initial level
        liquid_dropper.level = 0;

        // Activate the drop water button
        ShowButton(str_dropWater);

        // Hide the button to place potatoes
        HideButton(str_placePotatoes);

        // Hide the reset button
        HideButton(str_reset);
    }

    void SetCameraOrbitRadius()
    {
        // for tab1, zoom in
        if (currentTab == 0)
        {
            CameraManager.SetCameraOrbitRadius(2, 7, 4.765f);
        }
        else
        {
            CameraManager.SetCameraOrbitRadius(1, 10, 6.833f);
        }
    }
    #endregion Event  Handelers

    #region UI Button Actions
    void OnParameterChange(string _parameter)
    {
        // A separate if, but the three keys differ, so at most one action runs per call.
        if (_parameter == str_dropWater)
            OnDropWater();

        if(_parameter == str_placePotatoes)
        {
            OnPlacePotatoes();
        }
        else if(_parameter == str_reset)
        {
            OnReset();
        }
    }

    // CAlled when user drops water on the cotton
    void OnDropWater()
    {
        HideButton(str_dropWater);
        // Started by name so its string-based start matches the other DropWater call. Passing true
        // shows the place-potatoes button at the end. Each run lowers the reagent bottle by 0.1,
        // and a full experiment waters twice, for 0.2 in all.
        StartCoroutine("DropWater", true);
    }

    // Coroutine. Wait for the animtion to drop water
    System.Collections.IEnumerator DropWater(bool _shouldShowPlacePotatoesButton)
    {
        // Change the reagent bottle level
        cr_changeLiquidLevelOfReagentBottle = Utilities.ChangeLiquidLevel(liquid_reagentBottle, liquid_reagentBottle.level - 0.1f);

        // Change the dropper liquid level
        yield return cr_changeLiquidLevelOfDropper = Utilities.ChangeLiquidLevel(liquid_dropper, 0.6f, 0.5f);


        // Play the drop water animation
        Utilities.PlayAnimation(anim_dropWater, str_dropWaterAnimationName, 1f);

        // Wait for the dropper to arrive on top of cotton
        yield return new WaitForSeconds(0.836f);

        // Pause the animation
        Utilities.PauseAnimation(anim_dropWater, str_dropWaterAnimationName);

        // Decrement the liquid level in the dropper regularly
        InvokeRepeating("DecrementLevelInDropper", 0, 0.5f);

        // Change the color of cotton to wet cotton
        cr_changeMaterialColorOfCotton = Utilities.ChangeMaterialColor(mr_cottons[0].material, col_wetCotton, 1.4f);

        // Wait for the color change
        yield return new WaitForSeconds(1.4f);

        // Stop decrementing the level of liquid in the dropper
        CancelInvoke("DecrementLevelInDropper");

        // Resume the animation to move on to the second cotton
        Utilities.ResumeAnimation(anim_dropWater, str_dropWaterAnimationName, 1f);



        // The resumed clip travels for 0.5 s to the second cotton. These waits are tied to the
        // clip's timing: 0.836 s to reach the first cotton.
        yield return new WaitForSeconds(0.5f);

        // Pause the animation
        Utilities.PauseAnimation(anim_dropWater, str_dropWaterAnimationName);

        // Decrement the liquid level in the dropper regularly
        InvokeRepeating("DecrementLevelInDropper", 0, 0.5f);

        // Change the color of cotton to wet cotton
        cr_changeMaterialColorOfCotton = Utilities.ChangeMaterialColor(mr_cottons[1].material, col_wetCotton, 1.4f);

        // Wait for the color change
        yield return new WaitForSeconds(1.4f);

        // Stop decrementing the level of liquid in the dropper
        CancelInvoke("DecrementLevelInDropper");

        // Resume the animation to go back to the original location
        Utilities.ResumeAnimation(anim_dropWater, str_dropWaterAnimationName, 1f);


        // False for the second watering from PlacePotatoes, so the button does not come back
        // mid-experiment.
        if (_shouldShowPlacePotatoesButton)
            // Show the Place Potato Button once water is dropped
            ShowButton(str_placePotatoes);
    }

    // Called repeatedly while the dropper drops water on the cotton
    void DecrementLevelInDropper()
    {
        // Fires at 0, 0.5 and 1.0 s of each 1.4 s wait, three times per cotton, for 0.3 per
        // cotton. Two cottons use 0.6 in all.
        liquid_dropper.level -= 0.1f;
        ps_waterDrop.Play();
    }

    void OnPlacePotatoes()
    {
        // Hide the Place Potato button
        HideButton(str_placePotatoes);
        StartCoroutine(PlacePotatoes());
    }

    // Coroutine. Wait for the place petato animation to play and start showing buds
    System.Collections.IEnumerator PlacePotatoes()
    {
        // play the place petato animation
        Utilities.PlayAnimation(anim_placePotatoes, str_placePotatoesAnimationaName, 1f);

        // Waits the whole place-potatoes clip before moving the camera.
        yield return new WaitForSeconds(anim_placePotatoes.GetAnimationLength(str_placePotatoesAnimationaName));

        // Adjust the camera to focus on potatoes
        CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomInTab1, tr_cameraTargets[currentTab], 1f, false, false);

        // Define the time for the buds to grow
        float _timeForBudsToGrowInHours = 24 * 21;
        // 30 real seconds stand for 24 * 21 = 504 hours on the stopwatch, about 16.8 hours per
        // second.
        float _timeForBudsToGrowInSeconds = 30;

        // Start the stop watch
        UIManager.ShowStopWatch(_timeForBudsToGrowInHours, _timeForBudsToGrowInSeconds);

        cr_scaleBuds = new Coroutine [numberOfPotato1Buds];

        // Scale the buds over time
        for (int _index = 0; _index < numberOfPotato1Buds; _index++)
        {
            // The target scale is absolute (2, 2, 2), not a multiple of each bud's own starting
            // scale.
            cr_scaleBuds[_index] = Utilities.ScaleObject(tr_potato1Buds[_index], new Vector3(2, 2, 2), _timeForBudsToGrowInSeconds);
        }

        // Wait for the budds to grow a bit
        yield return new WaitForSeconds(_timeForBudsToGrowInSeconds / 2);

        // Drop some more water
        StartCoroutine("DropWater", false);

        // The second half is 15 s. The reset button appears 30 s after growth starts, while the
        // second watering may still be running.
        yield return new WaitForSeconds(_timeForBudsToGrowInSeconds / 2);

        // Show the reset to seen the experiment from start
        ShowButton(str_reset);
    }

    void OnReset()
    {
        // Hide the reset button
        HideButton(str_reset);

        // Reset the camera position
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab], tr_cameraTargets[currentTab], .5f, false);

        // Reset all the variables
        ResetTab1();
    }
    #endregion UI Button Actions

    #region Visibility Control
    // Called to show world space button with the given button key
    void ShowButton(string _buttonKey)
    {
        // The key must be one registered through AddWorldSpaceButton in CreateUI.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    // Called to hide world space button with the given button key
    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion Visibility Control
}
