/*
 * Shows a night sky in which constellations turn about a pivot with the hour of day. Start builds
 * six tabs, each with a 0–24 hour slider and a play button, and sets
 * CameraManager.isCameraManagerRequired to false, since this script steers the main camera itself.
 * Each frame, ViewHandler applies mouse-driven yaw and pitch and, while playing, turns the pivot
 * and copies its angle to the slider; TheFaultInOurStars then pins every line vertex to its star.
 * A tab change shows the matching line set, pauses playback and tweens the camera to face that
 * constellation before mouse control takes over again.
 */
using DG.Tweening;
using PelmeLix;
using UnityEngine;

public class GARNOVO081703_Constellations : MonoBehaviour
{
    private ParameterData parameter;

    /// <summary>
    /// Look-at targets indexed by tab minus one, so one is needed for each of the six tabs.
    /// </summary>
    public Transform[] tr_constellations;
    /// <summary>
    /// Line sets for tabs 2 to 6, one per constellation tab.
    /// </summary>
    public GameObject[] go_lineSets;

    public Transform tr_pivot;

    public LineRenderer lr_ursaMinor;
    public Transform[] tr_ursaMinorStars;

    public LineRenderer lr_cassopeia;
    public Transform[] tr_cassopeiaStars;

    public LineRenderer lr_ursaMajor1;
    public Transform[] tr_ursaMajorStars1;

    public LineRenderer lr_ursaMajor2;
    public Transform[] tr_ursaMajorStars2;

    public LineRenderer lr_ursaMajor3;
    public Transform[] tr_ursaMajorStars3;

    public LineRenderer lr_leo;
    public Transform[] tr_leoStars;

    public LineRenderer lr_orion1;
    public Transform[] tr_orionStars1;

    public LineRenderer lr_orion2;
    public Transform[] tr_orionStars2;

    public LineRenderer lr_orion3;
    public Transform[] tr_orionStars3;

    /// <summary>
    /// One-based tab number; the name arrays below are indexed with currentTab − 1.
    /// </summary>
    private int currentTab = 1;
    private string[] str_tabs = new string[] { "nightSky", "ursaMinor", "ursaMajor", "orion", "cassopeia", "leo" };
    private string[] str_sliders = new string[] { "time1", "time2", "time3", "time4", "time5", "time6" };
    private string[] str_play = new string[] { "playPause1", "playPause2", "playPause3", "playPause4", "playPause5", "playPause6" };
    private bool isPlaying = true;

    /// <summary>
    /// Degrees of yaw and pitch for each unit of mouse axis movement.
    /// </summary>
    private float speedH = 2f;
    private float speedV = 2f;
    private float yaw;
    private float pitch;
    private Tween tw_camRot;

    // Start is called before the first frame update
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        for (int _i = 0; _i < 6; _i++)
        {
            UIManager.AddTab(str_tabs[_i]);
            UIManager.AddSlider(str_tabs[_i], str_sliders[_i], "hrs", 0f, 24f, 0f, 2);
            UIManager.AddWorldSpaceButton(str_tabs[_i], str_play[_i], new Vector3(0, -120));
        }

        parameter = UIManager.GetParameterData();

