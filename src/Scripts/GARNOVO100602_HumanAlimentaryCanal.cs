/*
 * Runs a five-tab tour of the digestive tract. Each tab, and each toggle within tabs two to five,
 * moves the camera to a stored viewpoint and highlights one body mesh while the rest fade to a
 * faint alpha. Tab changes go through OnTabChange, which moves the camera and calls SwitchTab a
 * tenth of a second later. Toggle changes go through OnParameterChange. Both recolour meshes with
 * ChangeMaterialColor coroutines, and OnDestroy restores every material.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using PelmeLix;
using System.Collections;

public class GARNOVO100602_HumanAlimentaryCanal : MonoBehaviour
{
    // Wanted separate list instead of
    // single 2D array, for clear visibility

    // Used transform for switching camera locations
    // Header can only be used for serialised fields
    [Header("Camera locations")]
    [SerializeField]
    private TransformList[] tr_cameraLocations;

    /// <summary>
    /// Both camera arrays are indexed as [tab - 1].tr[toggle] and need the same shape: tab one uses
    /// tr[0] only, and each later tab needs one entry per toggle, in the order of the names listed
    /// in Start.
    /// </summary>
    [SerializeField]
    private TransformList[] tr_cameraTargets;

    [Header("Mesh renderers")]
    [SerializeField]
    private MeshRenderer[] mat_body;

    /// <summary>
    /// For each tab, index[toggle] is the position in mat_body of the mesh that toggle highlights;
    /// for example index {3, 5} on the third entry makes the second toggle of tab three bring
    /// mat_body[5] back to full colour.
    /// </summary>
    [Header("Mapping to mesh renderer for each toggle")]
    [SerializeField]
    private IndexList[] indices_meshRendererOfBody;

    /// <summary>
    /// The wrapper classes let the Inspector edit per-tab arrays, since Unity does not serialize an
    /// array of arrays directly.
    /// </summary>
    [System.Serializable]
    public class TransformList
    {
        public Transform[] tr;
    }

    [System.Serializable]
    public class IndexList
    {
        public int[] index;
    }

    /// <summary>
    /// The toggle group keys must stay "togglesInTab" plus the tab number, because OnTabChange
    /// rebuilds the key that way.
    /// </summary>
    private string str_tab1;
    private string str_tab2;
    private string str_togglesInTab2;
    private List<string> str_toggleNamesInTab2;

    private string str_tab3;
    private string str_togglesInTab3;
    private List<string> str_toggleNamesInTab3;

    private string str_tab4;
    private string str_togglesInTab4;
    private List<string> str_toggleNamesInTab4;

    private string str_tab5;
    private string str_togglesInTab5;
    private List<string> str_toggleNamesInTab5;

    // For selecting proper toggle group and toggles
    // for all the tabs
    private ParameterData parameterData;

    // Derived indirectly from UIManager tabChange callback
    private short currentTab;

    // Derived indirectly from UIManager tabChange callback
    private short currentToggle;

    // previousTab will be updated only in next call back
    private short previousTab;

    // previousToggle will be updated only in next call back
    private short previousToggle;

    private Material mat_previous;
    private Material mat_current;

    private Color32 col_default = new Color32(255, 255, 255, 255);

    /// <summary>
    /// The same white at alpha 30 of 255, about 12 percent opacity, for meshes that are not
    /// highlighted.
    /// </summary>
    private Color32 col_fade = new Color32(255, 255, 255, 30);

    private  void Start()
    {
        str_tab1 = "tab1";
        str_tab2 = "tab2";
        str_togglesInTab2 = "togglesInTab2";
        str_toggleNamesInTab2 = new List<string>
        {
            "buccalCavity",
            "oesophagus",
        };

        str_tab3 = "tab3";
        str_togglesInTab3 = "togglesInTab3";
        str_toggleNamesInTab3 = new List<string>
        {
            "stomach",
            "gallBladder",
            "bileDuct",
            "liver",
            "pancreas",
        };

        str_tab4 = "tab4";
        str_togglesInTab4 = "togglesInTab4";
        str_toggleNamesInTab4 = new List<string>
        {
            "smallIntestine",
            "largeIntestine",
        };

        str_tab5 = "tab5";
        str_togglesInTab5 = "togglesInTab5";
        str_toggleNamesInTab5 = new List<string>
        {
            "anus",
        };

        CreateUI();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
        // ChangeMaterialColor edits sharedMaterial, which every renderer using that material sees,
        // so the materials are put back to opaque white here.
        ResetMaterials();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_tab1);

        UIManager.AddTab(str_tab2);
        UIManager.AddToggleGroup(str_tab2, str_togglesInTab2, str_toggleNamesInTab2);

        UIManager.AddTab(str_tab3);
        UIManager.AddToggleGroup(str_tab3, str_togglesInTab3, str_toggleNamesInTab3);

        UIManager.AddTab(str_tab4);
        UIManager.AddToggleGroup(str_tab4, str_togglesInTab4, str_toggleNamesInTab4);

        UIManager.AddTab(str_tab5);
        UIManager.AddToggleGroup(str_tab5, str_togglesInTab5, str_toggleNamesInTab5);

        parameterData = UIManager.GetParameterData();

        Invoke("ShowTip", 0.1f);
    }

    void ShowTip() { UIManager.ShowTip(1); }

    private void ResetMaterials()
    {
        int _length = mat_body.Length;
        for (int i = 0; i < _length; i++)
        {
            // These are the same opaque settings as the _makeOpaque branch of ChangeMaterialColor,
            // plus the default colour.
            mat_body[i].sharedMaterial.SetFloat("_Mode", 0);
            mat_body[i].sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);            mat_body[i].sharedMaterial.SetInt("_ZWrite", 1);            mat_body[i].sharedMaterial.DisableKeyword("_ALPHABLEND_ON");            mat_body[i].sharedMaterial.EnableKeyword("_ALPHATEST_ON");            mat_body[i].sharedMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            mat_body[i].sharedMaterial.renderQueue = 2000;            mat_body[i].sharedMaterial.SetColor("_Color", col_default);
        }
    }

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // for information tab
        if (_currentTab == 6)
        {
            return;
        }

        // Need to stop all coroutines,
        // else new cooroutine will be initiated while the older one is still executing
        StopAllCoroutines();

        // Updating previous and current for both tabs and toggles
        previousTab = currentTab;
        previousToggle = currentToggle;
        // UIManager tab numbers start at 1, so tab 3 becomes currentTab 2 for the array lookups.
        currentTab = (short)(_currentTab - 1);

        // Tab one has no toggle group, so its single camera entry at index 0 is used; tab 4, for
        // example, reads the group "togglesInTab4".
        if ((_currentTab) == 1)
        {
            currentToggle = 0;
        }
        else
        {
            string _togglesInTab = "togglesInTab" + (_currentTab);
            currentToggle = (short)parameterData.toggleGroup[_togglesInTab].selected;
        }
 
        // Command Camera to move
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab].tr[currentToggle], tr_cameraTargets[currentTab].tr[currentToggle], 1f, false, true);

        Invoke("SwitchTab", 0.1f);
    }

    private void SwitchTab()
    {
        // On tab one, every mesh fades back to white and ends opaque.
        if (currentTab == 0)
        {
            // NOTE : This is especially for tab1 , since it's specified that the 
            // toggles should be default.
            int _length = mat_body.Length;
            for (int i = 0; i < _length; i++)
            {
                StartCoroutine(ChangeMaterialColor(mat_body[i], col_default, 0.5f, true));
            }
        }
        else if (previousTab == 0)
        {
            // NOTE : This is especially for the previousTab , since it's specified that the 
            // toggles should be default.
            int _indexDefault = indices_meshRendererOfBody[currentTab].index[currentToggle];
            int _length = mat_body.Length;

            // Coming from tab one, every mesh is at full colour, so all but the selected one fade;
            // with five meshes and index 2, meshes 0, 1, 3 and 4 fade.
            for (int i = 0; i < _indexDefault; i++)
            {
                StartCoroutine(ChangeMaterialColor(mat_body[i], col_fade, 0.5f));
            }

            for (int i = _indexDefault + 1; i < _length; i++)
            {
                StartCoroutine(ChangeMaterialColor(mat_body[i], col_fade, 0.5f));
            }

            StartCoroutine(ChangeMaterialColor(mat_body[_indexDefault], col_default, 0.5f, true));
        }
        else
        {
            // Between two toggle tabs, only the previous selection fades and the new one comes up,
            // so the other meshes keep the faded state from earlier steps.
            StartCoroutine(ChangeMaterialColor(mat_body[indices_meshRendererOfBody[previousTab].index[previousToggle]], col_fade, 0.5f));
            StartCoroutine(ChangeMaterialColor(mat_body[indices_meshRendererOfBody[currentTab].index[currentToggle]], col_default, 0.5f, true));
        }

        // Show tip
        UIManager.ShowTip(1);    }

    private void OnParameterChange(string _parameter)
    {
        // This halts running fades so that two coroutines do not write the same material; new
        // fades start from whatever colour was reached.
        StopAllCoroutines();

        previousToggle = currentToggle;
        // _parameter is the toggle group key, so its selected index becomes the new toggle in the
        // current tab.
        currentToggle = (short)parameterData.toggleGroup[_parameter].selected;

        StartCoroutine(ChangeMaterialColor(mat_body[indices_meshRendererOfBody[currentTab].index[previousToggle]], col_fade, 0.5f));
        StartCoroutine(ChangeMaterialColor(mat_body[indices_meshRendererOfBody[currentTab].index[currentToggle]], col_default, 0.5f, true));

        // Command Camera to move
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab].tr[currentToggle], tr_cameraTargets[currentTab].tr[currentToggle], 1f, false, true);
    }

    /// <summary>
    /// For changing color of items
    /// </summary>
    private IEnumerator ChangeMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange, bool _makeOpaque = false)
    {
        // Starting from the current colour lets a fade that was stopped halfway continue from
        // there instead of jumping.
        Color32 _startColor = _mr.sharedMaterial.color;

        // Standard shader mode 3, with alpha blending, no depth writes and queue 3000, makes the
        // alpha in the colour visible.
        _mr.sharedMaterial.SetFloat("_Mode", 3);
        _mr.sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        _mr.sharedMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        _mr.sharedMaterial.SetInt("_ZWrite", 0);
        _mr.sharedMaterial.DisableKeyword("_ALPHATEST_ON");
        _mr.sharedMaterial.EnableKeyword("_ALPHABLEND_ON");
        _mr.sharedMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        _mr.sharedMaterial.renderQueue = 3000;

        float _normalizedTime = 0;
        while (_normalizedTime < 1)
        {
            // With _timeToChange 0.5 at 60 frames per second, each step adds about 0.033, so the
            // fade takes about 30 frames; Color32.Lerp clamps the last step past 1.
            _normalizedTime += Time.deltaTime / _timeToChange;

            _mr.sharedMaterial.SetColor("_Color", Color32.Lerp(_startColor, _finalColor, _normalizedTime));

            yield return true;
        }

        // Only meshes that return to full colour switch back to opaque, while faded ones stay
        // transparent.
        if (_makeOpaque)
        {
            _mr.sharedMaterial.SetFloat("_Mode", 0);
            _mr.sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            _mr.sharedMaterial.SetInt("_ZWrite", 1);
            _mr.sharedMaterial.DisableKeyword("_ALPHABLEND_ON");
            _mr.sharedMaterial.EnableKeyword("_ALPHATEST_ON");
            _mr.sharedMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            _mr.sharedMaterial.renderQueue = 2000;
        }
    }
}
