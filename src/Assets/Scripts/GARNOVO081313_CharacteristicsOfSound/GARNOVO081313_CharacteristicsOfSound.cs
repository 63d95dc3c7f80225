/*
 * Ties two sliders to a looping sound and two wave views: amplitude (0 to 20 cm, default 10) and
 * frequency (50 to 300 Hz, default 150). The transverse wave is a shader on mr_tWave driven by
 * _Amplitude, _Frequency and _CustomTime. The longitudinal wave is an LWaveMotion component, and
 * Update feeds its time t into _CustomTime each frame, so resetting that time restarts both waves.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO081313_CharacteristicsOfSound : MonoBehaviour
{
    ParameterData parameter;
    AudioSource aud_sound;
    public MeshRenderer mr_tWave;
    public LWaveMotion scr_lWave;

    float tWaveTime;

    string str_characteristics = "characteristics";
    string str_sliderAmp = "amplitude";
    string str_sliderFreq = "frequency";

    #region unity_functions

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

    #endregion

    #region custom_functions

    #region initialize_functions
    
    private void CreateUI()
    {
        /* Adding tabs */
        UIManager.AddTab(str_characteristics);

        /* Adding sliders */
        UIManager.AddSlider(str_characteristics, str_sliderAmp, "cm", 0f, 20f, 10f);
        UIManager.AddSlider(str_characteristics, str_sliderFreq, "Hz", 50, 300, 150);
        
        /* Get parameter data */
        parameter = UIManager.GetParameterData();
    }
    private void SetInitialParameters()
    {
        aud_sound = gameObject.GetComponent<AudioSource>();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion

    #region event_functions

    void OnParameterChange(string _parameter)
    {
        // The two checks are independent, and each slider updates only its own outputs.
        if(_parameter == str_sliderAmp) AMRadio();
        if(_parameter == str_sliderFreq) FMRadio();
    }
    void FMRadio()
    {
        /* Sin motion */
        aud_sound.pitch = parameter.slider[str_sliderFreq].value / 150;
        // Pitch is the value divided by 150, and _Frequency is lerped on half the pitch. For
        // example, 150 Hz gives pitch 1, _Frequency 9 and freq 2, while 300 Hz gives pitch 2,
        // _Frequency 15 and freq 4.
        mr_tWave.material.SetFloat("_Frequency", Mathf.Lerp(3, 15, aud_sound.pitch/2));
        scr_lWave.freq = aud_sound.pitch*2;
        // Resetting t to 0 restarts both waves at the new frequency.
        scr_lWave.SetTime();

        UIManager.ShowTip(2);
    }
    void AMRadio()
    {
        /* Volume */
        aud_sound.volume = Mathf.InverseLerp(0, 20, parameter.slider[str_sliderAmp].value);

        /* Sin motion */
        scr_lWave.amp = aud_sound.volume*0.7f;
        // Volume is the slider value divided by 20. For example, 10 cm gives volume 0.5, a
        // longitudinal amplitude of 0.35 and a shader _Amplitude of 0.06.
        mr_tWave.material.SetFloat("_Amplitude", Mathf.Lerp(0, 0.12f, aud_sound.volume));

        UIManager.ShowTip(1);
    }

    void Update()
    {
        /* Wave motion */
        tWaveTime += Time.deltaTime*3;
        // The shader time is the longitudinal wave's t, scaled by a factor that
        // Utilities.GetLinearValue computes from the frequency slider value.
        mr_tWave.material.SetFloat("_CustomTime", scr_lWave.t * Utilities.GetLinearValue(154, 300, 2.5f, 3, parameter.slider[str_sliderFreq].value));
    }

    #endregion

    #endregion
}
