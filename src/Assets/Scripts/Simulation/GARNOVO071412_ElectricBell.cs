/*
 * Runs an animated electric bell that the user controls through a simulation tab: a motion-speed
 * toggle group, a magnetic-field toggle and a world-space plug-key button. Start builds the UI,
 * caches the parameter data, prepares materials and tweens, then listens for UIManager parameter
 * changes. Toggling the plug key asks PlugKey to place or remove the key. The key's callback
 * starts the RingBell coroutine, which runs one cycle and then starts itself again: current shown,
 * field fades in, hammer strikes, sound and ripple play, then everything rewinds. Changing the
 * motion type rebuilds the tweens with a new speed factor, and OnDestroy restores the material
 * values.
 */
using TMPro;
using UnityEngine;
using BansheeGz.BGSpline.Curve;
using DG.Tweening;
using InitScriptName;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;


public class GARNOVO071412_ElectricBell : MonoBehaviour
{
    string str_keySim = "simulation";
    string str_motionTypes = "motionTypes";
    List<string> ls_motionTypes = new List<string> { "slowMotion", "regular" };
    string str_keyMagneticField = "showMagneticField";
    string str_keyPlugKey = "plugKey";
    /// <summary>
    /// Flipped on every plug-key event rather than read from the UI; RingBell checks it at the
    /// start of each cycle to decide whether to keep looping.
    /// </summary>
    bool isPlugKeyOn;

    PelmeLix.ParameterData parameterData;

    public Sprite[] spr_plugKey;
    public Transform tr_plugKey;
    PlugKey scr_plugKey;

    public GameObject go_spring, go_hammer, go_magneticField, go_magneticFieldLinesLabel, go_ripple;
    public Material mat_magField, mat_ripple, mat_wireCurrentFlow, mat_coil, mat_connetingWire, mat_circuitToHammerConnector;

    AudioSource as_metalCling;

