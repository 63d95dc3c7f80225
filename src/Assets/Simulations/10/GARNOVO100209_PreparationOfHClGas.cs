/*
 * Runs a scripted acid-pouring demo with four world-space buttons in one tab. The start button
 * plays the pour and cork animations and particles, then enables the wet and dry paper tests. Each
 * test disables both test buttons and runs a coroutine that moves its paper over the tube and then
 * parks it. When a test finishes, it re-enables the other test's button if that test is still
 * undone; if both are done, it stops the tube and cork particles and enables reset. Reset clears
 * the two completion flags, puts back the stored positions and liquid levels, and re-enables
 * start.
 */
using System.Collections;
using LabAppDev = PelmeLix;
using UnityEngine.UI;
using UnityEngine;

public class GARNOVO100209_PreparationOfHClGas : MonoBehaviour
{
    #region PRIVATE_SERIALIZED_FIELDS
    /// <summary>
    /// Assigned in the inspector; the cork and both papers have their starting world positions
    /// captured once in SetInitialParameters.
    /// </summary>
    [SerializeField]
    Transform tr_testube, tr_conicalFlask, tr_cork, tr_wetlithmusPaper, tr_drylithmusPaper;
    #endregion

    #region PRIVATE_FIELDS
    Vector3 vec_initialCorkPos, vec_initialWetLithmusPos, vec_initialDryLithmusPos;
    Button bttn_dryLithmusTest;
    /// <summary>
    /// Each test coroutine sets its own flag only after its paper is parked, so whichever test ends
    /// second sees both true and closes the experiment; ResetSimulation clears both.
    /// </summary>
    bool isWetLithmusTestComplete, isDryLithmusTestComplete;

    LabAppDev.ParameterData parameters;
    /// <summary>
    /// These strings are both the keys into parameters.worldSpaceButton and the names
    /// OnParameterChange compares against, so each must match the name registered in CreateUI.
    /// </summary>
    string tab = "tab1Name", str_startButton = "start", str_dryLithmus = "dryLithmus", str_wetLithmus = "wetLithmus", str_resetButton = "reset";
    #endregion

    //------------------------------------------------------------------------------------//

    #region INITIALIZATIONS
    void CreateUI()
    {
        LabAppDev.UIManager.AddTab(tab);
        LabAppDev.UIManager.AddWorldSpaceButton(tab, str_startButton, tr_conicalFlask, new Vector3(0f, 4.5f, 0f));
        LabAppDev.UIManager.AddWorldSpaceButton(tab, str_dryLithmus, tr_drylithmusPaper, new Vector3(-0.5f, 1.5f, 0f));
        LabAppDev.UIManager.AddWorldSpaceButton(tab, str_wetLithmus, tr_wetlithmusPaper, new Vector3(0.5f, 1.5f, 0f));
        // The reset button is added with a fixed position only, not a follow transform.
        LabAppDev.UIManager.AddWorldSpaceButton(tab, str_resetButton, new Vector3(-50f, 0f, 0f));
        // Fetched after all four buttons exist; SetInitialParameters indexes it by key, so it must
        // run after this method.
        parameters = LabAppDev.UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        vec_initialCorkPos = tr_cork.position; vec_initialWetLithmusPos = tr_wetlithmusPaper.position; vec_initialDryLithmusPos = tr_drylithmusPaper.position;
        // Only the start button stays enabled at the outset.
        parameters.worldSpaceButton[str_resetButton].Disable();
        parameters.worldSpaceButton[str_dryLithmus].Disable();
        parameters.worldSpaceButton[str_wetLithmus].Disable();
    }

    void SubscribeEvents()
    {
        LabAppDev.UIManager.OnParametersChange += OnParameterChange;
    }
    #endregion

    //------------------------------------------------------------------------------------//
    #region MONOBEHAVIOUR_CALLBACKS
    void Start()
    {
        // Order matters: the buttons must exist before they are disabled, and the handler is
        // attached last.
        CreateUI(); SetInitialParameters(); SubscribeEvents();
    }
    #endregion


