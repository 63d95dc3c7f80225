/*
 * Drives the spaceship's flame, animation, thruster sound and warnings from the static
 * currentSpeed. Each frame it scales the jet flame particles, animator speed and thruster volume,
 * then checks two thresholds. Going above 17000 shows the warning animation and beep, and dropping
 * below 17000 hides them. Above 20000 the ship blasts: the explosion plays, the ship model and
 * flame are deactivated, speed is reset and OnBlast is raised through EventManager. Tab-switch
 * events from the two graph classes reactivate the model and flame, and they are unsubscribed on
 * destroy.
 */
using UnityEngine;
using DG.Tweening;
using PelmeLix;
using TMPro;

public class GARNOVO0908_SpaceShip : MonoBehaviour 
{
    [SerializeField]
    private Animation anim_warning;
    [SerializeField]
    private AudioSource as_thrusterBright, as_warningBeep, as_explosion;

    private Animator animator_spaceShip;
    private ParticleSystem ps_jetFlame, ps_explosion;
    private ParticleSystem.MainModule psMain_jetFlame;

    /// <summary>
    /// Public and static so other code can set it; SpeedLimitCheck writes 0 after a blast.
    /// </summary>
    public static float currentSpeed;

    private float startLifeTime, startSize, animatorSpeed, jetSoundVolume;
    private int setToMotionId, setToRestId;
    /// <summary>
    /// Starts true, so the first nonzero speed fires SetToMotion once; each trigger fires only on a
    /// rest/motion transition, not every frame.
    /// </summary>
    private bool isSpaceShipResting = true, isShowingWarning;

    private int warningSpeed = 17000, speedLimit = 20000;

    public static event EventManager.eventHandler OnBlast;

    private void Start()
    {
        GetReferences ();
        SubscribeEvents ();

        // The thruster clip starts immediately and keeps playing; whether it is heard depends only
        // on the volume that SetJetSoundVolume sets each frame.
        as_thrusterBright.Play ();
        as_thrusterBright.volume = 0;
    }

    private void GetReferences()
    {
        // Relies on child order: 0 holds the animated model, 1 the jet flame, 2 the explosion.
        animator_spaceShip = transform.GetChild (0).GetComponent<Animator> ();
        ps_jetFlame = transform.GetChild (1).GetComponent<ParticleSystem> ();
        ps_explosion = transform.GetChild (2).GetComponent<ParticleSystem> ();

        // Properties set on this cached module still apply to the particle system, so it is
        // fetched once here.
        psMain_jetFlame = ps_jetFlame.main;

        setToMotionId = Animator.StringToHash ("SetToMotion");
        setToRestId = Animator.StringToHash ("SetToRest");
    }

    private void SubscribeEvents()
    {
        GARNOVO090801_DistanceTimeGraph.OnTabSwitch += OnTabChange;
        GARNOVO090802_VelocityTimeGraph.OnTabSwitch += OnTabChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents ();
    }

    private void UnsubscribeEvents()
    {
        GARNOVO090801_DistanceTimeGraph.OnTabSwitch -= OnTabChange;
        GARNOVO090802_VelocityTimeGraph.OnTabSwitch -= OnTabChange;
    }

    private void Update()
    {
        SetJetFlameProperties ();
        SetAnimatorSpeed ();
        SetJetSoundVolume ();
        SpeedLimitCheck ();

        // If speed jumps past 20000 while the warning was not showing, SpeedLimitCheck only shows
        // the warning and this call blasts; on the next frame its third branch resets speed and
        // raises OnBlast.
        if (currentSpeed > speedLimit)
            Blast ();
    }

    private void SetJetFlameProperties()
    {
        // Speed 600 gives a lifetime of 0.6 and a size of about 3.6; speed 100 gives 0.1 and 0.6,
        // which clamp up to 0.5 and 2.
        startLifeTime = currentSpeed / 1000;
        startLifeTime = Mathf.Clamp (startLifeTime, 0.5f, 1f);

        startSize = currentSpeed / 166;
        startSize = Mathf.Clamp (startSize, 2, 6);

        // Overrides the minimum size of 2 so no flame shows at rest.
        if (currentSpeed == 0)
            startSize = 0;

        psMain_jetFlame.startLifetime = new ParticleSystem.MinMaxCurve(startLifeTime);
        psMain_jetFlame.startSize = new ParticleSystem.MinMaxCurve(startSize);
    }

    private void SetAnimatorSpeed()
    {
        // Speed 500 gives 10; speed 0 clamps to 1, so the animator never stops.
        animatorSpeed = currentSpeed / 50;
        animatorSpeed = Mathf.Clamp (animatorSpeed, 1, 20);

        animator_spaceShip.speed = animatorSpeed;

        if (currentSpeed == 0 && isSpaceShipResting == false)
        {
            isSpaceShipResting = true;
            animator_spaceShip.SetTrigger (setToRestId);
        }
        else if (currentSpeed > 0 && isSpaceShipResting == true)
        {
            isSpaceShipResting = false;
            animator_spaceShip.SetTrigger (setToMotionId);
        }
    }

    private void SetJetSoundVolume()
    {
        jetSoundVolume = currentSpeed / 1000;
        jetSoundVolume = Mathf.Clamp (jetSoundVolume, 0, 1);

        as_thrusterBright.volume = jetSoundVolume;
    }

    private void SpeedLimitCheck()
    {
        // At exactly 17000 neither of the first two branches matches, so the warning state is left
        // unchanged.
        if (isShowingWarning == false && currentSpeed > warningSpeed)
        {
            isShowingWarning = true;
            anim_warning.gameObject.SetActive (true);
            anim_warning.Play ();

            as_warningBeep.Play ();
        }
        else if (currentSpeed < warningSpeed && isShowingWarning == true)
        {
            isShowingWarning = false;
            anim_warning.gameObject.SetActive (false);
            as_warningBeep.Stop ();
        }
        else if (currentSpeed > speedLimit)
        {
            currentSpeed = 0;

            isShowingWarning = false;
            Blast ();
            anim_warning.gameObject.SetActive (false);
            as_warningBeep.Stop ();

            EventManager.EventTrigger (OnBlast);
        }
    }

    /// <summary>
    /// Hides the model and flame; they return only through OnTabChange.
    /// </summary>
    private void Blast()
    {
        ps_explosion.Play ();
        as_explosion.Play ();

        animator_spaceShip.gameObject.SetActive (false);
        ps_jetFlame.gameObject.SetActive (false);
    }

    private void OnTabChange()
    {
        animator_spaceShip.gameObject.SetActive (true);
        ps_jetFlame.gameObject.SetActive (true);
    }
}
