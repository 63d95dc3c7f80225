using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

/// <summary>
/// Runs the water test lab. A chosen metal goes through cold water, hot water and steam tests, and
/// the controls are driven through UIManager.
/// </summary>
public class GARNOVO100309_ChemicalPropertyWater : MonoBehaviour
{
    [SerializeField] Transform[] tr_metals;
    [SerializeField] Transform tr_coldWaterSetup;
    [SerializeField] Transform tr_hotWaterSetup;
    [SerializeField] Transform tr_steamSetup;
    [SerializeField] Transform tr_tongs;
    Vector3 vec3_metalsInitialPos;
    Vector3 vec3_tongsInitPos, vec3_tongsInitRotate;

    /// <summary>
    /// Defaults to ColdWater, the first enum value. It moves ColdWater, then HotWater, then Steam
    /// through SelectNextTest, and ResetSetup sets it back to ColdWater.
    /// </summary>
    TestSetup currentTest;
    int currentSubstance;

    enum TestSetup { ColdWater, HotWater, Steam };

    //UI Setup
    string str_tab = "tab1Name";
    string str_toggleGroupName = "toggleGroupName";
    /// <summary>
    /// The order must match tr_metals and the cases in SelectReaction. The toggle's selected index
    /// is used directly as the tr_metals index.
    /// </summary>
    List<string> str_metalNames = new List<string>() { "sodium", "calcium", "magnesium", "aluminium", "gold" };
    /// <summary>
    /// Indices 0, 1 and 2 are the cold water, hot water and steam start buttons, in the same order
    /// as TestSetup.
    /// </summary>
    string[] str_tests = { "startWaterTest", "startHotWaterTest", "startSteamTest" };
    string str_goToNextTest = "goToNextTest";
    string str_nextMetal = "nextMetal";
    string str_temperatureBubble = "temperature";

    ParameterData parameters;

    void Start()
    {
        // CreateUI assigns parameters, which SetInitialParameters reads, so it must run first.
        CreateUI();

        SetInitialParameters();

        // Subscribing last means no parameter change is handled before parameters is set.
        SubscribeEvents();
    }

