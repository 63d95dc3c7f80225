/*
 * Simulates ploughing with two tabs, a plough tab and a working tab. On the working tab a Plough
 * button drives the cow along one of four strips per press. Meanwhile, each frame feeds the
 * plough's X into that strip's shader, and the cow then turns and steps sideways to the next
 * strip. After the fourth strip only Reset stays available. OnReset stops coroutines, rewinds all
 * tweens and re-runs SetInitialParameters, and every tab change triggers it.
 */
using UnityEngine;
using DG.Tweening;
using PelmeLix;
using System.Collections;

public class GARNOVO080101_PreparationOfSoil : MonoBehaviour
{
    ParameterData param;

    public GameObject[] go_setups;
    public Transform tr_cow, tr_cowSpawn;
    public Animator[] anim_cow;
    public GameObject go_plough;
    public Transform[] tr_ploughed;
    /// <summary>
    /// Ranges from 0 to 3 and indexes both tr_ploughed and mat_ploughed.
    /// </summary>
    int currentStrip;
    bool isPloughing;
    /// <summary>
    /// Two rotations that OnPlough alternates between, each taking 7.5 s.
    /// </summary>
    Tween[] tw_cowRotate = new Tween[2];
    Tween tw_cowMove, tw_cowSide;
    Material[] mat_ploughed = new Material[4];
    string str_tabWorking = "working";
    string str_tabPlough = "plough";
    string str_buttonPlough = "plough";
    string str_buttonReset = "reset";
    string str_currentPosition = "_CurrentPosition";
    string str_invertFilling = "_IsInvertFilling";


    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void Update()
    {
        if (isPloughing)
        {
            // Only the X component follows the plough; the other three components are fixed.
            mat_ploughed[currentStrip].SetVector(str_currentPosition, new Vector4(go_plough.transform.position.x, -4, -10, 1));
        }
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_tabPlough);
        UIManager.AddTab(str_tabWorking);
        // Both buttons are anchored to strip 0, with Plough 30 units and Reset 10 units above it.
        UIManager.AddWorldSpaceButton(str_tabWorking, str_buttonPlough, tr_ploughed[0], new Vector3(0f, 30f, 0f), null);
        UIManager.AddWorldSpaceButton(str_tabWorking, str_buttonReset, tr_ploughed[0], new Vector3(0, 10, 0), null);
        param = UIManager.GetParameterData();
        // The first tip is deferred by 0.1 s.
        Invoke("DelayTip", 0.1f);
    }
    void DelayTip()
    {
        UIManager.ShowTip(1);
    }

    void SetInitialParameters()
    {
        param.worldSpaceButton[str_buttonPlough].Enable();
        param.worldSpaceButton[str_buttonReset].Disable();
        tr_cow.position = tr_cowSpawn.position;
        tr_cow.eulerAngles = Vector3.zero;
        anim_cow[0].speed = 0;
        anim_cow[1].speed = 0;
        go_plough.SetActive(false);
        currentStrip = 0;
        // Recreated on every reset, so the rotations always start from the zeroed orientation set
        // above.
        tw_cowRotate[0] = tr_cow.DORotate(new Vector3(0f, 359.9999f, 0f), 7.5f);
        tw_cowRotate[1] = tr_cow.DORotate(new Vector3(0f, 180.0001f, 0f), 7.5f);
        
        for (int i = 0; i < 4; i++)
        {
            // Renderer.material returns a per-renderer instance, so each strip's fill can be
            // changed on its own. Odd strips (1 and 3) get _IsInvertFilling 1, and each fill
            // starts at its strip's child 0 X.
            mat_ploughed[i] = tr_ploughed[i].GetComponent<Renderer>().material;
            mat_ploughed[i].SetFloat(str_invertFilling, i % 2);
            mat_ploughed[i].SetVector(str_currentPosition, new Vector4(tr_ploughed[i].GetChild(0).position.x, -4, -10, 1));
        }
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange(string _param)
    {
        if (_param == str_buttonPlough)
        {
            StartCoroutine(OnPlough());
        }
        else if (_param == str_buttonReset)
        {
            OnReset();
        }
    }
    void OnTabChange(int _prevTab, int _currentTab)
    {
        OnReset();
        // Tab 1 shows setup 0; any other tab shows setup 1.
        go_setups[0].SetActive(_currentTab == 1);
        go_setups[1].SetActive(_currentTab != 1);
        CameraManager.ResetCamera();
    }

    IEnumerator OnPlough()
    {
        param.worldSpaceButton[str_buttonPlough].Disable();
        param.worldSpaceButton[str_buttonReset].Disable();
        isPloughing = true;
        anim_cow[0].speed = 1;
        anim_cow[1].speed = 1;
        // Over 20 s the cow moves to the X of the strip's child 1. Restart plays the tween from
        // its start whatever the autoplay default is.
        tw_cowMove = tr_cow.DOMoveX(tr_ploughed[currentStrip].GetChild(1).position.x, 20f);
        tw_cowMove.Restart();
        yield return new WaitForSeconds(0.25f);
        go_plough.SetActive(true);
        // Resumes at 15 s into the 20 s move, so the turn and sidestep overlap the last 5 s of
        // travel.
        yield return tw_cowMove.WaitForPosition(15f);
        UIManager.ShowTip(1);
        // For strips 0–2 the cow turns (index (0+1)%2 = 1 after strip 0, then 0, then 1) and moves
        // in Z to the next strip's child 0 over 7.5 s, then Plough is re-enabled. After strip 3 it
        // just finishes the move and Plough stays disabled.
        if (currentStrip < 3)
        {
            tw_cowRotate[(currentStrip + 1) % 2].Restart();
            tw_cowSide = tr_cow.DOMoveZ(tr_ploughed[currentStrip + 1].GetChild(0).position.z, 7.5f);
            tw_cowSide.Restart();
            yield return tw_cowSide.WaitForCompletion();
            currentStrip += 1;
            param.worldSpaceButton[str_buttonPlough].Enable();
        }
        else
        {
            yield return tw_cowMove.WaitForCompletion();
        }
        anim_cow[0].speed = 0;
        anim_cow[1].speed = 0;        
        go_plough.SetActive(false);
        param.worldSpaceButton[str_buttonReset].Enable();
    }

    void OnReset()
    {
        // The coroutine is stopped first so that it cannot re-enable buttons after the reset.
        // RestartAll and PauseAll then rewind every tween before SetInitialParameters rebuilds the
        // state.
        StopAllCoroutines();
        DOTween.RestartAll();
        DOTween.PauseAll();
        SetInitialParameters();
    }
}
