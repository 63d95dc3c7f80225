/*
 * Runs a two-tab eye demo. Each tab gets a light-strength slider, and slider changes drive pupil
 * dilation and light brightness. A tab change moves the camera and cross-fades between the full
 * eye with head and the eye cross-section. Start must run CreateUI before SubscribeEvents, because
 * the handlers and Fade read slider values through the parameter data it fetches. Tips are chained
 * with Invoke, and a tab change cancels all pending invokes; animationTime and currentScene are
 * shared between the slider handler, the tab handler and the Dilate coroutine.
 */
using System.Collections;
using UnityEngine;

public class GARNOVO101101_TheHumanEye : MonoBehaviour
{
    // setup in scene
    public Animator anim_opticSignal;
    public Animation anim_pupil;
    public Animation anim_pupilCrossSection;
    public Light lt_light;
    public Transform tr_camlocation1;
    public Transform tr_camlocation2;
    public Transform tr_camTarget1;
    public Transform tr_camTarget2;
    public GameObject Go_HeadAndShoulders;
    public GameObject Go_FullEye;
    public GameObject Go_EyeCrossSection;
    public GameObject Go_Cornea1;
    public GameObject Go_Cornea2;
    public GameObject Go_Light;

    // Setup in code
    private PelmeLix.ParameterData parameter;
    private bool isTab1Tip1And2Shown;
    private bool isTab2Tip1And2Shown;
    private bool isTip3And4Shown;
    string key_simulation = "HumanEye";
    string key_CrossSection = "CrossSection";
    string key_LightStrength = "LightStrength";
    string key_low = "low";
    string key_moderate = "medium";
    string key_high = "high";
    string key_LightStrength2 = "LightStrength2";
    /// <summary>
    /// Normalized pupil position, starting at 1. Each Dilate run lerps from this value, so a new
    /// run continues from wherever the previous one stopped.
    /// </summary>
    float animationTime = 1f;

    int currentScene = 1;

    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        PelmeLix.UIManager.AddTab(key_simulation);
        // Slider from 0 to 1, starting at 0, with three labels. Each tab has its own slider key,
        // so the two views keep separate values.
        PelmeLix.UIManager.AddSlider(key_simulation, key_LightStrength, string.Empty, 0f, 1f, 0f, 1, null, new System.Collections.Generic.List<string>() { key_low, key_moderate, key_high });

        PelmeLix.UIManager.AddTab(key_CrossSection);
        PelmeLix.UIManager.AddSlider(key_CrossSection, key_LightStrength2, string.Empty, 0f, 1f, 0f, 1, null, new System.Collections.Generic.List<string>() { key_low, key_moderate, key_high });

