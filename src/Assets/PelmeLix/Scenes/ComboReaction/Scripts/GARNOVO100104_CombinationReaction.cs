/*
 * Animates a bottle moving to a beaker, pouring a solute in, and the liquid then heating, bubbling
 * and changing colour before the bottle returns. Start creates the pour and reset buttons and a
 * temperature bubble, disables reset, subscribes to UIManager's parameter-change event, and sets
 * the liquid material's starting colours. A pour press runs PourCalciumOxide, which starts two 15
 * s coroutines. Those two drive bubbles, temperature and colour, and the colour one finishes by
 * enabling reset. The pouringSolute flag links the coroutine to Update, which keeps the pour
 * particles at the spout while it is set.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO100104_CombinationReaction : MonoBehaviour
{
    #region PRIVATE_VARIABLES
    [SerializeField] Transform tr_beaker, tr_bottle;
    /// <summary>
    /// Set by PlayPouringParticle and cleared when the pour stops. While it is true, Update
    /// repositions the pour particle system every frame.
    /// </summary>
    private bool pouringSolute = false;
    private ParameterData parameters;
    private Material mat_sodiumHydroxideSol;

    #region STRINGS
    private string str_tabName = "Combination Reaction",
                   str_pourButton = "pour",
                   str_resetButton = "Reset",
                   str_temperatureBubble = "tempBubble";
    #endregion
    #endregion

    #region CALLBACKS
    private void Start()
    {
        CreateUI();
        SubscribeEvents();
        // SetInitialParameters runs after SubscribeEvents but only touches the material, so the
        // order of these two does not matter. CreateUI must still come first because it assigns
        // parameters.
        SetInitialParameters();
    }

    private void SetInitialParameters()
    {
        // Reading .material gives this renderer its own material instance, so the colour changes
        // below and in ChangeWaterColor affect only this beaker's liquid.
        mat_sodiumHydroxideSol = tr_beaker.Find("liquid").GetComponent<MeshRenderer>().material;

        // These are for initial setup
        mat_sodiumHydroxideSol.SetFloat("_EmissionScalar", 0.18f);
        mat_sodiumHydroxideSol.SetColor("_SColor", new Color(0.4f, 0.5f, 0.6f, 1f));
        mat_sodiumHydroxideSol.SetColor("_Color", new Color(0.4f, 0.5f, 0.6f, 1f));
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_tabName);
        UIManager.AddWorldSpaceButton(str_tabName, str_pourButton, tr_bottle, new Vector3(0f, 2f, 0f));
        UIManager.AddWorldSpaceButton(str_tabName, str_resetButton, tr_bottle, new Vector3(0f, 2f, 0f));
        UIManager.AddTemperatureBubble(str_tabName, str_temperatureBubble, 0f, 100, 0f, tr_beaker, new Vector3(3f, 2f, 0f), 2f);

        parameters = UIManager.GetParameterData();
        // Reset stays disabled until ChangeWaterColor finishes, about 17.5 s after pour is
        // pressed.
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// The bottle's third child holds the pour ParticleSystem. While pouring, it is moved each
    /// frame to the third child of the bottle's first child, so the stream follows that point as
    /// the pour animation tilts the bottle.
    /// </summary>
    private void Update()
    {
        if (pouringSolute)
        {
            tr_bottle.GetChild(2).position = tr_bottle.GetChild(0).GetChild(2).position;
        }
    }
    #endregion

    #region PRIVATE_FUNCTIONS
    private void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_pourButton)
        {
            StartSimulation();
        }
        else if (_parameterName == str_resetButton)
        {
            ResetSimulation();
        }
    }

    private void StartSimulation()
    {
        parameters.worldSpaceButton[str_pourButton].Disable();
        StartCoroutine(PourCalciumOxide());
    }

    /// <summary>
    /// Timeline in seconds: at 0 the bottle moves over 1 s. At 1 the pour animation plays. At 1.5
    /// the water label hides and particles start. At 2.5 the new label shows and the 15 s bubble
    /// and colour coroutines start. At 7 tip 1 shows, the pour stops and the bottle moves back. At
    /// 8 the shadow returns. At 9.5 tip 2 shows.
    /// </summary>
    private IEnumerator PourCalciumOxide()
    {
        tr_bottle.Find("Shadow").gameObject.SetActive(false);

        // Captured before any movement, so the return move goes back to where the bottle started.
        Vector3 _initialPosition = tr_bottle.position;

        //MOVE BOTTLE TOWARDS BEAKER
        MoveBottleToTarget(1);

        yield return new WaitForSeconds(1f);

        tr_bottle.GetComponent<Animation>().Play("GARNOVO100104_BottlePourSolute");

        yield return new WaitForSeconds(0.5f);

        tr_beaker.Find("liquid/waterLabel").gameObject.SetActive(false);

        PlayPouringParticle();

        yield return new WaitForSeconds(1f);

        tr_beaker.Find("liquid/CaOHLabel").gameObject.SetActive(true);

        StartCoroutine(ShowBubbles(15f));
        StartCoroutine(ChangeWaterColor(15f));

        yield return new WaitForSeconds(4.5f);

        UIManager.ShowTip(1);

        tr_bottle.GetChild(2).GetComponent<ParticleSystem>().Stop();

        pouringSolute = false;

        Utilities.MoveTowards(tr_bottle, _initialPosition, 1, Ease.In);

        yield return new WaitForSeconds(1.0f);

        tr_bottle.Find("Shadow").gameObject.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        UIManager.ShowTip(2);
    }

    /// <summary>
    /// The target is the beaker position offset 0.8 in x and 3.5 in y. For a beaker at (2, 0, 0)
    /// the bottle heads to (2.8, 3.5, 0), keeping the bottle's own z unchanged only if the beaker
    /// shares it.
    /// </summary>
    private void MoveBottleToTarget(float _time)
    {
        Vector3 _targetPos = tr_beaker.position;
        _targetPos.x += 0.8f;
        _targetPos.y += 3.5f;
        Utilities.MoveTowards(tr_bottle, _targetPos, _time, Ease.In);
    }

    private void PlayPouringParticle()
    {
        pouringSolute = true;
        // Snapping the emitter once before Play makes the first particles appear at the spout
        // rather than waiting for the next Update.
        tr_bottle.GetChild(2).position = tr_bottle.GetChild(0).GetChild(2).position;
        tr_bottle.GetChild(2).GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Over _time seconds, the ripple start alpha rises from 0 to 0.8 and the beaker particle
    /// emission rises from 10 to 300 per second. With _time = 15, at 7.5 s _t is 0.5, giving alpha
    /// 0.4 and a rate of 155.
    /// </summary>
    private IEnumerator ShowBubbles(float _time)
    {
        parameters.temperatureBubble[str_temperatureBubble].ChangeTemperature(190f, _time / 2, true);
        ParticleSystem.EmissionModule _emission = tr_beaker.Find("Particle System").GetComponent<ParticleSystem>().emission;
        _emission.rateOverTime = 10f;
        transform.Find("Setup/WaterRipples").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("Particle System").GetComponent<ParticleSystem>().Play();

        ParticleSystem.MainModule _boilingParticleMain = transform.Find("Setup/WaterRipples").GetComponent<ParticleSystem>().main;

        float _t = 0f;
        while (_t < 1)
        {
            _boilingParticleMain.startColor = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0.8f), _t);
            _emission.rateOverTime = Mathf.Lerp(10f, 300f, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }
    }

    /// <summary>
    /// _t is advanced before each lerp, so the first frame already moves off the start colour.
    /// Color.Lerp and Mathf.Lerp clamp _t, so the last frame lands exactly on the target colour and
    /// an emission scalar of 0.75.
    /// </summary>
    private IEnumerator ChangeWaterColor(float _time)
    {
        float _t = 0f;
        while (_t < 1)
        {
            _t += Time.deltaTime / _time;
            mat_sodiumHydroxideSol.SetColor("_SColor", Color.Lerp(new Color(0.4f, 0.5f, 0.6f, 1f), new Color(0.9f, 0.9f, 0.9f, 0.9f), _t));
            mat_sodiumHydroxideSol.SetColor("_Color", Color.Lerp(new Color(0.4f, 0.5f, 0.6f, 1f), new Color(0.9f, 0.9f, 0.9f, 0.9f), _t));
            mat_sodiumHydroxideSol.SetFloat("_EmissionScalar", Mathf.Lerp(0.18f, 0.75f, _t));
            yield return null;
        }

        // Both particle systems started in ShowBubbles are stopped here, because this coroutine
        // runs the same 15 s and ShowBubbles has no stop of its own.
        tr_beaker.Find("Particle System").GetComponent<ParticleSystem>().Stop();
        transform.Find("Setup/WaterRipples").GetComponent<ParticleSystem>().Stop();

        parameters.worldSpaceButton[str_resetButton].Enable();
    }

    private void ResetSimulation()
    {
        Utilities.ReloadScene();
    }

    /// <summary>
    /// Removes the handler so the event no longer calls into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
