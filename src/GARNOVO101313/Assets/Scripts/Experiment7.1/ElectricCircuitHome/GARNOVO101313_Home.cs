using UnityEngine;
using System;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using PelmeLix;
using DG.Tweening;

/// <summary>
/// Fades the home's shared materials to transparent while current is shown, and back to opaque
/// after. Colliders are disabled while transparent. A single show-current event completes this
/// activity's only checkpoint.
/// </summary>
public class GARNOVO101313_Home : MonoBehaviour
{
    #region PRIVATE VARIABLES

    [SerializeField]
    Transform tr_cameraTarget;

    [SerializeField]
    Transform tr_cameraLocation;

    [SerializeField]
    MeshRenderer[] mr_home;

    /// <summary>
    /// Parallel to mr_home by index. An entry is null when that renderer has no MeshCollider, so
    /// every loop over it checks for null.
    /// </summary>
    MeshCollider[] mc_home;

    //This variable stores the length of the array of materials
    int lengthOfMeshRenderers;

    //This variable stores the color array of the home in its faded state
    Color32[] color_homeFade;

    //This variable stores the initial color array of the home
    Color32[] color_homeOpaque;

    byte checkpointsReached;
    byte numberOfCheckpoints;
    List<byte> checkpointIds;
    /// <summary>
    /// The only checkpoint id in this class. It must match numberOfCheckpoints being 1.
    /// </summary>
    byte showCurrentId = 0;

    #endregion PRIVATE VARIABLES

    #region UNITY CALLBACKS

    // Start is called before the first frame update
    void Start()
    {
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        //Resetting the object's material to it's initial state
        ResteHomeMaterals();
        UnsubscribeEvents();
    }

    #endregion UNITY CALLBACKS

    #region PRIVATE FUNCTIONS

    /// <summary>
    /// THis function contains the initial parameters of the object
    /// </summary>
    void SetInitialParameters()
    {
        // mr_home must be assigned. Its length sizes every parallel array below.
        lengthOfMeshRenderers = mr_home.Length;

        GetInitailColors();

        SetZWriteToOneInAllMeshRenderers();

        //Getting the mesh colliders from the home
        GetMeshCollidersInHome();

        //Setting the number of checkpoints reached to 0
        checkpointsReached = 0;
        //Setting the number fo checkpoints in this activity to 1
        numberOfCheckpoints = 1;
        //Initializing the list of checkpoint ids
        checkpointIds = new List<byte>();
    }

