/*
 * Simulates copper refining by electrolysis. A plug key switches current on and off, a slider
 * picks one to three battery cells, and while current flows, copper-atom animations stream across
 * as the cathode grows and the anode shrinks. PlaceKeyCoroutine starts two named coroutines:
 * HandleCopperAtomsFlow spawns atoms from a pool of child objects, and ChangeCathodeAnodeScale
 * resizes the electrodes. RemoveKeyCoroutine stops both by name. The voltage-derived fields are
 * read while those coroutines run, so a slider change takes effect mid-run. Once the electrodes
 * reach full size, cathodeMaxScaleReached blocks further flow until ResetSimulation clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;


/*
==========================
    This script file is used for creating following simulation.
    - Simulation_11.3.1.2_ElectrolyticRefining
==========================
*/

public class GARNOVO100312_ElectrolyticRefining : MonoBehaviour {
    // Object references are defined here.
    [Header("Objects")]
    [SerializeField] private Transform tr_copperAtoms = default;
    [SerializeField] private Transform tr_cathode = default;
    [SerializeField] private Transform tr_anode = default;
    [SerializeField] private PlugKey scr_plugKey = default;

    // Arrays of objects are defined here.
    [Header("Arrays")]
    [SerializeField] private Sprite[] spr_keyInOut = default;
    /// <summary>
    /// A Material asset rather than a renderer instance. Its _IsCurrentFlowing and _MasterSpeed
    /// values are set from code at start and on every state change.
    /// </summary>
    [SerializeField] private Material mat_currentFlow = default;

    // Variables which have to be remembered are defined here.
    private Vector3 vec3_cathodeInitScale;
    private Vector3 vec3_anodeInitScale;

    /// <summary>
    /// Three cells found by path in SetInitialParameters. SetBatteries shows the first N of them.
    /// </summary>
    private Transform[] tr_batteries = new Transform[3];

    /// <summary>
    /// Derived from voltage in SetCopperAtomFlowSpeed. They hold the gap between atom spawns, the
    /// playback speed of each atom's animation, and the seconds the electrodes take to reach full
    /// size.
    /// </summary>
    private float copperFlowWaitTime;
    private float copperFlowSpeed;
    private float cathodeScaleTime;

    /// <summary>
    /// isKeyPluggedIn changes only after the key's 0.3 s wait. cathodeMaxScaleReached stays true
    /// until reset.
    /// </summary>
    private bool isKeyPluggedIn;
    private bool cathodeMaxScaleReached;

    private string str_tabName = "tab1Name";
    private string str_placeKey = "placeKey";
    private string str_sliderName = "Voltage";
    /// <summary>
    /// Labels for slider values 1, 2 and 3, which GetSupplyVoltage maps to 1.5, 3 and 4.5 volts.
    /// </summary>
    private List<string> ls_supplyVoltage = new List<string> { "1.5V", "3V", "4.5V" };
    private string str_resetButton = "reset";

    private ParameterData parameters;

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
        UIManager.AddTab(str_tabName);

        // This function adds buttons in a tab.
        UIManager.AddWorldSpaceButton(str_tabName, str_placeKey, scr_plugKey.transform.Find("Key"), new Vector3(0f, .5f, 0f), spr_keyInOut);

        UIManager.AddSlider(str_tabName, str_sliderName, string.Empty, 1, 3, 1, 0, null, ls_supplyVoltage);

        UIManager.AddWorldSpaceButton(str_tabName, str_resetButton, tr_cathode.parent, new Vector3(0f, 1.3f, 0f));

        // Get the parameter data structure having value of all slider, toggle, button, etc.
        parameters = UIManager.GetParameterData();

        // Reset is enabled only when ChangeCathodeAnodeScale finishes.
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    /// <summary>
    /// Sets the initial parameters.
    /// </summary>
    private void SetInitialParameters() {
        // These paths must match the scene hierarchy. A missing cell leaves a null entry that
        // SetBatteries then dereferences.
        tr_batteries[0] = transform.Find("Setup/Battery/Cell1");
        tr_batteries[1] = transform.Find("Setup/Battery/Cell2");
        tr_batteries[2] = transform.Find("Setup/Battery/Cell3");

        vec3_anodeInitScale = tr_anode.localScale;
        vec3_cathodeInitScale = tr_cathode.localScale;


        // The simulation starts with the current shader off, with 1.5 V timing values and with one
        // cell shown, matching the first slider label.
        mat_currentFlow.SetFloat("_IsCurrentFlowing", 0f);
        SetCopperAtomFlowSpeed(1.5f);
        SetBatteries(1);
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
        if (_parameter == str_placeKey) {
            PlaceRemoveKey();
        } else if (_parameter == str_sliderName) {
            // GetSupplyVoltage also updates the visible cells, so one slider change updates both
            // the batteries and the speeds.
            SetCopperAtomFlowSpeed(GetSupplyVoltage());
        } else if (_parameter == str_resetButton) {
            ResetSimulation();
        }
    }