        // Fetched only after both sliders exist, because OnParameterChange and Fade index
        // parameter.slider by these keys.
        parameter = PelmeLix.UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        // Tips 1 and 2 appear one second apart, starting two seconds after start. The flag is set
        // only after tip 2, so if a tab change cancels the chain, ShowFullEye schedules it again.
        Invoke("ShowTab1Tip1And2", 2f);
    }
    private void ShowTab1Tip1And2()
    {
        PelmeLix.UIManager.ShowTip(1);
        Invoke("ShowTab1Tip2", 1f);
    }
    private void ShowTab1Tip2()
    {
        PelmeLix.UIManager.ShowTip(2);
        isTab1Tip1And2Shown = true;
    }

    private void SubscribeEvents()
    {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }
    private void UnsubscribeEvents()
    {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }

    private void OnParameterChange(string _paramterNameKey)
    {
        if (_paramterNameKey == key_LightStrength)
        {
            // Stopping first leaves only one Dilate writing animationTime. The string form is
            // needed because StopCoroutine by name only stops coroutines that were started by
            // name.
            StopCoroutine("Dilate");
            // Brighter light gives a smaller target. For example, slider 0.75 gives target 0.25.
            StartCoroutine("Dilate", 1 - parameter.slider[key_LightStrength].value);
            lt_light.intensity = parameter.slider[key_LightStrength].value;
        }
        if (_paramterNameKey == key_LightStrength2)
        {
            StopCoroutine("Dilate");
            StartCoroutine("Dilate", 1 - parameter.slider[key_LightStrength2].value);
            // Alpha is 0.25 + value × 2/3: value 0 gives 0.25, 0.5 gives about 0.583, and 1 gives
            // about 0.917.
            Go_Light.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 
                                                            0.25f + parameter.slider[key_LightStrength2].value * 2f / 3f);

            if (!isTip3And4Shown)
            {
                ShowTip3And4();
            }
        } 
    }

    private void OnTabChange(int _previousScene, int _currentScene)
    {
        // Cancels every pending Invoke on this component, so a tip chain started for the previous
        // tab does not fire after switching.
        CancelInvoke();

        if (_currentScene == 1)
        {
            anim_opticSignal.speed = 1f;
            CameraManager.ChangeCameraTarget(tr_camlocation1, tr_camTarget1, 2f, false, true);
            StopCoroutine("ShowCrossSection");
            StartCoroutine("ShowFullEye");
            currentScene = 1;
        }
        else if (_currentScene == 2)
        {
            // Rewinds the optic-signal animation to time 0 and freezes it while the cross-section
            // is shown. Tab 1 sets the speed back to 1.
            anim_opticSignal.Play(0, 0, 0);
            anim_opticSignal.speed = 0f;
            CameraManager.ChangeCameraTarget(tr_camlocation2, tr_camTarget2, 2f, false, true);
            StopCoroutine("ShowFullEye");
            StartCoroutine("ShowCrossSection");
            currentScene = 2;
        }
    }

    /// <summary>
    /// Scrubs the current scene's pupil clip from animationTime to _normalizedTime over about one
    /// second. The cross-section clip is driven with 1 − animationTime, so it runs opposite to the
    /// full-eye clip for the same value. currentScene is rechecked every frame.
    /// </summary>
    IEnumerator Dilate(float _normalizedTime)
    {
        float _t = 0f;
        if (currentScene == 1)
        {
            anim_pupil.Play();
        }
        else
        {
            anim_pupilCrossSection.Play();
        }
        float start = animationTime;
        float end = _normalizedTime;

        // _t accumulates seconds, so the run lasts about one second at any frame rate. The last
        // step can push _t past 1, but Mathf.Lerp clamps t to 1.
        while (_t < 1f)
        {
            _t += Time.deltaTime;
            animationTime = Mathf.Lerp(start, end, _t);
            if (currentScene == 1)
            {
                anim_pupil["PupilDilation"].normalizedTime = animationTime;
            }
            else
            {
                anim_pupilCrossSection["PupilDilation_CrossSectionWithoutCiliaryMuscles"].normalizedTime = 1 - animationTime;
            }
            yield return true;
        }

        if (currentScene == 1)
        {
            anim_pupil.Stop();
        }
        else
        {
            anim_pupilCrossSection.Stop();
        }
    }
    private void ShowTip3And4()
    {
        PelmeLix.UIManager.ShowTip(3);
        Invoke("ShowTip4", 1f);
    }
    private void ShowTip4()
    {
        PelmeLix.UIManager.ShowTip(4);
        isTip3And4Shown = true;
    }

    /// <summary>
    /// Enables all three objects in fade mode and raises alpha from 0 to 1 over about one second.
    /// It then hides the cross-section and switches the full eye to opaque. ShowCrossSection is the
    /// mirror image, lowering alpha from 1 to 0.
    /// </summary>
    IEnumerator ShowFullEye()
    {
        EnableAllAndChangeBlendMode();

        float _t = 0f;
        float start = 0f;
        float end = 1f;
        float alpha = 0f;
        while (_t < 1f)
        {
            _t += Time.deltaTime;
            alpha = Mathf.Lerp(start, end, _t);
            Fade(alpha);
            yield return null;
        }

        ShowFullEyeInOpaque();
        // The tab-1 tips are scheduled again here only if their earlier chain never reached tip 2.
        if (!isTab1Tip1And2Shown)
        {
            Invoke("ShowTab1Tip1And2", 2f);
        }
    }
    IEnumerator ShowCrossSection()
    {
        EnableAllAndChangeBlendMode();

        float _t = 0f;
        float start = 1f;
        float end = 0f;
        float alpha = 0f;
        while (_t < 1f)
        {
            _t += Time.deltaTime;
            alpha = Mathf.Lerp(start, end, _t);
            Fade(alpha);
            yield return null;
        }

        ShowCrossSectionEyeInOpaque();
        if (!isTab2Tip1And2Shown)
        {
            Invoke("ShowTab2Tip1And2", 2f);
        }
    }
    private void ShowTab2Tip1And2()
    {
        PelmeLix.UIManager.ShowTip(1);
        Invoke("ShowTab2Tip2", 1f);
    }
    private void ShowTab2Tip2()
    {
        PelmeLix.UIManager.ShowTip(2);
        isTab2Tip1And2Shown = true;
    }

    /// <summary>
    /// _alpha 1 means the full eye is fully visible. The head peaks at alpha 0.2156 and the corneas
    /// at 0.13. The light object goes the other way, reaching the slider-derived alpha as _alpha
    /// reaches 0. For example, with _alpha 0 and slider 0 it ends at 0.25.
    /// </summary>
    private void Fade(float _alpha)
    {
        Color color = Go_HeadAndShoulders.GetComponent<Renderer>().material.color;
        Go_HeadAndShoulders.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, _alpha * 0.2156f);
        Go_Cornea1.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, _alpha * 0.13f);
        Go_Cornea2.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, _alpha * 0.13f);

        foreach (Transform _objects in Go_HeadAndShoulders.transform)
        {
            color = _objects.GetComponent<Renderer>().material.color;
            _objects.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, _alpha * 0.2156f);
        }
        foreach (Transform _objects in Go_FullEye.transform)
        {
            color = _objects.GetComponent<Renderer>().material.color;
            _objects.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, _alpha);
        }
        Go_Light.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, Mathf.Lerp(0f, 0.25f + parameter.slider[key_LightStrength2].value * 2f / 3f, 1 - _alpha));
    }
    /// <summary>
    /// Fade blend mode is needed for the alpha changes in Fade to show. Both eye models are enabled
    /// so they are visible together during the cross-fade.
    /// </summary>
    private void EnableAllAndChangeBlendMode()
    {
        Go_HeadAndShoulders.SetActive(true);
        Go_FullEye.SetActive(true);
        Go_EyeCrossSection.SetActive(true);
        foreach (Transform _objects in Go_FullEye.transform)
        {
            PelmeLix.Utilities.ChangeRenderMode(_objects.GetComponent<Renderer>().material, PelmeLix.BlendMode.Fade);
        }
        foreach (Transform _objects in Go_EyeCrossSection.transform)
        {
            PelmeLix.Utilities.ChangeRenderMode(_objects.GetComponent<Renderer>().material, PelmeLix.BlendMode.Fade);
        }
    }
    private void ShowFullEyeInOpaque()
    {
        Go_EyeCrossSection.SetActive(false);
        foreach (Transform _objects in Go_FullEye.transform)
        {
            PelmeLix.Utilities.ChangeRenderMode(_objects.GetComponent<Renderer>().material, PelmeLix.BlendMode.Opaque);
        }
    }
    private void ShowCrossSectionEyeInOpaque()
    {
        Go_FullEye.SetActive(false);
        Go_HeadAndShoulders.SetActive(false);
        foreach (Transform _objects in Go_EyeCrossSection.transform)
        {
            // These four named children are left in the fade mode set by
            // EnableAllAndChangeBlendMode. All other children become opaque.
            if (_objects.name != "Light_Ray" && _objects.name != "Ciliary_Zonules" && _objects.name != "Cornea" && _objects.name != "lens")
            {
                PelmeLix.Utilities.ChangeRenderMode(_objects.GetComponent<Renderer>().material, PelmeLix.BlendMode.Opaque);
            }
        }
    }
}
