/*
 * Drives a four-tab charging-by-rubbing demo in which one object per tab is rubbed on a chosen
 * surface and then pulled small paper rigidbodies toward itself. Start builds the UI, creates the
 * rub tweens and subscribes to UIManager events; OnDestroy unsubscribes. A rub button starts the
 * OnRub coroutine, which plays the current object's tweens in sequence and, for most objects, sets
 * isAttracting so Update pulls papers each frame. Reset, or a tab change, stops everything,
 * rebuilds the tweens and puts the papers back.
 */
using DG.Tweening;
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO081501_ChargingbyRubbing : MonoBehaviour
{
    private ParameterData parameter;

    /// <summary>
    /// One-based tab index; every control lookup subtracts one to index the per-tab arrays and
    /// col_bodies.
    /// </summary>
    private int currentTab = 1;
    /// <summary>
    /// Entry i of every per-tab array belongs to tab i + 1, so all four arrays and col_bodies must
    /// stay in the same order.
    /// </summary>
    private string[] str_tabs = new string[] { "refill", "balloon", "eraser", "metalSpoon" };
    private string[] str_rubButtons = new string[] { "rub1", "rub2", "rub3", "rub4" };
    private string[] str_resetButtons = new string[] { "reset1", "reset2", "reset3", "reset4" };
    private string[] str_rubTime = new string[] { "rubTime1", "rubTime2", "rubTime3", "rubTime4" };
    private string[] str_surfaceSelect = new string[] { "surfaceSelect1", "surfaceSelect2", "surfaceSelect3", "surfaceSelect4" };
    /// <summary>
    /// Labels for the rub-time slider's values 1 to 3.
    /// </summary>
    private List<string> str_timeList = new List<string> { "low", "medium", "high" };
    private List<string> str_surfaceList = new List<string> { "woollenCloth", "polythene" };

    /// <summary>
    /// One collider per tab; its parent transform is what the tweens move, and its closest point is
    /// where papers are pulled.
    /// </summary>
    public Collider[] col_bodies;
    /// <summary>
    /// Each object's four tweens: move to the surface, rub back and forth, lift, then move over the
    /// papers.
    /// </summary>
    private Tween[] tw_refill = new Tween[4];
    private Tween[] tw_balloon = new Tween[4];
    private Tween[] tw_eraser = new Tween[4];
    private Tween[] tw_spoon = new Tween[4];
    public Rigidbody[] rb_papers;
    /// <summary>
    /// Its first nine children hold the rest pose that OnReset copies back onto the papers.
    /// </summary>
    public Transform tr_paperPositions;
    /// <summary>
    /// Set at the end of a rub and cleared by OnReset; while true, Update applies attraction
    /// forces.
    /// </summary>
    private bool isAttracting;
    /// <summary>
    /// Index matches the surface toggle's selected index; element 0 also anchors the world-space
    /// buttons.
    /// </summary>
    public GameObject[] go_surfaces;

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
        for (int i = 0; i < 4; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_rubButtons[i], go_surfaces[0].transform, Vector3.up);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_resetButtons[i], go_surfaces[0].transform, Vector3.up);
            UIManager.AddToggleGroup(str_tabs[i], str_surfaceSelect[i], str_surfaceList);
            // Slider from 1 to 3, starting at 2, labelled low, medium and high.
            UIManager.AddSlider(str_tabs[i], str_rubTime[i], string.Empty, 1, 3, 2, 0, null, str_timeList);
        }
        // Fetched after all controls exist, so the lookups by name below can find them.
        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        for (int i = 0; i < 4; i++)
        {
            // Reset stays unusable until a rub finishes.
            parameter.worldSpaceButton[str_resetButtons[i]].Disable();
        }

        tw_refill[0] = col_bodies[0].transform.parent.DOMoveX(-0.5f, 0.5f);
        // Six yoyo loops of 0.25 s swing the object out and back three times, so one play lasts
        // 1.5 s.
        tw_refill[1] = col_bodies[0].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_refill[2] = col_bodies[0].transform.parent.DOMove(new Vector3(1.6f, 0.6f), 1);
        tw_refill[3] = col_bodies[0].transform.parent.DOMove(new Vector3(2.2f, 0.15f), 1);

        tw_balloon[0] = col_bodies[1].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_balloon[1] = col_bodies[1].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_balloon[2] = col_bodies[1].transform.parent.DOMove(new Vector3(1.6f, 1), 1);
        tw_balloon[3] = col_bodies[1].transform.parent.DOMove(new Vector3(2.2f, 0.7f), 1);

        tw_eraser[0] = col_bodies[2].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_eraser[1] = col_bodies[2].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_eraser[2] = col_bodies[2].transform.parent.DOMove(new Vector3(1.6f, 0.6f), 1);
        tw_eraser[3] = col_bodies[2].transform.parent.DOMove(new Vector3(2.2f, 0.4f), 1);

        tw_spoon[0] = col_bodies[3].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_spoon[1] = col_bodies[3].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_spoon[2] = col_bodies[3].transform.parent.DOMove(new Vector3(1.6f, 0.5f), 1);
        tw_spoon[3] = col_bodies[3].transform.parent.DOMove(new Vector3(2.2f, 0.3f), 1);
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
        // Only controls of the visible tab are handled; events from other tabs' controls are
        // ignored.
        if (_parameter == str_surfaceSelect[currentTab - 1])
        {
            for (int i = 0; i < 2; i++)
            {
                // Shows just the surface whose index equals the toggle selection, e.g. selection 1
                // shows go_surfaces[1] and hides go_surfaces[0].
                go_surfaces[i].SetActive(i == parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].selected);
            }
        }
        else if (_parameter == str_rubButtons[currentTab - 1])
        {
            StartCoroutine(OnRub());
        }
        else if (_parameter == str_resetButtons[currentTab - 1])
        {
            OnReset();
        }
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Set before OnReset so the reset re-enables the new tab's controls.
        currentTab = _currentTab;
        // Stops any rub in progress and returns the papers before the objects are swapped.
        OnReset();
        for (int i = 0; i < 4; i++)
        {
            // Shows only the object that belongs to the current tab.
            col_bodies[i].transform.parent.gameObject.SetActive(i == currentTab - 1);
        }
        for (int i = 0; i < 2; i++)
        {
            go_surfaces[i].SetActive(i == parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].selected);
        }
    }

    private void Update()
    {
        if (isAttracting)
        {
            // Slider value times two papers are pulled, e.g. medium (2) moves the first four;
            // rb_papers needs at least six entries.
            for (int i = 0; i < parameter.slider[str_rubTime[currentTab - 1]].value * 2; i++)
            {
                // Vector from the paper to the nearest point on the object's collider, so the pull
                // grows with distance.
                Vector3 diff = col_bodies[currentTab - 1].ClosestPoint(rb_papers[i].position) - rb_papers[i].position;
                if (diff.magnitude > 0.02f)
                {
                    // Force is ten times the gap, applied every frame while the paper is farther
                    // than 0.02 away.
                    rb_papers[i].AddForce(diff * 10);
                }
                else
                {
                    // Within 0.02 of the object the paper is frozen in place so it looks stuck to
                    // it.
                    rb_papers[i].isKinematic = true;
                }
            }
        }
    }

    private IEnumerator OnRub()
    {
        // Rub, slider and surface controls stay locked until OnReset re-enables them.
        parameter.worldSpaceButton[str_rubButtons[currentTab - 1]].Disable();
        parameter.slider[str_rubTime[currentTab - 1]].interactable = false;
        parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].interactable = false;
        switch (currentTab - 1)
        {
            case 0:
                tw_refill[0].Restart();
                yield return tw_refill[0].WaitForCompletion();
                // The rub tween is replayed once per slider step, e.g. high (3) gives three 1.5 s
                // plays, 4.5 s in all.
                for (int i = 0; i < parameter.slider[str_rubTime[currentTab - 1]].value; i++)
                {
                    tw_refill[1].Restart();
                    yield return tw_refill[1].WaitForCompletion();
                }
                tw_refill[2].Restart();
                yield return tw_refill[2].WaitForCompletion();
                tw_refill[3].Restart();
                yield return tw_refill[3].WaitForCompletion();
                isAttracting = true;
                break;
            case 1:
                tw_balloon[0].Restart();
                yield return tw_balloon[0].WaitForCompletion();
                for (int i = 0; i < parameter.slider[str_rubTime[currentTab - 1]].value; i++)
                {
                    tw_balloon[1].Restart();
                    yield return tw_balloon[1].WaitForCompletion();
                }
                tw_balloon[2].Restart();
                yield return tw_balloon[2].WaitForCompletion();
                tw_balloon[3].Restart();
                yield return tw_balloon[3].WaitForCompletion();
                isAttracting = true;
                break;
            case 2:
                tw_eraser[0].Restart();
                yield return tw_eraser[0].WaitForCompletion();
                for (int i = 0; i < parameter.slider[str_rubTime[currentTab - 1]].value; i++)
                {
                    tw_eraser[1].Restart();
                    yield return tw_eraser[1].WaitForCompletion();
                }
                tw_eraser[2].Restart();
                yield return tw_eraser[2].WaitForCompletion();
                tw_eraser[3].Restart();
                yield return tw_eraser[3].WaitForCompletion();
                isAttracting = true;
                break;
            case 3:
                tw_spoon[0].Restart();
                yield return tw_spoon[0].WaitForCompletion();
                for (int i = 0; i < parameter.slider[str_rubTime[currentTab - 1]].value; i++)
                {
                    tw_spoon[1].Restart();
                    yield return tw_spoon[1].WaitForCompletion();
                }
                tw_spoon[2].Restart();
                yield return tw_spoon[2].WaitForCompletion();
                tw_spoon[3].Restart();
                yield return tw_spoon[3].WaitForCompletion();
                // This branch never sets isAttracting, so after the spoon's rub no papers are
                // pulled.
                break;
        }
        // Reached after every branch, so the tip and the reset button appear for all four objects.
        UIManager.ShowTip(1);
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    private void OnReset()
    {
        isAttracting = false;
        // Ends an OnRub still waiting on tweens, so it cannot later set isAttracting or enable
        // buttons.
        StopAllCoroutines();
        // Rewinding first returns every tweened object to its start position before the tweens are
        // killed.
        DOTween.RewindAll();
        DOTween.KillAll(false);
        // The killed tweens cannot be restarted, so a new set is built; this also disables all
        // reset buttons again.
        SetInitialParameters();
        // Assumes at least nine papers and nine children under tr_paperPositions.
        for (int i = 0; i < 9; i++)
        {
            rb_papers[i].transform.localPosition = tr_paperPositions.GetChild(i).localPosition;
            rb_papers[i].transform.localRotation = tr_paperPositions.GetChild(i).localRotation;
            // Toggled on then off so each paper ends non-kinematic, undoing the freeze applied in
            // Update.
            rb_papers[i].isKinematic = true;
            rb_papers[i].isKinematic = false;
        }
        // Unlocks the controls for the current tab only, matching what OnRub locked.
        parameter.worldSpaceButton[str_rubButtons[currentTab - 1]].Enable();
        parameter.slider[str_rubTime[currentTab - 1]].interactable = true;
        parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].interactable = true;
    }
}