    /// <summary>
    /// Reads the slider as an int. Values 1, 2 and 3 give 1.5, 3 and 4.5 V, and any other value
    /// falls through to 0.
    /// </summary>
    private float GetSupplyVoltage() {
        int _voltageSelectionIndex = (int)parameters.slider[str_sliderName].value;

        SetBatteries(_voltageSelectionIndex);

        float _selectedVoltage = 0;

        switch (_voltageSelectionIndex) {
            case 1:
                _selectedVoltage = 1.5f;
                break;
            case 2:
                _selectedVoltage = 3f;
                break;
            case 3: 
                _selectedVoltage = 4.5f;
                break;
        }

        return _selectedVoltage;
    }


    /// <summary>
    /// Sets the batteries as per voltage selection of the user.
    /// </summary>
    /// <param name="_voltageSelectionId">Voltage selection identifier.</param>
    private void SetBatteries(int _voltageSelectionId) {

        // All nine cell renderers are hidden first, then the first _voltageSelectionId cells are
        // shown. For example, with 2 the first two cells show and the third stays hidden. The
        // value must be 0 to 3 to stay inside tr_batteries.
        for (int _count = 0; _count < 3; _count++) {
            tr_batteries[_count].GetChild(0).GetComponent<Renderer>().enabled = false;
            tr_batteries[_count].GetChild(1).GetComponent<Renderer>().enabled = false;
            tr_batteries[_count].GetChild(2).GetComponent<Renderer>().enabled = false;
        }

        for (int _count = 0; _count < _voltageSelectionId; _count++) {
            tr_batteries[_count].GetChild(0).GetComponent<Renderer>().enabled = true;
            tr_batteries[_count].GetChild(1).GetComponent<Renderer>().enabled = true;
            tr_batteries[_count].GetChild(2).GetComponent<Renderer>().enabled = true;
        }
    }

    private void SetCopperAtomFlowSpeed(float _voltage) {
        // _MasterSpeed scales with voltage: 1.5 V gives 0.75 and 4.5 V gives 2.25.
        mat_currentFlow.SetFloat("_MasterSpeed", 0.5f * _voltage);

        // Each timing value comes from Utilities.GetLinearValue, called with 3 and 12, then that
        // field's own pair, then the voltage.
        copperFlowSpeed = Utilities.GetLinearValue(3f, 12f, 1f, 2f, _voltage);
        copperFlowWaitTime = Utilities.GetLinearValue(3f, 12f, 0.4f, 0.2f, _voltage);
        cathodeScaleTime = Utilities.GetLinearValue(3f, 12f, 30, 10, _voltage);

        // The speed is written to every pooled atom's clip state, including atoms already playing,
        // so running atoms change pace too.
        for (int _count = 0; _count < tr_copperAtoms.childCount; _count ++) {
            Animation _copperAnimation = tr_copperAtoms.GetChild(_count).GetComponent<Animation>();
            _copperAnimation["GARNOVO100312_CopperAtomFlow"].speed = copperFlowSpeed;
        }
    }

    private void PlaceRemoveKey() {
        // The button stays off during the 0.3 s key wait so presses cannot interleave place and
        // remove.
        parameters.worldSpaceButton[str_placeKey].Disable();

        if (!isKeyPluggedIn) {
            StartCoroutine(PlaceKeyCoroutine());
        } else {
            StartCoroutine(RemoveKeyCoroutine());
        }
    }

    private IEnumerator PlaceKeyCoroutine() {
        scr_plugKey.PlaceKey();
        
        yield return new WaitForSeconds(.3f);

        isKeyPluggedIn = true;
        
        // Once the electrodes have finished, plugging the key in only moves the key. No current or
        // atoms start until reset.
        if (!cathodeMaxScaleReached) {
            mat_currentFlow.SetFloat("_IsCurrentFlowing", 1f);
            // Started by name because StopCoroutine with a string stops only coroutines started
            // with the string form. RemoveKeyCoroutine and ChangeCathodeAnodeScale depend on
            // stopping them that way.
            StartCoroutine("HandleCopperAtomsFlow");
            StartCoroutine("ChangeCathodeAnodeScale");
        }

        parameters.worldSpaceButton[str_placeKey].Enable();
    }

    private IEnumerator RemoveKeyCoroutine() {
        scr_plugKey.RemoveKey();

        // Flow stops at once, but isKeyPluggedIn stays true for 0.3 s. The spawner is already
        // stopped, so no atoms appear during that delay.
        StopCoroutine("HandleCopperAtomsFlow");
        StopCoroutine("ChangeCathodeAnodeScale");

        mat_currentFlow.SetFloat("_IsCurrentFlowing", 0f);

        yield return new WaitForSeconds(.3f);

        isKeyPluggedIn = false;

        parameters.worldSpaceButton[str_placeKey].Enable();
    }

