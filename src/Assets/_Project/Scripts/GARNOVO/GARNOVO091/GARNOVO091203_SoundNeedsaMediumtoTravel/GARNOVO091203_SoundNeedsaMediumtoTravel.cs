/*
 * Rings a hammer over and over while a plug key is in, and takes each strike's volume from a gauge
 * needle that follows an air-level slider. Moving the slider spins the needle. Each frame, Update
 * compares the slider with the level it saw last frame and briefly shows an inlet or outlet
 * particle effect when it rose or fell. The plug-key button flips isPlugKeyOn and stays disabled
 * until the key's callback runs. Turning the key on starts the RingBell loop, and turning it off
 * stops it and resets the hammer and wire material.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO091203_SoundNeedsaMediumtoTravel : MonoBehaviour
{
    private ParameterData parameter;

    private string str_tabSim = "simulation";
    private string str_plugKey = "plugKey";
    private string str_airLevel = "airLevel";

    private bool isPlugKeyOn = false;
    /// <summary>
    /// Seconds left for each pump effect; Update counts them down and shows an effect only while
    /// its timer is above 0.
    /// </summary>
    private float fxTimerInlet = 1f;
    private float fxTimerOutlet = 1f;

    /// <summary>
    /// Air-level fraction seen in the previous Update, used to tell whether the slider rose or
    /// fell.
    /// </summary>
    private float bellVolume;

    public Transform tr_hammer, tr_needle;

    public PlugKey scr_plugKey;

    public Material mat_wireCurrentFlow;

    public Sprite[] spr_plugKey;

    public ParticleSystem[] ps_pumpFX;

    AudioSource as_metalClingDeep;

    Tween tw_hammerHit, tw_needleSpin;

    // Start is called before the first frame update
    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    private void Update()
    {
        fxTimerInlet -= Time.deltaTime;
        fxTimerOutlet -= Time.deltaTime;
        ps_pumpFX[0].gameObject.SetActive(fxTimerInlet > 0);
        ps_pumpFX[1].gameObject.SetActive(fxTimerOutlet > 0);

        // A change of more than 0.01 restarts the matching effect for one second and cuts the
        // other; on the first frame bellVolume is 0 and the default slider gives 1, so the inlet
        // effect plays.
        float _airLevel = parameter.slider[str_airLevel].value / 100f;
        if (bellVolume - _airLevel<-0.01f)
        {
            fxTimerInlet = 1f;
            fxTimerOutlet = 0f;
            ps_pumpFX[0].gameObject.SetActive(true);
        }
        else if (bellVolume - _airLevel > 0.01f) 
        {
            fxTimerOutlet = 1f;
            fxTimerInlet = 0f;
            ps_pumpFX[1].gameObject.SetActive(true);
        }
        bellVolume = _airLevel;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Creating the parameteter and button for the user input.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(str_tabSim);

        UIManager.AddWorldSpaceButton(str_tabSim, str_plugKey, scr_plugKey.transform, new Vector3(0f, 1.5f, 0f), spr_plugKey);

        UIManager.AddSlider(str_tabSim, str_airLevel, "%", 0f, 100f, 100f);


        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Setting references and parameters.
    /// </summary>
    void SetInitialParameters()
    {
        as_metalClingDeep = GetComponent<AudioSource>();
        // One hammer tween to zero local rotation in 0.05 s, restarted and rewound by RingBell for
        // every strike.
        tw_hammerHit = tr_hammer.DOLocalRotate(Vector3.zero, .05f);
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_plugKey)
        {
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }
        else if (_parameter == str_airLevel)
        {
            float _airLevel = parameter.slider[str_airLevel].value / 100f;
            // Killing the old tween lets the new one start from the needle's current angle; 0 to
            // 100% maps to 0.01 to 128 degrees, the range RingBell maps back to volume.
            tw_needleSpin.Kill(false);
            tw_needleSpin = tr_needle.DOLocalRotate(Vector3.forward * Mathf.Lerp(.01f, 128f, _airLevel), 1f).Play();
            if (isPlugKeyOn)
            {
                // At 0 both tip 1 and tip 2 are requested.
                if (parameter.slider[str_airLevel].value < 50f)
                    UIManager.ShowTip(1);
                if (parameter.slider[str_airLevel].value == 0f)
                    UIManager.ShowTip(2);
            }
        }
    }

    void OnPlugKeyToggle()
    {
        // Re-enabled by PlugKeyCallBack, which is passed to both PlaceKey and RemoveKey.
        parameter.worldSpaceButton[str_plugKey].Disable();
        if (isPlugKeyOn)
        {
            scr_plugKey.PlaceKey(PlugKeyCallBack);          
        }
        else
        {
            scr_plugKey.RemoveKey(PlugKeyCallBack);
            StopAllCoroutines();
            tw_hammerHit.Rewind();
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
        }
    }

    void PlugKeyCallBack()
    {
        parameter.worldSpaceButton[str_plugKey].Enable();
        // Ringing starts only after the key was placed, not after removal.
        if (isPlugKeyOn)
        {
            StartCoroutine(RingBell());
        }
    }

    IEnumerator RingBell()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        tw_hammerHit.Restart();
        yield return tw_hammerHit.WaitForCompletion();
        // Needle at 128 degrees gives volume 1, at 64 about 0.5.
        as_metalClingDeep.volume = Mathf.InverseLerp(.01f, 128f, tr_needle.localEulerAngles.z);
        as_metalClingDeep.Play();
        tw_hammerHit.SmoothRewind();
        yield return tw_hammerHit.WaitForRewind();
        // Each cycle starts the next, so ringing lasts until StopAllCoroutines in OnPlugKeyToggle.
        StartCoroutine(RingBell());
    }
}
