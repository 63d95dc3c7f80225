/*
 * Drives a three-tab lab scene with a sand clock, a water clock and a sun dial; each is a Device
 * whose object is shown only while its tab is active. Start captures starting transforms,
 * registers tabs and start/restart world-space buttons with UIManager, leaves only the first start
 * button enabled and subscribes to tab and parameter events. A tab change cancels pending tips and
 * coroutines, moves the camera, resets the newly shown device and either offers its start button
 * or plays the sun dial animation. Button presses arrive as parameter keys and launch coroutines
 * that flip the sand clock or lower the inner vessel, then re-enable the matching restart button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PelmeLix;

/// <summary>
/// Logic of development for GARNOVO071304_AncientTimeMeasuringDevices.
/// Subject : Physical Science.
/// Grade: 8.
/// </summary>
public class GARNOVO071304_AncientTimeMeasuringDevices : MonoBehaviour
{
    #region DATA_MEMBERS

#pragma warning disable
    /// <summary>
    /// Indexed by zero-based tab: 0 sand clock, 1 water clock, 2 sun dial; CreateUI,
    /// SetInitialParameters and SwitchTab all index it by tab, so it needs at least three entries.
    /// </summary>
    [SerializeField] private Device[] devices;

    [Header("Sand clock")]
    [SerializeField] private Transform tr_sandClock = null;
    [SerializeField] private GameObject go_sandClockShadow = null;
    [SerializeField] private SkinnedMeshRenderer smr_sandUp = null;
    [SerializeField] private SkinnedMeshRenderer smr_sandDown = null;
    /// <summary>
    /// Faded in while smr_sandDown fades out during the flip, then hidden again once the clock is
    /// set upright.
    /// </summary>
    [SerializeField] private SkinnedMeshRenderer smr_sandDownDummy = null;
    [SerializeField] private ParticleSystem ps_sand = null;

    [Header("Water clock")]
    [SerializeField] private Transform tr_innerVessel = null;

    [Header("Sun dial")]
    [SerializeField] private Animation anim_sunDail = null;

    [Space]
    [SerializeField] private GameObject go_bakingObjects = null;
#pragma warning restore

    private ParameterData parameterData = null;

    #region SAND_CLOCK
    private Animation anim_sandClock = null;
    private Vector3 vec_initialPositionOfSandClock = Vector3.zero;
    private Quaternion qt_initialRotationOfSandClock = Quaternion.identity;
    private GameObject go_sandDown = null;
    /// <summary>
    /// Holds the handle for both the lift and the lowering step of the flip, reassigned between
    /// them.
    /// </summary>
    private Coroutine cr_moveSandClock = null;
    private Coroutine cr_rotateSandClock = null;
    private Coroutine cr_fadeSandDown = null;
    private Coroutine cr_fadeSandDownDummy = null;
    private bool isSandClockReversed = false;
    #endregion

    #region WATER_CLOCK
    private Vector3 vec_initialPositionOfSmallVessel = Vector3.zero;
    private Coroutine cr_lerpLocalPosition = null;
    #endregion

    private int numberOfTabs = 0;
    /// <summary>
    /// Zero-based, while OnTabChange receives a one-based tab number.
    /// </summary>
    private short currentTab = 0;
    private string[] str_tabs = new string[] { "sandClock", "waterClock", "sunDial" };
    /// <summary>
    /// Indexed by tab like devices; only tabs 0 and 1 have start and restart buttons.
    /// </summary>
    private string[] str_starts = new string[] { "start1", "start2" };
    private string[] str_restarts = new string[] { "restart1", "restart2" };
    private string str_sandClock = "Clock_Sand";

    #endregion

    #region MONOBEHAVIOUR

    private void Start()
    {
        // GetReferences runs first to capture transforms before anything moves them, and CreateUI
        // must precede SetInitialParameters because HideButton reads parameterData, which CreateUI
        // fills.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #endregion

    #region  GET_REFERENCES
    private void GetReferences()
    {
        anim_sandClock = tr_sandClock.GetComponent<Animation>();
        go_sandDown = smr_sandDown.gameObject;
        // Captured once at startup; ResetSandClock restores these values.
        vec_initialPositionOfSandClock = tr_sandClock.position;
        qt_initialRotationOfSandClock = tr_sandClock.rotation;
        vec_initialPositionOfSmallVessel = tr_innerVessel.localPosition;
    }
    #endregion

    #region UI

    /// <summary>
    /// Builds all UI related to this application.
    /// </summary>
    private void CreateUI()
    {
        numberOfTabs = str_tabs.Length;
        // Stops one short of the last tab, so the sun dial gets a tab but no buttons; start and
        // restart share one anchor and offset, 1.5 above the sand clock and 3.5 above the water
        // clock, and only one of the pair is enabled at a time.
        for (int i = 0; i < numberOfTabs - 1; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_starts[i], devices[i].go.transform, new Vector3(0f, i == 0 ? 1.5f : 3.5f, 0f));
            UIManager.AddWorldSpaceButton(str_tabs[i], str_restarts[i], devices[i].go.transform, new Vector3(0f, i == 0 ? 1.5f : 3.5f, 0f));
        }
        UIManager.AddTab(str_tabs[numberOfTabs - 1]);
        // Fetched after every control is added, since all button lookups by key go through it.
        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// Called when set parameters to default values.
    /// </summary>
    private void SetInitialParameters()
    {
        // Leaves only the sand clock start button enabled, matching currentTab 0.
        HideButton(str_restarts[0]);
        HideButton(str_starts[1]);
        HideButton(str_restarts[1]);

        for (int i = 0; i < numberOfTabs; i++)
        {
            devices[i].go.SetActive(i == currentTab);
        }

        SetMaterialAlpha(smr_sandDown.material, 1f);
        smr_sandDown.gameObject.SetActive(true);
        SetMaterialAlpha(smr_sandDownDummy.material, 0f);
        smr_sandDownDummy.gameObject.SetActive(false);
        Utilities.PlayAnimation(anim_sandClock, str_sandClock);
        // Jumping the clip's time to its length right after playing it makes the clock open in the
        // clip's end state rather than its start.
        anim_sandClock[str_sandClock].time = Utilities.GetAnimationLength(anim_sandClock, str_sandClock);
        go_bakingObjects.SetActive(!(currentTab == 2));
        // OnTabChange cancels this pending call with CancelInvoke before scheduling its own.
        Invoke("ShowTip", 1f);
    }

    /// <summary>
    /// Sets alpha of material.
    /// </summary>
    /// <param name="_mat">Material whose alpha needs to be set.</param>
    /// <param name="_alpha">Alpha.</param>
    private void SetMaterialAlpha(Material _mat, float _alpha)
    {
        Color col_temp = _mat.color;
        col_temp.a = _alpha;
        _mat.color = col_temp;
    }

    /// <summary>
    /// Shows a tip after some time after change of experiment.
    /// </summary>
    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }
    #endregion

    #region EVENTS

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Unsubscribes from events.
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Called when tab changes from interface.
    /// </summary>
    /// <param name="_prevTab">Previous tab.</param>
    /// <param name="_currentTab">Current tab.</param>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // CancelInvoke drops a tip still pending from the previous tab, and StopAllCoroutines
        // halts this component's running sand or water sequence, so no restart button reappears on
        // a tab that is no longer shown.
        CancelInvoke();
        StopAllCoroutines();
        devices[currentTab].go.SetActive(false);
        // Example: a _currentTab of 3 gives currentTab 2, the sun dial; the old device was already
        // deactivated using the old index.
        currentTab = (short)(_currentTab - 1);
        SwitchTab();
        go_bakingObjects.SetActive(!(currentTab == 2));
        Invoke("ShowTip", 1f);
    }

    /// <summary>
    /// Stops all coroutine related to dynamic changr to experiment.
    /// </summary>
    private void StopCoroutines()
    {
        StopAllCoroutines();
        Utilities.CancelExecution(cr_moveSandClock);
        Utilities.CancelExecution(cr_rotateSandClock);
        Utilities.CancelExecution(cr_fadeSandDown);
        Utilities.CancelExecution(cr_fadeSandDownDummy);
        Utilities.CancelExecution(cr_lerpLocalPosition);
    }

    /// <summary>
    /// Changes camera target on change of experiment.
    /// </summary>
    private void SwitchTab()
    {
        CameraManager.ChangeCameraTarget(devices[currentTab].tr_cameraLocation, devices[currentTab].tr_cameraTarget, 0.5f, false);
        devices[currentTab].go.SetActive(true);
        // Runs after activation so the device starts from its captured pose; for the sun dial it
        // stops the animation that the branch below then plays again.
        Reset();
        if (currentTab < 2)
        {
            ShowButton(str_starts[currentTab]);
            HideButton(str_restarts[currentTab]);
        }
        else if(currentTab == 2)
        {
            anim_sunDail.Play();
        }
    }

    /// <summary>
    /// Resets experiment.
    /// </summary>
    private void Reset()
    {
        if (currentTab == 0)
        {
            ResetSandClock();
        }
        else if(currentTab == 1)
        {
            ResetWaterClock();
        }
        else if(currentTab == 2)
        {
            ResetSunDial();
        }
    }

    /// <summary>
    /// Resets sand clock.
    /// </summary>
    private void ResetSandClock()
    {
        anim_sandClock.Stop();
        tr_sandClock.position = vec_initialPositionOfSandClock;
        tr_sandClock.rotation = qt_initialRotationOfSandClock;
        SetMaterialAlpha(smr_sandDownDummy.material, 0f);
        smr_sandDownDummy.gameObject.SetActive(false);
        SetMaterialAlpha(smr_sandDown.material, 1f);
        smr_sandDown.gameObject.SetActive(true);
        ps_sand.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        // Zeroes the first 10 weights of the upper mesh and the first 11 of the lower one, then
        // sets upper shape 9 to full weight.
        ResetBlendShapes(smr_sandUp, 10);
        ResetBlendShapes(smr_sandDown, 11);
        smr_sandUp.SetBlendShapeWeight(9, 100f);
    }

    /// <summary>
    /// Resets blend shapes of skinned mesh renderer.
    /// </summary>
    /// <param name="_smr">Skinned Mesh Renderer.</param>
    /// <param name="_length">Length of blend shapes in skinned mesh renderer.</param>
    private void ResetBlendShapes(SkinnedMeshRenderer _smr, int _length)
    {
        // Touches indices 0 to _length - 1 only; a _length of 0 does nothing.
        for (int i = 0; i < _length; i++)
        {
            _smr.SetBlendShapeWeight(i, 0f);
        }
    }

    /// <summary>
    /// Resets water clock.
    /// </summary>
    private void ResetWaterClock()
    {
        tr_innerVessel.localPosition = vec_initialPositionOfSmallVessel;
    }

    /// <summary>
    /// Resets sun dial.
    /// </summary>
    private void ResetSunDial()
    {
        anim_sunDail.Stop();
    }

    /// <summary>
    /// Called when some parameter changes from interface.
    /// </summary>
    /// <param name="_parameter">Parameter key.</param>
    private void OnParameterChange(string _parameter)
    {
        // Keys match those registered in CreateUI; any other key falls through all branches and is
        // ignored.
        if (_parameter == str_starts[0])
        {
            OnStartSandClock();
        }
        else if (_parameter == str_restarts[0])
        {
            OnRestartSandClock();
        }
        else if (_parameter == str_starts[1])
        {
            OnStartWaterClock();
        }
        else if (_parameter == str_restarts[1])
        {
            OnRestartWaterClock();
        }
    }

    /// <summary>
    /// Starts sand clock.
    /// </summary>
    private void OnStartSandClock()
    {
        HideButton(str_starts[0]);
        // StartCoroutine with a string finds the method by name at run time, so renaming
        // PlaySandAnimation would not be caught by the compiler.
        StartCoroutine("PlaySandAnimation");
    }

    /// <summary>
    /// Play sand animation.
    /// </summary>
    /// <returns>Enumerator for co-routine.</returns>
    private IEnumerator PlaySandAnimation()
    {
        go_sandClockShadow.SetActive(false);
        Vector3 _liftSandClockBy = new Vector3(0f, 0.5f, 0f);
        // Lifts the clock 0.5 units over 0.25 s before flipping, with the shadow hidden while it
        // is raised.
        cr_moveSandClock = Utilities.MoveTowards(tr_sandClock, tr_sandClock.position + _liftSandClockBy, 0.25f, Ease.Linear);
        yield return cr_moveSandClock;
        smr_sandDownDummy.gameObject.SetActive(true);
        // Rotation and both fades take 1 s, so waiting on the dummy fade alone also waits out the
        // flip.
        cr_rotateSandClock = Utilities.Rotate(tr_sandClock, new Vector3(180f, 11.8f, 0f), 1f);
        cr_fadeSandDown = Utilities.ChangeMaterialAlpha(smr_sandDown.material, 0f, 1f, true);
        cr_fadeSandDownDummy = Utilities.ChangeMaterialAlpha(smr_sandDownDummy.material, 1f, 1f, true);
        yield return cr_fadeSandDownDummy;
        // The lowering starts here but is awaited only after the swap below, so the reset and
        // replay happen while the clock descends.
        cr_moveSandClock = Utilities.MoveTowards(tr_sandClock, tr_sandClock.position - _liftSandClockBy, 0.25f, Ease.Linear);
        anim_sandClock.Stop();
        smr_sandDownDummy.gameObject.SetActive(false);
        // Replaces the 180-degree rotation with an upright one at the same moment the dummy is
        // hidden and the clip restarts, so the sand clip replays on an unflipped transform.
        tr_sandClock.rotation = Quaternion.Euler(0f, -12.01f, 0f);
        SetMaterialAlpha(smr_sandDown.material, 1f);
        SetMaterialAlpha(smr_sandDownDummy.material, 0f);
        Utilities.PlayAnimation(anim_sandClock, str_sandClock);
        ps_sand.Play();
        yield return cr_moveSandClock;
        go_sandClockShadow.gameObject.SetActive(true);
        // The clip began about 0.25 s earlier, when the lowering started, so subtracting that
        // stops the particles near the clip's end; for a 5 s clip the wait is 4.75 s.
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_sandClock, str_sandClock) - 0.25f);
        ps_sand.Stop();
        // currentTab is still 0 here, since a tab change stops this coroutine before it gets this
        // far.
        ShowButton(str_restarts[currentTab]);
    }

    /// <summary>
    /// Restarts sand clock.
    /// </summary>
    private void OnRestartSandClock()
    {
        HideButton(str_restarts[0]);
        // No reset first: the sequence runs from the clock's current pose, which after a full run
        // is back at its starting height.
        StartCoroutine("PlaySandAnimation");
    }

    /// <summary>
    /// Starts water clock.
    /// </summary>
    private void OnStartWaterClock()
    {
        HideButton(str_starts[1]);
        StartCoroutine("PlaceFillAndSubmergeSmallVessel");
    }

    /// <summary>
    /// Places, fills and lowers small vessel.
    /// </summary>
    /// <returns>Enumerator for co=routine.</returns>
    private IEnumerator PlaceFillAndSubmergeSmallVessel()
    {
        // Four back-to-back local-space moves of 0.5, 0.8, 5 and 1 s, 7.3 s in all, each awaited
        // before the next; the 5 s step is the slow descent in y from 0.505 to 0.043.
        yield return Utilities.LerpLocalPosition(tr_innerVessel, new Vector3(3.57f, 2.67f, 0f), 0.5f);
        yield return Utilities.LerpLocalPosition(tr_innerVessel, new Vector3(0f, 0.505f, 0f), 0.8f);
        yield return Utilities.LerpLocalPosition(tr_innerVessel, new Vector3(0f, 0.043f, 0f), 5f);
        yield return Utilities.LerpLocalPosition(tr_innerVessel, new Vector3(0f, -0.387f, 0f), 1f);
        ShowButton(str_restarts[currentTab]);
    }

    /// <summary>
    /// Restarts water clock.
    /// </summary>
    private void OnRestartWaterClock()
    {
        HideButton(str_restarts[1]);
        // Unlike the sand clock, restart only returns the vessel and re-offers the start button,
        // so the sequence runs again only after start is pressed.
        ResetWaterClock();
        ShowButton(str_starts[currentTab]);
    }

    /// <summary>
    /// Shows button.
    /// </summary>
    /// <param name="_buttonKey">Button key.</param>
    private void ShowButton(string _buttonKey)
    {
        // The key must have been registered in CreateUI, since worldSpaceButton is indexed by it
        // directly.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    /// <summary>
    /// Hides button.
    /// </summary>
    /// <param name="_buttonKey">Button key.</param>
    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    #endregion

    [System.Serializable]
    private struct Device
    {
        /// <summary>
        /// Shown only while its tab is active.
        /// </summary>
        public GameObject go;
        /// <summary>
        /// Passed with tr_cameraLocation to CameraManager.ChangeCameraTarget for a 0.5 s camera
        /// move when the tab is chosen.
        /// </summary>
        public Transform tr_cameraTarget;
        public Transform tr_cameraLocation;
    }
}
