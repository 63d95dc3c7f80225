/*
 * Animates a water cycle scene: a small pool of cloud particle systems is reused through rise,
 * drift-and-rain and fade phases, arrow animations start with even staggers, and three toggles
 * fade arrow material groups and show labels. Start gathers per-cloud particle references, builds
 * the toggles, zeroes the alpha of the fading materials, hides clouds and labels, and starts the
 * cloud spawner and the arrow coroutines. The spawner and FormAndMoveClouds share isCloudsFree to
 * track which clouds are in use. OnParameterChange routes each toggle to its handler, and
 * OnDestroy unsubscribes and restores material alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO091401_WaterCycle : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    /// <summary>
    /// Each cloud needs a ParticleSystem on itself and a rain ParticleSystem on its first child.
    /// </summary>
    [Header("Cloud")]
    [SerializeField]
    private Transform[] tr_clouds;
    /// <summary>
    /// Spawn centre: each cloud starts within ±0.25 of it on x and y and within ±3.7 on z.
    /// </summary>
    [SerializeField]
    private Vector3 vec_bottomPositionOfCloud;
    /// <summary>
    /// The world y a cloud rises to, varied by ±0.5.
    /// </summary>
    [SerializeField]
    private float topPositionOfCloud;
    /// <summary>
    /// The world x a cloud drifts to, varied by ±0.5.
    /// </summary>
    [SerializeField]
    private float endPositionOfCloud;
    /// <summary>
    /// Rain starts once a drifting cloud's x falls below this value, and a cloud whose drift never
    /// goes below it never rains.
    /// </summary>
    [SerializeField]
    private float seaLandIntersectingPoint;

    [Header("Arrows")]
    [SerializeField]
    private Animation[] anim_smallArrows;
    [SerializeField]
    private Animation[] anim_largeArrows;
    [SerializeField]
    private Animation[] anim_evaporationArrows;
    [SerializeField]
    private Animation[] anim_groundWaterArrows;
    [SerializeField]
    private Animation[] anim_riverWaterFlow1Arrows;
    [SerializeField]
    private Animation[] anim_riverWaterFlow2Arrows;

    [Header("Materials")]
    [SerializeField]
    private Material[] mat_eRTArrows;
    [SerializeField]
    private Material[] mat_surfaceWaterArrows;
    [SerializeField]
    private Material[] mat_groundWaterArrows;
    [SerializeField]
    private Material[] mat_toFade;

    [Header("Labels")]
    [SerializeField]
    private GameObject go_cloudLabel;
    [SerializeField]
    private GameObject go_rainLabel;
    [SerializeField]
    private GameObject go_eRTLabel;
    [SerializeField]
    private GameObject go_surfaceWaterLabel;
    [SerializeField]
    private GameObject go_groundWaterLabel;
    #endregion

    #region PRIVATE_VARIABLES
    private ParameterData parameterData;

    private ParticleSystem[] ps_clouds;
    /// <summary>
    /// Module handles kept per cloud; writing startColor or simulationSpeed through a copy still
    /// changes that particle system.
    /// </summary>
    private ParticleSystem.MainModule[] psMain_clouds;
    private ParticleSystem[] ps_rains;

    private int numberOfClouds;

    private MeshRenderer[] mr_evaporationArrows;

    private Coroutine cr_fadeArrows;
    private Coroutine cr_fadeEvaporationArrows;
    private Coroutine cr_fadeERTRArrows;
    private Coroutine cr_fadeSurfaceWaterArrows;
    private Coroutine cr_fadeGroundWaterArrows;

    private string str_simulation = "simulation";

    private string str_eRT = "eRT";
    private string str_surfaceWater = "surfaceWater";
    private string str_groundWater = "groundWater";
    #endregion

    #region PRIVATE_STRUCTS
    /// <summary>
    /// One flag per cloud, in tr_clouds order: true while the cloud is available and false while
    /// FormAndMoveClouds is running on it.
    /// </summary>
    private List<bool> isCloudsFree = new List<bool>();
    #endregion

    #region PRIVATE_CONSTANTS
    private string str_smallArrowCirculation = "GARNOVO091401_SmallArrowCirculation";
    private string str_largeArrowCirculation = "GARNOVO091401_LargeArrowCirculation";
    private string str_groundWaterFlow = "GARNOVO091401_GroundWaterFlow";
    private string str_evaporationArrow = "GARNOVO091401_EvaporationArrow";
    private string str_riverWaterFlow1 = "GARNOVO091401_RiverWaterFlow_1";
    private string str_riverWaterFlow2 = "GARNOVO091401_RiverWaterFlow_2";
    #endregion
    #region UNITY_CALLBACKS
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();

        SubscribeEvents();
    }

    private void GetReferences()
    {
        // GetReferences runs first in Start because the spawner and every cloud method index these
        // arrays by cloud number.
        numberOfClouds = tr_clouds.Length;

        ps_clouds = new ParticleSystem[numberOfClouds];
        psMain_clouds = new ParticleSystem.MainModule[numberOfClouds];
        ps_rains = new ParticleSystem[numberOfClouds];

        for (int i = 0; i < numberOfClouds; i++)
        {
            ps_clouds[i] = tr_clouds[i].GetComponent<ParticleSystem>();
            psMain_clouds[i] = ps_clouds[i].main;
            ps_rains[i] = tr_clouds[i].GetChild(0).GetComponent<ParticleSystem>();

            isCloudsFree.Add(true);
        }
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddToggle(str_simulation, str_eRT, false);
        UIManager.AddToggle(str_simulation, str_surfaceWater, false);
        UIManager.AddToggle(str_simulation, str_groundWater, false);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        SetClouds();
        SetMaterials();

        // The evaporation arrows share a parent, which is shown only when the eRT toggle is on,
        // and the toggle starts off.
        anim_evaporationArrows[0].transform.parent.gameObject.SetActive(parameterData.toggle[str_eRT].isOn);

        go_cloudLabel.SetActive(false);
        go_rainLabel.SetActive(false);
        go_eRTLabel.SetActive(false);
        go_surfaceWaterLabel.SetActive(false);
        go_groundWaterLabel.SetActive(false);

        StartCoroutine(StartMovingClouds());

        StartAnimatingArrows();
    }

    private void SetClouds()
    {
        for (int i = 0; i < numberOfClouds; i++)
        {
            tr_clouds[i].gameObject.SetActive(false);
        }
    }

    private void SetMaterials()
    {
        // Zeroing alpha at Start hides everything drawn with these materials from the first frame.
        for(int i = 0, _size = mat_toFade.Length; i < _size; i++)
        {
            SetMaterialAlpha(mat_toFade[i], 0f);
        }
    }

    private void SetMaterialAlpha(Material _mat, float _alpha)
    {
        Color col = _mat.color;
        col.a = _alpha;

        _mat.color = col;
    }

    /// <summary>
    /// Keeps at most two clouds in flight: while two or more are busy it waits frame by frame, then
    /// pauses 1 to 2 s, launches a cloud, and waits 8 or 9 s, since integer Random.Range leaves out
    /// 10.
    /// </summary>
    private IEnumerator StartMovingClouds()
    {
        while (true)
        {
            int _numberOfActiveClouds = GetNumberOfActiveClouds();

            while (_numberOfActiveClouds >= 2)
            {
                yield return null;

                _numberOfActiveClouds = GetNumberOfActiveClouds();
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));

            // Returns the lowest free index, or -1 when no cloud is free.
            int _freeCloudIndex = GetFreeCloud();

            StartCoroutine(FormAndMoveClouds(_freeCloudIndex));

            yield return new WaitForSeconds(UnityEngine.Random.Range(8, 10));
        }
    }

    private int GetNumberOfActiveClouds()
    {
        int _activeClouds = 0;

        for (int i = 0; i < numberOfClouds; i++)
        {
            if (!isCloudsFree[i])
                _activeClouds++;
        }

        return _activeClouds;
    }

    private int GetFreeCloud()
    {
        for (int i = 0; i < numberOfClouds; i++)
        {
            if (isCloudsFree[i])
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Three timed phases, with t advancing by deltaTime over 5, 20 and 2 s; at 60 fps the rise
    /// takes about 300 frames, the drift 1200 and the fade 120.
    /// </summary>
    private IEnumerator FormAndMoveClouds(int _index)
    {
        isCloudsFree[_index] = false;

        float _t = 0f;

        Transform _trCloud = tr_clouds[_index];
        ParticleSystem _psCloud = ps_clouds[_index];
        ParticleSystem.MainModule _psMainCloud = psMain_clouds[_index];
        ParticleSystem _psRain = ps_rains[_index];

        // Full alpha is restored because this cloud's previous use faded startColor to zero.
        _psMainCloud.startColor = new Color(1f, 1f, 1f, 1f);
        _psMainCloud.simulationSpeed = 0.2f;

        _trCloud.gameObject.SetActive(true);
        _psCloud.Play(false);

        Vector3 _startPosition = vec_bottomPositionOfCloud + new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-3.7f, 3.7f));
        Vector3 _endPosition = new Vector3(_startPosition.x, topPositionOfCloud + UnityEngine.Random.Range(-0.5f, 0.5f), _startPosition.z);
        
        while (_t < 1f)
        {
            _t += Time.deltaTime / 5f;

            _trCloud.position = Vector3.Lerp(_startPosition, _endPosition, _t);

            // Particle speed ramps from 0.2 to 1 while rising, drops back to 0.2 for the drift,
            // and is 1 again for the fade.
            _psMainCloud.simulationSpeed = Mathf.Lerp(0.2f, 1f, _t);

            yield return null;
        }

        _psMainCloud.simulationSpeed = 0.2f;

        // The labels follow cloud 0 only.
        if (_index == 0)
            go_cloudLabel.SetActive(true);

        _t = 0f;

        _startPosition = _trCloud.position;
        _endPosition = new Vector3(endPositionOfCloud + UnityEngine.Random.Range(-0.5f, 0.5f), _startPosition.y, _startPosition.z);

        while(_t < 1f)
        {
            _t += Time.deltaTime / 20f;

            _trCloud.position = Vector3.Lerp(_startPosition, _endPosition, _t);

            // The isPlaying check makes rain start once per drift rather than restarting every
            // frame.
            if(!_psRain.isPlaying)
            {
                if(_trCloud.position.x < seaLandIntersectingPoint)
                {
                    _psRain.Play();

                    if(_index == 0)
                        go_rainLabel.SetActive(true);
                }
            }

            yield return null;
        }

        _t = 0f;

        _psMainCloud.simulationSpeed = 1f;

        // Reading back the constant colour set above gives the fade an alpha-1 starting point.
        Color _startColor = _psMainCloud.startColor.color;
        Color _endColor = _startColor;
        _endColor.a = 0f;

        while (_t < 1f)
        {
            _t += Time.deltaTime / 2f;

            _psMainCloud.startColor = Color.Lerp(_startColor, _endColor, _t);

            yield return null;
        }

        _psRain.Stop();
        if (_index == 0)
        {
            go_cloudLabel.SetActive(false);
            go_rainLabel.SetActive(false);
        }

        // The flag is cleared last so the spawner cannot reuse this cloud while its fade is still
        // running.
        isCloudsFree[_index] = true;
    }

    /// <summary>
    /// The evaporation arrows start together, while every other group is staggered by its own
    /// coroutine.
    /// </summary>
    private void StartAnimatingArrows()
    {
        StartCoroutine(AnimateSmallArrows());
        StartCoroutine(AnimateLargeArrows());
        AnimateEvaporationArrows();
        StartCoroutine(AnimateGroundWaterArrows());
        StartCoroutine(AnimateRiverWaterFlow1Arrows());
        StartCoroutine(AnimateRiverWaterFlow2Arrows());
    }

    /// <summary>
    /// Starts each arrow once, one delay apart, so the group is spread evenly over one clip length.
    /// </summary>
    private IEnumerator AnimateSmallArrows()
    {
        int _length = anim_smallArrows.Length;
        float _delayBetweenAnimations = GetDelayToPlayAnimation(anim_smallArrows, str_smallArrowCirculation);

        for (int i = 0; i < _length; i++)
        {
            anim_smallArrows[i].Play();

            yield return new WaitForSeconds(_delayBetweenAnimations);
        }
    }

    private float GetDelayToPlayAnimation(Animation[] _animations, string _animationName)
    {
        // Divides the first animation's clip length by the count, so a 2 s clip over 4 arrows
        // gives 0.5 s between starts; the array must hold at least one entry.
        return Utilities.GetAnimationLength(_animations[0], _animationName) / _animations.Length;
    }

    private IEnumerator AnimateLargeArrows()
    {
        int _length = anim_largeArrows.Length;
        float _delayBetweenAnimations = GetDelayToPlayAnimation(anim_largeArrows, str_largeArrowCirculation);

        for (int i = 0; i < _length; i++)
        {
            anim_largeArrows[i].Play();

            yield return new WaitForSeconds(_delayBetweenAnimations);
        }
    }

    private void AnimateEvaporationArrows()
    {
        for (int i = 0, _length = anim_evaporationArrows.Length; i < _length; i++)
            anim_evaporationArrows[i].Play();
    }

    private IEnumerator AnimateGroundWaterArrows()
    {
        int _length = anim_groundWaterArrows.Length;
        float _delayBetweenAnimations = GetDelayToPlayAnimation(anim_groundWaterArrows, str_groundWaterFlow);

        for (int i = 0; i < _length; i++)
        {
            anim_groundWaterArrows[i].Play();

            yield return new WaitForSeconds(_delayBetweenAnimations);
        }
    }

    private IEnumerator AnimateRiverWaterFlow1Arrows()
    {
        int _length = anim_riverWaterFlow1Arrows.Length;
        float _delayBetweenAnimations = GetDelayToPlayAnimation(anim_riverWaterFlow1Arrows, str_riverWaterFlow1);

        for (int i = 0; i < _length; i++)
        {
            anim_riverWaterFlow1Arrows[i].Play();

            yield return new WaitForSeconds(_delayBetweenAnimations);
        }
    }

    private IEnumerator AnimateRiverWaterFlow2Arrows()
    {
        int _length = anim_riverWaterFlow2Arrows.Length;
        float _delayBetweenAnimations = GetDelayToPlayAnimation(anim_riverWaterFlow2Arrows, str_riverWaterFlow2);

        for (int i = 0; i < _length; i++)
        {
            anim_riverWaterFlow2Arrows[i].Play();

            yield return new WaitForSeconds(_delayBetweenAnimations);
        }

        yield return null;
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// SetMaterials zeroed the alpha of these referenced material assets, so alpha is put back
    /// after the subscription is removed.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeEvents();

        // Reset the alpha to 1 of all mats
        for (int i = 0, _size = mat_toFade.Length; i < _size; i++)
        {
            SetMaterialAlpha(mat_toFade[i], 1f);
        }
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Matches the changed name against the three toggle keys and ignores any other name.
    /// </summary>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_eRT)
        {
            OnERTRToggle();
        }
        else if (_parameter == str_surfaceWater)
        {
            OnSurfaceWaterToggle();
        }
        else if (_parameter == str_groundWater)
        {
            OnGroundWaterToggle();
        }
    }

    private void OnERTRToggle()
    {
        // The previous fade handle goes to Utilities.CancelExecution before a new fade is started
        // and stored in the same field.
        Utilities.CancelExecution(cr_fadeERTRArrows);

        bool _isEnabled = parameterData.toggle[str_eRT].isOn;
        // Fades the group to alpha 1 when the toggle is on and to 0 when it is off, over 0.5 s.
        float _endValue = _isEnabled ? 1 : 0;

        cr_fadeERTRArrows = Utilities.ChangeMaterialAlpha(mat_eRTArrows, _endValue, 0.5f, false);

        // Enable or Disable the evaporation arrows
        anim_evaporationArrows[0].transform.parent.gameObject.SetActive(_isEnabled);
        
        go_eRTLabel.SetActive(_isEnabled);
    }

    private void OnSurfaceWaterToggle()
    {
        // Uses the same cancel-then-fade steps as the eRT handler, for the surface water arrows
        // and their label.
        Utilities.CancelExecution(cr_fadeSurfaceWaterArrows);

        bool _isEnabled = parameterData.toggle[str_surfaceWater].isOn;
        float _endValue = _isEnabled ? 1 : 0;

        cr_fadeSurfaceWaterArrows = Utilities.ChangeMaterialAlpha(mat_surfaceWaterArrows, _endValue, 0.5f, false);

        go_surfaceWaterLabel.SetActive(_isEnabled);
    }

    private void OnGroundWaterToggle()
    {
        // Uses the same steps for the ground water arrows and their label.
        Utilities.CancelExecution(cr_fadeGroundWaterArrows);

        bool _isEnabled = parameterData.toggle[str_groundWater].isOn;
        float _endValue = _isEnabled ? 1 : 0;

        cr_fadeGroundWaterArrows = Utilities.ChangeMaterialAlpha(mat_groundWaterArrows, _endValue, 0.5f, false);

        go_groundWaterLabel.SetActive(_isEnabled);
    }
    #endregion

    #region PUBLIC_METHODS

    #endregion

    #region PRIVATE_METHODS

    #endregion
}