    Tween tw_hammerRotation, tw_springScale, tw_magneticField, tw_rippleFade, tw_rippleScale;
    /// <summary>
    /// Captured before SetupMaterials overwrites _MasterSpeed with 2.5, so ResetMaterials can put
    /// the value read here back on destroy.
    /// </summary>
    float initialMasterSpeedOfCurrentFlow;


    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_keySim);

        UIManager.AddToggleGroup(str_keySim, str_motionTypes, ls_motionTypes);

        UIManager.AddToggle(str_keySim, str_keyMagneticField, false);
        UIManager.AddWorldSpaceButton(str_keySim, str_keyPlugKey, tr_plugKey, new Vector3(0f, 1.5f, 0f), spr_plugKey);

        // Fetched only after every control is added; toggleGroup and worldSpaceButton are later
        // indexed with the same keys used above.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        as_metalCling = GetComponent<AudioSource>();
        scr_plugKey = transform.Find("Setup/PlugKey").GetComponent<PlugKey>();
        isPlugKeyOn = false;

        // These DOTween defaults are global. Tweens created afterwards neither start on creation
        // nor get killed on completion, so RingBell can Play, rewind and restart the same tween
        // objects every cycle.
        DOTween.defaultAutoKill = false;
        DOTween.defaultAutoPlay = AutoPlay.None;

        go_magneticField.SetActive(false);
        go_magneticFieldLinesLabel.SetActive(false);

        // Must run before SetupMaterials, which replaces this value.
        initialMasterSpeedOfCurrentFlow = mat_wireCurrentFlow.GetFloat("_MasterSpeed");

        SetupMaterials();
        SetupTweens(1f);
    }

    void SetupMaterials()
    {
        mat_magField.SetColor("_TintColor", new Color(1f, 0f, 0f, 0f));
        mat_ripple.SetColor("_Color", Color.white);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", 2.5f);
        HideWireCurrents();
    }

    void HideWireCurrents()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
        mat_coil.SetFloat("_IsCurrentFlowing", 0f);
        mat_connetingWire.SetFloat("_IsCurrentFlowing", 0f);
        mat_circuitToHammerConnector.SetFloat("_IsCurrentFlowing", 0f);
    }

    /// <summary>
    /// _speed divides every duration. At speed 15 the hammer swing takes 0.2/15 ≈ 0.013 s and the
    /// field fade 1/15 ≈ 0.067 s; at speed 1 they take 0.2 s and 1 s. Transforms and colours are
    /// reset first so the new tweens begin from the rest pose.
    /// </summary>
    void SetupTweens(float _speed)
    {
        go_hammer.transform.rotation = Quaternion.Euler(0f, -4.15f, 0f);
        go_spring.transform.localScale = new Vector3(1f, 1f, 1f);
        mat_magField.SetColor("_TintColor", new Color(1f, 0f, 0f, 0f));
        mat_ripple.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
        go_ripple.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

        // The hammer swings from Y −4.15° (set just above) to 4°, and the spring stretches to 1.1
        // on X over the same time.
        tw_hammerRotation = go_hammer.transform.DORotate(new Vector3(0, 4f, 0f), 0.2f / _speed);
        tw_springScale = go_spring.transform.DOScaleX(1.1f, 0.2f / _speed);
        tw_magneticField = mat_magField.DOFade(1f, "_TintColor", 1f / _speed);

        tw_rippleFade = mat_ripple.DOFade(0f, "_Color", 1f / _speed);
        tw_rippleScale = go_ripple.transform.DOScale(2f, 1f / _speed);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
        ResetMaterials();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void ResetMaterials()
    {
        mat_magField.SetColor("_TintColor", new Color(1f, 0f, 0f, 0f));
        mat_ripple.SetColor("_Color", Color.white);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", initialMasterSpeedOfCurrentFlow);
        HideWireCurrents();
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_motionTypes)
        {
            OnMotionTypeChange();
        }
        else if (_parameter == str_keyMagneticField)
        {
            // Flips the active state on each event instead of reading the toggle's value. The
            // object starts inactive to match the toggle's false default.
            go_magneticField.SetActive(!go_magneticField.activeSelf);
        }
        if (_parameter == str_keyPlugKey)
        {
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }
    }

    void OnMotionTypeChange()
    {
        StopCoroutine("RingBell");
        // Selected index 0 ("slowMotion") gives speed 1 and any other index gives 15; the ripple
        // is shown only at speed 1.
        float speed = parameterData.toggleGroup[str_motionTypes].selected == 0 ? 1 : 15;
        go_ripple.SetActive(speed == 1);
        SetupTweens(speed);

        if (isPlugKeyOn)
        {
            StartCoroutine("RingBell");
        }
    }

    void OnPlugKeyToggle()
    {
        // Stays disabled until PlugKeyCallBack re-enables it, so the key cannot be toggled again
        // while PlugKey is still handling the last toggle.
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();
        if (isPlugKeyOn)
        {
            scr_plugKey.PlaceKey(PlugKeyCallBack);
        }
        else
        {
            scr_plugKey.RemoveKey(PlugKeyCallBack);
            StopAllCoroutines();
            // RestartAll followed by PauseAll rewinds every DOTween tween, not only this script's,
            // to its start and holds it there.
            DOTween.RestartAll();
            DOTween.PauseAll();
            HideWireCurrents();
        }
    }

    void PlugKeyCallBack()
    {
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();
        if (isPlugKeyOn)
        {
            // Stopping first guarantees that only one RingBell loop runs; string-based Stop only
            // matches coroutines started by name, which is how they are started here.
            StopCoroutine("RingBell");
            StartCoroutine("RingBell");
        }
    }

    /// <summary>
    /// Each cycle waits on tweens rather than fixed times, so it scales with the speed chosen in
    /// SetupTweens. If the key is off when a cycle begins, the coroutine ends without doing
    /// anything.
    /// </summary>
    IEnumerator RingBell()
    {
        if (isPlugKeyOn)
        {
            ShowWireCurrents();
            tw_magneticField.Play();
            go_magneticFieldLinesLabel.SetActive(true);
            yield return tw_magneticField.WaitForCompletion();
            HideWireCurrents();
            // The current is hidden as the hammer swings, so the circuit reads as broken at the
            // moment of striking.
            tw_hammerRotation.Play();
            tw_springScale.Play();
            UIManager.ShowTip(1);
            yield return tw_hammerRotation.WaitForCompletion();
            as_metalCling.Play();
            tw_rippleFade.Restart();
            tw_rippleScale.Restart();
            // SmoothRewind plays each tween back from its current point to the start;
            // WaitForRewind blocks until that finishes.
            tw_magneticField.SmoothRewind();
            go_magneticFieldLinesLabel.SetActive(false);
            yield return tw_magneticField.WaitForRewind();
            tw_hammerRotation.SmoothRewind();
            tw_springScale.SmoothRewind();
            UIManager.ShowTip(2);
            yield return tw_hammerRotation.WaitForRewind();
            // Puts every tween back at its start, paused, so the next cycle's Play calls begin
            // from zero.
            DOTween.RestartAll();
            DOTween.PauseAll();
            // Chains the next cycle by name so StopCoroutine("RingBell") and StopAllCoroutines can
            // end the loop.
            StartCoroutine("RingBell");
        }
    }

    void ShowWireCurrents()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_coil.SetFloat("_IsCurrentFlowing", 1f);
        mat_connetingWire.SetFloat("_IsCurrentFlowing", 1f);
        mat_circuitToHammerConnector.SetFloat("_IsCurrentFlowing", 1f);
    }
}
