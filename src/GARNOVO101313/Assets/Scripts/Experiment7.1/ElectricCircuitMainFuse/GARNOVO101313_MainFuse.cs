using UnityEngine;
using DG.Tweening;
using PelmeLix;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays the main fuse open and close animations, and fades the fuse top by swapping to
/// mat_finalFuse and back. The proceed button appears after both the open event and the
/// show-current event have occurred.
/// </summary>
public class GARNOVO101313_MainFuse : MonoBehaviour
{
    #region PUBLIC VARIABLES

    [SerializeField]
    Transform tr_cameraTarget;

    [SerializeField]
    Transform tr_cameraLocation;

    [SerializeField]
    MeshRenderer mr_fuse;

    [SerializeField]
    Material mat_finalFuse;

    #endregion PUBLIC VARIABLES

    #region PRIVATE VARIABLES

    Animation anim_fuse;

    Material mat_startFuse;

    string str_fuseOpen = "MainFuseOpen";

    string str_fuseClose = "MainFuseClose";

    List<byte> checkpointIds;

    byte checkpointReached;
    byte numberOfCheckpoints;

    /// <summary>
    /// Defaults to 0 and must differ from showCurrentId (1) for both checkpoints to count.
    /// </summary>
    byte openId;
    byte showCurrentId = 1;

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
        UnsubscribeEvents();
    }

    #endregion UNITY CALLBACKS

    #region PRIVATE FUNCTIONS

    /// <summary>
    /// This function contains the initial paramters of the object
    /// </summary>
    void SetInitialParameters()
    {
        //Initializing the animation comoponents
        anim_fuse = transform.GetChild(0).GetComponent<Animation>();

        // Reading .material gives this renderer its own material instance. That instance is kept
        // so it can be put back after the transparent state.
        mat_startFuse = mr_fuse.material;

        //Initializing the checkpoint reached variable
        checkpointReached = 0;

        //Initializing the number of checkpoitns in this activity variable as 2
        numberOfCheckpoints = 2;

        //Initializing the checkpoint ids list
        checkpointIds = new List<byte>();
    }

    /// <summary>
    /// This function subscribies to all the external events through their event hanlders
    /// </summary>
    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetFuse += Reset;
        GARNOVO101313_DomesticElectricCircuits.OnOpenFuse += OnOpen;
        GARNOVO101313_DomesticElectricCircuits.OnShowCurrentInFuse += OnShowCurrent;
    }

    /// <summary>
    /// This function unsubscribes from all the external events
    /// </summary>
    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetFuse -= Reset;
        GARNOVO101313_DomesticElectricCircuits.OnOpenFuse -= OnOpen;
        GARNOVO101313_DomesticElectricCircuits.OnShowCurrentInFuse -= OnShowCurrent;
    }

    /// <summary>
    /// This function subcribies to UIManager static class through its Event Handler name
    /// This event is dispatched when the tabs on the main panel are changed
    /// This function ensures that the object script's actions are triggered at the right ocassion
    /// </summary>
    /// <param name="_prevTab">Index of the previous tab</param>
    /// <param name="_currentTab">Index of the current tab</param>
    void OnTabChange(int _prevTab, int _currentTab)
    {
        if (_currentTab == 2)
        {
            SetupFuse();
        }
    }

    /// <summary>
    /// This function is invoked when the fuse is reset
    /// </summary>
    void Reset()
    {
    }

    /// <summary>
    /// This function calls the necessary functions to be done when the opposite tab is opened
    /// </summary>
    void SetupFuse()
    {
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
    }

    /// <summary>
    /// This function captures the on open event in the dommestic electric circuits from its event handler
    /// </summary>
    /// <param name="_isOn"></param>
    void OnOpen(bool _isOn)
    {
        if (_isOn)
        {
            anim_fuse.Play(str_fuseOpen);
        }
        else
        {
            anim_fuse.Play(str_fuseClose);
        }
        CheckpointReached(openId);
    }

    /// <summary>
    /// This function is invoked whenever the switch in domestice electric circuit changes its on open state
    /// </summary>
    /// <param name="_isOn">Bool value determining the on state of the switch</param>
    void OnShowCurrent(bool _isOn)
    {
        if (_isOn)
        {
            // Coroutines started by name can only be stopped by name. The opposite fade is stopped
            // so the two never write the colour together.
            StopCoroutine("MakeFuseTopOpaque");
            StartCoroutine("MakeFuseTopTransparent");
        }
        else
        {
            StopCoroutine("MakeFuseTopTransparent");
            StartCoroutine("MakeFuseTopOpaque");
        }
        CheckpointReached(showCurrentId);
    }

    /// <summary>
    /// This coroutine makes the top of the fuse transparent by lerping color from initial color to transparent color of the material
    /// </summary>
    System.Collections.IEnumerator MakeFuseTopTransparent()
    {
        // Read before the swap so the new material starts at the old colour.
        Color32 _startColor = mr_fuse.material.color;
        Color32 _endColor = mat_finalFuse.color;

        mr_fuse.material = mat_finalFuse;
        // Without this line, the switch to mat_finalFuse would show its own colour for a frame
        // before the lerp began.
        mr_fuse.material.color = _startColor;

        float _normalizedTimeLapsed = 0f;

        // At 60 fps, 0.2 s gives about 12 frames.
        float _completeInTime = 0.2f;

        while (_normalizedTimeLapsed < 1)
        {
            _normalizedTimeLapsed += Time.deltaTime / _completeInTime;

            mr_fuse.material.color = Color32.Lerp(_startColor, _endColor, _normalizedTimeLapsed);

            yield return true;
        }
    }

    /// <summary>
    /// This coroutine makes the top of the fuse opaque by lerping color from its current color to the initial color of the material
    /// </summary>
    System.Collections.IEnumerator MakeFuseTopOpaque()
    {
        Color32 _startColor = mr_fuse.material.color;
        Color32 _endColor = mat_startFuse.color;

        float _normalizedTimeLapsed = 0f;

        float _completeInTime = 0.2f;

        while (_normalizedTimeLapsed < 1)
        {
            _normalizedTimeLapsed += Time.deltaTime / _completeInTime;

            mr_fuse.material.color = Color32.Lerp(_startColor, _endColor, _normalizedTimeLapsed);

            yield return true;
        }

        // Swapped back only when the fade completes. If this fade is stopped by
        // MakeFuseTopTransparent, mat_finalFuse stays assigned.
        mr_fuse.material = mat_startFuse;

    }

    /// <summary>
    /// Duplicate ids are ignored. The button shows when both distinct ids have been seen.
    /// </summary>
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

        checkpointReached++;

        if (checkpointReached == numberOfCheckpoints)
        {
            UIManager.ShowProceedButton(true);
        }
    }
    #endregion PRIVATE FUNCTIONS

}
