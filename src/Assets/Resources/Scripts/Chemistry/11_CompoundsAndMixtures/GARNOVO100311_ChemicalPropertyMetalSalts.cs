/*
 * Animates a nail and a copper piece being lowered into two corked test tubes, tints the nail
 * tube's liquid and the nail over a timed reaction, then lifts both back out for comparison and
 * restores the scene on reset. Three world-space buttons drive the flow through OnParameterChange.
 * Each button is enabled only when the previous stage ends, so presses run in the order start,
 * compare, reset, then start again. StartSimulationCoroutine chains the stage coroutines by
 * starting each one and waiting its own duration, so they play one after another. Start positions
 * and rotations are captured once in SetInitialParameters and reused by CompareCoroutine and
 * ResetSimulation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

/*
==========================
    This script file is used for creating following simulation.
    - Simulation_11.3.1.1_ChemicalPropertyMetalSalts
==========================
*/

public class GARNOVO100311_ChemicalPropertyMetalSalts : MonoBehaviour {

    [Header("Objects")]
    [SerializeField] private Transform tr_testTubeForNail = default;
    [SerializeField] private Transform tr_testTubeForCopper = default;
    [SerializeField] private Transform tr_nail = default;
    [SerializeField] private Transform tr_copper = default;


    // Variables which has to be remembered are define here.
    private Vector3 vec3_initialNailPos;
    /// <summary>
    /// Captured once at start. CompareCoroutine uses the positions as targets, and ResetSimulation
    /// snaps both transforms back to all four values.
    /// </summary>
    private Vector3 vec3_initialNailRotate;
    private Vector3 vec3_initialCopperPos;
    private Vector3 vec3_initialCopperRotate;

    private ParameterData parameters;

    // String constants are defined and initialized here.
    private string str_tab = "tab1Name";
    /// <summary>
    /// Each name keys its button in parameters.worldSpaceButton and is also the value
    /// OnParameterChange compares against.
    /// </summary>
    private string str_startButton = "start";
    private string str_compareButton = "compare";
    private string str_resetButton = "reset";


    // This function is called at the start.
    private void Start() {
        // Create UI elements.
        CreateUI();

        // Set Initial values of the Simulation variables here.
        SetInitialParameters();

        // Here events are subscribe.
        SubscribeEvents();
    }

