/*
 * Animates a single mixing of two test tubes, controlled by start and reset world-space buttons.
 * Start pours from the first tube while the second tube's liquid rises, precipitate particles
 * climb, and the liquid's emission brightens then dims, after which the labels swap and a tip
 * appears. Unlike a scene reload, reset restores every changed value in place after moving the
 * camera. GetReferences finds parts by child index, so each tube's child order must match what it
 * expects.
 */
using PelmeLix;
using System.Collections;
using UnityEngine;

public class GARNOVO100110_DoubleDisplacementReaction : MonoBehaviour
{
    [SerializeField] Transform tr_cameraTarget;
    [SerializeField] Transform tr_cameraLocation;
    [SerializeField] Transform tr_testTubeSodiumSulphate;
    [SerializeField] Transform tr_testTubeBariumChloride;

    ParameterData parameterData;
    Animation anim_sodiumSulphate;
    LiquidVolumeAnimator liquidAnimator_sodiumSulphate;
    ParticleSystem ps_pouringParticles;
    GameObject go_sodiumSulphateLabel;

    Animation anim_bariumChloride;
    LiquidVolumeAnimator liquidAnimator_bariumChloride;
    MeshRenderer mr_bariumSulphateLiquid;
    ParticleSystem ps_precipitate;
    GameObject go_bariumChlorideLabel;
    GameObject go_sodiumChlorideAndBariumSulphateLabel;

    string str_tab = "tab1Name";
    string str_startButton = "start";
    string str_resetButton = "reset";



    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void GetReferences()
    {
        anim_sodiumSulphate = tr_testTubeSodiumSulphate.GetComponent<Animation>();
        // By position: child 1 holds the liquid, 2 the particles, and 3 the label; on the second
        // tube, 4 is the combined-product label and 5 an object shown once the milky phase peaks.
        liquidAnimator_sodiumSulphate = tr_testTubeSodiumSulphate.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_pouringParticles = tr_testTubeSodiumSulphate.GetChild(2).GetComponent<ParticleSystem>();
        go_sodiumSulphateLabel = tr_testTubeSodiumSulphate.GetChild(3).gameObject;

        anim_bariumChloride = tr_testTubeBariumChloride.GetComponent<Animation>();
        liquidAnimator_bariumChloride = tr_testTubeBariumChloride.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        // The emission is read from the renderer on the same object as the second tube's liquid
        // animator.
        mr_bariumSulphateLiquid = liquidAnimator_bariumChloride.GetComponent<MeshRenderer>();
        ps_precipitate = tr_testTubeBariumChloride.GetChild(2).GetComponent<ParticleSystem>();
        go_bariumChlorideLabel = tr_testTubeBariumChloride.GetChild(3).gameObject;
        go_sodiumChlorideAndBariumSulphateLabel = tr_testTubeBariumChloride.GetChild(4).gameObject;
    }

    void CreateUI()
    {
        UIManager.AddTab(str_tab);
        UIManager.AddWorldSpaceButton(str_tab, str_startButton, tr_testTubeSodiumSulphate, new Vector3(0, 1.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, tr_testTubeBariumChloride, new Vector3(0, 0.9f, 0));
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        parameterData.worldSpaceButton[str_resetButton].Disable();
        // The product label starts hidden and is shown only when the pour completes.
        go_sodiumChlorideAndBariumSulphateLabel.SetActive(false);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameterName)
    {
        if(_parameterName == str_startButton)
        {
            PourBariumChloreide();
        }
        else if (_parameterName == str_resetButton)
        {
            // Invoke calls Reset by its string name after 0.1 s, once the camera change is under
            // way; renaming Reset would silently stop the reset.
            CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);
            Invoke("Reset", 0.1f);
        }
    }

    void PourBariumChloreide()
    {
        // Disabling start first prevents overlapping pours.
        parameterData.worldSpaceButton[str_startButton].Disable();
        StartCoroutine(PourSodiumSulphateCoroutine());
    }

