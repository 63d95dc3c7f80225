/*
 * Runs a coin-on-card inertia demo with a simulation tab, a coin-count slider, a force slider and
 * flick/reset buttons above the tumbler. The controls are built through UIManager, read through
 * the returned ParameterData, and their changes arrive as string keys in OnParameterChange.
 * Flicking locks the controls and plays the finger animation at a speed scaled by force. After a
 * short delay it makes the card and the active coins non-kinematic and pushes them, with the card
 * taking most of the push. One second later it checks whether a coin sits within the tumbler's x
 * range to show a tip, freezes the card again and offers reset. Reset restores the saved start
 * poses and unlocks the controls.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO090902_NewtonsFirstLaw : MonoBehaviour 
{
    [Header("Card")]
    [SerializeField]
    private Transform tr_card;
    [Header("Coins")]
    [SerializeField]
    private Transform tr_coinsSetup;
    [Header("Tumbler")]
    [SerializeField]
    private Transform tr_tumbler;
    [Header("Finger animation")]
    [SerializeField]
    private Animation anim_fingerFlick;

    /// <summary>
    /// These keys name the UI controls and are matched against the keys arriving in
    /// OnParameterChange, so both uses must agree.
    /// </summary>
    private string str_simulation = "simulation", str_numberOfCoins = "numberOfCoins", str_force = "force",
                   str_flick = "flick",
                   massUnit = "massUnit";
    /// <summary>
    /// Labels passed to the force slider.
    /// </summary>
    private List<string> ls_forces = new List<string>() { "low", "medium", "high" };

    private string str_reset = "reset";

    private ParameterData parameterData;

    private BoxCollider bc_card;
    private Rigidbody rb_card;
    private Transform tr_forcePoint;
    private Vector3 vec_initialPositionOfCard;
    private GameObject go_cardLabel;

    private Transform[] tr_coins;
    private Vector3[] vec_initialPositionsOfCoins;
    private GameObject go_coinsLabel;

    private string str_flickFinger = "Handanimation_Flick";
    /// <summary>
    /// minForce and maxForce also normalise force to 0..1 in PerformHitAction and
    /// ApplyForceOnCoins.
    /// </summary>
    private float minForce = 10, maxForce = 21, defaultForce = 15;
    /// <summary>
    /// numberOfCoins is the total number of coin children; currentNumberOfCoins is how many the
    /// slider makes active.
    /// </summary>
    private int numberOfCoins, defaultNumberOfCoins = 1, currentNumberOfCoins;
    private float currentForce, forceMagnitude;

    /// <summary>
    /// Order matters: references come first because the coin slider's maximum uses numberOfCoins,
    /// and the UI comes before the initial parameters because they read parameterData.
    /// </summary>
    private void Start()
    {
        GetReferences ();
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void GetReferences()
    {
        GetCardReferences ();
        GetCoinReferences ();
    }

    private void GetCardReferences()
    {
        bc_card = tr_card.GetComponent<BoxCollider> ();
        rb_card = tr_card.GetComponent<Rigidbody> ();
        // The card needs child 0 as the point where force is applied and child 1 as its label.
        tr_forcePoint = tr_card.GetChild (0);
        vec_initialPositionOfCard = tr_card.position;
        go_cardLabel = tr_card.GetChild (1).gameObject;
    }

    private void GetCoinReferences()
    {
        // Every child of the coin setup is treated as a coin, and its start position is saved for
        // reset.
        numberOfCoins = tr_coinsSetup.childCount;
        tr_coins = new Transform[numberOfCoins];
        vec_initialPositionsOfCoins = new Vector3[numberOfCoins];

        for (int i = 0; i < numberOfCoins; i++)
        {
            tr_coins [i] = tr_coinsSetup.GetChild (i);
            vec_initialPositionsOfCoins [i] = tr_coins [i].position;
        }

        go_coinsLabel = tr_coinsSetup.GetChild (0).GetChild (2).gameObject;
    }

    private void CreateUI()
    {
        UIManager.AddTab (str_simulation);
        // The slider runs from 1 to the number of coin children, with no decimals.
        UIManager.AddSlider (str_simulation, str_numberOfCoins, string.Empty, 1, numberOfCoins, defaultNumberOfCoins, 0);
        UIManager.AddSlider (str_simulation, str_force, string.Empty, minForce, maxForce, defaultForce, 2, null, ls_forces);
        UIManager.AddWorldSpaceButton (str_simulation, str_flick, tr_tumbler, new Vector3 (0, 0.75f, 0));
        UIManager.AddWorldSpaceButton (str_simulation, str_reset, tr_tumbler, new Vector3(0, 0.75f, 0));

        parameterData = UIManager.GetParameterData ();
    }

    private void SetInitialParameters()
    {
        currentNumberOfCoins = defaultNumberOfCoins;
        currentForce = defaultForce;

        // Reset stays disabled until a flick has finished.
        HideButton (str_reset);

        OnNumberOfCoinsChange ();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents ();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_numberOfCoins)
            OnNumberOfCoinsChange ();
        else if (_parameter == str_force)
            OnForceChange ();
        else if (_parameter == str_flick)
            OnFlick ();
        else if (_parameter == str_reset)
            OnReset ();
    }

    private void OnNumberOfCoinsChange()
    {
        // The cast truncates the slider value to a whole coin count.
        currentNumberOfCoins = (int)parameterData.slider [str_numberOfCoins].value;
        ShowSelectedNumberOfCoins ();
    }

    private void ShowSelectedNumberOfCoins()
    {
        // Only the first currentNumberOfCoins children are active; with 5 coins and the slider at
        // 3, indices 0 to 2 show.
        for (int i = 0; i < numberOfCoins; i ++)
            tr_coins [i].gameObject.SetActive (i < currentNumberOfCoins ? true : false);
    }

    private void OnForceChange()
    {
        currentForce = parameterData.slider [str_force].value;
    }

    private void OnFlick()
    {
        HideButton (str_flick);
        HideSlider (str_numberOfCoins);
        HideSlider (str_force);

        PerformHitAction ();
    }

    private void SetLabelsTo(bool _enable)
    {
        go_cardLabel.SetActive (_enable);
        go_coinsLabel.SetActive (_enable);
    }

    private void PerformHitAction()
    {
        // Maps force 10 to speed 0.5 and force 21 to 6; force 15 gives t of about 0.45 and a speed
        // of about 3.
        float animationSpeed = Mathf.Lerp (0.5f, 6, (currentForce - minForce) / (maxForce - minForce));
        Utilities.PlayAnimation (anim_fingerFlick, str_flickFinger, animationSpeed);

        // The delay shrinks as the clip speeds up: 0.1 s at speed 0.5 and about 0.017 s at speed
        // 3.
        float delay = 0.05f / animationSpeed;
        // Invoke finds the method by name, so this string must match HitCard.
        Invoke ("HitCard", delay);
    }

    private void HitCard()
    {
        // Inactive coins stay kinematic because both loops stop at currentNumberOfCoins.
        SetKinematicsOfCardTo (false);
        SetKinematicsOfCoinsTo (false);

        ApplyForceOnCard ();
        ApplyForceOnCoins ();

        Invoke ("ShowTip", 1);
        Invoke ("ShowResetButton", 1);
    }

    private void SetKinematicsOfCardTo (bool _enabled)
    {
        rb_card.isKinematic = _enabled;
    }

    private void SetKinematicsOfCoinsTo(bool _enabled)
    {
        for (int i = 0; i < currentNumberOfCoins; i++)
            tr_coins[i].GetComponent<Rigidbody>().isKinematic = _enabled;
    }

    private void ApplyForceOnCard()
    {
        Vector3 forceDirection = new Vector3 (-1, 0, 0);
        // VelocityChange ignores the card's mass, and pushing at the force point rather than the
        // centre of mass can also spin the card.
        float forceModifier = Utilities.GetLinearValue (1, numberOfCoins, 1f, 1.5f, currentNumberOfCoins);
        float netForce = currentForce * forceModifier;

        rb_card.AddForceAtPosition (forceDirection * netForce, tr_forcePoint.position, ForceMode.VelocityChange);
    }

    private void ApplyForceOnCoins()
    {
        for (int i = 0; i < currentNumberOfCoins; i++) 
        {
            Vector3 forceDirection = new Vector3 (-1, 0, 0);
            // a falls from 0.5 at minimum force to 0 at maximum, so harder flicks drag the coins
            // less. b falls from 1 for coin 0 to 0 for the last coin. With force 15 and 3 coins,
            // coin 1 gets about 15 × 0.27 × 0.5 ≈ 2.0. The guard avoids dividing by zero when
            // there is only one coin.
            float a = Mathf.Lerp (0.5f, 0.0f, (currentForce - minForce) / (maxForce - minForce));
            float b = Mathf.Lerp (1f, 0f, numberOfCoins > 1 ? (float)i / (numberOfCoins - 1) : 0f);
            float netForce = currentForce * a * b;

            tr_coins [i].GetComponent<Rigidbody> ().AddForce (forceDirection * netForce, ForceMode.Impulse);
        }
    }

    private void ShowTip()
    {
        if (DidAnyCoinFallInTumbler () == true)
            UIManager.ShowTip (1);
    }

    private bool DidAnyCoinFallInTumbler()
    {
        // Only the x coordinate is tested against this window; height and depth are ignored.
        float xMin = -0.15f;
        float xMax = 0.15f;

        for (int i = 0; i < currentNumberOfCoins; i++)
        {
            Vector3 worldPosition = tr_coins [i].position;
            if (worldPosition.x >= xMin && worldPosition.x <= xMax)
                return true;
        }
        return false;
    }

    private void ShowResetButton()
    {
        // Only the card is frozen here; the coins stay dynamic until reset.
        SetKinematicsOfCardTo (true);
        ShowButton (str_reset);
    }

    private void OnReset()
    {
        HideButton (str_reset);

        ResetFingerFlickAnimation ();
        ResetCard ();
        ResetCoins ();

        ShowSlider (str_numberOfCoins);
        ShowSlider (str_force);
        ShowButton (str_flick);

        SetLabelsTo (true);
    }

    private void ResetCard()
    {
        tr_card.position = vec_initialPositionOfCard;
        tr_card.eulerAngles = new Vector3(0, 0, 0);
    }

    private void ResetCoins()
    {
        // The coins are made kinematic before they are moved, so physics stops acting on them once
        // they are placed back.
        SetKinematicsOfCoinsTo (true);

        for (int i = 0; i < currentNumberOfCoins; i++) 
        {
            tr_coins [i].position = vec_initialPositionsOfCoins [i];
            tr_coins [i].eulerAngles = new Vector3 (0, 0, 0);
        }
    }

    private void ResetFingerFlickAnimation()
    {
        // Lets the demo reset without a finger animation assigned.
        if (anim_fingerFlick == null)
            return;

        // The third argument, -3, is passed to Utilities.PlayAnimationInReverse.
        Utilities.PlayAnimationInReverse (anim_fingerFlick, str_flickFinger, -3);
    }

    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton [_buttonKey].Enable ();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton [_buttonKey].Disable ();
    }

    private void ShowSlider(string _sliderKey)
    {
        parameterData.slider [_sliderKey].interactable = true;
    }

    /// <summary>
    /// Sliders are only made non-interactable, while buttons are disabled outright.
    /// </summary>
    private void HideSlider(string _sliderKey)
    {
        parameterData.slider [_sliderKey].interactable = false;
    }
}