    private IEnumerator HandleCopperAtomsFlow() {
        // Spawns one atom, then waits copperFlowWaitTime. The wait is re-read each cycle, so a
        // voltage change applies from the next gap.
        while (isKeyPluggedIn) {
            StartCoroutine(SingleCopperAtomFlow(GetFreeCopper()));
            
            float _t = 0;
            while (_t < copperFlowWaitTime) {
                _t += Time.deltaTime;
                yield return null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Keeps the atom active for 1 / copperFlowSpeed seconds, re-reading the speed each frame. It
    /// then deactivates the atom so GetFreeCopper can reuse it.
    /// </summary>
    private IEnumerator SingleCopperAtomFlow(Animation _animation) {
        _animation.Play("GARNOVO100312_CopperAtomFlow");
        
        float _t = 0;
        while (_t < (1 / copperFlowSpeed)) {
            _t += Time.deltaTime;
            yield return null;
        }

        _animation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scales are lerped from their current values, so after a remove and replug the run resumes
    /// where it stopped. Because _t restarts at 0, the remaining change again takes a full
    /// cathodeScaleTime.
    /// </summary>
    private IEnumerator ChangeCathodeAnodeScale() {
        Transform _tr_sediment = tr_cathode.parent.Find("Sediment");
        Vector3 _sedimentStartScale = _tr_sediment.localScale;

        tr_cathode.parent.Find("SedimentParticle").GetComponent<ParticleSystem>().Play();

        Vector3 _cathodeStartScale = tr_cathode.localScale;
        Vector3 _anodeStartScale = tr_anode.localScale;

        // Change scale of cathode and anode.
        float _t = 0;
        while (_t < 1) {
            tr_cathode.localScale = Vector3.Lerp(_cathodeStartScale, new Vector3(0.17f, 0.17f, 0.08f), _t);
            tr_anode.localScale = Vector3.Lerp(_anodeStartScale, new Vector3(0f, .08f, 0f), _t);
            _tr_sediment.localScale = Vector3.Lerp(_sedimentStartScale, new Vector3(0.06f, 0.09f, 0.06f), _t);

            if (_tr_sediment.localScale.x > 0.4f) {
                _tr_sediment.GetChild(0).gameObject.SetActive(true);
            }

            // _t advances by Time.deltaTime / cathodeScaleTime, so the change takes about
            // cathodeScaleTime seconds at any frame rate. cathodeScaleTime is re-read every frame.
            _t += Time.deltaTime / cathodeScaleTime;
            yield return null;
        }

        // In the end state, the flag blocks further flow and the spawner stops. Atoms already in
        // flight still finish their own coroutines, and reset is offered.
        cathodeMaxScaleReached = true;
        tr_anode.GetChild(0).gameObject.SetActive(false);
        tr_cathode.parent.Find("SedimentParticle").GetComponent<ParticleSystem>().Stop();
        tr_cathode.parent.Find("Sediment/LabelTarget").gameObject.SetActive(true);

        StopCoroutine("HandleCopperAtomsFlow");

        parameters.worldSpaceButton[str_resetButton].Enable();
        mat_currentFlow.SetFloat("_IsCurrentFlowing", 0f);
    }

    /// <summary>
    /// Pool lookup: activates and returns the first inactive child, and returns null when every
    /// child is active.
    /// </summary>
    private Animation GetFreeCopper() {
        for (int _count = 0; _count < tr_copperAtoms.childCount; _count ++) {
            if (!tr_copperAtoms.GetChild(_count).gameObject.activeSelf) {
                tr_copperAtoms.GetChild(_count).gameObject.SetActive(true);
                return tr_copperAtoms.GetChild(_count).GetComponent<Animation>();
            }
        }
        return null;
    }

    private void ResetSimulation() {
        // Flags and scales are set directly. Sediment goes to zero scale rather than to a captured
        // value, and the key button and plug key are restored through their own reset calls.
        parameters.worldSpaceButton[str_resetButton].Disable();
        parameters.worldSpaceButton[str_placeKey].Reset();

        scr_plugKey.ResetKey();
        isKeyPluggedIn = false;
        cathodeMaxScaleReached = false;

        tr_cathode.localScale = vec3_cathodeInitScale;
        tr_anode.localScale = vec3_anodeInitScale;
        tr_cathode.parent.Find("Sediment").localScale = Vector3.zero;


        tr_cathode.parent.Find("Sediment/LabelTarget").gameObject.SetActive(false);
        tr_anode.GetChild(0).gameObject.SetActive(true);

        mat_currentFlow.SetFloat("_IsCurrentFlowing", 0f);

    }


    /// <summary>
    /// This function is called on destroy of the object.
    /// </summary>
    private void OnDestroy() {
        // UIManager.OnParametersChange is reached through the class, so the handler must be
        // removed here or it stays referenced after destruction.
        UnsubscribeEvents();
    }

    /// <summary>
    /// Unsubscribes handlers from events.
    /// </summary>
    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