    IEnumerator PourSodiumSulphateCoroutine()
    {
        // Timeline: the pour begins at 1.5 s, and reset enables at about 8.3 s, while
        // TurnSolutionMilkyCoroutine, also started at 1.5 s, runs about 7 s until roughly 8.5 s.
        anim_sodiumSulphate.Play();
        yield return new WaitForSeconds(1.25f);

        ps_pouringParticles.Play();
        yield return new WaitForSeconds(0.25f);

        StartCoroutine(RiseLiquidInTestTubeCoroutine());
        StartCoroutine(TurnSolutionMilkyCoroutine());
        yield return new WaitForSeconds(0.7f);

        ps_pouringParticles.Stop();
        yield return new WaitForSeconds(0.3f);

        anim_bariumChloride.Play();
        go_bariumChlorideLabel.SetActive(false);
        go_sodiumChlorideAndBariumSulphateLabel.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        UIManager.ShowTip(1);

        yield return new WaitForSeconds(5.7f);
        parameterData.worldSpaceButton[str_resetButton].Enable();
    }

    IEnumerator RiseLiquidInTestTubeCoroutine()
    {
        float _t = 0;

        ps_precipitate.Play();
        Vector3 _startPosition = new Vector3(0, -0.18f, 0);
        Vector3 _endPosition = new Vector3(0, -0.06f, 0);

        // _t increases before the lerps and Lerp clamps t, so in about 1 s the levels swap exactly
        // between 0.25 and 0.45.
        while (_t < 1)
        {
            _t += Time.deltaTime;
            liquidAnimator_bariumChloride.level = Mathf.Lerp(0.25f, 0.45f, _t);
            liquidAnimator_sodiumSulphate.level = Mathf.Lerp(0.45f, 0.25f, _t);
            ps_precipitate.transform.localPosition = Vector3.Lerp(_startPosition, _endPosition, _t);
            yield return null;
        }
    }

    IEnumerator TurnSolutionMilkyCoroutine()
    {
        yield return new WaitForSeconds(1.0f);

        float _t = 0;
        while(_t  < 1)
        {
            // Dividing by 2 makes emission rise 0.3 to 2.5 over about 2 s; the later division by 4
            // makes the fall take about 4 s.
            _t += Time.deltaTime / 2;
            mr_bariumSulphateLiquid.material.SetFloat("_EmissionScalar", Mathf.Lerp(0.3f, 2.5f, _t));
            yield return null;
        }

        _t = 0;
        ps_precipitate.Stop();
        // Child 5 appears as the particles stop, at the emission peak.
        tr_testTubeBariumChloride.GetChild(5).gameObject.SetActive(true);
        while (_t < 1)
        {
            _t += Time.deltaTime / 4;
            mr_bariumSulphateLiquid.material.SetFloat("_EmissionScalar", Mathf.Lerp(2.5f, 0.3f, _t));
            yield return null;
        }
    }

    /// <summary>
    /// Invoke target for the reset button.
    /// </summary>
    void Reset()
    {
        ResetSimulation();
    }

    void ResetSimulation()
    {
        go_bariumChlorideLabel.SetActive(true);
        go_sodiumChlorideAndBariumSulphateLabel.SetActive(false);
        parameterData.worldSpaceButton[str_startButton].Enable();
        parameterData.worldSpaceButton[str_resetButton].Disable();

        // These values match the starting ends of the lerps in the two coroutines, so another
        // start replays from the same state.
        liquidAnimator_sodiumSulphate.level = 0.45f;
        liquidAnimator_bariumChloride.level = 0.25f;
        ps_precipitate.Stop();
        mr_bariumSulphateLiquid.material.SetFloat("_EmissionScalar", 0.3f);
        tr_testTubeBariumChloride.GetChild(5).gameObject.SetActive(false);
    }
}
