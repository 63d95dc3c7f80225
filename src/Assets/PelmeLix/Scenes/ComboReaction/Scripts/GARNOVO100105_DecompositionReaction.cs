/*
 * Animates a test tube being moved over a burner, its contents changing colour with smoke and
 * droplets, and the tube returning. Awake locates the tube, and Start then creates a heat button
 * on it and a reset button. Start also caches the burner and the solute material, sets the
 * starting colour, hides the droplets, disables reset, and subscribes to UIManager's
 * parameter-change event. A heat press runs one coroutine on fixed delays, which starts a separate
 * droplet coroutine. The main coroutine ends by enabling reset, and a reset press calls
 * Utilities.ReloadScene.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO100105_DecompositionReaction : MonoBehaviour
{
    #region PRIVATE_VARIABLES
    Transform tr_testTube, tr_burner;
    Material mat_solute;
    Vector3 vec3_initialTesttubePos;
    ParameterData parameters;
    #region STRINGS
    private string str_tab = "Decomposition Reaction",
                    str_heatButton = "HeatIronOrCopper",
                    str_resetButton = "Reset";
    #endregion
    #endregion

    #region CALLBACKS
    /// <summary>
    /// The tube is found in Awake so that it exists when Start's CreateUI anchors the heat button
    /// to it.
    /// </summary>
    private void Awake()
    {
        tr_testTube = transform.Find("Setup/Testtube with liquid");
    }

    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_tab);
        UIManager.AddWorldSpaceButton(str_tab, str_heatButton, tr_testTube, new Vector3(0f, 3f, 0f));
        // This overload takes only an offset and no anchor transform, unlike the heat button.
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, new Vector3(0f, 0f, 0f));

        parameters = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        tr_burner = transform.Find("Setup/Bunsen Burner");
        vec3_initialTesttubePos = tr_testTube.position;

        mat_solute = tr_testTube.Find("Solute").GetComponent<MeshRenderer>().material;
        // The .material property gives the solute its own material instance, so this starting
        // colour and the later colour change affect only this tube.
        mat_solute.color = new Color32(75, 255, 188, 255);

        parameters.worldSpaceButton[str_resetButton].Disable();

        // The droplets are hidden with an alpha of 0 before heating, and ShowWaterDroplets later
        // raises them one by one.
        Utilities.ChangeMaterialsAlpha(tr_testTube.Find("WaterDroplets"), 0f, 0.01f, true);
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    #endregion

    #region PRIVATE_FUNCTIONS
    private void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_heatButton)
        {
            HeatTestTube();
        }
        else if (_parameterName == str_resetButton)
        {
            ResetSimulation();
        }
    }

    private void HeatTestTube()
    {
        parameters.worldSpaceButton[str_heatButton].Disable();

        StartCoroutine(HeatTestTubeCoroutine());
    }

    /// <summary>
    /// Timeline in seconds: at 0 the flame turns on and the tube moves and tilts over 1 s. At 1 the
    /// smoke, colour change, animation and droplets start. At 4 tip 1 shows. At 7 the new label and
    /// the canvas appear. At 11 the effects stop and tip 2 shows. At 12 the canvas hides and the
    /// tube moves back. At 13 reset is enabled.
    /// </summary>
    private IEnumerator HeatTestTubeCoroutine()
    {
        tr_testTube.Find("Shadow").gameObject.SetActive(false);
        tr_burner.Find("FlameParticle").gameObject.SetActive(true);
        // The heat button is disabled before this runs, so the position is captured only once,
        // before the move.
        Vector3 _initialPosition = tr_testTube.position;
        MoveTestTubeToTarget();

        yield return new WaitForSeconds(1f);

        tr_testTube.Find("FerrousSulphateLabel").gameObject.SetActive(false);
        tr_testTube.Find("SmokeEffect").gameObject.SetActive(true);
        Utilities.ChangeMaterialColor(mat_solute, new Color32(138, 56, 52, 255), 10);
        tr_testTube.GetComponent<Animation>().Play();
        StartCoroutine(ShowWaterDroplets());

        yield return new WaitForSeconds(3.0f);

        UIManager.ShowTip(1);

        yield return new WaitForSeconds(3f);

        tr_testTube.Find("FerricOxideLabel").gameObject.SetActive(true);

        transform.Find("Canvas").gameObject.SetActive(true);

        yield return new WaitForSeconds(4);

        tr_testTube.GetComponent<Animation>().Stop();
        tr_testTube.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
        tr_burner.Find("FlameParticle").gameObject.SetActive(false);

        UIManager.ShowTip(2);

        yield return new WaitForSeconds(1.0f);

        transform.Find("Canvas").gameObject.SetActive(false);

        Utilities.MoveTowards(tr_testTube, _initialPosition, 1, Ease.In);

        yield return new WaitForSeconds(1.0f);

        parameters.worldSpaceButton[str_resetButton].Enable();

    }

    /// <summary>
    /// The target is 1.75 above the burner's first child. A child at (0, 1, 0) gives (0, 2.75, 0).
    /// The tube is also rotated by -2.5 on z over the same 1 s.
    /// </summary>
    private void MoveTestTubeToTarget()
    {
        Vector3 _targetPos = tr_burner.GetChild(0).position;
        _targetPos.y += 1.75f;
        Utilities.MoveTowards(tr_testTube, _targetPos, 1, Ease.In);
        Utilities.Rotate(tr_testTube, new Vector3(0, 0, -2.5f), 1);
    }

    /// <summary>
    /// Each droplet takes 2 s, so n droplets take 2n s. This coroutine is not stopped by the main
    /// sequence and keeps running past reset being enabled when there are more than six droplets.
    /// </summary>
    private IEnumerator ShowWaterDroplets()
    {
        for (int _i = 0, _len = tr_testTube.Find("WaterDroplets").childCount; _i < _len; _i++)
        {
            Utilities.ChangeMaterialsAlpha(tr_testTube.Find("WaterDroplets").GetChild(_i), 0.05f, 1f, true);

            yield return new WaitForSeconds(1f);

            // After the 1 s fade, the droplet's material is switched to transparent blending and
            // its colour alpha is set to 0, hiding it before the next droplet starts.
            Utilities.ChangeRenderMode(tr_testTube.Find("WaterDroplets").GetChild(_i).GetComponent<MeshRenderer>().material, BlendMode.Transparent);
            tr_testTube.Find("WaterDroplets").GetChild(_i).GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);

            yield return new WaitForSeconds(1f);
        }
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
