using DG.Tweening;
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Drives the molecule animations (CO2, glucose, O2 and H2O) that show the chemical
/// reaction of photosynthesis, together with the sunlight particle effect and the
/// glow highlights, controlled by the sunlight and carbon dioxide sliders.
/// </summary>
public class GARNOVO100601_PhotosynthesisInteractions : MonoBehaviour
{
    public GARNOVO100601_Phosynthesys photosynthesis;

    /// <summary>
    /// Slider that controls the carbon dioxide amount.
    /// </summary>
    private PelmeLix.Sliders co2Slider;

    /// <summary>
    /// Slider that controls the sunlight amount.
    /// </summary>
    private PelmeLix.Sliders sunlightSlider;

    [SerializeField] private ParticleSystem sunlightParticle;
    [SerializeField] private Transform[] tr_animationSets;
    [SerializeField] private Animation[] anim_sunlightGlow;

    [SerializeField] private Sprite[] sunAmtSprites;
    [SerializeField] private Sprite[] co2AmtSprites;

    /// <summary>
    /// Legacy animation component for the CO2 set.
    /// </summary>
    private Animation[] anim_co2Set;

    /// <summary>
    /// Legacy animation component for the glucose set.
    /// </summary>
    private Animation[] anim_glucoseSet;

    /// <summary>
    /// Legacy animation component for the O2 set.
    /// </summary>
    private Animation[] anim_o2Set;

    /// <summary>
    /// Legacy animation component for the H20 set.
    /// </summary>
    private Animation[] anim_H2OSet;

    /// <summary>
    /// The particle effect that comes with the sunlight that this affects the rate of the
    /// molecular parts of the animation.
    /// </summary>
    private ParticleSystem sunlightChildParticle;

    /// <summary>
    /// Wait time for the molecular part of the animation depends on the ratio.
    /// </summary>
    private float co2AnimWaitTime;

    /// <summary>
    /// Wait time for the molecular part of the animation depends on the ratio.
    /// </summary>
    private float glucoseAnimWaitTime;

    private float glowWaitTime = 1.25f;

    /// <summary>
    /// Pauses the molecule animations and the glow highlights while either
    /// slider is at its minimum.
    /// </summary>
    private bool stopState;

    /// <summary>
    /// Previous carbon dioxide value, to check whether carbon dioxide changed or
    /// just the sunlight.
    /// </summary>
    private float previousCo2SliderValue;

    /// <summary>
    /// Previous sunlight value, to check whether sunlight changed or
    /// just the carbon dioxide.
    /// </summary>
    private float previousSunlightSliderValue;

    private void Start()
    {
        // tr_animationSets is read in a fixed order (CO2, glucose, O2, H2O), so it needs at least
        // four entries. Every child must carry an Animation, because the move coroutines call Play
        // on each slot with no null check.
        anim_co2Set = new Animation[tr_animationSets[0].childCount];
        for (int i = 0; i < anim_co2Set.Length; i++)
        {
            anim_co2Set[i] = tr_animationSets[0].GetChild(i).GetComponent<Animation>();
        }

        anim_glucoseSet = new Animation[tr_animationSets[1].childCount];
        for (int i = 0; i < anim_glucoseSet.Length; i++)
        {
            anim_glucoseSet[i] = tr_animationSets[1].GetChild(i).GetComponent<Animation>();
        }

        anim_o2Set = new Animation[tr_animationSets[2].childCount];
        for (int i = 0; i < anim_o2Set.Length; i++)
        {
            anim_o2Set[i] = tr_animationSets[2].GetChild(i).GetComponent<Animation>();
        }

        anim_H2OSet = new Animation[tr_animationSets[3].childCount];
        for (int i = 0; i < anim_H2OSet.Length; i++)
        {
            anim_H2OSet[i] = tr_animationSets[3].GetChild(i).GetComponent<Animation>();
        }

        // The sunlight particle needs a first child with a ParticleSystem. That child's simulation
        // speed sets the glucose and glow timing.
        sunlightChildParticle = sunlightParticle.transform.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emissionModule = sunlightParticle.emission;


        UIManager.AddTab("principle");

        UIManager.AddTab("structure");

        UIManager.AddTab("photosynthesis");
        sunlightSlider = UIManager.AddSlider("photosynthesis", "sunlight", string.Empty, 2.5f, 10, 6.2f, 1, sunAmtSprites.ToList(), null);
        co2Slider = UIManager.AddSlider("photosynthesis", "carbondioxide", string.Empty, 0.4f, 2, 1.2f, 1, co2AmtSprites.ToList(), null);

        // Emission rate equals the sunlight value, and the child particle runs at a quarter of it.
        // For example, a value of 6.2 gives a simulation speed of 1.55.
        emissionModule.rateOverTime = sunlightSlider.value;

        ParticleSystem.MainModule particleMain = sunlightChildParticle.main;
        particleMain.simulationSpeed = sunlightSlider.value / 4;

        // These are stored so that OnParameterChange only recalculates the timings of the slider
        // that actually moved.
        previousCo2SliderValue = co2Slider.value;
        previousSunlightSliderValue = sunlightSlider.value;

        // Subscribe events
        UIManager.OnParametersChange += OnParameterChange;
    }

