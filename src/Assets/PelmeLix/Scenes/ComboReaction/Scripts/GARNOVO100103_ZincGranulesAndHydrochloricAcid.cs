/*
 * Animates a bottle pouring into a conical flask that holds granules, then bubbling, corking and
 * darkening of the granules. Start creates the pour and reset buttons plus a temperature bubble on
 * the flask. It then caches child objects, hides the flask liquid, disables reset, and subscribes
 * to UIManager's parameter-change event. A pour press runs one coroutine on fixed delays, which
 * starts a second coroutine to raise the liquid level. Reset is enabled near the end, and pressing
 * it calls Utilities.ReloadScene.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO100103_ZincGranulesAndHydrochloricAcid : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    #endregion

    #region PRIVATE_VARIABLES

    [SerializeField] private Transform tr_bottle, tr_ConicalFlask, tr_cork;
    Transform tr_coicalFlaskLiquid;
    Vector3 initialCorkPosition;
    Quaternion initialCorkRotation;
    ParameterData param;
    private GameObject go_zincGranulesLabel, go_zinChlorideLabel;

    Transform tr_zincGranules;
    Color32 col_initialZincGranule;

    #region STRINGS
    /// <summary>
    /// The button and bubble names are also keys into param.worldSpaceButton and
    /// param.temperatureBubble, and the button names are the values OnParameterChange matches.
    /// </summary>
    string tab = "tab1Name",
           startButton = "pour",
           resetButton = "reset",
           str_temperatureBubble = "temp";
    #endregion

    #endregion

    #region PUBLIC_FUNCTIONS

    #endregion

    #region PRIVATE_FUNCTIONS
    #endregion

    #region CALLBACKS
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(tab);
        UIManager.AddWorldSpaceButton(tab, startButton, tr_bottle, new Vector3(0f, 4f, 0f));
        UIManager.AddWorldSpaceButton(tab, resetButton, tr_bottle, new Vector3(0f, 4f, 0f));
        UIManager.AddTemperatureBubble(tab, str_temperatureBubble, 0f, 78, 25, tr_ConicalFlask, new Vector3(-2f, 2f, 0f), 2f);

        param = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // The labels and the granule group are taken by child index, so reordering the flask's
        // children in the hierarchy changes which objects these fields point at.
        go_zincGranulesLabel = tr_ConicalFlask.GetChild(5).gameObject;
        go_zinChlorideLabel = tr_ConicalFlask.GetChild(6).gameObject;
        tr_zincGranules = tr_ConicalFlask.GetChild(2);
        // The first granule's colour is captured before any darkening, for use as the restore
        // colour in ResetZinGranulesColor.
        col_initialZincGranule = tr_zincGranules.GetChild(0).GetComponent<MeshRenderer>().material.color;

        tr_coicalFlaskLiquid = tr_ConicalFlask.Find("Liquid");
        // The liquid mesh stays hidden until FillConicalFlask enables it, so the flask shows empty
        // until the pour.
        tr_coicalFlaskLiquid.GetComponent<MeshRenderer>().enabled = false;

        initialCorkPosition = tr_cork.position;
        initialCorkRotation = tr_cork.rotation;

        param.worldSpaceButton[resetButton].Disable();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnParameterChange(string _name)
    {
        if (_name == startButton)
        {
            StartSimulation();
        }
        else if (_name == resetButton)
        {
            Reset();
        }
    }

    void Reset()
    {
        Utilities.ReloadScene();
    }

    /// <summary>
    /// Copies the captured first-granule colour onto the material of every granule child, undoing
    /// MakeZincGranulesDarker.
    /// </summary>
    void ResetZinGranulesColor()
    {
        for (int _i = 0, _len = tr_zincGranules.childCount; _i < _len; _i++)
        {
            tr_zincGranules.GetChild(_i).GetComponent<MeshRenderer>().material.color = col_initialZincGranule;
        }
    }

    void StartSimulation()
    {
        param.worldSpaceButton[startButton].Disable();

        StartCoroutine(StartSimulationCoroutine());
    }

    /// <summary>
    /// Timeline in seconds: at 0 the bottle animates. At 1.25 the particles start. At 1.7 the 0.55
    /// s fill begins alongside. At 2.15 the particles stop. At 3.15 the temperature changes,
    /// bubbles appear, the cork animates and tip 1 shows. At 6.65 the hydrogen label appears, the
    /// granules start darkening and tip 2 shows. At 12.65 the effects stop and reset is enabled. At
    /// 14.65 the labels swap.
    /// </summary>
    IEnumerator StartSimulationCoroutine()
    {
        tr_bottle.GetComponent<Animation>().Play("GARNOVO100103_PourH2SO4ToConicalFlask");

        yield return new WaitForSeconds(1.25f);

        tr_bottle.Find("PouringParticles").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.45f);

        // The fill is started rather than yielded on, so the particle stop 0.45 s later happens
        // while the 0.55 s fill is still running.
        StartCoroutine(FillConicalFlask(0.55f));

        yield return new WaitForSeconds(0.45f);

        tr_bottle.Find("PouringParticles").GetComponent<ParticleSystem>().Stop();

        yield return new WaitForSeconds(1.0f);

        param.temperatureBubble[str_temperatureBubble].ChangeTemperature(78f, 6f, false);
        tr_ConicalFlask.Find("Particle System").gameObject.SetActive(true);

        tr_cork.GetComponent<Animation>().Play("GARNOVO100103_CorkConicalFlask");

        UIManager.ShowTip(1);

        yield return new WaitForSeconds(3.5f);

        tr_cork.Find("HydrogenLabel").gameObject.SetActive(true);

        MakeZincGranulesDarker();
        UIManager.ShowTip(2);

        yield return new WaitForSeconds(6f);

        tr_ConicalFlask.Find("Particle System").GetComponent<ParticleSystem>().Stop();

        tr_cork.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();

        // Reset is enabled 2 s before the final label swap, so pressing it in that window reloads
        // before the swap runs.
        param.worldSpaceButton[resetButton].Enable();

        yield return new WaitForSeconds(2);

        tr_cork.Find("HydrogenLabel").gameObject.SetActive(false);
        go_zincGranulesLabel.SetActive(false);
        go_zinChlorideLabel.SetActive(true);
    }

    void MakeZincGranulesDarker()
    {
        for (int _i = 0, _len = tr_zincGranules.childCount; _i < _len; _i++)
        {
            // The granules are each given a 6 s colour change toward dark grey, matching the 6 s
            // wait that follows in the coroutine.
            Utilities.ChangeMaterialColor(tr_zincGranules.GetChild(_i).GetComponent<MeshRenderer>().material, new Color32(54, 54, 54, 255), 6f);
        }
    }

    /// <summary>
    /// Moves the level from its current value toward 0.15 over _time seconds. With _time = 0.55 at
    /// 60 fps, _t grows by about 0.03 per frame, so the loop runs about 33 frames. The level passes
    /// about halfway between start and 0.15 near frame 16.
    /// </summary>
    IEnumerator FillConicalFlask(float _time)
    {

        tr_coicalFlaskLiquid.GetComponent<MeshRenderer>().enabled = true;

        LiquidVolumeAnimator _liquidVolumeAnimator = tr_coicalFlaskLiquid.GetComponent<LiquidVolumeAnimator>();

        float _startLevel = _liquidVolumeAnimator.level;

        float _t = 0f;

        while (_t < 1)
        {
            _liquidVolumeAnimator.level = Mathf.Lerp(_startLevel, 0.15f, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }
    }

    private void OnDestroy()
    {
        // Removes the handler so the event no longer calls into this destroyed component.
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