        Invoke(nameof(ShowTip), 1f);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    private void SetInitialParameters()
    {
        CameraManager.isCameraManagerRequired = false;
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnParameterChange(string _parameter)
    {
        // Only the current tab's controls are handled; the slider's hour sets the pivot's z angle
        // through the 0–24 and 0–360 bounds.
        if (_parameter == str_sliders[currentTab - 1])
        {
            var _rot = new Vector3(0, 0, Utilities.GetLinearValue(0, 24, 0, 360, parameter.slider[str_sliders[currentTab - 1]].value));
            tr_pivot.localEulerAngles = _rot;
        }

        else if (_parameter == str_play[currentTab - 1])
        {
            isPlaying = !isPlaying;
        }
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        currentTab = _currentTab;

        for (int _i = 0; _i < 5; _i++)
        {
            // Tab 1 shows every line set, and tab n shows only set n − 2; for example, tab 4 shows
            // index 2.
            if (currentTab > 1)
                go_lineSets[_i].SetActive(_i == currentTab - 2);

            else
                go_lineSets[_i].SetActive(true);
        }

        StopCoroutine(CamChange());
        StartCoroutine(CamChange());

        UIManager.ShowTip(1);
    }

    System.Collections.IEnumerator CamChange()
    {
        isPlaying = false;
        // Playback is paused and the sky set to the 2-hour position before the camera turns.
        parameter.slider[str_sliders[currentTab - 1]].value = 2f;

        // The previous tween is killed so two look-at tweens never drive the camera at once.
        tw_camRot.Kill();
        tw_camRot = CameraManager.mainCamera.transform.DOLookAt(tr_constellations[currentTab - 1].position, 0.5f).Play();
        yield return tw_camRot.WaitForCompletion();

        // Yaw and pitch are read back after the tween so ViewHandler carries on from the new view
        // instead of returning to the old one.
        yaw = CameraManager.mainCamera.transform.eulerAngles.y;
        pitch = CameraManager.mainCamera.transform.eulerAngles.x;
    }

    private void Update()
    {
        ViewHandler();
        TheFaultInOurStars();
    }

    private void ViewHandler()
    {
        // Turns angles above 180 into negatives, for example 350 into −10, so the clamps below
        // work around 0.
        yaw = yaw > 180 ? yaw - 360 : yaw;
        pitch = pitch > 180 ? pitch - 360 : pitch;

        CameraManager.mainCamera.transform.eulerAngles = new(pitch, yaw);

        // Dragging turns the view only when no UI element is under the press.
        if (Input.GetMouseButton(0) && InputManager.GetUIPointerData().pressingObject == null)
        {
            yaw += speedH * Input.GetAxis("Mouse X");
            yaw = Mathf.Clamp(yaw, -30, 50);

            pitch -= speedV * Input.GetAxis("Mouse Y");
            pitch = Mathf.Clamp(pitch, -45, 5);
        }

        if (isPlaying)
        {
            // 5° per second, so the sky makes a full turn in 72 seconds.
            tr_pivot.Rotate(0, 0, 5 * Time.deltaTime);
            parameter.slider[str_sliders[currentTab - 1]].value = Utilities.GetLinearValue(0, 360, 0, 24, tr_pivot.localEulerAngles.z);
        }
    }

    private void TheFaultInOurStars()
    {
        // Each frame, every star's world position is copied into its line vertex so the lines
        // follow the stars as the pivot turns; each LineRenderer needs at least as many positions
        // as its star array has entries.
        for (int _i = 0; _i < tr_ursaMinorStars.Length; _i++)
            lr_ursaMinor.SetPosition(_i, tr_ursaMinorStars[_i].position);

        for (int _i = 0; _i < tr_cassopeiaStars.Length; _i++)
            lr_cassopeia.SetPosition(_i, tr_cassopeiaStars[_i].position);

        for (int _i = 0; _i < tr_ursaMajorStars1.Length; _i++)
            lr_ursaMajor1.SetPosition(_i, tr_ursaMajorStars1[_i].position);

        for (int _i = 0; _i < tr_ursaMajorStars2.Length; _i++)
            lr_ursaMajor2.SetPosition(_i, tr_ursaMajorStars2[_i].position);

        for (int _i = 0; _i < tr_ursaMajorStars3.Length; _i++)
            lr_ursaMajor3.SetPosition(_i, tr_ursaMajorStars3[_i].position);

        for (int _i = 0; _i < tr_leoStars.Length; _i++)
            lr_leo.SetPosition(_i, tr_leoStars[_i].position);

        for (int _i = 0; _i < tr_orionStars1.Length; _i++)
            lr_orion1.SetPosition(_i, tr_orionStars1[_i].position);

        for (int _i = 0; _i < tr_orionStars2.Length; _i++)
            lr_orion2.SetPosition(_i, tr_orionStars2[_i].position);

        for (int _i = 0; _i < tr_orionStars3.Length; _i++)
            lr_orion3.SetPosition(_i, tr_orionStars3[_i].position);

        // A lens flare is enabled only while its world y is above −0.005.
        foreach (var _lens in gameObject.GetComponentsInChildren<LensFlare>())
            _lens.enabled = _lens.transform.position.y > -0.005f;
    }
}
