/*
 * Runs a four-tab sowing scene: tabs 1 and 2 show a cow-drawn sowing setup, tabs 3 and 4 a tractor
 * drill setup, and the second and fourth tabs added carry a sow button and a reset button. Start
 * builds the UI, then sets the starting state, then subscribes to UIManager events, so param
 * exists before SetInitialParameters uses it. A sow button starts a coroutine that chains DOTween
 * tweens, while Update writes the sower's x position into each strip material's _CurrentPosition
 * so the sown area fills behind it. A tab change or a reset stops coroutines, rewinds all tweens
 * and rebuilds the tweens and materials.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;
using TMPro;

public class GARNOVO080103_Sowing : MonoBehaviour
{
    /// <summary>
    /// Used as a 1-based tab number (1 to 4): camera arrays are indexed with currentTab - 1, and
    /// odd or even decides which of each setup's two views is shown.
    /// </summary>
    private int currentTab = 1;
    private ParameterData param;
    /// <summary>
    /// The order matters because CreateUI adds tabs in this order, and only indices 1 and 3 get
    /// buttons, taken from slot i / 2 of the arrays below.
    /// </summary>
    private string[] str_tabs = new string[] { "traditionalTool", "traditionalMethod", "modernTool", "modernMethod" };
    /// <summary>
    /// Index 0 starts the cow run and index 1 the tractor run in OnParameterChange.
    /// </summary>
    private string[] str_sowButtons = new string[] { "sow1", "sow2" };
    private string[] str_resetButtons = new string[] { "reset1", "reset2" };
    public Transform[] tr_buttonFollows;
    public Transform[] tr_cameraTargets;
    public Transform[] tr_cameraLocations;
    public GameObject[] go_setups;
    public MeshRenderer[] mr_fadeMeshes;
    private string str_currentPosition = "_CurrentPosition";
    private string str_invertFilling = "_IsInvertFilling";
    public Transform tr_cow;
    public Transform tr_cowSpawn;
    public Animator[] anim_cow;
    public GameObject go_cowSow;
    public Transform[] tr_cowSown;
    private int currentStrip;
    private bool isCowSowing;
    /// <summary>
    /// Index 0 turns the cow to face 359.9999 degrees and index 1 to 180.0001; OnCowSow picks
    /// (currentStrip + 1) % 2, so the cow faces the other way on each new strip.
    /// </summary>
    private Tween[] tw_cowRotate = new Tween[2];
    private Tween tw_cowMove;
    private Tween tw_cowSide;
    /// <summary>
    /// One material per cow strip, four strips, matching the four-step strip count in OnCowSow.
    /// </summary>
    private Material[] mat_cowSown = new Material[4];
    public GameObject go_tractor;
    public Transform tr_tractorSpawn;
    public GameObject[] go_rearWheels;
    public GameObject[] go_frontWheels;
    public GameObject[] go_extras;
    public Transform[] tr_frontWheelShafts;
    public Transform tr_chassis;
    public GameObject go_smoke;
    public GameObject go_tracConnector;
    public Transform tr_tracDrill;
    public Transform tr_drillPosition;
    public Transform tr_sowPoint;
    public GameObject[] go_strips;
    public Transform[] tr_stripSets;
    public Transform tr_freeParking;
    private int currentSet;
    private bool isTracSowing;
    private bool isTurning;
    private float wheelSpeed = 100f;
    private Tween[] tw_wheelTurn = new Tween[2];
    private Tween tw_tractorMove;
    private Tween tw_tractorTurn;
    private Tween tw_tracSowLift;
    private Tween tw_chassisVibration;
    /// <summary>
    /// Strips 0 to 3 form set 0 and strips 4 to 7 form set 1; Update writes only the four materials
    /// of currentSet.
    /// </summary>
    private Material[] mat_tracSowed = new Material[8]; //mat front side, mat back side

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void Update()
    { //position updation for filling material cow
        // Only the current strip follows the feed object's x; the other three vector parts stay
        // fixed at -4, -10 and 1.
        if (isCowSowing)
            mat_cowSown[currentStrip].SetVector(
            str_currentPosition, new Vector4(go_cowSow.transform.position.x, -4, -10, 1));

        //position updation for filling material Track sower
        if (isTracSowing)
        {
            // Keeps the drill snapped to its mount point every frame while the tractor drives.
            tr_tracDrill.position = tr_drillPosition.position;
            foreach (var wheel in go_rearWheels)
                wheel.transform.Rotate(Vector3.up * wheelSpeed * Time.deltaTime);
            foreach (var wheel in go_frontWheels)
                wheel.transform.Rotate(Vector3.up * wheelSpeed * Time.deltaTime);
            // Skipped during the turn so the fill stops at the strip end; with currentSet = 1 the
            // loop covers i = 4 to 7.
            if (!isTurning)
                for (int i = currentSet * 4; i < (currentSet + 1) * 4; i++)
                    mat_tracSowed[i].SetVector("_CurrentPosition",
                    new Vector4(tr_sowPoint.transform.position.x, -4, -10, 1));
        }
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        for (int i = 0; i < 4; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            // i = 1 adds sow1 and reset1, i = 3 adds sow2 and reset2; sow buttons follow
            // tr_buttonFollows[i / 2] and both reset buttons sit on the first camera target with
            // no offset.
            if (i % 2 == 1)
            {
                UIManager.AddWorldSpaceButton
                (str_tabs[i], str_sowButtons[i / 2], tr_buttonFollows[i / 2], Vector3.up * 20f);
                UIManager.AddWorldSpaceButton
                (str_tabs[i], str_resetButtons[i / 2], tr_cameraTargets[0], new Vector3(0f, 0f));
            }
        }
        //to assign parameters
        param = UIManager.GetParameterData();
        //to show informative tip at the beginning with some delay
        Invoke("ShowTipWithDelay", 0.1f);
    }

    ///<summary> for delayed display of tip </summary>
    private void ShowTipWithDelay()
    {
        UIManager.ShowTip();
    }

    private void SetInitialParameters()
    {
        // Only i = 0 and i = 2 pass, mapping to button index 0 and 1, so both sow buttons end up
        // enabled and both reset buttons disabled.
        for (int i = 0; i < 4; i++)
            //to enable/disable 3D button
            if (i % 2 == 0)
            {
                param.worldSpaceButton[str_sowButtons[i / 2]].Enable();
                param.worldSpaceButton[str_resetButtons[i / 2]].Disable();
            }
        //Cow
        tr_cow.position = tr_cowSpawn.position;
        tr_cow.eulerAngles = Vector3.zero;
        // Speed 0 freezes both cow animators until OnCowSow sets them to 1.
        anim_cow[0].speed = 0;
        anim_cow[1].speed = 0;
        go_cowSow.SetActive(false);
        currentStrip = 0;

        //rotate cow when it reach the end of strip
        tw_cowRotate[0] = tr_cow.DORotate(new Vector3(0, 359.9999f, 0f), 7.5f);
        tw_cowRotate[1] = tr_cow.DORotate(new Vector3(0, 180.0001f, 0f), 7.5f);

        //to fill .ploughed area
        for (int i = 0; i < 4; i++)
        {
            mat_cowSown[i] = tr_cowSown[i].GetComponent<Renderer>().material;
            // i % 2 alternates the fill direction across strips, so strips 1 and 3 fill the
            // opposite way to strips 0 and 2, as the cow turns at each end.
            mat_cowSown[i].SetFloat(str_invertFilling, i % 2);
            // Child 0 of each strip is the same point OnCowSow uses as the sideways target when
            // the cow arrives on that strip.
            mat_cowSown[i].SetVector(str_currentPosition,
            new Vector4(tr_cowSown[i].GetChild(0).position.x, -4, -10, 1));
        }

        //tractor
        go_tractor.transform.position = tr_tractorSpawn.position;
        go_tractor.transform.rotation = tr_tractorSpawn.rotation;
        isTracSowing = false;
        currentSet = 0;
        //tractor rotation
        tw_tractorTurn = go_tractor.transform.DORotate(new Vector3(-90, 180.00002f, 0f), 2.5f);
        //tracSow rotation
        tw_tracSowLift = go_tracConnector.transform.DOLocalRotate(new Vector3(0, 35f, 0f), 1f);
        //tractor vibration
        tw_chassisVibration = tr_chassis.DOLocalMoveZ(0.5f, 0.1f).SetLoops(-1, LoopType.Yoyo).Play();
        tw_wheelTurn[0] = tr_frontWheelShafts[0].DOLocalRotate(new Vector3(0, 0, -60), 0.5f);
        tw_wheelTurn[1] = tr_frontWheelShafts[1].DOLocalRotate(new Vector3(0, 0, -60), 0.5f);
        //to fill .ploughed area
        for (int i = 0; i < 8; i++)
        {
            mat_tracSowed[i] = go_strips[i].transform.GetComponent<Renderer>().material;
            // Integer division gives 0 for strips 0 to 3 and 1 for strips 4 to 7, so the second
            // set fills in the opposite direction after the tractor turns.
            mat_tracSowed[i].SetFloat("_IsInvertFilling", i / 4);
            mat_tracSowed[i].SetVector("_CurrentPosition",
            new Vector4(go_strips[i].transform.parent.Find("Start").transform.position.x, -4, -10, 1));
        }
    }
    #region  Events
    /// <summary> To subscribe the events </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;//to catch parameter events
        UIManager.OnTabChange += OnTabChange;
    }

    /// <summary> To unsubscribe the events </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion
    #region  Event Triggers
    /// <summary> To handle the parameter change event </summary>
    private void OnParameterChange(string _param)
    {
        if (_param == str_sowButtons[0])
        {
            StartCoroutine(OnCowSow());
        }
        else if (_param == str_resetButtons[0] || _param == str_resetButtons[1])
        {
            OnReset();
        }
        else if (_param == str_sowButtons[1])
        {
            StartCoroutine(OnTracSow());
        }
    }

    /// <summary> To handle te tab change event </summary>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Resetting first stops any running sow coroutine and rewinds its tweens before the setups
        // are swapped.
        OnReset();
        currentTab = _currentTab;
        // Tabs 1 and 2 show setup 0, tabs 3 and 4 show setup 1; the smoke appears only on tab 4.
        go_setups[0].SetActive(currentTab <= 2);
        go_setups[1].SetActive(currentTab >= 3);
        go_smoke.SetActive(currentTab == 4);
        //to pan when tool is involved
        CameraManager.isPanRequired = currentTab % 2 == 0;
        //to zoom the camera
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab - 1], tr_cameraTargets[currentTab - 1]);
        // Even tabs get the wider orbit radius and the extra objects; odd tabs get the closer
        // radius and hide them.
        if (currentTab % 2 == 0)
        {
            CameraManager.orbitRadius = new CameraManager.Radius(70f, 125f, 120f);
            //to display extra informative 3D objects for zoomed view
            foreach (var item in go_extras)
                item.SetActive(true);
        }
        else
        {
            CameraManager.orbitRadius = new CameraManager.Radius(30f, 60f, 100f);
            //to disable extra informative 3D objects for zoomed view
            foreach (var item in go_extras)
                item.SetActive(false);
        }
        //to animate the environment objects fadeout/fadein
        StartCoroutine(FadeEnviron());
    }
    ///<summary> To fade out/in the environment </summary>
    private IEnumerator FadeEnviron()
    {
        foreach (var mr_mesh in mr_fadeMeshes)
            foreach (var mat_mat in mr_mesh.materials)
            {
                // Materials must be in Fade mode for the alpha tween to show; even tabs fade to
                // alpha 1, odd tabs to 0.
                mat_mat.ChangeRenderMode(BlendMode.Fade);
                if (currentTab % 2 == 0)
                    mat_mat.DOFade(1f, 1f).Play();
                else
                    mat_mat.DOFade(0, 1f).Play();
            }
        // Waits out the 1-second fade, then even tabs switch back to Opaque, while odd tabs stay
        // in Fade mode at alpha 0 and show the tip. A reset's StopAllCoroutines before this point
        // cuts the step short.
        yield return new WaitForSeconds(1f);
        if (currentTab % 2 == 0)
            foreach (var mr_mesh in mr_fadeMeshes)
                foreach (var mat_mat in mr_mesh.materials)
                {
                    mat_mat.ChangeRenderMode(BlendMode.Opaque);
                }
        if (currentTab % 2 == 1)
            UIManager.ShowTip();
    }
    #endregion
    #region  Coroutines
    ///<summary> To start cow sowing </summary>
    private IEnumerator OnCowSow()
    {
        param.worldSpaceButton[str_sowButtons[0]].Disable();
        param.worldSpaceButton[str_resetButtons[0]].Disable();
        isCowSowing = true;
        anim_cow[0].speed = 1;
        anim_cow[1].speed = 1;

        //cow moves into strip to sow
        tw_cowMove = tr_cow.DOMoveX(tr_cowSown[currentStrip].GetChild(1).position.x, 20f);
        tw_cowMove.Restart(loopModify: -1);

        // The feed object appears a quarter second after the cow starts moving.
        yield return new WaitForSeconds(0.25f);
        go_cowSow.SetActive(true);//to active cow sowing feed

        // Resumes 15 seconds into the 20-second move, so for strips 0 to 2 the turn and sideways
        // move overlap the last 5 seconds of forward travel.
        yield return tw_cowMove.WaitForPosition(15f);
        // Strips 0, 1 and 2 end by stepping to the next strip and re-enabling sow; strip 3 is
        // last, so the coroutine waits for the full move and sow stays disabled until a reset.
        if (currentStrip < 3)
        {   //to rotate 
            tw_cowRotate[(currentStrip + 1) % 2].Restart(loopModify: -1);
            tw_cowSide = tr_cow.DOMoveZ(tr_cowSown[currentStrip + 1].GetChild(0).position.z, 7.5f);
            tw_cowSide.Restart(loopModify: -1);
            yield return tw_cowSide.WaitForCompletion();
            // Incremented only after the sideways move, so Update keeps filling the old strip
            // until the cow reaches the next one.
            currentStrip++;
            param.worldSpaceButton[str_sowButtons[0]].Enable();
        }
        else
            yield return tw_cowMove.WaitForCompletion();//to closer to the end point

        anim_cow[0].speed = 0;
        anim_cow[1].speed = 0;
        go_cowSow.SetActive(false);
        param.worldSpaceButton[str_resetButtons[0]].Enable();
    }

    ///<summary> To start tractor sowing </summary>
    private IEnumerator OnTracSow()
    {
        param.worldSpaceButton[str_sowButtons[1]].Disable();
        param.worldSpaceButton[str_resetButtons[1]].Disable();
        isTracSowing = true;

        //connect sowing connector with tractor
        tw_tracSowLift.Restart(loopModify: -1);
        // The tractor waits until the connector reaches 35 degrees before driving.
        yield return tw_tracSowLift.WaitForCompletion();

        //tractor moves forward
        tw_tractorMove = go_tractor.transform.DOMoveX(tr_stripSets[currentSet].Find("End").position.x, 10f);
        tw_tractorMove.Restart(loopModify: -1);

        yield return tw_tractorMove.WaitForCompletion();
        //disconnect sowing connector with tractor
        tw_tracSowLift.SmoothRewind();
        yield return tw_tracSowLift.WaitForRewind();

        ///<summary>Tractor runs 2 sets </summary>
        if (currentSet < 1)
        {
            isTurning = true;
            //turn front wheel
            tw_wheelTurn[0].Restart(loopModify: -1);
            tw_wheelTurn[1].Restart(loopModify: -1);
            yield return tw_wheelTurn[1].WaitForCompletion();
            //start rotating the tractor
            tw_tractorTurn.Restart(loopModify: -1);
            yield return tw_tractorTurn.WaitForCompletion();
            //turn front wheel back
            tw_wheelTurn[0].SmoothRewind();
            tw_wheelTurn[1].SmoothRewind();
            yield return tw_wheelTurn[0].WaitForRewind();
            // isTurning is cleared before isTracSowing, so the fill stays paused through the end
            // of the turn.
            isTurning = false;
            //clear the parameters to run another set
            isTracSowing = false;
            currentSet++;
            // A 1-second move to the parking x clears the path before sow is enabled for set 1.
            tw_tractorMove = go_tractor.transform.
            DOMoveX(tr_freeParking.position.x, 1f).Play();
            yield return tw_tractorMove.WaitForCompletion();
            param.worldSpaceButton[str_sowButtons[1]].Enable();
        }
        isTracSowing = false;
        param.worldSpaceButton[str_resetButtons[1]].Enable();
    }
    #endregion

    ///<summary>To reset to initial positions and timeline </summary>
    private void OnReset()
    {
        StopAllCoroutines();
        // RewindAll returns every DOTween tween, not only this scene's, to its start. The drill is
        // snapped back and SetInitialParameters then builds fresh tweens and materials.
        DOTween.RewindAll();
        tr_tracDrill.position = tr_drillPosition.position;
        SetInitialParameters();
    }
}
