/*
 * Runs a two-tab electroscope demonstration, a charged tab and an uncharged tab, each with its own
 * test and reset buttons and its own surface and body toggle groups. Start builds the UI,
 * prebuilds DOTween motions for the four bodies and the two foils, then listens to UIManager
 * events. Pressing test runs the OnRub coroutine, which locks the tab's controls and plays the
 * chosen body's motions in order. Reset stops the coroutine, rewinds and kills all tweens, and
 * builds them again. currentTab is 1-based and decides which tab's control keys every handler
 * reacts to.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PelmeLix;
using UnityEngine;


public class GARNOVO081503_SimpleElectroscope : MonoBehaviour
{
    /// <summary>
    /// Filled by CreateUI from UIManager; SetInitialParameters and every handler read buttons and
    /// toggle groups from it, so CreateUI must run first.
    /// </summary>
    ParameterData parameter;

    /// <summary>
    /// 1-based tab number, as passed to OnTabChange; every array lookup below uses currentTab - 1.
    /// </summary>
    int currentTab = 1;
    /// <summary>
    /// Index into str_bodyList and tr_bodies of the body shown and animated; stays 0 until the body
    /// toggle group changes or a tab switch reads it.
    /// </summary>
    int currentBody = 0;

    /// <summary>
    /// Each pair below holds one key per tab, index 0 for the first tab and 1 for the second, so a
    /// handler only reacts to the current tab's keys.
    /// </summary>
    string[] str_tabs = { "charged", "uncharged" };
    string[] str_testButtons = { "test1", "test2" };
    string[] str_resetButtons = { "reset1", "reset2" };
    string[] str_bodySelect = { "bodySelect1", "bodySelect2" };
    string[] str_surfaceSelect = { "surfaceSelect1", "surfaceSelect2" };
    List<string> str_bodyList = new List<string> { "refill", "balloon", "eraser","metalSpoon" };
    List<string> str_surfaceList = new List<string> { "woollenCloth", "polythene" };


    /// <summary>
    /// Four bodies in str_bodyList order; the tweens move each body's parent and the toggles show
    /// or hide that parent, not the body itself.
    /// </summary>
    public Transform[] tr_bodies;
    public Transform[] tr_foils;


    /// <summary>
    /// Per body, [0] slides to x -0.5, [1] is the rubbing yoyo and [2] moves the body to the
    /// electroscope, matching OnRub's steps.
    /// </summary>
    Tween[] tw_refill = new Tween[4];
    Tween[] tw_balloon = new Tween[4];
    Tween[] tw_eraser = new Tween[4];
    Tween[] tw_spoon = new Tween[4];
    Tween[] tw_foils = new Tween[2];

    /// <summary>
    /// Surfaces in str_surfaceList order; element 0 also anchors both tabs' buttons.
    /// </summary>
    public GameObject[] go_surfaces;



    // Start is called before the first frame update
    void Start()
    {
        // Order matters: SetInitialParameters reads parameter, which CreateUI fetches.
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        for (int i = 0; i < 2; i++)
        {
            UIManager.AddTab(str_tabs[i]);

            // Test and reset share one anchor and offset; reset starts disabled and is enabled
            // only when a test run finishes.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_testButtons[i], go_surfaces[0].transform, 1.5f * Vector3.up);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_resetButtons[i], go_surfaces[0].transform, 1.5f * Vector3.up);

            UIManager.AddToggleGroup(str_tabs[i], str_surfaceSelect[i], str_surfaceList);
            UIManager.AddToggleGroup(str_tabs[i], str_bodySelect[i], str_bodyList);
        }

        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        for (int i = 0; i < 2; i++)
        {
            // OnReset calls this method again, so each reset disables both reset buttons again.
            parameter.worldSpaceButton[str_resetButtons[i]].Disable();
        }

        // OnReset kills every tween and then calls this method, so OnRub restarts freshly built
        // tweens after each reset.
        tw_refill[0] = tr_bodies[0].transform.parent.DOMoveX(-0.5f, 0.5f);
        // Rubbing motion: from -0.5 to 0.5 in 0.25 s, yoyoed 6 times for 1.5 s in all; an even
        // loop count ends back at x -0.5.
        tw_refill[1] = tr_bodies[0].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        // Each body gets its own end point near the electroscope; z is 0 because the Vector3 is
        // built from two values.
        tw_refill[2] = tr_bodies[0].transform.parent.DOMove(new Vector3(1.9f, 1.75f), 1.0f);
        tw_refill[3] = tr_bodies[0].transform.parent.DOMove(new Vector3(2.2f, 0.15f), 1.0f);

        tw_balloon[0] = tr_bodies[1].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_balloon[1] = tr_bodies[1].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_balloon[2] = tr_bodies[1].transform.parent.DOMove(new Vector3(1.5f, 2.0f), 1.0f);
        tw_balloon[3] = tr_bodies[1].transform.parent.DOMove(new Vector3(2.2f, 0.70f), 1.0f);

        tw_eraser[0] = tr_bodies[2].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_eraser[1] = tr_bodies[2].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_eraser[2] = tr_bodies[2].transform.parent.DOMove(new Vector3(1.75f, 1.85f), 1.0f);
        tw_eraser[3] = tr_bodies[2].transform.parent.DOMove(new Vector3(2.2f, 0.4f), 1.0f);

        tw_spoon[0] = tr_bodies[3].transform.parent.DOMoveX(-0.5f, 0.5f);
        tw_spoon[1] = tr_bodies[3].transform.parent.DOMoveX(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
        tw_spoon[2] = tr_bodies[3].transform.parent.DOMove(new Vector3(1.6f, 1.75f), 1.0f);
        tw_spoon[3] = tr_bodies[3].transform.parent.DOMove(new Vector3(2.2f, 0.3f), 1.0f);

        // The foils splay apart by turning -20 and +20 degrees about z over 0.5 s.
        tw_foils[0] = tr_foils[0].DOLocalRotate(Vector3.forward * -20.0f, 0.5f);
        tw_foils[1] = tr_foils[1].DOLocalRotate(Vector3.forward * 20.0f, 0.5f);
    }

    #region Subscribe & Unsubscribe.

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

    #endregion


    void OnParameterChange(string _parameter)
    {
        // Only the current tab's keys match, so events from the other tab's controls are ignored.
        if (_parameter == str_surfaceSelect[currentTab - 1])
        {
            for (int i = 0; i < 2; i++)
            {
                // Shows just the surface whose index equals the selected toggle; selecting 1 hides
                // surface 0 and shows surface 1.
                go_surfaces[i].SetActive(i == parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].selected);
            }
        }
        else if (_parameter == str_testButtons[currentTab - 1])
        {
            // Runs as a coroutine so each step can wait for the previous tween.
            StartCoroutine(OnRub());
        }
        else if (_parameter == str_resetButtons[currentTab - 1])
        {
            OnReset();
        }
        else if (_parameter == str_bodySelect[currentTab - 1])
        {
            currentBody = parameter.toggleGroup[str_bodySelect[currentTab - 1]].selected;

            for (int i = 0; i < 4; i++)
            {
                // Only the selected body's parent stays active; selecting 2 shows the eraser and
                // hides the other three.
                tr_bodies[i].transform.parent.gameObject.SetActive(i == currentBody);
            }
        }
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Set before OnReset so that it re-enables the new tab's test button and toggles.
        currentTab = _currentTab;
        OnReset();

        for (int i = 0; i < 2; i++)
        {
            // Each tab keeps its own selections, so the scene is re-synced from the new tab's
            // toggle groups.
            go_surfaces[i].SetActive(i == parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].selected);
        }

        currentBody = parameter.toggleGroup[str_bodySelect[currentTab - 1]].selected;

        for (int i = 0; i < 4; i++)
        {
            tr_bodies[i].transform.parent.gameObject.SetActive(i == currentBody);
        }
    }

    IEnumerator OnRub()
    {
        // Locks the tab's test button and both toggle groups until OnReset unlocks them, so the
        // body or surface cannot change mid-motion.
        parameter.worldSpaceButton[str_testButtons[currentTab - 1]].Disable();

        parameter.toggleGroup[str_bodySelect[currentTab - 1]].interactable = false;
        parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].interactable = false;

        switch (currentBody)
        {
            case 0:

                // Only the charged tab rubs the body on the surface; the uncharged tab moves it
                // straight to the electroscope.
                if (currentTab == 1)
                {
                    tw_refill[0].Restart();
                    yield return tw_refill[0].WaitForCompletion();

                    tw_refill[1].Restart();
                    yield return tw_refill[1].WaitForCompletion();
                }

                tw_refill[2].Restart();
                // Resumes at 0.7 s of the 1 s move, so the foils start opening as the body
                // arrives.
                yield return tw_refill[2].WaitForPosition(0.7f);

                if (currentTab == 1)
                {
                    // Both foils start together and both last 0.5 s, so waiting on one is enough.
                    tw_foils[0].Restart();
                    tw_foils[1].Restart();
                    yield return tw_foils[1].WaitForCompletion();
                }
                break;

            case 1:

                if (currentTab == 1)
                {
                    tw_balloon[0].Restart();
                    yield return tw_balloon[0].WaitForCompletion();

                    tw_balloon[1].Restart();
                    yield return tw_balloon[1].WaitForCompletion();
                }

                tw_balloon[2].Restart();
                yield return tw_balloon[2].WaitForPosition(0.7f);

                if (currentTab == 1)
                {
                    tw_foils[0].Restart();
                    tw_foils[1].Restart();
                    yield return tw_foils[1].WaitForCompletion();
                }
                break;

            case 2:

                if (currentTab == 1)
                {
                    tw_eraser[0].Restart();
                    yield return tw_eraser[0].WaitForCompletion();

                    tw_eraser[1].Restart();
                    yield return tw_eraser[1].WaitForCompletion();
                }

                tw_eraser[2].Restart();
                yield return tw_eraser[2].WaitForPosition(0.7f);

                if (currentTab == 1)
                {
                    tw_foils[0].Restart();
                    tw_foils[1].Restart();
                    yield return tw_foils[1].WaitForCompletion();
                }
                break;

            case 3:

                if (currentTab == 1)
                {
                    tw_spoon[0].Restart();
                    yield return tw_spoon[0].WaitForCompletion();

                    tw_spoon[1].Restart();
                    yield return tw_spoon[1].WaitForCompletion();
                }

                tw_spoon[2].Restart();
                // The spoon waits for its whole move, and no foil tween is played for it.
                yield return tw_spoon[2].WaitForCompletion();
                break;

        }

        // Reached only if OnReset has not stopped the coroutine; reset becomes available here.
        UIManager.ShowTip(1);
        parameter.worldSpaceButton[str_resetButtons[currentTab - 1]].Enable();
    }

    void OnReset()
    {
        // Stops a running OnRub so it cannot re-enable reset or restart tweens after they are
        // killed.
        StopAllCoroutines();

        // Rewinding before the kill returns bodies and foils to their start positions.
        DOTween.RewindAll();
        // Killed tweens cannot be replayed, which is why SetInitialParameters builds them again
        // next.
        DOTween.KillAll(false);

        SetInitialParameters();

        parameter.worldSpaceButton[str_testButtons[currentTab - 1]].Enable();
        parameter.toggleGroup[str_bodySelect[currentTab - 1]].interactable = true;
        parameter.toggleGroup[str_surfaceSelect[currentTab - 1]].interactable = true;
    }
}
