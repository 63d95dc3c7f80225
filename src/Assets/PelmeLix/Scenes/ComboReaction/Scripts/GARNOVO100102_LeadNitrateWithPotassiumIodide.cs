/*
 * Runs a single scripted demonstration of pouring a flask into a test tube. Start builds a tab
 * with a pour button and a reset button, disables reset, and subscribes OnParameterChange to
 * UIManager's parameter-change event. A pour press disables the pour button and starts a coroutine
 * that sequences animations, particles, label swaps and a tip on fixed delays. That coroutine ends
 * by enabling reset. A reset press hands off to Utilities.ReloadScene, and OnDestroy removes the
 * subscription.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO100102_LeadNitrateWithPotassiumIodide : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    #endregion

    #region PRIVATE_VARIABLES
    /// <summary>
    /// Both transforms are assigned in the Inspector. Each coroutine step reaches named children
    /// under them by Find, so renaming "Shadow", "PouringParticles" or either label child breaks
    /// that step.
    /// </summary>
    [SerializeField] private Transform tr_conicalFlask, tr_testube;
    private ParameterData parameters;

    /// <summary>
    /// The button strings serve three uses: names passed to AddWorldSpaceButton, keys into
    /// parameters.worldSpaceButton, and values compared in OnParameterChange. A rename has to stay
    /// consistent across all three.
    /// </summary>
    string tabName = "tab1Name",
           str_startButton = "pour",
           str_resetButton = "reset";

    #endregion

    #region PUBLIC_FUNCTIONS

    #endregion

    #region PRIVATE_FUNCTIONS
    private void CreateUI()
    {
        UIManager.AddTab(tabName);
        // The pour and reset buttons share one anchor and one offset. Only one of them is enabled
        // at a time, because reset starts disabled and pour is disabled before reset is enabled.
        UIManager.AddWorldSpaceButton(tabName, str_startButton, tr_conicalFlask, new Vector3(0f, 4f, 0f));
        UIManager.AddWorldSpaceButton(tabName, str_resetButton, tr_conicalFlask, new Vector3(0f, 4f, 0f));

        parameters = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void ResetSimulation()
    {
        Utilities.ReloadScene();
    }
    #endregion

    #region CALLBACKS

    /// <summary>
    /// CreateUI has to run first, since it assigns parameters, which SetInitialParameters then
    /// reads.
    /// </summary>
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    private void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_startButton)
        {
            StartSimulation();
        }
        else if (_parameterName == str_resetButton)
        {
            ResetSimulation();
        }
    }

    public ParticleSystem ps_precipitate;

    private void StartSimulation()
    {
        // Disabling pour before starting the coroutine means a second press cannot start an
        // overlapping sequence.
        parameters.worldSpaceButton[str_startButton].Disable();

        StartCoroutine(PourLeadNitate());
    }

    /// <summary>
    /// Timeline in seconds: at 0 the flask animation plays and its shadow hides. At 1.25 the pour
    /// and precipitate particles start, the tube fill plays and the labels swap. At 2.9 the pour
    /// stops and the shadow returns. At 4.0 tip 1 appears. At 5.0 the settle animation plays and
    /// reset is enabled.
    /// </summary>
    private IEnumerator PourLeadNitate()
    {
        tr_conicalFlask.GetComponent<Animation>().Play("GARNOVO100102_PourPbNO3ToTestube");
        tr_conicalFlask.Find("Shadow").gameObject.SetActive(false);

        yield return new WaitForSeconds(1.25f);


        tr_conicalFlask.Find("PouringParticles").GetComponent<ParticleSystem>().Play();
        ps_precipitate.Play();

        tr_testube.GetComponent<Animation>().Play("GARNOVO100102_TestubeFillLeadNitrate");

        tr_testube.Find("PotassiumIodideLabel").gameObject.SetActive(false);
        tr_testube.Find("PotassiumNitrateLabel").gameObject.SetActive(true);

        yield return new WaitForSeconds(1.65f);

        tr_conicalFlask.Find("PouringParticles").GetComponent<ParticleSystem>().Stop();

        tr_conicalFlask.Find("Shadow").gameObject.SetActive(true);

        yield return new WaitForSeconds(1.1f);

        UIManager.ShowTip(1);

        yield return new WaitForSeconds(1.0f);
        tr_testube.GetComponent<Animation>().Play("GARNOVO100102_TestubePptSettle");

        parameters.worldSpaceButton[str_resetButton].Enable();
    }

    private void OnDestroy()
    {
        // Without this removal, the event keeps a reference to the handler after this component is
        // destroyed.
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
