/*
 * Plays a scripted magnesium ribbon burning demo driven by two world-space buttons. Start builds
 * the tab and the buttons, disables reset, hides the oxide label, records the local pose of every
 * burnt-ribbon piece, and subscribes to UIManager.OnParametersChange. A start press runs
 * StartExprimentCoroutine, which steps through timed waits and launches the burn and falling-piece
 * coroutines before enabling reset. A reset press moves the camera and reloads the scene, and
 * OnDestroy removes the subscription.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

public class GARNOVO100101_BurningMagnesiumRibbon : MonoBehaviour
{

    #region PRIVATE_VARIABLES
    /// <summary>
    /// Children are looked up by name: ButtonTarget and FlameParticle under the burner, the labels,
    /// particles, Ribbons and BurntRibbon under the ribbon, and MgOLabel under the watch glass.
    /// </summary>
    [SerializeField]
    private Transform tr_Burner, tr_MgRibbon, tr_tongs, tr_watchGlass;

    private Button bttn_Reset;

    private ParameterData parameters;

    /// <summary>
    /// The first child of the watch glass, where each child is one piece with a Rigidbody and a
    /// MeshRenderer.
    /// </summary>
    private Transform tr_burntRibbon;
    #endregion

    #region  PRIVATE_STRUCTS
    /// <summary>
    /// Poses are stored by child index in Start, and the restore loop assumes the piece count has
    /// not changed since.
    /// </summary>
    private Vector3[] vec_initialPositionOfBurntRibbon;
    private Vector3[] vec_initialEulerOfBurntRibbon;
    #endregion

    #region PRIVATE_CONSTANTS
    private string tab = "tab1Name";
    private string str_startButton = "start";
    private string str_resetButton = "reset";
    #endregion

    #region UNITY_CALLBACKS
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(tab);
        // Both buttons share one anchor and offset, and reset stays disabled until a run ends.
        UIManager.AddWorldSpaceButton(tab, str_startButton, tr_Burner.Find("ButtonTarget"), new Vector3(3.6f, -1f, 0f));
        UIManager.AddWorldSpaceButton(tab, str_resetButton, tr_Burner.Find("ButtonTarget"), new Vector3(3.6f, -1f, 0f));

        parameters = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        tr_burntRibbon = tr_watchGlass.GetChild(0);

        parameters.worldSpaceButton[str_resetButton].Disable();

        tr_watchGlass.Find("MgOLabel").gameObject.SetActive(false);

        GetBurntRibbonPositions();
    }

    private void GetBurntRibbonPositions()
    {
        int _numberOfChilds = tr_burntRibbon.childCount;

        vec_initialPositionOfBurntRibbon = new Vector3[_numberOfChilds];
        vec_initialEulerOfBurntRibbon = new Vector3[_numberOfChilds];

        for (int i = 0; i < _numberOfChilds; i++)
        {
            vec_initialPositionOfBurntRibbon[i] = tr_burntRibbon.GetChild(i).localPosition;
            vec_initialEulerOfBurntRibbon[i] = tr_burntRibbon.GetChild(i).localEulerAngles;
        }
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void ResetSimulation()
    {
        Utilities.ReloadScene();
    }

    /// <summary>
    /// Hides the piece group, puts each piece back at its recorded local pose, and makes its
    /// Rigidbody non-kinematic again so it can fall once more.
    /// </summary>
    private void ResetBurntRibbon()
    {
        tr_burntRibbon.gameObject.SetActive(false);

        for (int i = tr_burntRibbon.childCount - 1; i >= 0; i--)
        {
            tr_burntRibbon.GetChild(i).localPosition = vec_initialPositionOfBurntRibbon[i];
            tr_burntRibbon.GetChild(i).localEulerAngles = vec_initialEulerOfBurntRibbon[i];

            tr_burntRibbon.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    private void OnParameterChange(string _name)
    {
        if (_name == str_startButton)
        {
            StartSimulation();
        }
        else if (_name == str_resetButton)
        {
            // ResetSimulation is invoked by name 0.1 s later, so renaming that method stops the
            // reset without a compile error.
            CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, true);

            Invoke("ResetSimulation", 0.1f);
        }
    }

    private void StartSimulation()
    {
        // Disabling start first keeps a second press from launching an overlapping run.
        parameters.worldSpaceButton[str_startButton].Disable();

        tr_MgRibbon.Find("MgRibbonLabel").gameObject.SetActive(false);

        StartCoroutine(StartExprimentCoroutine());
    }

    /// <summary>
    /// The waits add up to 1.5 + 1.3 + 0.5 + 12.5 + 1 + 0.7 = 17.5 s from the flame appearing to
    /// reset becoming usable.
    /// </summary>
    private IEnumerator StartExprimentCoroutine()
    {
        tr_Burner.Find("FlameParticle").gameObject.SetActive(true);

        tr_tongs.GetComponent<Animation>().Play("GARNOVO100101_TongGrabMg");
        yield return new WaitForSeconds(1.5f);

        // Parenting the ribbon to the tongs 1.5 s into the grab clip makes it follow the rest of
        // the tong motion.
        tr_MgRibbon.parent = tr_tongs;

        yield return new WaitForSeconds(1.3f);

        tr_MgRibbon.Find("FlamesParticle").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.5f);

        tr_MgRibbon.GetComponent<Animation>().Play("GARNOVO100101_MgRibbonBurn");
        // This coroutine runs in parallel and hides one ribbon part per second, so its length
        // depends on the part count and not on the 12.5 s wait.
        StartCoroutine(MgRibbonBurnCoroutine());
        yield return new WaitForSeconds(12.5f);

        tr_MgRibbon.Find("FlamesParticle").GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(1f);

        tr_tongs.GetComponent<Animation>().Play("GARNOVO100101_TongRelease");

        Utilities.MoveTowards(tr_MgRibbon.Find("BurntRibbon"), new Vector3(0.25f, -0.45f, 0f), 0.7f, Ease.In);

        StartCoroutine(BrokenRibbonEffectCoroutine());

        yield return new WaitForSeconds(0.7f);

        UIManager.ShowTip(2);

        parameters.worldSpaceButton[str_resetButton].Enable();
    }

    private IEnumerator MgRibbonBurnCoroutine()
    {
        Transform _tr_RibbonParts = tr_MgRibbon.Find("Ribbons");

        for (int i = _tr_RibbonParts.childCount - 1; i >= 0; i--)
        {
            yield return new WaitForSeconds(1f);
            UIManager.ShowTip(1);

            _tr_RibbonParts.GetChild(i).gameObject.SetActive(false);
        }
    }

    private IEnumerator BrokenRibbonEffectCoroutine()
    {
        tr_MgRibbon.Find("BurntRibbon").gameObject.SetActive(false);

        tr_burntRibbon.gameObject.SetActive(true);
        
        yield return new WaitForSeconds(0.5f);

        // Pieces are revealed from the last child to the first, 0.04 s apart, so 25 pieces take 1
        // s before the label appears.
        for (int i = tr_burntRibbon.childCount - 1; i >= 0; i--)
        {
            tr_burntRibbon.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
            yield return new WaitForSeconds(0.04f);
        }

        tr_watchGlass.Find("MgOLabel").gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion
}