    #region Molecular Animations

    /// <summary>
    /// Starts the CO2 molecule sets coroutine. The larger the carbon dioxide value,
    /// the shorter the period for carbon dioxide molecules to appear.
    /// </summary>
    public void StartCo2Animation()
    {
        for (int i = 0; i < anim_co2Set.Length; i++)
        {
            anim_co2Set[i]["GARNOVO100601_Co2Move"].speed = 0.5f;
        }

        // The clip length is spread across the set and divided by the CO2 value. For example, a 4
        // s clip over 8 molecules at CO2 1.2 gives about 0.42 s. AnimationState.length ignores the
        // 0.5 speed set above. The move coroutines wait ten times this value.
        co2AnimWaitTime = anim_co2Set[0]["GARNOVO100601_Co2Move"].length / anim_co2Set.Length / co2Slider.value;

        StartCoroutine("Co2MoveSet");
    }

    /// <summary>
    /// Starts the C6H12O6 molecule sets coroutine. The period for C6H12O6 molecules
    /// to appear is twice the period of the carbon dioxide molecules.
    /// </summary>
    public void StartGlucoseAnimation()
    {
        for (int i = 0; i < anim_glucoseSet.Length; i++)
        {
            anim_glucoseSet[i]["GARNOVO100601_C6H12O6Move"].speed = .5f;
        }

        // The glucose period is twice the CO2 one. If this runs before StartCo2Animation,
        // co2AnimWaitTime is still 0 and molecules play with no gap between them.
        glucoseAnimWaitTime = co2AnimWaitTime * 2f;

        StartCoroutine("GlucoseMoveSet");
    }

    /// <summary>
    /// Starts the O2 molecule sets coroutine.
    /// </summary>
    public void StartO2Animation()
    {
        for (int i = 0; i < anim_o2Set.Length; i++)
        {
            anim_o2Set[i]["GARNOVO100601_O2Move"].speed = 0.5f;
        }

        // O2 and H2O share glucoseAnimWaitTime, so the O2, H2O and glucose sets all follow one
        // period.
        glucoseAnimWaitTime = co2AnimWaitTime * 2f;

        StartCoroutine("OxygenMoveSet");
    }

    /// <summary>
    /// Starts the H2O molecule sets coroutine.
    /// </summary>
    public void StartH2OAnimation()
    {
        for (int i = 0; i < anim_H2OSet.Length; i++)
        {
            anim_H2OSet[i]["GARNOVO100601_H2OMove"].speed = 0.5f;
        }

        glucoseAnimWaitTime = co2AnimWaitTime * 2f;

        StartCoroutine("WaterMoveSet");
    }

    /// <summary>
    /// Starts the sunlight molecule sets coroutine.
    /// </summary>
    public void StartGlowAnimation()
    {
        StartCoroutine(GlowAnimations());
    }

    /// <summary>
    /// First waits for <see cref="glowWaitTime"/>, then keeps playing a random
    /// glow highlight at that interval.
    /// </summary>
    private IEnumerator GlowAnimations()
    {
        // wait after some time to make it look it comes out
        float _time = 0;
        // The elapsed time is counted with deltaTime against the field rather than with
        // WaitForSeconds. That way, a glowWaitTime changed by the sunlight slider takes effect
        // during a wait already in progress.
        while (_time < glowWaitTime)
        {
            _time += Time.deltaTime;
            yield return null;
        }

        int _prevGlowIndex = -1;
        while (true)
        {
            // anim_sunlightGlow must not be empty. Random.Range(0, 0) returns 0, and the Play call
            // would then index past the end.
            int _rndGlowIndex = Random.Range(0, anim_sunlightGlow.Length);

            while (_rndGlowIndex == _prevGlowIndex)
            {
                _rndGlowIndex = Random.Range(0, anim_sunlightGlow.Length);

                yield return null;
            }

            anim_sunlightGlow[_rndGlowIndex].Play();

            // time based on duration and speed of the particle effect
            _time = 0;
            while (_time < glowWaitTime)
            {
                _time += Time.deltaTime;
                yield return null;
            }

            // The pause is checked only after the wait, so a glow that has already started plays
            // to its end.
            yield return new WaitWhile(() => stopState);
        }
    }

