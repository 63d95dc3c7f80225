/*
 * Runs one simulation tab in which a four-way toggle chooses a substance. Each Setup method first
 * hides everything through DisableAll, then shows that substance, its holder (the tong for wood,
 * the spoon for the others) and its flame. Burn plays the tong or spoon clip on tr_setup, locks
 * the toggle and enables Reset. It also schedules the soot or tip after 6 s and enables Next after
 * 17 s. The Reset coroutine cancels those timers, rewinds the clip and restores the buttons. Next
 * resets, moves the selection on with wraparound and replays the toggle change.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100404_CombustionOfCarbonComponds : MonoBehaviour
{
    #region VARIABLES
    //Transform
    public Transform tr_wood;
    public Transform tr_ethanol;
    public Transform tr_ethanolportion;
    public Transform tr_camphor;
    public Transform tr_naphthalene;
    public Transform tr_tong;
    public Transform tr_spoon;
    public Transform tr_setup;
    public Transform tr_woodFlame;
    public Transform tr_ethanolFlame;
    public Transform tr_camphorFlame;
    public Transform tr_naphthaleneFlame;
    public Transform tr_soot;

    //Animation
    Animation anim_Spoon;
    Animation anim_Tong;

    //String
    List<string> str_substances = new List<string>() { "wood", "ethanol", "camphor", "naphthalene" };
    string str_simulation = "simulation";

    string str_substanceToggle = "choose";
    string str_Burn = "burn";
    string str_reset = "reset";
    string str_next = "next";

    //Parameter Data
    ParameterData parameterData;
    #endregion

    #region UNITY_CALLBACK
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

    #region CUSTOM_FUNCTIONS
    void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddToggleGroup(str_simulation, str_substanceToggle, str_substances);
        UIManager.AddWorldSpaceButton(str_simulation, str_Burn, tr_setup, new Vector3(1f, 1f, 0), null, null);
        // Reset and Next share one offset. Burn enables Reset, EnableGoToNextButton swaps it for
        // Next, and Reset disables both, so at most one of them is enabled at a time.
        UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_setup, new Vector3(1.75f, 1.75f, 0), null, null);
        UIManager.AddWorldSpaceButton(str_simulation, str_next, tr_setup, new Vector3(1.75f, 1.75f, 0), null, null);

        parameterData = UIManager.GetParameterData();
    }
    void SetInitialParameters()
    {
        // Only Burn starts enabled, and wood is set up first.
        parameterData.worldSpaceButton[str_reset].Disable();
        parameterData.worldSpaceButton[str_next].Disable();

        SetupWood();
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
        // Read before branching because the toggle, Burn and Reset paths all depend on it.
        short selectedSubstance = (short)parameterData.toggleGroup[str_substanceToggle].selected;

        if(_parameter == str_substanceToggle)
        {
            switch(selectedSubstance)
            {
                case 0: //wood
                    SetupWood();
                    break;
                case 1:
                    SetupEthanol();
                    break;
                case 2:
                    SetupCamphor();
                    break;
                case 3:
                    SetupNaphthalene();
                    break;
            }
        }
        else if(_parameter == str_Burn)
        {
            parameterData.worldSpaceButton[str_Burn].Disable();
            // Wood (index 0) uses the tong clip; the other three use the spoon clip.
            if (selectedSubstance == 0)
                tr_setup.GetComponent<Animation>().Play("GARNOVO100404_Tong");
            else
                tr_setup.GetComponent<Animation>().Play("GARNOVO100404_Spoon");
            // The toggle stays locked during a burn; the Reset coroutine unlocks it when it
            // finishes.
            parameterData.toggleGroup[str_substanceToggle].interactable = false;

            parameterData.worldSpaceButton[str_reset].Enable();

            Invoke("EnableGoToNextButton", 17f);
            // Every substance gets its tip at 6 s: ethanol directly, and the rest through
            // EnableSoot, which also shows the soot.
            if(selectedSubstance != 1)
                Invoke("EnableSoot", 6f);
            else
                Invoke("ShowTip", 6f);
        }
        else if(_parameter == str_reset)
        {
            StartCoroutine(Reset());
        }else if(_parameter == str_next)
        {
            print(_parameter);
            GoToNext();
        }
    }
    /// <summary>
    /// The clip is played, one frame later its time is set to 0, and a frame after that it is
    /// stopped, so it is evaluated at time 0 before stopping. The substance is read before the
    /// first yield.
    /// </summary>
    IEnumerator Reset()
    {
        // Clears timers from an earlier Burn so they cannot enable Next or show soot after the
        // reset.
        CancelInvoke("EnableGoToNextButton");
        CancelInvoke("EnableSoot");
        CancelInvoke("ShowTip");

        short selectedSubstance = (short)parameterData.toggleGroup[str_substanceToggle].selected;

        if (selectedSubstance == 0) { 
            //Reset Tong
            tr_setup.GetComponent<Animation>().Play("GARNOVO100404_Tong");
            yield return null;
            tr_setup.GetComponent<Animation>()["GARNOVO100404_Tong"].time = 0;
            yield return null;
            tr_setup.GetComponent<Animation>().Stop("GARNOVO100404_Tong");
        }else
        {
            //Reset Spoon
            tr_setup.GetComponent<Animation>().Play("GARNOVO100404_Spoon");
            yield return null;
            tr_setup.GetComponent<Animation>()["GARNOVO100404_Spoon"].time = 0;
            yield return null;
            tr_setup.GetComponent<Animation>().Stop("GARNOVO100404_Spoon");
        }

        // Only the soot root is hidden; its children keep whatever the current Setup method set.
        tr_soot.gameObject.SetActive(false);
        parameterData.worldSpaceButton[str_next].Disable();
        parameterData.worldSpaceButton[str_reset].Disable();
        parameterData.worldSpaceButton[str_Burn].Enable();
        parameterData.toggleGroup[str_substanceToggle].interactable = true;
    }
    void EnableGoToNextButton()
    {
        parameterData.worldSpaceButton[str_reset].Disable();
        parameterData.worldSpaceButton[str_next].Enable();
    }
    /// <summary>
    /// StartCoroutine runs Reset up to its first yield at once, so the clip of the substance just
    /// burned is chosen before the selection changes. The button and toggle restore happens two
    /// frames later.
    /// </summary>
    void GoToNext()
    {
        StartCoroutine(Reset());

        //Selected button
        parameterData.toggleGroup[str_substanceToggle].interactable = true;
        parameterData.toggleGroup[str_substanceToggle].selected++;
        // Wraps from 3 past 4 back to 0, so naphthalene is followed by wood.
        if (parameterData.toggleGroup[str_substanceToggle].selected > 3)
            parameterData.toggleGroup[str_substanceToggle].selected = 0;
        // Called directly so the scene is set up for the new selection as if the toggle had been
        // clicked.
        OnParameterChange(str_substanceToggle);
    }

    /// <summary>
    /// Hides every substance, holder, flame and the soot, including both soot children, so each
    /// Setup method starts from a blank scene.
    /// </summary>
    void DisableAll()
    {
        //Disable all
        tr_wood.gameObject.SetActive(false);
        tr_ethanol.gameObject.SetActive(false);
        tr_camphor.gameObject.SetActive(false);
        tr_naphthalene.gameObject.SetActive(false);

        tr_ethanolportion.gameObject.SetActive(false);

        tr_tong.gameObject.SetActive(false);
        tr_spoon.gameObject.SetActive(false);

        tr_woodFlame.gameObject.SetActive(false);
        tr_ethanolFlame.gameObject.SetActive(false);
        tr_camphorFlame.gameObject.SetActive(false);
        tr_naphthaleneFlame.gameObject.SetActive(false);

        tr_soot.gameObject.SetActive(false);
        tr_soot.GetChild(0).gameObject.SetActive(false);
        tr_soot.GetChild(1).gameObject.SetActive(false);
    }
    void SetupWood()
    {
        DisableAll();

        tr_wood.gameObject.SetActive(true);
        tr_tong.gameObject.SetActive(true);
        tr_woodFlame.gameObject.SetActive(true);
        tr_soot.GetChild(0).gameObject.SetActive(true);
        tr_soot.GetChild(1).gameObject.SetActive(true);
    }
    void SetupEthanol()
    {
        DisableAll();

        tr_ethanol.gameObject.SetActive(true);
        tr_ethanolportion.gameObject.SetActive(true);
        tr_spoon.gameObject.SetActive(true);
        tr_ethanolFlame.gameObject.SetActive(true);
    }
    void SetupCamphor()
    {
        DisableAll();

        tr_camphor.gameObject.SetActive(true);
        tr_spoon.gameObject.SetActive(true);
        tr_camphorFlame.gameObject.SetActive(true);
        // Camphor leaves both soot children off, so EnableSoot later shows only the soot root for
        // it.
        tr_soot.GetChild(0).gameObject.SetActive(false);
        tr_soot.GetChild(1).gameObject.SetActive(false);
    }
    void SetupNaphthalene()
    {
        DisableAll();

        tr_naphthalene.gameObject.SetActive(true);
        tr_spoon.gameObject.SetActive(true);
        tr_naphthaleneFlame.gameObject.SetActive(true);
        tr_soot.GetChild(0).gameObject.SetActive(true);
        tr_soot.GetChild(1).gameObject.SetActive(true);
    }
    /// <summary>
    /// Scheduled 6 s after Burn for every substance except ethanol.
    /// </summary>
    void EnableSoot()
    {
        tr_soot.gameObject.SetActive(true);
        ShowTip();
    }
    void ShowTip()
    {
        // The tip number is the toggle index plus one: wood gives 1 and naphthalene gives 4.
        UIManager.ShowTip(parameterData.toggleGroup[str_substanceToggle].selected + 1);
    }
    #endregion
}
