/*
 * Runs a jaltarang scene in which one toggle group picks one of three container sets and another
 * picks a liquid look, and tapping a container plays its clip, swings a stick to it and starts a
 * ripple at its surface. Start must build the UI before anything else, because that step fetches
 * the shared ParameterData that the handlers read. It then fills the object-to-clip map and
 * subscribes to events, so taps and toggle changes can rely on both being ready. OnParameterChange
 * shows the chosen set and recolours the liquids, while each tap runs Strike, which plays the
 * sound and animates the stick in two tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;
using UnityEngine.SceneManagement;

public class GARNOVO081303_Jaltarang : MonoBehaviour
{
    public ParticleSystem ps_ripple;
    public GameObject[] go_containers;
    public AudioClip[] aud_glasses, aud_metals, aud_bowls;
    public Material[] mat_liquidSet;
    public Transform tr_stick;
    public UISignifiers[] uiSignifier_tap;

    string str_tabSim = "simulation";
    string str_container = "container";
    /// <summary>
    /// The index of each label is the index used into go_containers, and SetInitialParameters ties
    /// index 0 to aud_glasses, 1 to aud_metals and 2 to aud_bowls.
    /// </summary>
    List<string> str_containers = new List<string> { "glassTumbler", "metalTumbler", "ceramicBowl" };
    string str_liquid = "liquid";
    List<string> str_liquids = new List<string> { "water", "milk" };
    ParameterData parameter;
    AudioSource aud_audioSource;
    /// <summary>
    /// Strike looks up the tapped object directly in this map, so only the children registered in
    /// SetInitialParameters can be struck.
    /// </summary>
    Dictionary<GameObject, AudioClip> dict_audioMap = new Dictionary<GameObject, AudioClip>();

    Tween tw_stickMove, tw_stickRot;

    /// <summary>
    /// Holds one flag per tap signifier, indexed like the container sets, so each signifier is
    /// shown at most once.
    /// </summary>
    bool[] areSignifiersShown;

    #region unity_functions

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

    #region custom_functions

    #region initialize_functions
    
    private void CreateUI()
    {
        /* Adding tabs */
        UIManager.AddTab(str_tabSim);

        /* Adding toggles */
        UIManager.AddToggleGroup(str_tabSim, str_container, str_containers);
        UIManager.AddToggleGroup(str_tabSim, str_liquid, str_liquids);

        /* Get parameter data */
        parameter = UIManager.GetParameterData();
    }
    private void SetInitialParameters()
    {
        aud_audioSource = gameObject.GetComponent<AudioSource>();

        /* Sorting audio clips in dictionary */
        for(int i=0; i < 8; ++i)
        {
            // Each set needs at least eight children and each clip array at least eight entries.
            // Child i of a set gets clip i, and an object added twice would make Add throw.
            dict_audioMap.Add(go_containers[0].transform.GetChild(i).gameObject, aud_glasses[i]);
            dict_audioMap.Add(go_containers[1].transform.GetChild(i).gameObject, aud_metals[i]);
            dict_audioMap.Add(go_containers[2].transform.GetChild(i).gameObject, aud_bowls[i]);
        }

        int _count = uiSignifier_tap.Length;
        areSignifiersShown = new bool[_count];

        for(int i=0; i < _count; ++i)
        {
            areSignifiersShown[i] = false;
        }
        // Set 0 counts as already seen, so OnParameterChange never shows its signifier; the other
        // sets show theirs the first time they are selected.
        areSignifiersShown[0] = true;
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnObjectSelect += OnTapObject;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnObjectSelect -= OnTapObject;
    }

    #endregion

    #region event_functions

    private void OnParameterChange(string _parameter)
    {
        if(_parameter == str_container)
        {
            int _container = parameter.toggleGroup[str_container].selected;

            // The zero-length tween snaps the stick to the height of the new set's first strike
            // point, so it sits at that set before the next tap.
            tr_stick.DOMoveY(go_containers[_container].transform.GetChild(0).GetChild(0).position.y, 0).Play();
            // Only the selected set stays active; the loop assumes exactly three sets.
            for(int i=0; i < 3; ++i) go_containers[i].SetActive(i == _container);

            if(!areSignifiersShown[_container]) uiSignifier_tap[_container].Show();
            areSignifiersShown[_container] = true;
        }
        else if(_parameter == str_liquid)
        {
            int _liquid = parameter.toggleGroup[str_liquid].selected;

            for(int i=0; i < 3; ++i)
            {
                // Each child of a set is one vessel, and child 2 of that vessel holds the liquid
                // renderer.
                foreach(Transform go_container in go_containers[i].transform)
                {
                    MeshRenderer mr_liquid = go_container.GetChild(2).GetComponent<MeshRenderer>();

                    // Reading .material gives each renderer its own material instance, so only
                    // these five properties are copied from the preset and the rest of each liquid
                    // material is left unchanged.
                    mr_liquid.material.SetColor("_SColor", mat_liquidSet[_liquid].GetColor("_SColor"));
                    mr_liquid.material.SetColor("_Color", mat_liquidSet[_liquid].GetColor("_Color"));
                    mr_liquid.material.SetFloat("_SurfaceFade", mat_liquidSet[_liquid].GetFloat("_SurfaceFade"));
                    mr_liquid.material.SetFloat("_VolumeFade", mat_liquidSet[_liquid].GetFloat("_VolumeFade"));
                    mr_liquid.material.SetFloat("_EmissionScalar", mat_liquidSet[_liquid].GetFloat("_EmissionScalar"));
                }
            }
        }
    }

    void OnTapObject(PointerData _tapData)
    {
        StartCoroutine(Strike(_tapData.pressingObject));
    }
    IEnumerator Strike(GameObject _target)
    {
        // The sound and ripple start at once, before the stick tweens, so audio does not wait for
        // the animation.
        aud_audioSource.PlayOneShot(dict_audioMap[_target]);
        UIManager.ShowTip(1);
        DealWithTheParticle(_target);

        // Rewinding the last rotation tween puts the stick back to its rotation from before that
        // strike, before it moves to the new target.
        tw_stickRot.Rewind();
        tw_stickMove = tr_stick.DOMove(_target.transform.GetChild(0).position, 0.1f).Play();
        yield return tw_stickMove.WaitForCompletion();
        tw_stickRot = tr_stick.DORotate(_target.transform.GetChild(0).eulerAngles, 0.1f).Play();
        yield return tw_stickRot.WaitForCompletion();
        // Once the strike rotation finishes, rewinding snaps the stick back to its earlier
        // rotation while it stays at the target position.
        tw_stickRot.Rewind();
    }

    void DealWithTheParticle(GameObject _target)
    {
        // The ripple is stopped, moved and replayed, so each tap restarts it at the new vessel.
        ps_ripple.Stop();

        float _posY;
        // Tumblers (index 0 and 1) scale the liquid level by 0.5 and the bowl scales it by 0.3.
        // For example, a level of 0.6 gives a ripple height of 0.35 for a tumbler and 0.23 for the
        // bowl.
        if(parameter.toggleGroup[str_container].selected < 2)
            _posY = _target.transform.GetChild(2).GetComponent<LiquidVolumeAnimator>().level*0.5f + 0.05f;
        else
            _posY = _target.transform.GetChild(2).GetComponent<LiquidVolumeAnimator>().level*0.3f + 0.05f;

        ps_ripple.transform.position = new Vector3(_target.transform.position.x, _posY, _target.transform.position.z);
        ps_ripple.Play();
    }

    #endregion

    #endregion
}
