using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO081108_Pressure : MonoBehaviour
{
    ParameterData parameter;
    public Animator anim_frown;
    public SkinnedMeshRenderer mr_head;
    public ParticleSystem[] ps_sweat;
    public GameObject[] go_suitcases;
    public Transform tr_cushionCloth;
    public ArrowController arr_pressure;
    float normalizedPressure;
    string str_tabSim = "simulation";
    string str_force = "force";
    string str_area = "area";
    string str_showPressure = "showPressure";

    // Called by Unity in the very first frame (only if enabled)
    void Start ()
    {
        // UI is built before subscribing, so the parameter data exists before any change event
        // reaches OnParameterChange.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    // Called by Unity if gameobject is destroyed
    void OnDestroy ()
    {
        UnsubscribeEvents();
    }

    // Create ui panel
    void CreateUI ()
    {
        UIManager.AddTab(str_tabSim);
        UIManager.AddSlider (str_tabSim, str_force, "N", 100f, 500f, 100f);
        UIManager.AddSlider (str_tabSim, str_area, "sq.cm", 20f, 750f, 20f);
        UIManager.AddToggle (str_tabSim, str_showPressure, true);
        parameter = UIManager.GetParameterData ();
    }

    // Set parameters like animation to match initial inspector value
    void SetInitialParameters ()
    {
        // Stop free moving eye animation to match with frown animation
        anim_frown.speed = 0f;
    }

    // Start listening to ui parameter changes
    void SubscribeEvents ()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    // Stop functionality of script
    void UnsubscribeEvents ()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    // Called by ui manager when any parameter changes
    void OnParameterChange (string _parameter)
    {
        // Find pressure value by dividing force with area
        normalizedPressure = Mathf.InverseLerp (0, 10, parameter.slider [str_force].value / parameter.slider [str_area].value);

        // Take action if either force or area changes
        if (_parameter == str_force || _parameter == str_area)
        {
            // Stops the frown blend that is still running, so two blends never drive the animator
            // and tint at once. The new blend starts from wherever the old one stopped.
            StopAllCoroutines ();

            // Update arrow scale
            if (arr_pressure.gameObject.activeSelf)
                arr_pressure.ScaleToRange (normalizedPressure);

            // Frown reads normalizedPressure at start, so it must run after the value above is
            // updated.
            StartCoroutine (Frown());
        }

        // Additional actions if  parameter is force
        if (_parameter == str_force)
            for (int i = 0; i < 3; i++)
                go_suitcases [i].SetActive (i <= parameter.slider [str_force].value / 250);

        // Additional actions if  parameter is area
        if (_parameter == str_area)
        {
            // Maps area 20..750 to cushion scale 0.6..1.5. For example, 385 sq.cm gives 0.5 and so
            // a scale of 1.05.
            float _scale = Mathf.Lerp (0.6f, 1.5f, Mathf.InverseLerp (20, 750, parameter.slider [str_area].value));
            tr_cushionCloth.localScale = new Vector3 (_scale, 1f, _scale);
        }

        // Additional actions if  parameter is show pressure
        if (_parameter == str_showPressure)
        {
            arr_pressure.gameObject.SetActive (parameter.toggle [str_showPressure].isOn);

            // Update arrow scale
            if (arr_pressure.gameObject.activeSelf)
                arr_pressure.ScaleToRange (normalizedPressure);
        }
    }

    // Enable motion to convey pain in terms of motion and color
    IEnumerator Frown ()
    {
        float _t = 0f;
        float _startPoint = anim_frown.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // Pressure is force/area in N per sq.cm, mapped from 0..10 onto 0..1 and clamped. For
        // example, 500/100 = 5 gives 0.5, and 500/20 = 25 gives 1.
        float _endPoint = normalizedPressure;

        Color32 _startColor = mr_head.material.color;
        // Green and blue fall from 255 to 200 as pressure rises while red stays at 255, so the
        // head turns redder. At 0.5 the Lerp gives 227.5, which the byte cast truncates to 227.
        Color32 _endColor = new Color32(255, (byte)Mathf.Lerp(255, 200, _endPoint), (byte)Mathf.Lerp(255, 200, _endPoint), 255);

        // _t grows by frame time, so the blend lasts about one second whatever the frame rate.
        while (_t < 1f)
        {
            _t += Time.deltaTime;
            // The animator speed is 0, so Play with a normalized time just sets the pose.
            anim_frown.Play("Take 001", 0, Mathf.Lerp(_startPoint, _endPoint, _t));
            mr_head.material.color = (Color)Color32.Lerp (_startColor, _endColor, _t);
            yield return null;
        }

        // Pressure 0..1 becomes 0..4 sweat drops. For example, 0.6 floors to 2, and only a
        // pressure of 1 turns on all four.
        Sweat (Mathf.FloorToInt(_endPoint * 4));

        // The tip shows only when pressure rose compared with the pose at the start of the blend.
        if (_endPoint > _startPoint)
            UIManager.ShowTip (1);
    }

    // Function to turn on and off sweat particles
    void Sweat (int _count)
    {
        // Needs at least four entries in ps_sweat.
        for (int i = 0; i < 4; i++)
            if (i < _count)
                ps_sweat [i].Play ();
            else
                ps_sweat [i].Stop ();
    }
}