    //UI Methods
    #region UI
    //Create UI
    void CreateUI()
    {
        UIManager.AddTab(str_tab);

        //Add metal selection
        UIManager.AddToggleGroup(str_tab, str_toggleGroupName, str_metalNames);

        //Add test buttons
        UIManager.AddWorldSpaceButton(str_tab, str_tests[0], tr_tongs, new Vector3(0.25f, 0.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_tests[1], tr_tongs, new Vector3(0.25f, 0.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_tests[2], tr_steamSetup.Find("Burner"), new Vector3(-0.5f, 0.5f, 0));

        //Add transition buttons
        UIManager.AddWorldSpaceButton(str_tab, str_goToNextTest, tr_coldWaterSetup, new Vector3(0.5f, 0.7f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_nextMetal, tr_coldWaterSetup, new Vector3(0.5f, 0.5f, 0));

        UIManager.AddTemperatureBubble(str_tab, str_temperatureBubble, 0, 100, 0, tr_coldWaterSetup, new Vector3(-0.3f, 0.7f, 0));

        parameters = UIManager.GetParameterData();

        // Only the cold water start button is usable at first.
        parameters.worldSpaceButton[str_tests[1]].Disable();
        parameters.worldSpaceButton[str_tests[2]].Disable();
        parameters.worldSpaceButton[str_goToNextTest].Disable();
        parameters.worldSpaceButton[str_nextMetal].Disable();
    }
    #endregion UI

    //Set initial values
    void SetInitialParameters()
    {
        // All metals share one start position, taken from the first metal. ResetSetup puts every
        // metal back there.
        vec3_metalsInitialPos = tr_metals[0].position;
        vec3_tongsInitPos = tr_tongs.position;
        vec3_tongsInitRotate = tr_tongs.eulerAngles;

        // The bubble shows 22 for cold water and 52 for hot water.
        parameters.temperatureBubble[str_temperatureBubble].Enable(22);

        //Default metal color
        tr_metals[3].GetChild(0).GetComponent<MeshRenderer>().material.color = Color.grey;
    }

    //Subscribe events
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if(_parameter == str_toggleGroupName)
        {
            // Choosing a metal resets everything back to the cold water setup.
            SelectMetal(parameters.toggleGroup[str_toggleGroupName].selected);
        }
        else if(_parameter == str_tests[0] || _parameter == str_tests[1] || _parameter == str_tests[2])
        {
            // All three start buttons do the same thing here. The sequence that runs depends on
            // currentTest, not on which button was pressed.
            StartTest(parameters.toggleGroup[str_toggleGroupName].selected);
        }
        else if(_parameter == str_goToNextTest)
        {
            SelectNextTest();
        }
        else if(_parameter == str_nextMetal)
        {
            ShowNextSubstance();
        }
    }

    //Select next toggle item whenever the next metal button is clicked
    void ShowNextSubstance()
    {
        // Wraps to the first metal after the last one. With five metals, index 4 goes back to 0.
        if(currentSubstance < tr_metals.Length - 1)
        {
            currentSubstance++;
        }
        else
        {
            currentSubstance = 0;
        }

        parameters.toggleGroup[str_toggleGroupName].selected = currentSubstance;
    }

    //Show only the selected substance
    void SelectMetal(int _index)
    {
        ResetSetup();

        currentSubstance = _index;

        for(int i = 0; i < tr_metals.Length; i++)
        {
            tr_metals[i].gameObject.SetActive(false);
        }

        tr_metals[_index].gameObject.SetActive(true);

        // The watch glass liquid is shown only for sodium, at index 0.
        if(_index == 0)
        {
            //Set the watch glass liquid active for sodium test
            transform.Find("Setup/WatchGlass/Liquid").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Setup/WatchGlass/Liquid").gameObject.SetActive(false);
        }
    }

    void SelectNextTest()
    {
        // The next-test button is enabled only by the cold and hot water runs of magnesium,
        // aluminium and gold. From HotWater this goes to steam; from ColdWater or Steam it goes to
        // hot water.
        if(currentTest == TestSetup.HotWater)
        {
            SetupSteamTest();
        }
        else
        {
            SetupHotWaterTest();
        }
    }

    //Setup hot water test
    void SetupHotWaterTest()
    {
        // ResetSetup sets currentTest back to ColdWater, re-enables the cold test button and shows
        // 22. So the hot water state, its button and the 52 reading must all be applied after this
        // call.
        ResetSetup();

        tr_coldWaterSetup.gameObject.SetActive(false);
        tr_hotWaterSetup.gameObject.SetActive(true);

        parameters.worldSpaceButton[str_goToNextTest].Disable();
        parameters.worldSpaceButton[str_tests[1]].Enable();

        parameters.temperatureBubble[str_temperatureBubble].Enable(52);

        //Turn on the smoke effect of the hot water
        tr_hotWaterSetup.Find("SmokeEffect").GetComponent<ParticleSystem>().Play();

        //Change the label
        tr_hotWaterSetup.Find("ColdWaterLabelTarget").gameObject.SetActive(false);
        tr_hotWaterSetup.Find("HotWaterLabelTarget").gameObject.SetActive(true);

        currentTest = TestSetup.HotWater;
    }

    //Setup steam test
    void SetupSteamTest()
    {
        // Passing false keeps the cold test button and the temperature bubble hidden. ResetSetup
        // also returns every metal to its start position, so the metal must be moved into the tube
        // after this call.
        ResetSetup(false);//Do not enable the temperaure bubble

        parameters.worldSpaceButton[str_goToNextTest].Disable();
        parameters.worldSpaceButton[str_tests[2]].Enable();

        tr_tongs.gameObject.SetActive(false);
        transform.Find("Setup/WatchGlass").gameObject.SetActive(false);

        tr_coldWaterSetup.gameObject.SetActive(false);
        tr_steamSetup.gameObject.SetActive(true);

        // The metal to move is read from the toggle group, not from currentSubstance.
        int selectedMetal = parameters.toggleGroup[str_toggleGroupName].selected;

        tr_metals[selectedMetal].position = tr_steamSetup.Find("Test Tube/MetalPosition").position;

        currentTest = TestSetup.Steam;
    }

    //Start test
    void StartTest(int _index)
    {
        // The toggle stays locked until a reaction finishes. Only the last run of a metal's
        // sequence unlocks it; runs that enable the next-test button leave it locked.
        parameters.toggleGroup[str_toggleGroupName].interactable = false;

        parameters.worldSpaceButton[str_tests[0]].Disable();
        parameters.worldSpaceButton[str_tests[1]].Disable();
        parameters.worldSpaceButton[str_tests[2]].Disable();

        //Hide the label
        tr_metals[_index].Find("LabelTarget").gameObject.SetActive(false);

        // The steam test skips the tongs sequence because SetupSteamTest has already placed the
        // metal in the test tube.
        if(currentTest == TestSetup.Steam)
        {
            SelectReaction(_index);
        }
        else if(currentTest == TestSetup.ColdWater)
        {
            StartCoroutine(PutMetalIntoBeaker(_index));
        }
        else
        {
            StartCoroutine(PutMetalIntoBeaker(_index, false));
        }
    }

    #region NoneSteamReactions

    //Animation showing metal is put into the beaker
    IEnumerator PutMetalIntoBeaker(int _metalIndex, bool _isColdWater = true)
    {
        parameters.temperatureBubble[str_temperatureBubble].Disable();

        Transform _tr_metal = tr_metals[_metalIndex];

        //Play tongs grab animation
        tr_tongs.GetComponent<Animation>().Play("GARNOVO100309_TongsGrab");
        // Waits for the grab animation before parenting the metal to the tongs.
        yield return new WaitForSeconds(1.25f);

        //Set the tongs holding the metal
        _tr_metal.parent = tr_tongs;

        Transform _currentSetup = _isColdWater ? tr_coldWaterSetup : tr_hotWaterSetup;

        //Move the tongs up
        Vector3 _tongsTargetPos = _currentSetup.position;
        // The tongs stop 0.7 above the setup origin and 0.55 further along z.
        _tongsTargetPos.y += 0.7f;
        _tongsTargetPos.z += 0.55f;
        
        Utilities.MoveTowards(tr_tongs, _tongsTargetPos, 0.7f);
        yield return new WaitForSeconds(1f);

        //Drop the metal into the beaker
        _tr_metal.parent = transform;

        //Tongs released animation
        tr_tongs.GetComponent<Animation>().Play("GARNOVO100309_TongsRelease");

        Vector3 _metalTargetPos = _currentSetup.position;

        // The metal lands at the setup origin. The reaction coroutines then lower it a further
        // 0.24.
        Utilities.MoveTowards(_tr_metal, _metalTargetPos, 0.25f);
        
        yield return new WaitForSeconds(0.25f);

        //Move the tongs back
        Utilities.MoveTowards(tr_tongs, vec3_tongsInitPos, 1f);
        Utilities.Rotate(tr_tongs, vec3_tongsInitRotate, 1);

        //Start water splash effect
        if(_metalIndex != 0)
        {
            _currentSetup.Find("SplashParticle").GetComponent<ParticleSystem>().Play();
        }
        _currentSetup.Find("WaterRipples").GetComponent<ParticleSystem>().Play();

        //Select the reaction based on material index
        float _waitTime = SelectReaction(_metalIndex);

        // Nothing follows this wait, so it only delays when the coroutine ends.
        yield return new WaitForSeconds(_waitTime);
    }
    #endregion NoneSteamReactions

    #region Reactions
    //Reaction activity
    float SelectReaction(int _index)
    {
        // An index outside 0 to 4 starts no reaction and returns 0.
        float _waitTime = 0f;

        switch(_index)
        {
            case 0: //Sodium Reaction

                StartCoroutine(SodiumReaction());
                // Each wait time matches the length of its coroutine. Sodium takes 2 + 11 + 2 = 15
                // s.
                _waitTime = 15f;
                break;

            case 1: //Calcium Reaction

                StartCoroutine(CalciumReaction());
                _waitTime = 15f;
                break;

            case 2: //Magnesium Reaction

                StartCoroutine(MagnesiumReaction());
                // Magnesium in hot water takes a 1 s drop plus a 15 s reaction, which gives 16 s.
                _waitTime = (currentTest == TestSetup.ColdWater) ? 5f : 16f;
                break;

            case 3: //Aluminum Reaction

                StartCoroutine(AluminiumReaction());
                _waitTime = 5f;
                break;

            case 4: //Gold Does not react

                StartCoroutine(GoldReaction());
                _waitTime = 5f;
                break;
        }

        return _waitTime;
    }

    //Reaction to sodium with cold water test
    IEnumerator SodiumReaction()
    {
        //Sodium movements animation - Dropping controlled by script
        tr_metals[0].GetComponent<Animation>().Play("GARNOVO100309_SodiumReaction");

        //Start smoke animation
        tr_metals[0].Find("SmokeEffect").GetComponent<ParticleSystem>().Play();

        //Water has ripples everytime metal comes near it - that is why its played before 2 s
        tr_coldWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();

        // The waits in this coroutine add up to the 15 s that SelectReaction returns for sodium.
        yield return new WaitForSeconds(2f);

        //Burn the sodium metal - Fire particle
        tr_metals[0].Find("Mesh/FlamesParticle").GetComponent<ParticleSystem>().Play();

        //Ignition time
        yield return new WaitForSeconds(11f);

        //Stop sparks and smoke
        tr_metals[0].Find("Mesh/FlamesParticle/SparksEffect").GetComponent<ParticleSystem>().Stop();
        tr_metals[0].Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();

        yield return new WaitForSeconds(2);

        tr_coldWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();
        tr_metals[0].Find("Mesh/FlamesParticle").GetComponent<ParticleSystem>().Stop();

        UIManager.ShowTip(1);

        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    //Reaction to calcium with cold water test
    IEnumerator CalciumReaction()
    {
        //Drop the calcium into the water
        Vector3 _targetPos = tr_coldWaterSetup.position;

        // Sinks the metal 0.24 below the setup origin.
        _targetPos.y -= 0.24f;

        Utilities.MoveTowards(tr_metals[1], _targetPos, 0.65f);

        yield return new WaitForSeconds(0.65f);

        //Play the fizzy bubbles around the metal
        tr_metals[1].Find("FizzParticle").GetComponent<ParticleSystem>().Play();

        //Ripple effect at the impact
        tr_coldWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();

        //Smoke effect at the impact
        tr_coldWaterSetup.Find("SmokeEffect").GetComponent<ParticleSystem>().Play();

        //Play calcium movements animation
        tr_metals[1].GetComponent<Animation>().Play("GARNOVO100309_CalciumReaction");

        // Both changes use the default 15 s, which matches the 15 s wait below.
        StartCoroutine(ChangeLiquidFade(0.5f));
        StartCoroutine(ChangeLiquidColor(new Color(1, 1, 1)));

        yield return new WaitForSeconds(15f);

        tr_metals[1].Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_coldWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();
        tr_coldWaterSetup.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();

        UIManager.ShowTip(2);

        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    //Reaction to magnesium with cold and hot water test
    IEnumerator MagnesiumReaction()
    {
        //Different animations for cold and hot water tests
        if(currentTest == TestSetup.ColdWater)
        {
            //Drop the magnesium into the water
            Vector3 _targetPos = tr_coldWaterSetup.position;
            _targetPos.y -= 0.24f;

            Utilities.MoveTowards(tr_metals[2], _targetPos, 0.45f);

            yield return new WaitForSeconds(5f);

            parameters.worldSpaceButton[str_goToNextTest].Enable();
        }
        else
        {
            //Drop the magnesium into the water
            Vector3 _targetPos = tr_hotWaterSetup.position;
            _targetPos.y -= 0.24f;

            Utilities.MoveTowards(tr_metals[2], _targetPos, 0.45f);

            yield return new WaitForSeconds(1f);

            //Bubble rises up when Magnesium touches hot water
            tr_hotWaterSetup.Find("BubbleParticle").GetComponent<ParticleSystem>().Play();
            tr_hotWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();

            tr_metals[2].GetComponent<Animation>().Play("GARNOVO100309_MagnesiumReaction");

            //Play the fizzy bubbles around the metal
            tr_metals[2].Find("FizzParticle").GetComponent<ParticleSystem>().Play();

            StartCoroutine(ChangeLiquidFade(0.5f));

            yield return new WaitForSeconds(15f);

            tr_metals[2].Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
            tr_hotWaterSetup.Find("BubbleParticle").GetComponent<ParticleSystem>().Stop();
            tr_hotWaterSetup.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();

            UIManager.ShowTip(3);

            parameters.toggleGroup[str_toggleGroupName].interactable = true;
            parameters.worldSpaceButton[str_nextMetal].Enable();
        }
    }

    //Reaction to aluminum with cold water, hot water and steam tests
    IEnumerator AluminiumReaction()
    {
        //Different animations for cold, hot water and steam tests
        if(currentTest == TestSetup.ColdWater || currentTest == TestSetup.HotWater)
        {
            //Drop the aluminium into the water
            Vector3 _targetPos = currentTest == TestSetup.ColdWater ? tr_coldWaterSetup.position : tr_hotWaterSetup.position;

            _targetPos.y -= 0.24f;

            Utilities.MoveTowards(tr_metals[3], _targetPos, 0.3f);

            yield return new WaitForSeconds(5f);

            parameters.worldSpaceButton[str_goToNextTest].Enable();
        }
        else
        {
            //Turn on fire effect
            tr_steamSetup.Find("Burner/FlameParticle").gameObject.SetActive(true);

            //Release the smoke at the tube
            tr_steamSetup.Find("Test Tube/SmokeEffect").GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(5f);

            //Play bubbles and liquid levels reduction
            tr_steamSetup.Find("Test Tube in Bowl/BubbleParticle").GetComponent<ParticleSystem>().Play();
            LiquidVolumeAnimator _liquidVolume = tr_steamSetup.Find("Test Tube in Bowl/Liquid").GetComponent<LiquidVolumeAnimator>();

            //Show the hydrogen label
            tr_steamSetup.Find("HydrogenLabel").gameObject.SetActive(true);

            Material _material = tr_metals[3].GetChild(0).GetComponent<MeshRenderer>().material;

            //Change the material color as water falls down
            float _t = 0;
            // t goes from 0 to 1 over about 15 s. The level falls from 1 to 0.5 and the colour
            // turns from grey to white; at t = 0.5 the level is 0.75.
            while(_t < 1)
            {
                Color _materialColor = Color.Lerp(Color.grey, Color.white, _t);
                _material.color = _materialColor;

                _liquidVolume.level = Mathf.Lerp(1f, 0.5f, _t);

                _t += Time.deltaTime / 15f;
                yield return null;
            }

            tr_steamSetup.Find("Test Tube in Bowl/BubbleParticle").GetComponent<ParticleSystem>().Stop();
            tr_steamSetup.Find("Test Tube/SmokeEffect").GetComponent<ParticleSystem>().Stop();

            //Turn off fire effect
            tr_steamSetup.Find("Burner/FlameParticle").gameObject.SetActive(false);

            UIManager.ShowTip(4);

            parameters.toggleGroup[str_toggleGroupName].interactable = true;
            parameters.worldSpaceButton[str_nextMetal].Enable();
        }
    }

    //Reaction to gold with cold, hot and steam water tests - NONE 
    IEnumerator GoldReaction()
    {
        //Different animations for cold, hot water and steam tests
        if(currentTest == TestSetup.ColdWater || currentTest == TestSetup.HotWater)
        {
            //Drop the gold into the water
            Vector3 _targetPos = currentTest == TestSetup.ColdWater ? tr_coldWaterSetup.position : tr_hotWaterSetup.position;

            _targetPos.y -= 0.24f;

            Utilities.MoveTowards(tr_metals[4], _targetPos, 0.25f);

            yield return new WaitForSeconds(5f);

            parameters.worldSpaceButton[str_goToNextTest].Enable();
        }
        else
        {
            tr_steamSetup.Find("Burner/FlameParticle").gameObject.SetActive(true);

            yield return new WaitForSeconds(15f);

            tr_steamSetup.Find("Burner/FlameParticle").gameObject.SetActive(false);

            parameters.toggleGroup[str_toggleGroupName].interactable = true;

            UIManager.ShowTip(5);

            parameters.worldSpaceButton[str_nextMetal].Enable();
        }
    }
    #endregion Reactions

    //Change liquid fade value
    IEnumerator ChangeLiquidFade(float _targetFade, float _time = 15)
    {
        Transform _setup = currentTest == TestSetup.HotWater ? tr_hotWaterSetup : tr_coldWaterSetup;
        Material _liquidMaterial = _setup.Find("Liquid").GetComponent<MeshRenderer>().material;

        float _t = 0;

        while(_t < 1)
        {
            // The fade always lerps from 0.2, whatever the current value. With a target of 0.5, t
            // = 0.5 gives 0.35.
            float _fadeAmt = Mathf.Lerp(0.2f, _targetFade, _t);

            _liquidMaterial.SetFloat("_SurfaceFade", _fadeAmt);
            _liquidMaterial.SetFloat("_VolumeFade", _fadeAmt);

            // With the 0.01 s duration used by ResetSetup, this finishes in about one frame.
            _t += Time.deltaTime / _time;
            yield return null;
        }

        // The loop ends on a frame where t was still below 1, so the exact target is set here.
        _liquidMaterial.SetFloat("_SurfaceFade", _targetFade);
        _liquidMaterial.SetFloat("_VolumeFade", _targetFade);
    }

    //Change liquid color
    IEnumerator ChangeLiquidColor(Color _targetColor, float _time = 15)
    {
        // This always tints the cold water liquid, whatever the current test is.
        Material _liquidMaterial = tr_coldWaterSetup.Find("Liquid").GetComponent<MeshRenderer>().material;

        Color _startColor = _liquidMaterial.color;

        float _t = 0;

        while(_t < 1)
        {
            _liquidMaterial.SetColor("_Color", Color.Lerp(_startColor, _targetColor, _t));
            _liquidMaterial.SetColor("_SColor", Color.Lerp(_startColor, _targetColor, _t));

            _t += Time.deltaTime / _time;
            yield return null;
        }
    }

    //Reinitialize particles - works for repeated testing
    void ResetSetup(bool _showTemperatureBubble = true)
    {
        //Reset test setup
        if(currentTest == TestSetup.Steam)
        {
            //Hide steam setup
            tr_steamSetup.gameObject.SetActive(false);

            //Reset to cold water setup
            tr_coldWaterSetup.gameObject.SetActive(true);

            //Enable tongs
            tr_tongs.gameObject.SetActive(true);

            //Enable Watch glass
            transform.Find("Setup/WatchGlass").gameObject.SetActive(true);
        }

        // Only the steam setup passes false.
        if(_showTemperatureBubble)
        {
            //Enable test buttons
            parameters.worldSpaceButton[str_tests[0]].Enable();
            parameters.temperatureBubble[str_temperatureBubble].Enable(22); //Initial temperature
        }

        // The cold water setup is shown after every reset, whichever test was active.
        tr_coldWaterSetup.gameObject.SetActive(true);
        tr_hotWaterSetup.gameObject.SetActive(false);

        parameters.worldSpaceButton[str_nextMetal].Disable();

        //Reset liquid fade to default value
        StartCoroutine(ChangeLiquidFade(0.2f, 0.01f));

        // currentTest is reset only after the fade coroutine starts. StartCoroutine runs the
        // coroutine at once up to its first yield, so ChangeLiquidFade still picks the liquid of
        // the test being left, e.g. the hot water liquid when leaving the hot water test.
        currentTest = TestSetup.ColdWater;
        
        //Reset liquid color to default water color
        StartCoroutine(ChangeLiquidColor(new Color(0.13725491f, 0.19215687f, 0.23529412f), 1f));
        
        //Reset cold water setup
        tr_coldWaterSetup.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();

        //Change the label
        tr_coldWaterSetup.Find("ColdWaterLabelTarget").gameObject.SetActive(true);
        tr_coldWaterSetup.Find("HotWaterLabelTarget").gameObject.SetActive(false);

        //Reset steam setup
        tr_steamSetup.Find("HydrogenLabel").gameObject.SetActive(false);

        // Not every metal has an Animation component, hence the null check.
        for(int i = 0; i < tr_metals.Length; i++)
        {
            if(tr_metals[i].GetComponent<Animation>() != null)
            {
                tr_metals[i].GetComponent<Animation>().Play();
            }

            tr_metals[i].position = vec3_metalsInitialPos;

            //Enable the label
            tr_metals[i].Find("LabelTarget").gameObject.SetActive(true);
        }

        //Reset default metal color - Aluminium
        tr_metals[3].GetChild(0).GetComponent<MeshRenderer>().material.color = Color.grey;
    }

    /// <summary>
    /// The event is static, reached through the UIManager type. Without unsubscribing, it would
    /// keep calling this handler after the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
