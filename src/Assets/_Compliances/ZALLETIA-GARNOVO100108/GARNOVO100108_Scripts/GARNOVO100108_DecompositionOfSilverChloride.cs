/*
 * Runs a sunlight demonstration on a solute. Start turns the light on, plays the sunlight
 * particles and moves the camera to a second location, then, after 2 s, fades the solute from
 * white to gray over 5 s. The sunlight stops after the fade, and reset becomes available 2 s
 * later. Reset moves the camera back, turns the light off, sets the solute to white and swaps the
 * buttons back. GetReferences must run before CreateUI, because both buttons are anchored to the
 * sunlight transform that it fetches.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100108_DecompositionOfSilverChloride : MonoBehaviour {

    public Transform tr_cameraSetup;
    public ParticleSystem ps_sunlight;
    public MeshRenderer mr_solute;
    public GameObject go_light;
    private ParameterData parameterData;
    private Transform tr_cameraTarget;
    private Transform tr_cameraLocation;
    private Transform tr_cameraLocation2;
    private Transform tr_sunlight;

    private string str_tab = "tab1Name";
    private string str_startButton = "start";
    private string str_resetButton = "reset";


    private void Start() {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy() {
        UnsubscribeEvents();
    }

    private void GetReferences() {
        // Children of tr_cameraSetup by index: 0 is the look target, 1 is the location reset
        // returns to, and 2 is the location used while the light shines.
        tr_cameraTarget = tr_cameraSetup.GetChild(0);
        tr_cameraLocation = tr_cameraSetup.GetChild(1);
        tr_cameraLocation2 = tr_cameraSetup.GetChild(2);
        tr_sunlight = ps_sunlight.transform;
    }

    private void CreateUI() {
        UIManager.AddTab(str_tab);
        UIManager.AddWorldSpaceButton(str_tab, str_startButton, tr_sunlight, new Vector3(3, -3, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, tr_sunlight, new Vector3(5, -3, 0));
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        parameterData.worldSpaceButton[str_resetButton].Disable();
        go_light.SetActive(false);
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnParameterChange(string _parameter) {
        if (_parameter == str_startButton) {
            StartButtonActions();
            // 2000 / 1000 is integer division and gives 2.
            CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget, 2000 / 1000, false, true);
            StartCoroutine(SunlightFallsOnSilverChloride());
        }
        else if (_parameter == str_resetButton) {
            ResetButtonActions();
        }
    }

    private void StartButtonActions() {
        go_light.SetActive(true);
        ps_sunlight.Play();
        parameterData.worldSpaceButton[str_startButton].Disable();
    }

    private void ResetButtonActions() {
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 2000 / 1000, false, true);
        go_light.SetActive(false);
        // Lerp with t = 1 returns Color.white exactly, so the solute is set straight to white.
        mr_solute.material.color = Color.Lerp(mr_solute.material.color, Color.white, 1f);
        parameterData.worldSpaceButton[str_resetButton].Disable();
        parameterData.worldSpaceButton[str_startButton].Enable();
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Timeline after start: a 2 s wait, a 5 s fade, then the sunlight stops and reset enables 2 s
    /// later, about 9 s in all.
    /// </summary>
    private IEnumerator SunlightFallsOnSilverChloride() {
        var _t = 0f;

        yield return new WaitForSeconds(2f);

        while (_t < 1f) {
            _t += Time.deltaTime / 5f;
            // _t is increased before the lerp, so the last frame can pass a value just over 1.
            // Color.Lerp clamps it, so the final colour is gray.
            mr_solute.material.color = Color.Lerp(Color.white, Color.gray, _t);
            yield return null;
        }

        _t = 0f;
        ps_sunlight.Stop();

        yield return new WaitForSeconds(2f);
        parameterData.worldSpaceButton[str_resetButton].Enable();
    }
}
