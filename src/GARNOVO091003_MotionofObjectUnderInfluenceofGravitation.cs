/*
 * Stages a drop of a stone and a sheet of paper in two tabs: the first applies drag to the paper,
 * the second shows a glass box and uses none. Each tab has its own drop, slow drop and reset
 * buttons, picked from the string arrays by the 1-based currentTab. OnDrop opens the clamps,
 * releases both bodies and runs timers that Update advances until the coroutine stops them.
 * OnReset rewinds every tween, freezes and repositions both bodies and applies the tab's drag.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;
using System.Collections;

public class GARNOVO091003_MotionofObjectUnderInfluenceofGravitation : MonoBehaviour {
    private ParameterData parameter;

    public Rigidbody rb_stone;
	public Rigidbody rb_paper;

    /// <summary>
    /// Both arrays need at least two entries, since indices 0 and 1 are used.
    /// </summary>
    public Transform[] tr_clampsLeft, tr_clampsRight;

    public GameObject go_glassBox, go_paperShadow;

    private Vector3 vec_stonePos, vec_paperPos;

    private bool isfallingStone, isFallingPaper;
    private float timerStone, timerPaper;
    public TextMesh text_timerStone, text_timerPaper;

    // Tabs strings
    private bool isWithAir = true;
    /// <summary>
    /// The tab number is 1-based, so every array lookup subtracts 1.
    /// </summary>
    private int currentTab = 1;
    private string[] str_tabs = { "inAir", "inVacuum" };

    // Button strings
    private string[] str_dropButtons = { "drop1", "drop2" };
    private string[] str_slomoButtons = { "slomoDrop1", "slomoDrop2" };
    private string[] str_resetButtons = { "reset1", "reset2" };

    private Tween[] tw_clampsLeft = new Tween[2], tw_clampsRight = new Tween[2];

    private void Start() {
        // UI creation
        CreateUI();

        // Set initial parameters
        SetInitialParameters();

        // Subscribe to events
        SubscribeEvents();
    }

    private void OnDestroy() {
        // Unsubscribe to events
        UnsubscribeEvents();
    }

    private void CreateUI() {
        for(int i = 0; i < 2; i++) {
            UIManager.AddTab(str_tabs[i]);
            // All three buttons hang off the first left clamp, separated only by offset.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_dropButtons[i], tr_clampsLeft[0], new Vector3(1, 0.5f, 0f));
            UIManager.AddWorldSpaceButton(str_tabs[i], str_slomoButtons[i], tr_clampsLeft[0], new Vector3(0f, 0.5f, 0));
            UIManager.AddWorldSpaceButton(str_tabs[i], str_resetButtons[i], tr_clampsLeft[0], new Vector3(0.75f, 0.5f, 0));
        }
        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        Time.timeScale = 1;

        // Only the current tab's reset is disabled here. A tab change runs OnReset for the other
        // tab.
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Disable();

        // The start positions are captured once. OnReset always returns both bodies here.
        vec_stonePos = rb_stone.transform.position;
        vec_paperPos = rb_paper.transform.position;

        // These tweens turn the clamps to ±50 degrees in 0.5 s. OnDrop replays them with Restart,
        // and DOTween.RewindAll in OnReset returns them to their start rotation.
        tw_clampsLeft[0] = tr_clampsLeft[0].DOLocalRotate(new Vector3(50f, 0, 0), 0.50f);
        tw_clampsLeft[1] = tr_clampsLeft[1].DOLocalRotate(new Vector3(50f, 0, 0), 0.50f);
        tw_clampsRight[0] = tr_clampsRight[0].DOLocalRotate(new Vector3(-50f, 0, 0), 0.50f);
        tw_clampsRight[1] = tr_clampsRight[1].DOLocalRotate(new Vector3(-50f, 0, 0), 0.50f);
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnParameterChange(string _parameter) {
        if(_parameter == str_dropButtons[currentTab - 1])
            StartCoroutine(OnDrop());
        else if(_parameter == str_slomoButtons[currentTab - 1])
            StartCoroutine(OnDrop(0.2f));
        else if(_parameter == str_resetButtons[currentTab - 1])
            OnReset();
    }

    private void OnTabChange(int _prevTab, int _currentTab) {
        Time.timeScale = 1;
        isWithAir = (_currentTab == 1);
        currentTab = _currentTab;
        // currentTab is already updated, so OnReset acts on the new tab's buttons.
        OnReset();
        CameraManager.ResetCamera();
    }

    private void Update() {
        if(isfallingStone) {
            // deltaTime is scaled, so slow motion does not inflate the shown times.
            timerStone += Time.deltaTime;
            text_timerStone.text = timerStone.ToString("F2");
        }
        if(isFallingPaper) {
            timerPaper += Time.deltaTime;
            text_timerPaper.text = timerPaper.ToString("F2");
        }
    }


    //-> MAJOR FUNCTION, Here's the core components.
    private IEnumerator OnDrop(float _timeScale = 1) {
        parameter.worldSpaceButton[str_dropButtons[currentTab - 1]].Disable();
        parameter.worldSpaceButton[str_slomoButtons[currentTab - 1]].Disable();

        Time.timeScale = _timeScale;

        tw_clampsLeft[0].Restart();
        tw_clampsLeft[1].Restart();
        tw_clampsRight[0].Restart();
        tw_clampsRight[1].Restart();

        rb_stone.isKinematic = false;
        rb_paper.isKinematic = false;

        isfallingStone = isFallingPaper = true;

        if(isWithAir) {
            // Spin and a sideways push are added to the paper only in the air tab.
            rb_paper.angularVelocity = new Vector3(0, 0, 10);
            yield return new WaitForSeconds(0.5f);
            rb_paper.velocity = new Vector3(2, 0, 0);
            yield return new WaitForSeconds(.25f);
            // The timers stop on a script schedule rather than on contact: the stone at 0.75 s and
            // the paper at 1.5 s in air, and both at 0.75 s in vacuum.
            isfallingStone = false;
            yield return new WaitForSeconds(.75f);
            isFallingPaper = false;
            go_paperShadow.SetActive(true);
        }else {
            yield return new WaitForSeconds(0.75f);
            isfallingStone = isFallingPaper = false;
            go_paperShadow.SetActive(true);
        }

        Time.timeScale = 1;

        // This tip has no shown flag, so it appears after every drop.
        UIManager.ShowTip(1);

        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    //-> MAJOR FUNCTION, here's the core components.
    //-> OnReset also gets called when tab changes.
    private void OnReset() {
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Disable();
        parameter.worldSpaceButton[str_dropButtons[currentTab - 1]].Enable();
        parameter.worldSpaceButton[str_slomoButtons[currentTab - 1]].Enable();

        // This stops a running drop so its later steps cannot stop timers or enable reset.
        StopAllCoroutines();

        DOTween.RewindAll();

        // Bodies are made kinematic before they are moved, so physics does not carry them on.
        rb_stone.isKinematic = true;
        rb_paper.isKinematic = true;

        rb_stone.transform.position = vec_stonePos;
        rb_stone.transform.eulerAngles = new Vector3(0, 0, 90);

        rb_paper.transform.position = vec_paperPos;
        rb_paper.transform.eulerAngles = new Vector3(0, 0, 90);

        isfallingStone = isFallingPaper = false;
        timerStone = 0; text_timerStone.text = "0.00";
        timerPaper = 0; text_timerPaper.text = "0.00";

        // With drag 3 in air the paper lags the stone. With 0 it falls with it.
        if(isWithAir)
            rb_paper.drag = 3f;
        else
            rb_paper.drag = 0f;

        go_glassBox.SetActive(!isWithAir);

        go_paperShadow.SetActive(false);
    }

    // Resetting Time.timeScale to 1 when quitting is required, because when not done that,
    // it stays in the Unity editor...
    private void OnApplicationQuit() {
        Time.timeScale = 1;
    }
}
