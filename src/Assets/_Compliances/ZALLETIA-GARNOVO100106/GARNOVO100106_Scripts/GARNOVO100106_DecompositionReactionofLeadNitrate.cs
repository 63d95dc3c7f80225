/*
 * Plays a timed heating demonstration for a test tube over a burner. Start builds a heat button
 * anchored above the tube and a reset button, stores the tube's start position and its solute
 * material, and then listens for UIManager parameter changes. A heat press disables that button
 * and runs a coroutine that lights the burner, moves and tilts the tube, fades the solute and
 * smoke colours, swaps the labels and returns the tube before enabling reset. ResetSimulation puts
 * the tube, labels, effects and colours back and re-enables heat, so the two buttons take turns.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100106_DecompositionReactionofLeadNitrate : MonoBehaviour {

    private Transform tr_testTube;
    private Transform tr_burner;
    /// <summary>
    /// Taken from renderer.material, which gives this renderer its own material instance, so the
    /// colour changes below affect only this solute.
    /// </summary>
    private Material mat_solute;
    /// <summary>
    /// Stored once, before any movement. The end of the heating run moves the tube back here, and
    /// ResetSimulation snaps it here.
    /// </summary>
    private Vector3 vec3_initialTesttubePos;
    private ParameterData parameters;

    private string str_tab = "Decomposition Reaction";
    private string str_heatButton = "HeatIronOrCopper";
    private string str_resetButton = "Reset";


    /// <summary>
    /// CreateUI must run first: it finds tr_testTube and fetches parameters, and
    /// SetInitialParameters reads both.
    /// </summary>
    private void Start() {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI() {
        tr_testTube = transform.Find("Setup/Testtube");
        UIManager.AddTab(str_tab);
        UIManager.AddWorldSpaceButton(str_tab, str_heatButton, tr_testTube, new Vector3(0, 3, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, new Vector3(0, 0, 0));

        parameters = UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        tr_burner = transform.Find("Setup/Bunsen Burner");
        vec3_initialTesttubePos = tr_testTube.position;

        mat_solute = tr_testTube.Find("Solute").GetComponent<MeshRenderer>().material;
        mat_solute.color = Color.white;

        // Reset stays off until the heating coroutine reaches its last step.
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnParameterChange(string _parameterName) {
        if (_parameterName == str_heatButton)
            StartHeating();
        else if (_parameterName == str_resetButton)
            ResetSimulation();
    }

    private void StartHeating() {
        // Heat is switched off here and is only switched back on in ResetSimulation, so there is
        // one heating run per reset.
        parameters.worldSpaceButton[str_heatButton].Disable();

        StartCoroutine(StartHeatingCoroutine());
    }


    /// <summary>
    /// Timeline from the press: the tube moves during the first 1 s, and smoke and colour fades
    /// start at 1 s. The oxide label and canvas appear at 7 s, the animation and smoke stop at 11 s
    /// and the canvas hides at 12 s. The tube returns by 13 s, when reset is enabled.
    /// </summary>
    private IEnumerator StartHeatingCoroutine() {
        tr_testTube.Find("Shadow").gameObject.SetActive(false);
        tr_burner.Find("FlameParticle").gameObject.SetActive(true);

        MoveTestTube();
        yield return new WaitForSeconds(1f);

        tr_testTube.Find("LeadNitrateLabel").gameObject.SetActive(false);
        tr_testTube.Find("SmokeEffect").gameObject.SetActive(true);

        ChangeSoluteColor();

        yield return new WaitForSeconds(6f);

        tr_testTube.Find("LeadOxideLabel").gameObject.SetActive(true);
        transform.Find("Canvas").gameObject.SetActive(true);

        yield return new WaitForSeconds(4f);

        // ChangeSmokeColor was started at 1 s with a 10 s span, so it reaches its end colour at
        // about the moment the smoke is stopped here.
        tr_testTube.GetComponent<Animation>().Stop();
        tr_testTube.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();

        yield return new WaitForSeconds(1f);

        transform.Find("Canvas").gameObject.SetActive(false);

        Utilities.MoveTowards(tr_testTube, vec3_initialTesttubePos, 1f, Ease.In);
        Utilities.Rotate(tr_testTube, Vector3.zero, 1f);

        yield return new WaitForSeconds(1f);

        parameters.worldSpaceButton[str_resetButton].Enable();
    }

    private void MoveTestTube() {
        // The target is 1.75 units above the burner's first child, so the tube hangs above that
        // point rather than sitting on it.
        var _burnerPos = tr_burner.GetChild(0).position;
        _burnerPos.y += 1.75f;
        Utilities.MoveTowards(tr_testTube, _burnerPos, 1f, Ease.In);
        Utilities.Rotate(tr_testTube, new Vector3(0, 0, -2.5f), 1f);
    }

    private void ChangeSoluteColor() {
        Utilities.ChangeMaterialColor(mat_solute, new Color32(249, 212, 92, 255), 10f);
        tr_testTube.GetComponent<Animation>().Play();
        StartCoroutine(ChangeSmokeColor(10f));
    }

    /// <summary>
    /// Lerps the smoke start colour from 255,255,255,76 (the colour ResetSimulation restores) to
    /// 167,89,6,200. _t grows by deltaTime/_time, so the fade lasts about _time seconds; for
    /// example, 10 s at 60 fps takes about 600 frames.
    /// </summary>
    private IEnumerator ChangeSmokeColor(float _time = 0.5f) {

        // ParticleSystem module structs write through to the system, so setting startColor on this
        // local copy still takes effect.
        var _smokeParticleMain = tr_testTube.Find("SmokeEffect").gameObject.GetComponent<ParticleSystem>().main;

        float _t = 0f;

        while (_t < 1f) {
            _smokeParticleMain.startColor = (Color)Color32.Lerp(new Color32(255, 255, 255, 76), new Color32(167, 89, 6, 200), _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }
    }

    private void ResetSimulation() {
        parameters.worldSpaceButton[str_resetButton].Disable();
        tr_testTube.Find("Shadow").gameObject.SetActive(true);
        tr_burner.Find("FlameParticle").gameObject.SetActive(false);
        parameters.worldSpaceButton[str_heatButton].Enable();

        tr_testTube.GetComponent<Animation>().Stop();
        tr_testTube.position = vec3_initialTesttubePos;
        tr_testTube.eulerAngles = Vector3.zero;
        tr_testTube.Find("SmokeEffect").gameObject.SetActive(false);
        transform.Find("Canvas").gameObject.SetActive(false);
        mat_solute.color = Color.white;
        // Setting the start colour back means the next run's fade begins from the same white.
        var _smokeParticleMain = tr_testTube.Find("SmokeEffect").gameObject.GetComponent<ParticleSystem>().main;
        _smokeParticleMain.startColor = (Color)new Color32(255, 255, 255, 76);
        tr_testTube.Find("LeadNitrateLabel").gameObject.SetActive(true);
        tr_testTube.Find("LeadOxideLabel").gameObject.SetActive(false);
    }

    private void OnDestroy() {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