    /// <summary>
    /// Creates UI elements such as tabs, buttons, toggles, sliders.
    /// </summary>
    private void CreateUI() {
        // This function adds a tab in the UI.
        UIManager.AddTab(str_tab);

        // This function adds buttons in a tab.
        UIManager.AddWorldSpaceButton(str_tab, str_startButton, tr_testTubeForNail, new Vector3(5f, 0f, 0f), null, null);
        // Compare and reset share one offset on the nail tube. The flow never leaves both enabled
        // at once, because compare is disabled before reset is enabled.
        UIManager.AddWorldSpaceButton(str_tab, str_compareButton, tr_testTubeForNail, new Vector3(1.2f, 2f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, tr_testTubeForNail, new Vector3(1.2f, 2f, 0f), null, null);

        // Get the parameter data structure having value of all slider, toggle, button, etc.
        parameters = UIManager.GetParameterData();

        // Only start is usable at first. Compare opens at the end of StartSimulationCoroutine, and
        // reset opens at the end of CompareCoroutine.
        parameters.worldSpaceButton[str_compareButton].Disable();
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    /// <summary>
    /// Sets the initial parameters.
    /// </summary>
    private void SetInitialParameters() {
        // World-space position and Euler angles, read before any animation moves the objects.
        vec3_initialNailPos = tr_nail.position;
        vec3_initialNailRotate = tr_nail.eulerAngles;
        vec3_initialCopperPos = tr_copper.position;
        vec3_initialCopperRotate = tr_copper.eulerAngles;
    }

    /// <summary>
    /// Subscribes handlers to all the event.
    /// </summary>
    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// Parameters the change.
    /// </summary>
    /// <param name="_parameter">Parameter.</param>
    private void OnParameterChange(string _parameter) {
        if (_parameter == str_startButton) {
            StartSimulation();
        } else if (_parameter == str_compareButton) {
            Compare();
        } else if (_parameter == str_resetButton) {
            ResetSimulation();
        }
    }

    /// <summary>
    /// Starts/Pauses the simulation.
    /// </summary>
    private void StartSimulation() {
        // Disabled straight away so a second press cannot start overlapping coroutines on the same
        // transforms. ResetSimulation re-enables it.
        parameters.worldSpaceButton[str_startButton].Disable();
        StartCoroutine(StartSimulationCoroutine());
    }

    /// <summary>
    /// Starts the simulation coroutine.
    /// </summary>
    /// <returns>The simulation coroutine.</returns>
    private IEnumerator StartSimulationCoroutine() {
        // Each stage starts as its own coroutine and is then waited for the same length, so the
        // stages run in sequence: nail 2 s, copper 2 s, reaction 15 s. Compare is offered after
        // about 19 s.
        StartCoroutine(NailInTestTubeCoroutine(2f));
        yield return new WaitForSeconds(2f);

        StartCoroutine(CopperInTestTubeCoroutine(2f));
        yield return new WaitForSeconds(2f);

        StartCoroutine(NailReactionCoroutine(15f));
        yield return new WaitForSeconds(15f);

        parameters.worldSpaceButton[str_compareButton].Enable();
    }

    /// <summary>
    /// Nails the in test tube coroutine.
    /// </summary>
    /// <returns>The in test tube coroutine.</returns>
    private IEnumerator NailInTestTubeCoroutine(float _time) {
        // The nail's own LabelTarget1 is hidden while it moves and is shown again only by
        // ResetSimulation.
        tr_nail.Find("LabelTarget1").gameObject.SetActive(false);
        Vector3 _nailTargetPos = tr_nail.position;
        // The first move raises the nail to 2.5 above the tube's origin while keeping its x and z.
        // It takes 30% of _time, which is 0.6 s when _time is 2.
        _nailTargetPos.y = 2.5f + tr_testTubeForNail.position.y;

        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.3f);
        Utilities.Rotate(tr_nail, new Vector3(-90f, 0f, 0f), _time * 0.3f);

        yield return new WaitForSeconds(_time * 0.3f);
        tr_testTubeForNail.GetComponent<Animation>().Play("GARNOVO100311_RemoveCork");

        // The target is rebuilt from the tube position so the nail lines up over the tube. It goes
        // to 3.15 above the tube, then 3.15 - 3.62 = -0.47, ending 0.47 below the tube origin.
        _nailTargetPos = tr_testTubeForNail.position;
        _nailTargetPos.y += 3.15f;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.35f);

        yield return new WaitForSeconds(_time * 0.35f);

        _nailTargetPos.y -= 3.62f;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.35f);
        Utilities.Rotate(tr_nail, new Vector3(-85f, 90f, 0f), _time * 0.65f);

        yield return new WaitForSeconds(_time * 0.35f);
        tr_testTubeForNail.GetComponent<Animation>().Play("GARNOVO100311_PlaceCork");

