/*
 * Runs a rope-strength demo: the user picks a fibre, then adds half-kilogram weights one at a time
 * to a pan hanging from the rope until that fibre's limit is reached, when the snap animation
 * plays and the pan drops. CreateUI must run before SetInitialParameters, because the latter uses
 * the ParameterData fetched at the end of CreateUI. UIManager parameter events arrive in
 * OnParameterChange, which starts the AddWeight coroutine, resets for the next fibre, or reskins
 * the rope. currentWeight is shared by AddWeight and OnReset as both the count of weights on the
 * pan and the index of the next weight to move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO080302_StrengthsOfDifferentTypesOfFibres : MonoBehaviour {

    ParameterData parameter;
    string str_tabSim = "simulation";
    string str_addWeight = "addWeight";
    string str_nextFibre = "nextFibre";
    string str_chooseFiber = "chooseFiber";
    string str_weightDisplay = "weightDisplay";

    /// <summary>
    /// Toggle keys in fibre order; the selected index also picks from maxWeights, mat_ropeMaterials
    /// and the rope label children, so all four must stay in this order.
    /// </summary>
    List<string> str_fiberList = new List<string>() {"cotton", "wool", "polyester",
                                                        "silk", "nylon"};
    int currentWeight = 0;

    Transform tr_weightManager;

    public Transform[] tr_weights;
    public Transform[] tr_weightFinals;
    public Transform tr_weightPrimer;
    /// <summary>
    /// Sized for 13 weights, the largest entry in maxWeights; it keeps each weight's start position
    /// so OnReset can put the weights back.
    /// </summary>
    Vector3[] vec_weightInitials = new Vector3[13];

    public Transform tr_pan;
    Tween tw_weightControl;
    /// <summary>
    /// Weights each fibre holds before snapping, indexed like str_fiberList; at 0.5 kg per weight,
    /// cotton snaps at 4 weights (2 kg) and nylon at 13 (6.5 kg).
    /// </summary>
    int[] maxWeights = new int[5] {4, 1, 7, 5, 13};

    public Transform tr_ropeLabels;
    public MeshRenderer mr_ropeUpper, mr_ropeKnot;
    public SkinnedMeshRenderer mr_ropeLower;
    public Material[] mat_ropeMaterials;
	public Animator anim_ropeSnap;

    Tween tw_panDrop;

    public Transform tr_weightDisplay, tr_WDInitial, tr_WDFinal;
    #region BUILTINMETHODS

    void Start ()
    {
        CreateUI();
		SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy ()
    {
        UnsubscribeEvents();
    }

    #endregion

    #region CUSTOMMETHODS

    void CreateUI ()
    {
        UIManager.AddTab(str_tabSim);
        // Both buttons share the knot as anchor and the same offset; add and next are enabled and
        // disabled in opposite pairs elsewhere, so they take turns at one spot.
        UIManager.AddWorldSpaceButton(str_tabSim, str_addWeight, mr_ropeKnot.transform,
                                        Vector3.right * 1f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_nextFibre, mr_ropeKnot.transform,
                                        Vector3.right * 1f);
        UIManager.AddToggleGroup(str_tabSim, str_chooseFiber, str_fiberList);
        UIManager.AddMessageBox(str_tabSim, str_weightDisplay, "0.0     kg",
                                tr_weightDisplay, Vector3.zero);
        parameter = UIManager.GetParameterData();
    }

	void SetInitialParameters ()
	{
        parameter.worldSpaceButton[str_nextFibre].Disable();
        // Freezes the snap animation until a fibre's limit is reached; AddWeight sets the speed to
        // 1 to let it run.
        anim_ropeSnap.speed = 0f;
        // Built once, then replayed with Restart on a snap and Rewind on reset, so one pan-drop
        // tween serves every fibre.
        tw_panDrop = tr_pan.DOMoveY(0.16f, 0.2f, false);

        // Remembers the weights' original parent so OnReset can take them back off the pan.
        tr_weightManager = tr_weights[0].parent;
        foreach (Transform item in tr_weightFinals)
        {
            item.GetChild(0).gameObject.SetActive(false);
            item.GetChild(1).gameObject.SetActive(false);
        }

        for (int i = 0; i < tr_weights.Length; i++)
        {
            vec_weightInitials[i] = tr_weights[i].position;
        }
    }

    void SubscribeEvents ()
    {
		UIManager.OnParametersChange += OnParameterChange;
    }

	void UnsubscribeEvents ()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

    #endregion

    #region EVENTHANDLERS

    void OnParameterChange (string _parameter)
    {
        if (_parameter == str_addWeight)
        {
            StartCoroutine(AddWeight());
        }
        else if (_parameter == str_nextFibre)
        {
            OnReset();
            // Advances the fibre selection, wrapping from nylon (4) back to cotton (0).
            parameter.toggleGroup[str_chooseFiber].selected = (parameter.toggleGroup[str_chooseFiber].selected + 1) % 5;
        }
        else if (_parameter == str_chooseFiber)
        {
            Material mat = mat_ropeMaterials[parameter.toggleGroup[str_chooseFiber].selected];
            // All three rope parts take the same material so the rope reads as one fibre.
            mr_ropeLower.material = mr_ropeUpper.material = mr_ropeKnot.material = mat;
            for (int i = 0; i < tr_ropeLabels.childCount; i++)
            {
                tr_ropeLabels.GetChild(i).gameObject.SetActive(i == parameter.toggleGroup[str_chooseFiber].selected);
            }
        }
    }

    IEnumerator AddWeight()
    {
        parameter.worldSpaceButton[str_addWeight].Disable();
        parameter.toggleGroup[str_chooseFiber].interactable = false;
        // Each weight moves first to the primer point, then to its own slot on the pan, 0.5 s per
        // leg; the add button and fibre toggle stay locked until it lands, so a second weight or a
        // fibre change cannot cut in.
        tw_weightControl = tr_weights[currentWeight].DOMove(tr_weightPrimer.position, 0.5f).Play();
        yield return tw_weightControl.WaitForCompletion();
        tw_weightControl = tr_weights[currentWeight].DOMove(tr_weightFinals[currentWeight].position, 0.5f).Play();
        yield return tw_weightControl.WaitForCompletion();
        // Parenting to the pan makes the stacked weights fall with it when tw_panDrop plays.
        tr_weights[currentWeight].parent = tr_pan;
        currentWeight++;
        // Each weight counts as half a kilogram, so the third weight shows 1.5 kg.
        parameter.messageBox[str_weightDisplay].ChangeMessageKey((currentWeight / 2f).ToString() + " kg");
        parameter.messageBox[str_weightDisplay].Show();
        // Reaching the limit ends the run: add stays disabled and only next is enabled.
        if (currentWeight == maxWeights[parameter.toggleGroup[str_chooseFiber].selected])
        {
            anim_ropeSnap.speed = 1f;
            tw_panDrop.Restart();
            tr_weightDisplay.DOMove(tr_WDFinal.position, 0.5f).Play();
            parameter.worldSpaceButton[str_nextFibre].Enable();
            UIManager.ShowTip(parameter.toggleGroup[str_chooseFiber].selected + 1);
        }
        else
        {
            parameter.worldSpaceButton[str_addWeight].Enable();
        }
    }

    void OnReset ()
    {
        parameter.worldSpaceButton[str_nextFibre].Disable();
        parameter.messageBox[str_weightDisplay].Hide();
        parameter.messageBox[str_weightDisplay].ChangeMessageKey("0 kg");
        currentWeight = 0;
        for (int i = 0; i < tr_weights.Length; i++)
        {
            // Reparenting before restoring the position takes each weight out of the pan's
            // hierarchy, so the pan's movement no longer carries it.
            tr_weights[i].parent = tr_weightManager;
            tr_weights[i].position = vec_weightInitials[i];
        }
        anim_ropeSnap.speed = 0f;
        // Rewinds the current state on layer 0 to its start, so the rope looks whole again while
        // speed stays 0.
        anim_ropeSnap.Play(0, 0, 0f);
        tw_panDrop.Rewind();
        tr_weightDisplay.DOMove(tr_WDInitial.position, 0.5f).Play();
        parameter.worldSpaceButton[str_addWeight].Enable();
        parameter.toggleGroup[str_chooseFiber].interactable = true;
    }

    #endregion
}