    //------------------------------------------------------------------------------------//
    #region EVENTHANDLERS
    void OnParameterChange(string _parameterName)
    {
        // Names that match none of the four strings are ignored.
        if (_parameterName == str_startButton)
        {
            PourHCl();
        }
        else if (_parameterName == str_resetButton)
        {
            ResetSimulation();
        }
        else if (_parameterName == str_wetLithmus)
        {
            WetLithmusTest();
        }
        else if(_parameterName == str_dryLithmus)
        {
            DryLithmusTest();
        }
    }
    #endregion

    //------------------------------------------------------------------------------------//

    #region OTHER_FUNCTIONS
    void PourHCl()
    {
        // Disabled so a second click cannot launch another pour while this one runs;
        // ResetSimulation re-enables it.
        parameters.worldSpaceButton[str_startButton].Disable();

        StartCoroutine(PourHClCoroutine());
    }

    /// <summary>
    /// The waits add up to 1.25 + 0.2 + 0.75 + 1 + 3.5 = 6.7 s before either test button becomes
    /// usable.
    /// </summary>
    IEnumerator PourHClCoroutine()
    {
        tr_conicalFlask.GetComponent<Animation>().Play("GARNOVO100209_PourH2SO4ToTestube");
        yield return new WaitForSeconds(1.25f);

        tr_conicalFlask.Find("PouringParticles").GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.2f);

        tr_testube.GetComponent<Animation>().Play("GARNOVO100209_FillTestube");
        yield return new WaitForSeconds(0.75f);

        tr_conicalFlask.Find("PouringParticles").GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(1f);

        // This tube particle object stays active until both tests end or reset deactivates it.
        tr_testube.Find("Particle System").gameObject.SetActive(true);
        tr_cork.GetComponent<Animation>().Play("GARNOVO100209_CorkTestube");
        yield return new WaitForSeconds(3.5f);

