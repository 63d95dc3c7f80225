/*
 * Demonstrates sound from vibrating bodies on two tabs. On the first tab a toggle picks one of
 * three bodies and the strike button runs a coroutine that lifts a stick, swings it down, plays a
 * clip for the body, shakes a vibrator and expands two fading ripples one after the other. The
 * second tab's pluck button plays an animation and then a clip. Tweens are built once and replayed
 * with Restart, except the lift tween, which is rebuilt whenever the body changes. A tab change
 * moves the camera and swaps which setup object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;

public class GARNOVO081302_SoundIsProducedByaVibratingBody : MonoBehaviour {
    ParameterData parameter;

    string str_metalVibrating;
    string str_stringVibrating;
    string str_strike;
    string str_choose;
    string str_pluck;
    List<string> str_chooseOptions;

    public GameObject[] go_tabSetups;
    public Transform[] tr_camLocations;
    public Transform[] tr_camTargets;

    public GameObject[] go_bodies;

    public Transform tr_stick;
    public Transform tr_vibrator;

    public Transform tr_ripple1;
    public Transform tr_ripple2;

    public Transform tr_buttonPos;

    /// <summary>
    /// Stick and ripple positions for each body, indexed by the choose toggle index.
    /// </summary>
    public Transform[] tr_holdPoints;

    public Material mat_ripple1;
    public Material mat_ripple2;

    Tween tw_lift;
    Tween tw_strike;
    Tween tw_vibrator;

    Tween tw_ripple1Scale;
    Tween tw_ripple1Fade;
    Tween tw_ripple2Scale;
    Tween tw_ripple2Fade;

    public Animator anim_pluck;
    public AudioSource aud_pluck;
    
    public AudioClip ac_metalClingDeep;
    public AudioClip ac_footStepSingleOnWood;
    public AudioClip ac_pluck;

    AudioSource as_sound;

    public GARNOVO081302_SoundIsProducedByaVibratingBody()
    {
        str_metalVibrating = "metalVibrating";
        str_stringVibrating = "stringVibrating";
        str_strike = "strike";
        str_choose = "choose";
        str_pluck = "pluck";
        str_chooseOptions = new List<string> { "pan", "woodenBoard", "metalPlate" };
    }

    // Use this for initialization
    void Start ()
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
        UIManager.AddTab(str_metalVibrating);
        UIManager.AddTab(str_stringVibrating);

        UIManager.AddToggleGroup(str_metalVibrating, str_choose, str_chooseOptions);
        UIManager.AddWorldSpaceButton(str_metalVibrating, str_strike, tr_buttonPos, Vector3.up * 1, null);
        UIManager.AddWorldSpaceButton(str_stringVibrating, str_pluck, Vector3.up * 150);

        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        as_sound = GetComponent<AudioSource>();

        // Tweens are built once here and replayed with Restart, so each strike reuses the same
        // motion.
        tw_lift = tr_stick.DOMove(tr_holdPoints[0].position, 0.5f);
        tw_strike = tr_stick.DOLocalRotate(Vector3.zero, 0.2f);
        // 100 yoyo loops of 0.005 s shake the vibrator 0.02 along local x for about 0.5 s in
        // total.
        tw_vibrator = tr_vibrator.DOLocalMoveX(0.02f, 0.005f).SetLoops(100, LoopType.Yoyo);

        // Each ripple fades to alpha 0 and grows to scale 6 over 1 s; the lines below set the
        // starting state of zero scale and opaque white.
        tw_ripple1Fade = mat_ripple1.DOFade(0, "_Color", 1);
        tw_ripple1Scale = tr_ripple1.DOScale(6, 1);

        tw_ripple2Fade = mat_ripple2.DOFade(0, "_Color", 1);
        tw_ripple2Scale = tr_ripple2.DOScale(6, 1);

        tr_ripple1.localScale = Vector3.zero;
        mat_ripple1.SetColor("_Color", Color.white);

        tr_ripple2.localScale = Vector3.zero;
        mat_ripple2.SetColor("_Color", Color.white);

        // Only body 0 is shown at first; the same loop in OnParameterChange keeps exactly one body
        // active.
        for (int i = 0; i < 3; i++)
        {
            go_bodies[i].SetActive(i == 0);
        }

        // The pluck animator is held frozen until Pluck sets its speed to 1.
        anim_pluck.speed = 0f;
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnParameterChange(string _param)
    {
        if (_param == str_choose)
        {
            for (int i = 0; i < 3; i++)
            {
                go_bodies[i].SetActive(i == parameter.toggleGroup[str_choose].selected);
            }

            // The lift tween is rebuilt because its target hold point is fixed when the tween is
            // created; the ripples jump at once (duration 0) to the new hold point's x.
            tw_lift = tr_stick.DOMove(tr_holdPoints[parameter.toggleGroup[str_choose].selected].position, 0.5f);
            tr_ripple1.DOLocalMoveX(tr_holdPoints[parameter.toggleGroup[str_choose].selected].localPosition.x, 0).Play();
            tr_ripple2.DOLocalMoveX(tr_holdPoints[parameter.toggleGroup[str_choose].selected].localPosition.x, 0).Play();
        }
        else if(_param == str_strike)
        {
            StopCoroutine(Strike());
            StartCoroutine(Strike());
        }
        else if(_param == str_pluck)
        {
            StopCoroutine(Pluck());
            StartCoroutine(Pluck());
        }
    }

    private void OnTabChange(int _prev, int _current)
    {
        // Tab indices start at 1, hence the -1; the camera moves over 1 s while the setups swap
        // after 0.1 s.
        CameraManager.ChangeCameraWindow (tr_camLocations[_current - 1],tr_camTargets[_current - 1], 1.0f, true);
        StartCoroutine(SceneSwap(_current));
    }

    IEnumerator SceneSwap (int _current)
    {
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < 2; i++)
        {
            go_tabSetups[i].SetActive(i == _current-1);
        }
    }

    IEnumerator Strike()
    {
        // The strike button and the body toggle are locked for the whole sequence and unlocked at
        // its end.
        parameter.worldSpaceButton[str_strike].Disable();
        parameter.toggleGroup[str_choose].interactable = false;

        tw_lift.Restart();
        yield return tw_lift.WaitForCompletion();

        tw_strike.Restart();
        yield return tw_strike.WaitForCompletion();

        // Body 0 (pan) plays the metal clip at normal pitch, body 2 plays it at pitch 0.75, and
        // body 1 (wooden board) plays the wooden clip.
        if (parameter.toggleGroup[str_choose].selected != 1)
        {
            if (parameter.toggleGroup[str_choose].selected == 0)
            {
                PlayAudio(ac_metalClingDeep);
            }
            else
            {
                PlayAudio(ac_metalClingDeep, 0.75f);
            }
        }
        else
        {
            PlayAudio(ac_footStepSingleOnWood);
        }
        
        UIManager.ShowTip(1);
        tw_vibrator.Restart();
        tw_strike.SmoothRewind();

        tw_ripple1Fade.Restart();
        tw_ripple1Scale.Restart();

        // The second ripple starts 0.3 s after the first so the two rings spread out one behind
        // the other.
        yield return new WaitForSeconds(0.3f);

        tw_ripple2Fade.Restart();
        tw_ripple2Scale.Restart();

        // The stick is lowered and the controls unlocked only after the strike swing has rewound.
        yield return tw_strike.WaitForRewind();

        tw_lift.SmoothRewind();

        parameter.toggleGroup[str_choose].interactable = true;

        parameter.worldSpaceButton[str_strike].Enable();
    }

    /// <summary>
    /// One shared AudioSource is used, so a new clip cuts off any clip still playing.
    /// </summary>
    void PlayAudio (AudioClip _clip,float _pitch = 1f)
    {
        as_sound.clip = _clip;
        as_sound.pitch = _pitch;
        as_sound.Play();
    }

    IEnumerator Pluck()
    {
        parameter.worldSpaceButton[str_pluck].Disable();

        // Restarts state 0 of layer 0 from time 0; the clip plays 0.4 s later and the button comes
        // back 1.7 s after that.
        anim_pluck.Play(0, 0, 0);
        anim_pluck.speed = 1f;

        yield return new WaitForSeconds(0.4f);

        PlayAudio(ac_pluck, 1f);
        UIManager.ShowTip(1);

        yield return new WaitForSeconds(1.7f);

        parameter.worldSpaceButton[str_pluck].Enable();
    }
}