    /// <summary>
    /// This function sets the initial color of the materials of mesh renderer in the materials list
    /// This function also sets the faded color of the material in the materials list
    /// </summary>
    void GetInitailColors()
    {
        this.color_homeOpaque = new Color32[lengthOfMeshRenderers];
        this.color_homeFade = new Color32[lengthOfMeshRenderers];

        //Storing the inital color and faded color of the material list
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            this.color_homeOpaque[i] = mr_home[i].sharedMaterial.color;
            // The fade colour keeps the original RGB and changes only alpha, for example alpha 30
            // out of 255, which is about 12% opaque.
            this.color_homeFade[i] = mr_home[i].sharedMaterial.color;

            //Making the faded color more transparent by reducing the alpha channel 
            this.color_homeFade[i].a = 30;
        }
    }

    /// <summary>
    /// This function aims at setting the property "_ZWrite" in every mesh renderer to 1 as it tends to
    /// get modified upon runtime and remains the same even after being reset
    /// </summary>
    void SetZWriteToOneInAllMeshRenderers()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            mr_home[i].sharedMaterial.SetFloat("_ZWrite", 1);
        }
    }

    /// <summary>
    /// This function gets the mesh colliders of the home
    /// </summary>
    void GetMeshCollidersInHome()
    {
        mc_home = new MeshCollider[lengthOfMeshRenderers];

        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            mc_home[i] = mr_home[i].GetComponent<MeshCollider>();
        }
    }

    /// <summary>
    /// This function subcribes to all external events using their event handler names
    /// </summary>
    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnShowCurrentInHome += OnShowCurrent;
    }

    /// <summary>
    /// This function unsubscribes to all external events
    /// </summary>
    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnShowCurrentInHome -= OnShowCurrent;
    }

    /// <summary>
    /// This finction subcribies to UIManager static class through its Event Handler name
    /// This event is dispatched when the tabs on the main panel are changed
    /// This function ensures that the object script's actions are triggered at the right ocassion
    /// </summary>
    /// <param name="_prevTab">Index of the previous tab</param>
    /// <param name="_currentTab">Index of the current tab</param>
    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Arriving from tab 0 never moves the camera, even when the new tab is 1.
        if (_prevTab == 0)
        {
            return;
        }

        if (_currentTab == 1)
        {
            SetupHome();
        }
    }

    /// <summary>
    /// This function calls the necessary functions to be done when the opposite tab is opened
    /// </summary>
    void SetupHome()
    {
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
    }

    /// <summary>
    /// This function captures the on show current event in the dommestic electric circuits from its event handler
    /// </summary>
    /// <param name="_isOn"></param>
    void OnShowCurrent(bool _isOn)
    {
        // Stops any fade still running in the other direction. Without this, two coroutines would
        // write the same material colour each frame. The new fade starts from whatever colour was
        // reached.
        StopAllCoroutines();
        if (_isOn)
        {
            MakeHomeTransparent();
        }
        else
        {
            MakeHomeOpaque();
        }
        // Both on and off count. Only the first call adds to the count.
        CheckpointReached(showCurrentId);
    }

    /// <summary>
    /// This function calls the coroutine to make the home transparent
    /// This is called when the home knife switch is closed
    /// </summary>
    void MakeHomeTransparent()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            StartCoroutine(MakeHomeTransparentCoroutine(mr_home[i], color_homeFade[i], 0.5f));
        }
    }

    /// <summary>
    /// This coroutine makes a mesh renderer transparent by animating it's color from its initial color to fade using the parameters specified
    /// </summary>
    IEnumerator MakeHomeTransparentCoroutine(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
    {
        // Starts from the current colour rather than the stored opaque one, so a reversed fade
        // continues smoothly without a jump.
        Color32 _startColor = _mr.sharedMaterial.color;

        // The blend mode, ZWrite, keywords and render queue (3000) are switched together. Changing
        // only the alpha would not make the material blend.
        _mr.sharedMaterial.SetFloat("_Mode", 3);

        _mr.sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);

        _mr.sharedMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

        _mr.sharedMaterial.SetInt("_ZWrite", 0);

        _mr.sharedMaterial.DisableKeyword("_ALPHATEST_ON");

        _mr.sharedMaterial.EnableKeyword("_ALPHABLEND_ON");

        _mr.sharedMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");

        _mr.sharedMaterial.renderQueue = 3000;

        float _normalizedTime = 0f;

        while (_normalizedTime < 1f)
        {
            // With the 0.5 s duration at 60 fps, each frame adds about 0.033, so the fade takes
            // about 15 frames. Color32.Lerp clamps t, so the last step lands exactly on the final
            // colour.
            _normalizedTime += Time.deltaTime / _timeToChange;

            _mr.sharedMaterial.SetColor("_Color", Color32.Lerp(_startColor, _finalColor, _normalizedTime));

            yield return true;
        }

        // Each renderer's coroutine disables every collider. Repeated calls only set the same
        // state again.
        yield return new WaitForSeconds(0.1f);

        DisableMeshColliders();
    }

    /// <summary>
    /// This function disables the mesh collider of the list of mesh objects in the array mr_home
    /// </summary>
    void DisableMeshColliders()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            if (mc_home[i] != null)
            {
                mc_home[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// This function calls the coroutine to make the home OPAQUE
    /// This is called when the home knife switch is OPENED
    /// </summary>
    void MakeHomeOpaque()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            StartCoroutine(MakeHomeOpaqueCoroutine(mr_home[i], color_homeOpaque[i], 0.5f));
        }
    }

    /// <summary>
    /// THis coroutine makes a mesh renderer opaque by animating it's color from its current state to opaque using the parameters specified
    /// </summary>
    IEnumerator MakeHomeOpaqueCoroutine(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
    {
        Color32 _startColor = _mr.sharedMaterial.color;

        _mr.sharedMaterial.SetFloat("_Mode", 3);

        _mr.sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);

        _mr.sharedMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

        _mr.sharedMaterial.SetInt("_ZWrite", 0);

        _mr.sharedMaterial.DisableKeyword("_ALPHATEST_ON");

        _mr.sharedMaterial.EnableKeyword("_ALPHABLEND_ON");

        _mr.sharedMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");

        _mr.sharedMaterial.renderQueue = 3000;

        float _normalizedTime = 0f;

        while (_normalizedTime < 1f)
        {
            _normalizedTime += Time.deltaTime / _timeToChange;

            _mr.sharedMaterial.SetColor("_Color", Color32.Lerp(_startColor, _finalColor, _normalizedTime));

            yield return true;
        }

        // Opaque settings are restored only after the colour reaches full opacity. Switching
        // earlier would stop the partly transparent frames from blending.
        _mr.sharedMaterial.SetFloat("_Mode", 0);

        _mr.sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);

        _mr.sharedMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

        _mr.sharedMaterial.SetInt("_ZWrite", 1);

        _mr.sharedMaterial.DisableKeyword("_ALPHABLEND_ON");

        _mr.sharedMaterial.EnableKeyword("_ALPHATEST_ON");

        _mr.sharedMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");

        _mr.sharedMaterial.renderQueue = 2000;

        // Colliders come back 0.25 s after the fade ends, not during it.
        yield return new WaitForSeconds(0.25f);

        EnableMeshColliders();
    }

    /// <summary>
    /// This function enables the mesh collider of the list of mesh objects in the array mr_home
    /// </summary>
    void EnableMeshColliders()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            if (mc_home[i] != null)
            {
                mc_home[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// This coroutine gradually lerps the color of the materials of the home from a starting color to end color in a specified amount of time
    /// </summary>
    IEnumerator ChangeColorOfMaterial(Color32 _startColor, Color32 _endColor, float _completeInTime)
    {
        float _normalizedTimeLapse = 0f;

        while (_normalizedTimeLapse < 1f)
        {
            _normalizedTimeLapse += Time.deltaTime / _completeInTime;

            // Every renderer gets the same colour, unlike the per-renderer colours used by the
            // fades.
            for (int i = 0; i < lengthOfMeshRenderers; i++)
            {
                //Processing the color 
                mr_home[i].sharedMaterial.color = Color.Lerp(_startColor, _endColor, _normalizedTimeLapse);
            }

            yield return true;
        }
    }

    /// <summary>
    /// Uses the same opaque settings as the end of MakeHomeOpaqueCoroutine, plus each renderer's
    /// stored original colour.
    /// </summary>
    void ResteHomeMaterals()
    {
        for (int i = 0; i < lengthOfMeshRenderers; i++)
        {
            mr_home[i].sharedMaterial.SetFloat("_Mode", 0);

            mr_home[i].sharedMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);

            mr_home[i].sharedMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

            mr_home[i].sharedMaterial.SetInt("_ZWrite", 1);

            mr_home[i].sharedMaterial.DisableKeyword("_ALPHABLEND_ON");

            mr_home[i].sharedMaterial.EnableKeyword("_ALPHATEST_ON");

            mr_home[i].sharedMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");

            mr_home[i].sharedMaterial.renderQueue = 2000;

            mr_home[i].sharedMaterial.SetColor("_Color", color_homeOpaque[i]);
        }
    }

    void CheckpointReached(byte _id)
    {
        int _np = checkpointIds.Count;

        for (int i = 0; i < _np; i++)
        {
            if (checkpointIds[i] == _id)
            {
                return;
            }
        }

        checkpointIds.Add(_id);
        checkpointsReached++;

        if (checkpointsReached == numberOfCheckpoints)
        {
            UIManager.ShowProceedButton(true);
        }
    }

    #endregion PRIVATE FUNCTIONS
}