    #region Chemical Reaction Animations

    /// <summary>
    /// This plays the CO2 molecule set of animation according to the amount of
    /// carbon dioxide value with the given <see cref="co2AnimWaitTime"/> of
    /// the wait between animation.<br/><br/>
    /// 
    /// Pausing the animation to sleep if <see cref="stopState"/> is <c>true</c>.
    /// </summary>
    private IEnumerator Co2MoveSet()
    {
        yield return new WaitForSeconds(0.25f);

        float _waitTime = 0;

        while (true)
        {
            for (int i = 0; i < anim_co2Set.Length; i++)
            {
                // Objects are re-activated here because StopAllInteractions hides the CO2 and
                // glucose sets.
                if (!anim_co2Set[i].gameObject.activeSelf)
                {
                    anim_co2Set[i].gameObject.SetActive(true);
                }

                anim_co2Set[i].Play();

                // Each gap is ten times co2AnimWaitTime, for example 0.42 s becomes 4.2 s. The
                // field is re-read every frame, so a slider change alters the gap already running.
                while (_waitTime < (co2AnimWaitTime / 0.1f))
                {
                    _waitTime += Time.deltaTime;
                    yield return null;
                }

                _waitTime = 0;

                // While paused, the molecule just played keeps animating. Playback resumes at the
                // next slot, not at the start of the set.
                yield return new WaitWhile(() => stopState);
            }
        }
    }

    /// <summary>
    /// This plays the C6H12O6, or glucose, molecule set of animation according to
    /// the amount of carbon dioxide value with the given <see cref="glucoseAnimWaitTime"/>
    /// of the wait between animation.<br/><br/>
    /// 
    /// Pausing the animation to sleep if <see cref="stopState"/> is <c>true</c>.
    /// </summary>
    private IEnumerator GlucoseMoveSet()
    {
        yield return new WaitForSeconds(0.25f);

        float _waitTime = 0;

        while (true)
        {
            for (int i = 0; i < anim_glucoseSet.Length; i++)
            {
                if (!anim_glucoseSet[i].gameObject.activeSelf)
                {
                    anim_glucoseSet[i].gameObject.SetActive(true);
                }

                anim_glucoseSet[i].Play();

                // The glucose gap is ten times glucoseAnimWaitTime. The same value is used by the
                // O2 and H2O loops.
                while (_waitTime < (glucoseAnimWaitTime / 0.1f))
                {
                    _waitTime += Time.deltaTime;
                    yield return null;
                }

                _waitTime = 0;

                yield return new WaitWhile(() => stopState);
            }
        }
    }

    /// <summary>
    /// This plays the O2 molecule set of animation according to the amount of
    /// glucose given with the given <see cref="glucoseAnimWaitTime"/> of
    /// the wait between animation.<br/><br/>
    /// 
    /// Pausing the animation to sleep if <see cref="stopState"/> is <c>true</c>.
    /// </summary>
    private IEnumerator OxygenMoveSet()
    {
        yield return new WaitForSeconds(0.25f);

        float _waitTime = 0;

        while (true)
        {
            for (int i = 0; i < anim_o2Set.Length; i++)
            {
                if (!anim_o2Set[i].gameObject.activeSelf)
                {
                    anim_o2Set[i].gameObject.SetActive(true);
                }

                anim_o2Set[i].Play();

                while (_waitTime < (glucoseAnimWaitTime / 0.1f))
                {
                    _waitTime += Time.deltaTime;
                    yield return null;
                }

                _waitTime = 0;

                yield return new WaitWhile(() => stopState);
            }
        }
    }

    /// <summary>
    /// This plays the H2O molecule set of animation according to the amount of
    /// glucose given with the given <see cref="glucoseAnimWaitTime"/> of
    /// the wait between animation.<br/><br/>
    /// 
    /// Pausing the animation to sleep if <see cref="stopState"/> is <c>true</c>.
    /// </summary>
    private IEnumerator WaterMoveSet()
    {
        yield return new WaitForSeconds(0.25f);

        float _waitTime = 0;

        while (true)
        {
            for (int i = 0; i < anim_H2OSet.Length; i++)
            {
                if (!anim_H2OSet[i].gameObject.activeSelf)
                {
                    anim_H2OSet[i].gameObject.SetActive(true);
                }

                anim_H2OSet[i].Play();

                while (_waitTime < (glucoseAnimWaitTime / 0.1f))
                {
                    _waitTime += Time.deltaTime;
                    yield return null;
                }

                _waitTime = 0;

                yield return new WaitWhile(() => stopState);
            }
        }
    }

    #endregion ((Chemical Reaction Animations)) ISegment---------------------------
    #endregion ((Molecular Animations)) GSegment------------------------------------

