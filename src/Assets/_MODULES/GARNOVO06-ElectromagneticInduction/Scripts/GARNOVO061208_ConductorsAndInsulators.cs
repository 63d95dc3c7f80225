/*
 * Runs a two-tab conductor and insulator experiment. Each tab has a toggle group that picks a
 * substance and a plug-key button that animates the key in or out through `PlugKey` callbacks.
 * `currentSubstance` indexes `tr_conductors` on tab 0 and `tr_insulators` on tab 1. On a tab
 * change, `Reset` hides the other array's object at the old index and then shows the new tab's
 * selection. `isKeyIn` changes only inside the callbacks, and the key button stays disabled while
 * an animation runs. Current (bulb intensity and four material flags) is shown only on the
 * conductors tab with the key in; on the insulators tab a key placement only shows a tip.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO061208_ConductorsAndInsulators : MonoBehaviour
{
    [SerializeField] private Transform [] tr_conductors;
    [SerializeField] private Transform [] tr_insulators;
    [SerializeField] private PlugKey scr_plugKey;
    [SerializeField] private BulbIntensityControl scr_bulbIntensity;

    [Header ("Materials")]
    [SerializeField] private Material mat_wiresCurrentFlow;
    [SerializeField] private Material mat_conductorCurrentFlow;
    [SerializeField] private Material mat_nailCurrentFlow;
    [SerializeField] private Material mat_pencilLeadCurrentFlow;

    [Header ("UI")]
    [SerializeField] private Sprite [] spr_keyInOut;

    #region Variables
    private string [] str_tabNames = new string [] { "conductors", "insulators" };
    private string [] str_toggleGroupNames = new string [] { "selectConductors", "selectInsulators" };
    /// <summary>
    /// Each list's order must match `tr_conductors` or `tr_insulators`, because the selected toggle
    /// index is used directly as an array index: 5 conductors, 4 insulators.
    /// </summary>
    private List<string> [] ls_toggleGroups = new List<string> [] {
        new List<string> { "ironWeight", "goldBar", "coins", "nail", "pencilLead" },
        new List<string> { "rubber", "glass", "woodenBlock", "candle" }
    };

    private ParameterData parameters;
    /// <summary>
    /// Button name per tab: index 0 for the conductors tab, 1 for the insulators tab.
    /// </summary>
    private string [] plugKey = new string [] { "plugKeyIn", "plugKeyOut" };

    private short currentTab;
    private short currentSubstance;
    
    private bool isKeyIn;
    #endregion

    #region Start
    private void Start ()
    {
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void CreateUI ()
    {
        // Two iterations, one per entry in the tab, group and key-name arrays.
        for (int t = 0; t < 2; t++)
        {
            // Tabs
            UIManager.AddTab (str_tabNames [t]);

            UIManager.AddToggleGroup (str_tabNames [t], str_toggleGroupNames [t], ls_toggleGroups [t]);

            // Both key buttons are anchored 0.6 units above the plug key's "Key" child and use the
            // same in/out sprites.
            UIManager.AddWorldSpaceButton (str_tabNames [t], plugKey [t], scr_plugKey.transform.Find ("Key"), new Vector3 (0, 0.6f, 0), spr_keyInOut);
        }

        // Get Parameters
        parameters = UIManager.GetParameterData ();
    }

    private void SetInitialParameters ()
    {
        HideCurrent ();
    }

    private void HideCurrent ()
    {
        scr_bulbIntensity.SetBulbIntensity (0);

        mat_conductorCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_wiresCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_nailCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_pencilLeadCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
    }

    private void SubscribeEvents ()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }
    #endregion

    #region OnDestry
    private void OnDestroy ()
    {
        UnsubscribeEvents ();

        mat_conductorCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_wiresCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_nailCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
        mat_pencilLeadCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
    }

    private void UnsubscribeEvents ()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion

    #region OnTabChange
    /// <summary>
    /// The UI tab number is one greater than the index into the name arrays.
    /// </summary>
    private void OnTabChange (int _prevTab, int _currentTab)
    {
        // Coroutine
        StopAllCoroutines ();

        currentTab = (short)(_currentTab - 1);
        
        Reset ();
    }

    private void Reset ()
    {
        scr_plugKey.ResetKey ();
        // The key state is forced out together with the `PlugKey` and button resets, so that the
        // next click places the key.
        isKeyIn = false;
        parameters.worldSpaceButton [plugKey [currentTab]].Reset ();

        scr_bulbIntensity.SetBulbIntensity (0);

        HideCurrent ();

        // Deactivate the substance of the other tab
        if (currentTab == 0)
            tr_insulators [currentSubstance].gameObject.SetActive (false);
        else
            tr_conductors [currentSubstance].gameObject.SetActive (false);

        // Activate the appropriate conductor/insulator
        currentSubstance = (short)parameters.toggleGroup [str_toggleGroupNames [currentTab]].selected;

        if (currentTab == 0)
        {
            tr_conductors [currentSubstance].gameObject.SetActive (true);
            // Since `_index` equals `currentSubstance` here, this only re-shows the same object;
            // because `isKeyIn` is now false, it hides current.
            OnConductorChange (currentSubstance);
        }
        else
        {
            tr_insulators [currentSubstance].gameObject.SetActive (true);
            OnInsulatorChange (currentSubstance);
        }
    }
    #endregion

    #region Switch Objects
    private void OnConductorChange (short _index)
    {
        // Hides the previous conductor before the index moves to the new one.
        tr_conductors [currentSubstance].gameObject.SetActive (false);
        currentSubstance = _index;
        tr_conductors [currentSubstance].gameObject.SetActive (true);

        if (isKeyIn)
        {
            ShowCurrent ();
            // The tip number is the substance index plus one; for example, nail (index 3) shows
            // tip 4.
            UIManager.ShowTip (currentSubstance + 1);
        }
        else
            HideCurrent ();
    }

    private void ShowCurrent ()
    {
        // Current shows as bulb intensity 5 plus the flow flag on every current material.
        scr_bulbIntensity.SetBulbIntensity (5);

        mat_conductorCurrentFlow.SetFloat ("_IsCurrentFlowing", 1);
        mat_wiresCurrentFlow.SetFloat ("_IsCurrentFlowing", 1);
        mat_nailCurrentFlow.SetFloat ("_IsCurrentFlowing", 1);
        mat_pencilLeadCurrentFlow.SetFloat ("_IsCurrentFlowing", 1);
    }

    private void OnInsulatorChange (short _index)
    {
        tr_insulators [currentSubstance].gameObject.SetActive (false);
        currentSubstance = _index;
        tr_insulators [currentSubstance].gameObject.SetActive (true);

        // Insulators never show current; with the key in, only the tip changes.
        if (isKeyIn)
            UIManager.ShowTip (currentSubstance + 1);
    }
    #endregion

    #region OnParameterChange
    private void OnParameterChange (string _parameter)
    {
        // Either tab's key button toggles the key; the direction comes from `isKeyIn`.
        if (_parameter == plugKey [0] || _parameter == plugKey [1])
            PlaceKeyInOut ();

        // Toggle Groups
        else if (_parameter == str_toggleGroupNames [0])
            OnConductorChange ((short)parameters.toggleGroup [str_toggleGroupNames [0]].selected);
        else if (_parameter == str_toggleGroupNames [1])
            OnInsulatorChange ((short)parameters.toggleGroup [str_toggleGroupNames [1]].selected);
    }
    #endregion

    #region PlugKey In/Out
    private void PlaceKeyInOut ()
    {
        if (isKeyIn)
            RemoveKey ();
        else
            PlaceKey ();
    }

    private void RemoveKey ()
    {
        // Disabled until `RemoveKeyCallback`, so the key can't be clicked again during the
        // animation.
        parameters.worldSpaceButton [plugKey [currentTab]].Disable ();
        // On the conductors tab, current disappears as soon as removal starts, not when it
        // finishes.
        if (currentTab == 0)
            HideCurrent ();
        scr_plugKey.RemoveKey (RemoveKeyCallback);
    }

    private void RemoveKeyCallback ()
    {
        // `isKeyIn` stays true for the whole removal animation and turns false only here.
        parameters.worldSpaceButton [plugKey [currentTab]].Enable ();
        isKeyIn = false;
    }

    private void PlaceKey ()
    {
        parameters.worldSpaceButton [plugKey [currentTab]].Disable ();
        scr_plugKey.PlaceKey (PlaceKeyCallback);
    }

    private void PlaceKeyCallback ()
    {
        // Current appears only once the key is fully placed.
        if (currentTab == 0)
            ShowCurrent ();
        UIManager.ShowTip (currentSubstance + 1);

        parameters.worldSpaceButton [plugKey [currentTab]].Enable ();
        isKeyIn = true;
    }
    #endregion
}
