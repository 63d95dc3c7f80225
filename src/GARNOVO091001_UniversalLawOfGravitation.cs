using UnityEngine;
using PelmeLix;
using DG.Tweening;
using TMPro;

public class GARNOVO091001_UniversalLawOfGravitation : MonoBehaviour {
    private ParameterData parameter;

    private Tween tw_moveA, tw_moveB;

    public Transform tr_sphere1;
    public Transform tr_sphere2;

    public ArrowController arr_arrow1;
    public ArrowController arr_arrow2;

    public TextMeshPro[] textMeshes;

    public ArrowController arr_distance1;
    public ArrowController arr_distance2;

    // Tab strings
    private string str_tabSim = "simulation";

    // Slider strings
    private string str_massA = "massOfA";
    private string str_massB = "massOfB";
    private string str_distance = "distance";

    // Fields
    private float G = 6.67f;

    // Bools
    private bool isTip1Shown;
    private bool isTip2Shown;

    private void Start() {
        // UI creation
        CreateUI();

        // Set initial parameters
        SetInitialParameters();
        
        // Subscribe to events
        SubscribeEvents();
    }

    private void CreateUI() {
        UIManager.AddTab(str_tabSim);
        UIManager.AddSlider(str_tabSim, str_massA, "kg", 1, 10, 5);
        UIManager.AddSlider(str_tabSim, str_massB, "kg", 1, 10, 5);

        UIManager.AddSlider(str_tabSim, str_distance, "m", 1, 10, 5, 1);

        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        // Invoke finds the method by its name string, so renaming Enforce breaks this call without
        // any compile error.
        Invoke("Enforce", 0.1f);
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy() {
        // Unsubscribe to events
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }


    private void OnParameterChange(string _parameter) {
        if(!isTip1Shown && (_parameter == str_massA || _parameter == str_massB)) {
            isTip1Shown = true;
            UIManager.ShowTip(1);
        }else if(!isTip2Shown && _parameter == str_distance) {
            isTip2Shown = true;
            UIManager.ShowTip(2);
        }
        // Enforce reruns on every parameter event, whatever its name.
        Enforce();
    }

    // Main function. Applies the gravitational laws on objects
    private void Enforce() {
        //* SET PARAMS
        //* 1. SHERE 1
        float forceDueToGravity = G * parameter.slider[str_massA].value * parameter.slider[str_massB].value
            / (parameter.slider[str_distance].value * parameter.slider[str_distance].value);

        // Set force label
        textMeshes[0].text = forceDueToGravity.ToString("F2") + " * 10<sup>-11</sup> N";

        // Set size of the arrow based on the force
        arr_arrow1.ScaleToRange(forceDueToGravity, 0, G * 100, 1f, 0.3f);

        // Scale the spheres
        tr_sphere1.localScale = Vector3.one * Utilities.GetLinearValue(1, 10, 0.5f, 1.5f, parameter.slider[str_massA].value);

        // Move according to distance
        tw_moveA.Kill();
        // The parents sit symmetrically about x = 0 in world space. Distance 1 places them at
        // ±0.75, and distance 10 at ±3.
        tw_moveA = tr_sphere1.parent.DOMoveX(-Utilities.GetLinearValue(1, 10, 0.75f, 3, parameter.slider[str_distance].value), .5f).Play();

        //* 2. SHERE 2
        // Set force label
        textMeshes[1].text = forceDueToGravity.ToString("F2") + " * 10<sup>-11</sup> N";

        // Set size of the arrow based on the force
        arr_arrow2.ScaleToRange(forceDueToGravity, 0, G * 100, 1, 0.3f);

        // Scale the spheres
        tr_sphere2.localScale = Vector3.one * Utilities.GetLinearValue(1, 10, 0.5f, 1.5f, parameter.slider[str_massB].value);

        // Move according to distance
        tw_moveB.Kill();
        tw_moveB = tr_sphere2.parent.DOMoveX(Utilities.GetLinearValue(1, 10, 0.75f, 3, parameter.slider[str_distance].value), .5f).Play();

        //* 3. DISTANCE ARROW
        textMeshes[2].text = parameter.slider[str_distance].value.ToString("F2") + " m";
        // Set height of the arrows for distance
        arr_distance1.ScaleToRange(parameter.slider[str_distance].value, 1, 10, 2, 0.6f);
        arr_distance2.ScaleToRange(parameter.slider[str_distance].value, 1, 10, 2, 0.6f);
    }

    private void Update() {
        // Always face labels to the camera.
        foreach(TextMeshPro text in textMeshes) {
            // The labels take the camera's forward direction, not its position, so they stay
            // parallel to the screen.
            text.transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward, Camera.main.transform.up);
        }
    }
}
