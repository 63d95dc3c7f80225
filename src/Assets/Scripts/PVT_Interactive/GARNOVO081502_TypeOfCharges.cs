/*
 * Runs a four-tab static-charge demo in which balloons, refills and a glass rod are rubbed and
 * then brought together, with every motion played as a DOTween tween. Start builds the tabs and
 * their buttons, creates every tween, and subscribes to the UI manager's events. Each button press
 * starts a coroutine that chains tweens and then enables the next button in the order rub,
 * rub&test, reset. A tab change or a reset stops the coroutines, rewinds and kills all tweens,
 * rebuilds them, and shows only the objects that tab uses.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class GARNOVO081502_TypeOfCharges : MonoBehaviour {
    #region Private Variables
    private PelmeLix.ParameterData parameter;
    /// <summary>
    /// One tween per motion, created in SetInitialParameters and replayed with Restart by the
    /// coroutines.
    /// </summary>
    private DG.Tweening.Tween tw_balloon1Init;
    private DG.Tweening.Tween tw_balloon1Rub;
    private DG.Tweening.Tween tw_balloon1HangMove;
    private DG.Tweening.Tween tw_balloon1HangRot;
    private DG.Tweening.Tween tw_balloon1Repel;
    private DG.Tweening.Tween tw_balloon1PlaceMove;
    private DG.Tweening.Tween tw_balloon1PlaceRot;
    private DG.Tweening.Tween tw_balloon1Attract;
    private DG.Tweening.Tween tw_balloon2Init;
    private DG.Tweening.Tween tw_balloon2Rub;
    private DG.Tweening.Tween tw_balloon2HangMove;
    private DG.Tweening.Tween tw_balloon2HangRot; 
    private DG.Tweening.Tween tw_balloon2Repel;
    private DG.Tweening.Tween tw_refill1Init;
    private DG.Tweening.Tween tw_refill1Rub;
    private DG.Tweening.Tween tw_refill1Move;
    private DG.Tweening.Tween tw_refill1Rot;
    private DG.Tweening.Tween tw_refill1Drop;
    private DG.Tweening.Tween tw_refill1Repel;
    private DG.Tweening.Tween tw_refill1RotFar;
    private DG.Tweening.Tween tw_refill1Attract;
    private DG.Tweening.Tween tw_refill2Init;
    private DG.Tweening.Tween tw_refill2Rub;
    private DG.Tweening.Tween tw_refill2Move;
    private DG.Tweening.Tween tw_refill2Rot;
    private DG.Tweening.Tween tw_refill2Drop;
    private DG.Tweening.Tween tw_glassRodInit;
    private DG.Tweening.Tween tw_glassRodRub;
    private DG.Tweening.Tween tw_glassRodMove;
    private DG.Tweening.Tween tw_glassRodRot;

    /// <summary>
    /// One-based tab number, so `currentTab - 1` indexes the four parallel string arrays below.
    /// </summary>
    private int currentTab = 1;
    /// <summary>
    /// The four arrays are parallel: index i holds tab i+1's name and its three button keys, which
    /// OnParameterChange compares against.
    /// </summary>
    private string[] str_tabs = { "balloonBalloon", "refillRefill", "balloonRefill", "balloonGlassRod" };
    private string[] str_rubButtons = { "rub1", "rub2", "rub3", "rub4" };
    private string[] str_nearButtons = { "rub&test1", "rub&test2", "rub&test3", "rub&test4" };
    private string[] str_resetButtons = { "reset1", "reset2", "reset3", "reset4" };
    #endregion

    #region Public Variables
    [Header("GameObjects")]
    public Transform tr_balloon1;
    public Transform tr_balloon2;
    public Transform tr_thread1;
    public Transform tr_thread2;
    public Transform tr_refill1;
    public Transform tr_refill2;
    public Transform tr_refillDropPoint;
    public Transform tr_refillHoverPoint;
    public Transform tr_glassRod;
    public Transform tr_surfaces2;
    public GameObject go_stand;
    public GameObject go_beaker;
    public Transform[] tr_rubFollows;
    public Transform[] tr_nearFollows;
    #endregion
    #region Default Methods
    /// <summary>
    /// Use this method to perform necessary actions upon
    /// calling of this script
    /// </summary>
    void Start() {
        // CreateUI must run first, because it adds the buttons and fills `parameter`, which
        // SetInitialParameters reads.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Performs the task when this ongect is destroyed
    /// </summary>
    void OnDestroy() {
        // Removes the handlers from the static UIManager events, so a destroyed component is no
        // longer called.
        UnsubscribeEvents();
    }
    #endregion

    void CreateUI() {
        for(int i = 0; i < 4; i++) //call 4 times one for each tab
        {
            PelmeLix.UIManager.AddTab(str_tabs[i]);
            PelmeLix.UIManager.AddWorldSpaceButton(str_tabs[i], str_rubButtons[i], tr_rubFollows[i], Vector3.up);
            PelmeLix.UIManager.AddWorldSpaceButton(str_tabs[i], str_nearButtons[i], tr_nearFollows[i], Vector3.up);
            // Unlike the other two buttons, the reset button is placed at a fixed vector rather
            // than made to follow a transform.
            PelmeLix.UIManager.AddWorldSpaceButton(str_tabs[i], str_resetButtons[i], new Vector3(-20, 100));   
        }
        parameter = PelmeLix.UIManager.GetParameterData();
    }

    /// <summary>
    /// Also runs on every reset, so it must restore the whole starting state: rub enabled, the
    /// other buttons disabled, balloons detached from threads, and fresh tweens built from the
    /// current positions.
    /// </summary>
    void SetInitialParameters() {
        for (int i = 0; i < 4; i++) //Four tabs with button
        {
            parameter.worldSpaceButton[str_rubButtons[i]].Enable();
            parameter.worldSpaceButton[str_nearButtons[i]].Disable();
            parameter.worldSpaceButton[str_resetButtons[i]].Disable();
        }

        // Moves each balloon onto its thread's parent, so the thread-rotation tweens don't swing a
        // balloon until a coroutine parents it to the thread again.
        tr_balloon1.parent = tr_thread1.parent;
        tr_balloon2.parent = tr_thread2.parent;

        tw_balloon1Init = tr_balloon1.DOMoveZ(-0.5f, 0.5f);
        // Yoyo with 6 loops of 0.25 s runs for 1.5 s, going there and back three times. An even
        // loop count ends the tween at the position it started from.
        tw_balloon1Rub = tr_balloon1.DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_balloon1HangMove = tr_balloon1.DOMoveY(1.4f, 0.5f);
        tw_balloon1HangRot = tr_balloon1.DOLocalRotate(new Vector3(0, 0, -60), 0.5f);

        tw_balloon2Init = tr_balloon2.DOMoveZ(-0.5f, 0.5f);
        tw_balloon2Rub = tr_balloon2.DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        // A Vector3 built from two values has z = 0, so this also pulls the balloon back onto the
        // z = 0 plane.
        tw_balloon2HangMove = tr_balloon2.DOMove(new Vector3(-0.1f, 1.4f), 0.5f);
        tw_balloon2HangRot = tr_balloon2.DOLocalRotate(new Vector3(0, 0, -60), 0.5f);

        tw_balloon1Repel = tr_thread1.DOLocalRotate(new Vector3(0, 0, -15), 1f);
        tw_balloon2Repel = tr_thread2.DOLocalRotate(new Vector3(0, 0, 15), 1f);

        tw_refill1Init = tr_refill1.DOMoveZ(-0.5f, 0.5f);
        tw_refill1Rub = tr_refill1.DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        // Reads the drop point's position now, so moving that point later has no effect until the
        // tweens are rebuilt.
        tw_refill1Move = tr_refill1.DOMove(new Vector3(tr_refillDropPoint.position.x, 0.8f, tr_refillDropPoint.position.z), 1f);
        tw_refill1Rot = tr_refill1.DORotate(tr_refillDropPoint.localEulerAngles, 1.5f);
        tw_refill1Drop = tr_refill1.DOMove(tr_refillDropPoint.position, 0.5f);
        tw_refill2Init = tr_refill2.DOMoveZ(-0.5f, 0.5f);
        tw_refill2Rub = tr_refill2.DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_refill2Move = tr_refill2.DOMove(tr_refillHoverPoint.position, 0.5f);
        tw_refill2Rot = tr_refill2.DOLocalRotate(tr_refillHoverPoint.localEulerAngles, 1.5f);

        tw_refill1Repel = tr_refill1.DOLocalRotate(new Vector3(-110, 270, 0), 0.5f);
        // With z left at 0 this matches the angles of tw_refill1Repel, but it runs over 1.5 s
        // instead of 0.5 s.
        tw_refill1RotFar = tr_refill1.DOLocalRotate(new Vector3(-110, 270), 1.5f);
        tw_refill1Attract = tr_refill1.DOLocalRotate(new Vector3(-85, 270, 0), 0.5f);

        tw_balloon1PlaceMove = tr_balloon1.DOMove(new Vector3(1.51f, 1.25f), 1f);

        tw_glassRodInit = tr_glassRod.DOMoveZ(-0.5f, 0.5f);
        tw_glassRodRub = tr_glassRod.DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_glassRodMove = tr_glassRod.DOMove(new Vector3(-0.225f, 0.3f), 1f);
        tw_glassRodRot = tr_glassRod.DORotate(new Vector3(-90, 270), 1f);

        tw_balloon1Attract = tr_thread1.DOLocalRotate(new Vector3(0, 0, 10), 1f);
    }

    void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }

    /// <summary>
    /// Maps a pressed button to a coroutine by tab. For rub, tabs 1 and 4 use the balloon and tabs
    /// 2 and 3 use refill 1. For rub&amp;test, tabs 1 to 4 use balloon 2, refill 2, balloon 1 and
    /// the glass rod. A key from another tab matches none of the branches and is ignored.
    /// </summary>
    void OnParameterChange(string _parameter) {
        if(_parameter == str_rubButtons[currentTab - 1]) {
            if(currentTab == 1 || currentTab == 4) {
                StartCoroutine(Balloon1Rub());
            }
            else {
                StartCoroutine(Refill1Rub());
            }
        }
        else if (_parameter == str_nearButtons[currentTab - 1]) {
            if(currentTab == 1) {
                StartCoroutine(Balloon2Rub());
            }
            else if(currentTab == 2) {
                StartCoroutine(Refill2Rub());
            }
            else if(currentTab == 3) {
                StartCoroutine(Balloon1Rub());
            }
            else {
                StartCoroutine(GlassRodRub());
            }
        }
        else if (_parameter == str_resetButtons[currentTab - 1]) {
            OnReset();
        }
    }

    void OnTabChange(int _prevTab, int _currentTab) {
        currentTab = _currentTab;
        // Resets before switching objects, so nothing from the previous tab is still moving or
        // half-placed.
        OnReset();

        // Tab 1 shows two balloons on threads. Tab 2 shows two refills and a beaker. Tab 3 shows
        // balloon 1, refill 1 and the beaker. Tab 4 shows balloon 1 on a thread with the glass
        // rod.
        tr_balloon1.gameObject.SetActive(currentTab != 2);
        tr_balloon2.gameObject.SetActive(currentTab == 1);
        tr_refill1.gameObject.SetActive(currentTab == 2 || currentTab == 3);
        tr_refill2.gameObject.SetActive(currentTab == 2);
        tr_glassRod.gameObject.SetActive(currentTab == 4);
        tr_surfaces2.GetChild(0).gameObject.SetActive(currentTab != 4);
        tr_surfaces2.GetChild(1).gameObject.SetActive(currentTab == 4);
        tr_thread1.gameObject.SetActive(currentTab == 1 || currentTab == 4);
        tr_thread2.gameObject.SetActive(currentTab == 1);
        go_stand.gameObject.SetActive(currentTab == 1 || currentTab == 4);
        go_beaker.SetActive(currentTab == 2 || currentTab == 3);
    }

    /// <summary>
    /// Disables both buttons first, so a second press can't start an overlapping run. The rub
    /// itself is push out, 1.5 s of yoyo, then smooth rewind back to the start.
    /// </summary>
    IEnumerator Balloon1Rub() {
        parameter.worldSpaceButton[str_rubButtons[currentTab - 1]].Disable();
        parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Disable();

        tw_balloon1Init.Restart();
        yield return tw_balloon1Init.WaitForCompletion();
        tw_balloon1Rub.Restart();
        yield return tw_balloon1Rub.WaitForCompletion();
        tw_balloon1Init.SmoothRewind();
        yield return tw_balloon1Init.WaitForRewind();

        // On tabs 1 and 4 the balloon is hung on thread 1 and the rub&test step comes next. On tab
        // 3 it is moved beside refill 1, which is turned to show attraction, and the sequence
        // ends.
        if (currentTab != 3) {
            tw_balloon1HangMove.Restart();
            tw_balloon1HangRot.Restart();
            yield return tw_balloon1HangRot.WaitForCompletion();
            // The balloon is parented only after it reaches the hang pose, so later rotations of
            // thread 1 carry it along.
            tr_balloon1.parent = tr_thread1;
            parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Enable();
        }
        else {
            tw_balloon1PlaceMove.Restart();
            yield return tw_balloon1PlaceMove.WaitForCompletion();

            tw_refill1Attract.Restart();
            yield return tw_refill1Attract.WaitForCompletion();

            PelmeLix.UIManager.ShowTip(1);
            parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
        }
    }

    /// <summary>
    /// Only rub&amp;test needs disabling here, since Balloon1Rub already disabled the rub button.
    /// After hanging, both threads turn by ±15°, pushing the balloons apart.
    /// </summary>
    IEnumerator Balloon2Rub() {
        parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Disable();

        tw_balloon2Init.Restart();
        yield return tw_balloon2Init.WaitForCompletion();
        tw_balloon2Rub.Restart();
        yield return tw_balloon2Rub.WaitForCompletion();
        tw_balloon2Init.SmoothRewind();
        yield return tw_balloon2Init.WaitForRewind();

            tw_balloon2HangMove.Restart();
            tw_balloon2HangRot.Restart();
            yield return tw_balloon2HangRot.WaitForCompletion();

        tr_balloon2.parent = tr_thread2;

        tw_balloon1Repel.Restart();
        tw_balloon2Repel.Restart();
        // Both repel tweens last 1 s, so waiting on one of them covers both.
        yield return tw_balloon2Repel.WaitForCompletion();

        PelmeLix.UIManager.ShowTip(1);
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    /// <summary>
    /// The 1 s move is started but not awaited. The 1.5 s rotation that follows outlasts it, so the
    /// drop begins only after both have finished.
    /// </summary>
    IEnumerator Refill1Rub() {
        parameter.worldSpaceButton[str_rubButtons[currentTab - 1]].Disable();

        tw_refill1Init.Restart();
        yield return tw_refill1Init.WaitForCompletion();
        tw_refill1Rub.Restart();
        yield return tw_refill1Rub.WaitForCompletion();
        tw_refill1Init.SmoothRewind();
        yield return tw_refill1Init.WaitForRewind();

            tw_refill1Move.Restart();
        // Tab 2 turns the refill to the drop point's angles. Tab 3 uses fixed angles of (-110,
        // 270, 0).
        if(currentTab == 2) {
            tw_refill1Rot.Restart();
            yield return tw_refill1Rot.WaitForCompletion();
        }
        else {
            tw_refill1RotFar.Restart();
            yield return tw_refill1RotFar.WaitForCompletion();
        }
            tw_refill1Drop.Restart();
            yield return tw_refill1Drop.WaitForCompletion();

        parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Enable();
    }

    IEnumerator Refill2Rub() {
        // Move (0.5 s) and rotation (1.5 s) start together, but only the move is awaited. Refill
        // 1's repel turn therefore begins while refill 2 is still rotating.
        parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Disable();

        tw_refill2Init.Restart();
        yield return tw_refill2Init.WaitForCompletion();
        tw_refill2Rub.Restart();
        yield return tw_refill2Rub.WaitForCompletion();
        tw_refill2Init.SmoothRewind();
        yield return tw_refill2Init.WaitForRewind();

            tw_refill2Move.Restart();
            tw_refill2Rot.Restart();
            yield return tw_refill2Move.WaitForCompletion();

            tw_refill1Repel.Restart();
            yield return tw_refill1Repel.WaitForCompletion();

            PelmeLix.UIManager.ShowTip(1);

        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    /// <summary>
    /// Unlike the other rub coroutines, this one doesn't rewind the z push. The move that follows
    /// targets z = 0, which brings the rod back onto the plane.
    /// </summary>
    IEnumerator GlassRodRub() {
        parameter.worldSpaceButton[str_nearButtons[currentTab - 1]].Disable();

        tw_glassRodInit.Restart();
        yield return tw_glassRodInit.WaitForCompletion();
        tw_glassRodRub.Restart();
        yield return tw_glassRodRub.WaitForCompletion();

            tw_glassRodMove.Restart();
            tw_glassRodRot.Restart();
            yield return tw_glassRodMove.WaitForCompletion();

            // Turns thread 1, and with it balloon 1, by 10° toward the charged rod.
            tw_balloon1Attract.Restart();
            yield return tw_balloon1Attract.WaitForCompletion();

            PelmeLix.UIManager.ShowTip(1);
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    /// <summary>
    /// Order matters here. Coroutines are stopped first, so none can restart a tween.
    /// RewindAll(true) returns every tween's target to its start, then KillAll discards the tweens,
    /// and SetInitialParameters rebuilds them from those restored positions.
    /// </summary>
    void OnReset() {
        StopAllCoroutines();
        DOTween.RewindAll(true);
        DOTween.KillAll(false);
        SetInitialParameters();
        CameraManager.ResetCamera();

        // Forces z back to 0 after rebuilding. The rebuilt tweens have already read their start
        // positions, so any objects left off that plane are snapped back onto it.
        tr_balloon1.position = new Vector3(tr_balloon1.position.x, tr_balloon1.position.y, 0);
        tr_balloon2.position = new Vector3(tr_balloon2.position.x, tr_balloon2.position.y, 0);
        tr_refill1.position = new Vector3(tr_refill1.position.x, tr_refill1.position.y, 0);
        tr_refill2.position = new Vector3(tr_refill2.position.x, tr_refill2.position.y, 0);
    }
}
