/*
 * Runs a two-ball collision in which sliders set each ball's starting velocity and mass, a Hit
 * button launches both and a Reset button puts them back. CreateUI fills the shared parameter data
 * that every other method reads by slider and button key. Hit and Reset pass control back and
 * forth: Hit locks the sliders and later enables Reset, while Reset stops Hit and unlocks
 * everything. Update only mirrors rigidbody velocities into spin, arrows and labels.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO090905_ConservationofMomentum : MonoBehaviour {
    private ParameterData parameter;

    public Rigidbody rb_ballA;
    public Rigidbody rb_ballB;

    public ArrowController arr_ballA;
    public ArrowController arr_ballB;

    public TextMesh text_velocityA;
    public TextMesh text_velocityB;

    // Tab strings
    private string str_tabSim = "simulation";

    // Slider strings
    private string str_sliderVelocityA = "velocityBallA";
    private string str_sliderVelocityB = "velocityBallB";
    private string str_sliderMassA = "massBallA";
    private string str_sliderMassB = "massBallB";

    // Sphere button strings
    private string str_buttonHit = "hit";
    private string str_buttonReset = "reset";

    // Bool variable for observation tip
    private bool isTipShown;

    private void Start() {
        //* UI creation
        CreateUI();

        //* Set initial parameters
        SetInitialParameters();

        //* Subscribe to events
        SubscribeEvents();
    }

    private void OnDestroy() {
        // Unsubscribe to events
        UnsubscribeEvents();

        // bounceThreshold is a global physics setting, so it is set back to 2 instead of keeping
        // this scene's 0.1.
        Physics.bounceThreshold = 2f;
    }

    private void CreateUI() {
        UIManager.AddTab(str_tabSim);
        // Ball A's slowest speed (3) is above ball B's fastest (1), so A always catches B.
        UIManager.AddSlider(str_tabSim, str_sliderVelocityA, "m/s", 3f, 5f, 4f);
        UIManager.AddSlider(str_tabSim, str_sliderVelocityB, "m/s", -3f, 1f, 0f);
        UIManager.AddSlider(str_tabSim, str_sliderMassA, "g", 100f, 400f, 200f);
        UIManager.AddSlider(str_tabSim, str_sliderMassB, "g", 100f, 400f, 200f);

        // The Hit button follows ball A, one unit above it. The Reset button sits at a fixed
        // point.
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonHit, rb_ballA.transform, new Vector3(0f, 1, 0f));
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonReset, new Vector3(0, 1, 0));

        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        // Contacts with a relative speed below the threshold do not bounce. The slowest case, 3
        // against 1, gives 2*0.51 = 1.02, which is under 2 but over 0.1.
        Physics.bounceThreshold = 0.1f;

        // Reset stays disabled until the Hit coroutine enables it.
        parameter.worldSpaceButton[str_buttonReset].Disable();
        // These 200 g values match the mass slider defaults.
        ChangeMass('A', 200f);
        ChangeMass('B', 200f);
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter) {
        if(_parameter == str_sliderMassA) {
            ChangeMass('A', parameter.slider[str_sliderMassA].value);
        }else if(_parameter == str_sliderMassB) {
            ChangeMass('B', parameter.slider[str_sliderMassB].value);
        }else if(_parameter == str_buttonHit) {
            // Hit disables its own button first, so a ball cannot be launched twice.
            StartCoroutine(Hit());
        }else if(_parameter == str_buttonReset) {
            Reset();
        }
    }

    private void Update() {
        rb_ballA.angularVelocity = new Vector3(0, 0, -100 * rb_ballA.velocity.x);
        rb_ballB.angularVelocity = new Vector3(0, 0, -100 * rb_ballB.velocity.x);

        //* Arrows
        arr_ballA.transform.right = rb_ballA.velocity;
        arr_ballB.transform.right = rb_ballB.velocity;

        arr_ballA.ScaleToRange(rb_ballA.velocity.magnitude, 0, 5, 1, 0f);
        arr_ballB.ScaleToRange(rb_ballB.velocity.magnitude, 0, 5, 1, 0f);

        //* Text
        text_velocityA.text = ((rb_ballA.velocity.x * 100 / 51f).ToString("F2") + " m/s"); // velocity in m/s
        text_velocityA.transform.position = new Vector3(rb_ballA.position.x, 1, rb_ballA.position.z);

        text_velocityB.text = ((rb_ballB.velocity.x * 100 / 51f).ToString("F2") + " m/s");  // velocity in m/s
        text_velocityB.transform.position = new Vector3(rb_ballB.position.x, 1, rb_ballB.position.z);
    }

    // Changes the mass of the spheres
    private void ChangeMass(char _ball, float _mass) {
        switch(_ball) {
            //* Ball A
            case 'A':
                // Grams are divided by 100, so 200 g becomes a rigidbody mass of 2. The ratio
                // between the balls is unchanged.
                rb_ballA.mass = _mass / 100f;

                // Set the sphere size according to its mass
                rb_ballA.transform.localScale = Vector3.one * (0.75f + Mathf.InverseLerp(100f, 400f, _mass) * 0.25f);
                // This also sends the ball back to its start at x = -3, with height following its
                // size, which is why Reset calls ChangeMass.
                rb_ballA.transform.position = new Vector3(-3, rb_ballA.transform.localScale.x / 2, 0);

                // For moving back
                rb_ballA.transform.eulerAngles = Vector3.up * 180f;
                break;

            //* Ball B
            case 'B':
                rb_ballB.mass = _mass / 100f;

                // Set the sphere size according to its mass
                rb_ballB.transform.localScale = Vector3.one * (0.75f + Mathf.InverseLerp(100f, 400f, _mass) * 0.25f);
                rb_ballB.transform.position = new Vector3(0, rb_ballB.transform.localScale.x / 2, 0);

                // For moving back
                rb_ballB.transform.eulerAngles = Vector3.up * 180f;
                break;
        }
    }

    private IEnumerator Hit(){
        parameter.worldSpaceButton[str_buttonHit].Disable();
        parameter.slider[str_sliderMassA].interactable = false;
        parameter.slider[str_sliderMassB].interactable = false;
        parameter.slider[str_sliderVelocityA].interactable = false;
        parameter.slider[str_sliderVelocityB].interactable = false;

        // Slider speeds are scaled by 0.51 into world velocity.
        rb_ballA.velocity = new Vector3(0.51f * parameter.slider[str_sliderVelocityA].value, 0, 0);
        rb_ballB.velocity = new Vector3(0.51f * parameter.slider[str_sliderVelocityB].value, 0, 0);

        // The tip comes 1.7 s after launch, and Reset is enabled at 3.0 s.
        yield return new WaitForSeconds(1.7f);
        if(!isTipShown) {
            isTipShown = true;
            UIManager.ShowTip(1);
        }

        yield return new WaitForSeconds(1.3f);
        parameter.worldSpaceButton[str_buttonReset].Enable();
        yield return null;
    }
    private void Reset(){
        // This stops a pending Hit so it cannot enable Reset afterwards.
        StopAllCoroutines();

        parameter.worldSpaceButton[str_buttonReset].Disable();
        parameter.worldSpaceButton[str_buttonHit].Enable();

        parameter.slider[str_sliderMassA].interactable = true;
        parameter.slider[str_sliderMassB].interactable = true;
        parameter.slider[str_sliderVelocityA].interactable = true;
        parameter.slider[str_sliderVelocityB].interactable = true;

        ChangeMass('A', parameter.slider[str_sliderMassA].value);
        ChangeMass('B', parameter.slider[str_sliderMassB].value);

        rb_ballA.velocity = rb_ballB.velocity = Vector3.zero;
    }

}