        // Both are enabled together, so either test may go first.
        parameters.worldSpaceButton[str_wetLithmus].Enable();
        parameters.worldSpaceButton[str_dryLithmus].Enable();
    }

    void WetLithmusTest()
    {
        // Both are disabled so only one test coroutine runs at a time; the coroutine restores the
        // other button later if that test is still undone.
        parameters.worldSpaceButton[str_wetLithmus].Disable();
        parameters.worldSpaceButton[str_dryLithmus].Disable();

        StartCoroutine(WetLithmusTestCoroutine());
    }

    IEnumerator WetLithmusTestCoroutine()
    {
        // The spot is offset from the tube, e.g. a tube at (0, 0, 0) gives (1.35, 1.75, 0.5); the
        // dry test uses the same offset, so both papers visit the same place.
        Vector3 _target = tr_testube.position; _target.y += 1.75f; _target.x += 1.35f; _target.z += 0.5f;
        LabAppDev.Utilities.MoveTowards(tr_wetlithmusPaper, _target, 1f, LabAppDev.Ease.In);
        yield return new WaitForSeconds(0.5f);

        LabAppDev.Utilities.Rotate(tr_wetlithmusPaper, new Vector3(-35f, 40f, 0f), 0.5f);
        yield return new WaitForSeconds(1.5f);

        // Fades the second material of the first child to the given color over 3 s; the 5 s wait
        // covers the fade plus a hold.
        LabAppDev.Utilities.ChangeMaterialColor(tr_wetlithmusPaper.GetChild(0).GetComponent<MeshRenderer>().materials[1], new Color32(255, 126, 126, 255), 3f);
        yield return new WaitForSeconds(5f);

        // A fixed world parking spot, separate from the stored start position; the dry paper parks
        // at x = 2.47 instead.
        _target = new Vector3(4f, -2.03f, 0f);
        LabAppDev.Utilities.MoveTowards(tr_wetlithmusPaper, _target, 0.5f, LabAppDev.Ease.In);
        LabAppDev.Utilities.Rotate(tr_wetlithmusPaper, new Vector3(-90f, 0f, 0f), 0.5f);
        yield return new WaitForSeconds(1f);

        isWetLithmusTestComplete = true;

        // If the dry test has not run, its button comes back; otherwise both tests are done.
        if (!isDryLithmusTestComplete)
            parameters.worldSpaceButton[str_dryLithmus].Enable();
        else
        {
            tr_testube.Find("Particle System").GetComponent<ParticleSystem>().Stop();
            tr_cork.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
            parameters.worldSpaceButton[str_resetButton].Enable();
        }
    }

    void DryLithmusTest()
    {
        parameters.worldSpaceButton[str_wetLithmus].Disable();
        parameters.worldSpaceButton[str_dryLithmus].Disable();

        StartCoroutine(DryLithmusTestCoroutine());
    }

    IEnumerator DryLithmusTestCoroutine()
    {
        Vector3 _target = tr_testube.position; _target.y += 1.75f; _target.x += 1.35f; _target.z += 0.5f;
        LabAppDev.Utilities.MoveTowards(tr_drylithmusPaper, _target, 1f, LabAppDev.Ease.In);
        yield return new WaitForSeconds(0.5f);

        LabAppDev.Utilities.Rotate(tr_drylithmusPaper, new Vector3(-35f, 40f, 0f), 0.5f);
        // Unlike the wet test there is no color change, only a 5 s hold over the tube.
        yield return new WaitForSeconds(5f);

        _target = new Vector3(2.47f, -2.03f, 0f);
        LabAppDev.Utilities.MoveTowards(tr_drylithmusPaper, _target, 0.5f, LabAppDev.Ease.In);
        LabAppDev.Utilities.Rotate(tr_drylithmusPaper, new Vector3(-90f, 0f, 0f), 0.5f);
        yield return new WaitForSeconds(1f);

        isDryLithmusTestComplete = true;

        if (!isWetLithmusTestComplete)
            parameters.worldSpaceButton[str_wetLithmus].Enable();
        else
        {
            tr_testube.Find("Particle System").GetComponent<ParticleSystem>().Stop();
            tr_cork.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
            parameters.worldSpaceButton[str_resetButton].Enable();
        }
    }

    void OnDestroy()
    {
        // Detaches the handler from the static event so it is not called after this component is
        // gone.
        UnsubscribeEvents();
    }

    void ResetSimulation()
    {
        // Both flags are cleared so the next round again needs both tests.
        isDryLithmusTestComplete = isWetLithmusTestComplete = false;

        parameters.worldSpaceButton[str_startButton].Enable();
        parameters.worldSpaceButton[str_resetButton].Disable();

        // Liquid levels go back to 0.45 in the flask and 0 in the tube.
        tr_conicalFlask.Find("liquid").GetComponent<LiquidVolumeAnimator>().level = 0.45f;
        tr_testube.Find("Liquid").GetComponent<LiquidVolumeAnimator>().level = 0f;
        // PourHClCoroutine reactivates this object on the next pour.
        tr_testube.Find("Particle System").gameObject.SetActive(false);
        tr_cork.Find("SmokeEffect").gameObject.SetActive(false);

        tr_cork.position = vec_initialCorkPos;
        // The cork rotation is set to a fixed Euler angle of (-60, 180, 0), not to a stored value.
        tr_cork.rotation = Quaternion.Euler(-60f, 180f, 0f);

        tr_wetlithmusPaper.position = vec_initialWetLithmusPos;
        tr_drylithmusPaper.position = vec_initialDryLithmusPos;
        tr_wetlithmusPaper.rotation = tr_drylithmusPaper.rotation = Quaternion.Euler(Vector3.zero);

        // A 0.01 s fade, so the paper color changes almost at once.
        LabAppDev.Utilities.ChangeMaterialColor(tr_wetlithmusPaper.GetChild(0).GetComponent<MeshRenderer>().materials[1], new Color32(1, 1, 1, 0), 0.01f);
    }

    void UnsubscribeEvents()
    {
        LabAppDev.UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