        // This label swap marks the tube as holding the nail. CompareCoroutine later swaps
        // LabelTarget2 for LabelTarget3, and ResetSimulation restores LabelTarget1.
        tr_testTubeForNail.Find("LabelTarget1").gameObject.SetActive(false);
        tr_testTubeForNail.Find("LabelTarget2").gameObject.SetActive(true);
    }

    /// <summary>
    /// Copper's the in test tube coroutine.
    /// </summary>
    /// <returns>The in test tube coroutine.</returns>
    private IEnumerator CopperInTestTubeCoroutine(float _time) {
        // Same three-step drop as the nail, with two differences: the cork animation starts
        // together with the first move, and the time split is 40/25/35%. The copper ends at 2.6 -
        // 3.15 = -0.55 relative to its tube's origin.
        tr_copper.Find("LabelTarget1").gameObject.SetActive(false);
        Vector3 _nailTargetPos = tr_copper.position;
        _nailTargetPos.y = 2.5f + tr_testTubeForCopper.position.y;
        Utilities.MoveTowards(tr_copper, _nailTargetPos, _time * 0.4f);
        Utilities.Rotate(tr_copper, new Vector3(-90f, 0f, 0f), _time * 0.4f);

        tr_testTubeForCopper.GetComponent<Animation>().Play("GARNOVO100311_RemoveCork");
        yield return new WaitForSeconds(_time * 0.4f);

        _nailTargetPos = tr_testTubeForCopper.position;
        _nailTargetPos.y += 2.6f;
        Utilities.MoveTowards(tr_copper, _nailTargetPos, _time * 0.25f);
        yield return new WaitForSeconds(_time * 0.25f);

        _nailTargetPos.y -= 3.15f;
        Utilities.MoveTowards(tr_copper, _nailTargetPos, _time * 0.35f);
        Utilities.Rotate(tr_copper, new Vector3(-93f, 90f, 0f), _time * 0.65f);
        yield return new WaitForSeconds(_time * 0.35f);

        tr_testTubeForCopper.GetComponent<Animation>().Play("GARNOVO100311_PlaceCork");
        tr_copper.Find("LabelTarget2").gameObject.SetActive(true);
    }

    /// <summary>
    /// Nails the reaction coroutine.
    /// </summary>
    /// <returns>The reaction coroutine.</returns>
    private IEnumerator NailReactionCoroutine(float _time) {
        // The timer is started with _time and removed by HideTimer once the blend loop ends.
        UIManager.ShowTimer(1f, _time);

        // Renderer.material returns a per-renderer instance, so these colour changes affect only
        // this liquid and this nail, not other objects sharing the material.
        Material _liquidMaterial = tr_testTubeForNail.Find("Liquid").GetComponent<MeshRenderer>().material;
        Material _nailMaterial = tr_nail.GetComponent<MeshRenderer>().material;

        Color32 _nailStartColor = _nailMaterial.color;
        Color _liquidStartColor = _liquidMaterial.GetColor("_Color");

        Color32 _nailReactionColor = new Color32(204, 127, 66, 255);
        Color _liquidReactionColor = new Color(0f, 1f, 0.7103448f, 1f);

        // _t runs from 0 to 1 in steps of Time.deltaTime / _time, so with _time 15 the blend takes
        // about 15 s at any frame rate. At 60 frames per second each frame adds about 0.0011.
        float _t = 0f;
        while (_t < 1f) {
            // Change liquid color colour.
            Color _liquidCurrentColor = Color.Lerp(_liquidStartColor, _liquidReactionColor, _t);
            _liquidMaterial.SetColor("_Color", _liquidCurrentColor);
            _liquidMaterial.SetColor("_SColor", _liquidCurrentColor);

            // Both fade properties move together from 0.2 to 0.35. ResetSimulation puts them back
            // to 0.6.
            float _fade = Mathf.Lerp(0.2f, 0.35f, _t);
            _liquidMaterial.SetFloat("_VolumeFade", _fade);
            _liquidMaterial.SetFloat("_SurfaceFade", _fade);

            // Change Nail's color.
            _nailMaterial.color = Color32.Lerp(_nailStartColor, _nailReactionColor, _t);

            _t += Time.deltaTime / _time;
            Debug.Log("change" + _t);
            yield return null;
        }

        UIManager.HideTimer();
    }

    private void Compare() {
        // Compare disables itself before starting, so the lift-out coroutine runs once per
        // simulation.
        parameters.worldSpaceButton[str_compareButton].Disable();
        StartCoroutine(CompareCoroutine());
    }

    private IEnumerator CompareCoroutine() {
        // The copper comes out first and takes 2 s in total. It is lifted 2.5 above its tube in
        // 0.7 s while being turned upright, then carried to one unit above its start position in
        // 1.3 s.
        float _time = 2f;
        Vector3 _copperTargetPos = tr_testTubeForCopper.position;
        _copperTargetPos.y += 2.5f;

        tr_testTubeForCopper.GetComponent<Animation>().Play("GARNOVO100311_RemoveCork");

        Utilities.MoveTowards(tr_copper, _copperTargetPos, _time * 0.35f);
        Utilities.Rotate(tr_copper, new Vector3(-90f, 0f, 0f), _time * 0.35f);
        yield return new WaitForSeconds(_time * 0.35f);

        _copperTargetPos = vec3_initialCopperPos;
        // y is left one unit above the start. ResetSimulation later sets the exact stored
        // position.
        _copperTargetPos.y ++;
        Utilities.MoveTowards(tr_copper, _copperTargetPos, _time * 0.65f);
        yield return new WaitForSeconds(_time * 0.65f);

        tr_testTubeForCopper.GetComponent<Animation>().Play("GARNOVO100311_PlaceCork");
        tr_copper.Find("LabelTarget1").gameObject.SetActive(true);

        // Nail
        Vector3 _nailTargetPos = tr_testTubeForNail.position;
        _nailTargetPos.y += 2.5f;

        tr_testTubeForNail.GetComponent<Animation>().Play("GARNOVO100311_RemoveCork");

        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.35f);
        Utilities.Rotate(tr_nail, new Vector3(-90f, 0f, 0f), _time * 0.35f);

        yield return new WaitForSeconds(_time * 0.35f);

        // The nail first moves sideways at its current height to the start x and z (0.8 s), then
        // drops to one unit above its start (0.5 s).
        _nailTargetPos = vec3_initialNailPos;
        _nailTargetPos.y = tr_nail.position.y;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.4f);

        yield return new WaitForSeconds(_time * 0.4f);

        _nailTargetPos = vec3_initialNailPos;
        _nailTargetPos.y++;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.25f);
        yield return new WaitForSeconds(_time * 0.25f);

        tr_testTubeForNail.GetComponent<Animation>().Play("GARNOVO100311_PlaceCork");
        tr_nail.Find("LabelTarget2").gameObject.SetActive(true);
        tr_testTubeForNail.Find("LabelTarget2").gameObject.SetActive(false);
        tr_testTubeForNail.Find("LabelTarget3").gameObject.SetActive(true);

        // Reset becomes available only after both objects are out and the labels show the compared
        // state.
        parameters.worldSpaceButton[str_resetButton].Enable();
    }

    private void ResetSimulation() {
        // Transforms snap to the values captured at start, with no animation.
        tr_nail.position = vec3_initialNailPos;
        tr_nail.eulerAngles = vec3_initialNailRotate;
        tr_copper.eulerAngles = vec3_initialCopperRotate;
        tr_copper.position = vec3_initialCopperPos;

        // Set liquid color.
        Material _liquidMaterial = tr_testTubeForNail.Find("Liquid").GetComponent<MeshRenderer>().material;
        Material _nailMaterial = tr_nail.GetComponent<MeshRenderer>().material;

        // Colours and fades are written as literals, not read from values captured before the
        // reaction. Any change to the scene's starting liquid or nail colour needs a matching
        // change here.
        _liquidMaterial.SetColor("_Color", new Color(0f, 0.3686274f, 0.8745099f, 1f));
        _liquidMaterial.SetColor("_SColor", new Color(0f, 0.3686274f, 0.8745099f, 1f));
        _liquidMaterial.SetFloat("_VolumeFade", 0.6f);
        _liquidMaterial.SetFloat("_SurfaceFade", 0.6f);
        _nailMaterial.color = new Color32(174, 174, 174, 255);

        // Tube labels go back to their first state, undoing the swaps made in
        // NailInTestTubeCoroutine and CompareCoroutine.
        tr_testTubeForNail.Find("LabelTarget1").gameObject.SetActive(true);
        tr_testTubeForNail.Find("LabelTarget2").gameObject.SetActive(false);
        tr_testTubeForNail.Find("LabelTarget3").gameObject.SetActive(false);

        tr_nail.Find("LabelTarget1").gameObject.SetActive(true);
        tr_nail.Find("LabelTarget2").gameObject.SetActive(false);

        parameters.worldSpaceButton[str_resetButton].Disable();
        // Re-enabling start closes the cycle. The next reaction lerps from the literal colours set
        // above.
        parameters.worldSpaceButton[str_startButton].Enable();

        // The camera is sent to the CameraSetup children under this object, which are found by
        // path on every reset.
        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, false);
    }

    /// <summary>
    /// This function is called on destroy of the object.
    /// </summary>
    private void OnDestroy() {
        // UIManager.OnParametersChange is reached through the class, so it would keep a reference
        // to this handler after the component is destroyed unless it is removed here.
        UnsubscribeEvents();
    }

    /// <summary>
    /// Unsubscribes handlers from events.
    /// </summary>
    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