    #region Actions Triggered by Events

    /// <summary>
    /// Parameter change triggered by <see cref="UIManager"/> is being controlled by
    /// this function to change the wait times of the <see cref="tr_animationSets"/>
    /// molecular animations, and the sunlight particle effect depending on
    /// <see cref="sunlightSlider"/>. The emission of <see cref="sunlightParticle"/>
    /// is also being controlled to stop the sunlight particle effect if either of the
    /// sliders is at its minimum.
    /// </summary>
    /// <param name="_parameterNameKey">Callback paramter of <see cref="UIManager"/> 
    /// which throws event</param>
    private void OnParameterChange(string _parameterNameKey)
    {
        // Either slider at its minimum counts as no reaction. Light emission stops, and the child
        // particles keep running but spawn invisible.
        if (co2Slider.value == co2Slider.minValue ||
            sunlightSlider.value == sunlightSlider.minValue)
        {
            // stop sunlight
            ParticleSystem.EmissionModule _emissionModule = sunlightParticle.emission;
            _emissionModule.enabled = false;

            ParticleSystem.MainModule _particleMain;
            _particleMain = sunlightChildParticle.main;
            // startColor affects only newly spawned particles. Particles already alive keep their
            // yellow colour until they expire.
            _particleMain.startColor = new Color(0, 0, 0, 0);

            stopState = true;
        }
        else
        {
            ParticleSystem.EmissionModule _emissionModule = sunlightParticle.emission;
            _emissionModule.enabled = true;

            ParticleSystem.MainModule _particleMain;
            _particleMain = sunlightChildParticle.main;
            _particleMain.startColor = Color.yellow;

            stopState = false;
        }

        // Comparing with the stored values tells which slider fired. Both branches can run in one
        // call.
        if (co2Slider.value != previousCo2SliderValue)
        {
            co2AnimWaitTime = anim_co2Set[0]["GARNOVO100601_Co2Move"].length / anim_co2Set.Length / co2Slider.value;

            // The glucose gap is twice CO2's, divided by the child particle speed. For example,
            // 0.42 s at speed 1.55 gives about 0.54 s. This uses the speed from before the
            // sunlight branch below updates it.
            glucoseAnimWaitTime = (co2AnimWaitTime * 2) / sunlightChildParticle.main.simulationSpeed;

            previousCo2SliderValue = co2Slider.value;
        }

        if (previousSunlightSliderValue != sunlightSlider.value)
        {
            ParticleSystem.EmissionModule _emissionModule = sunlightParticle.emission;
            _emissionModule.rateOverTime = sunlightSlider.value;

            ParticleSystem.MainModule _particleMain;
            _particleMain = sunlightChildParticle.main;
            _particleMain.simulationSpeed = sunlightSlider.value / 4;
            // This must follow the simulationSpeed write so the glow and glucose times use the new
            // speed.
            CalculateGlowWaitTime(_particleMain.simulationSpeed);

            previousSunlightSliderValue = sunlightSlider.value;
        }
    }

    /// <summary>
    /// Calculates the wait time between sunlight glows from the sunlight particle
    /// speed with a linear equation, and updates the glucose wait time too.
    /// </summary>
    private void CalculateGlowWaitTime(float _speed)
    {
        // y = mx + c (m = gradient & c = y-intercept)
        // y is glowWaitTime
        // x is speed
        // the line passes through (0.625, 2.5)
        float _gradient = -0.9866667f;
        // The intercept comes from the point (0.625, 2.5): 2.5 + 0.9866667 × 0.625 ≈ 3.117. A
        // speed of 0.625 (sunlight 2.5) gives 2.5 s; a speed of 2.5 (sunlight 10) gives 0.65 s.
        float _yIntercept = 2.5f - (_gradient * 0.625f);
        glowWaitTime = (_gradient * _speed) + _yIntercept;

        // This overwrites the value set in OnParameterChange using the new speed. For example, a
        // 0.42 s CO2 gap at speed 1.55 gives about 0.54 s.
        glucoseAnimWaitTime = (co2AnimWaitTime * 2) / _speed;
    }

    #endregion

    /// <summary>
    /// Stops all coroutine and setting the flase to animation sets.
    /// </summary>
    public void StopAllInteractions()
    {
        // This stops the molecule and glow loops, but only the CO2 and glucose objects are hidden.
        // The O2 and H2O objects keep their active state.
        StopAllCoroutines();

        for (int i = 0; i < anim_co2Set.Length; i++)
        {
            anim_co2Set[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < anim_glucoseSet.Length; i++)
        {
            anim_glucoseSet[i].gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // UIManager.OnParametersChange is accessed through the type, so without this a destroyed
        // component would still be called back.
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
