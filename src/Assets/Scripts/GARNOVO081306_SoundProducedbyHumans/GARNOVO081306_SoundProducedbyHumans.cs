/*
 * Runs a three-tab scene about voice production, where tabs are numbered from 1. Each tab change
 * resets the voice box animation, the audio and the sound-wave texture, moves the camera to that
 * tab's location and fades the meshes and the human model. On tab 3 the fade meshes drop to alpha
 * 0.2 and Speak starts. Two seconds later it runs the animation and, every frame while tab 3 stays
 * current, scrolls and rescales the wave texture and restarts the voice when needed. Leaving the
 * tab ends Speak through both currentTab and StopAllCoroutines.
 */
using System.Collections;
using DG.Tweening;
using PelmeLix;
using UnityEngine;

public class GARNOVO081306_SoundProducedbyHumans : MonoBehaviour
{
    public Transform[] tr_camLocations;
    public Transform tr_camTarget;
    public SkinnedMeshRenderer mr_soundWaves;
    public Animator anim_voiceBox;
    public MeshRenderer mr_human;

    AudioSource aud_voice;
    public SkinnedMeshRenderer mr_meshToFade;
    public MeshRenderer[] mr_meshesToFade;
    /// <summary>
    /// This value is 1-based like the tab index from OnTabChange, so it is read as
    /// tr_camLocations[currentTab - 1].
    /// </summary>
    int currentTab = 1;
    const float animSpeed = 0.79636073f;
    string[] str_tabs = {"positionOfTheLarynx", "anatomyOfTheLarynx", "voiceProduction"};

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
        for(int i=0; i < 3; ++i) UIManager.AddTab(str_tabs[i]);
    }
    private void SetInitialParameters()
    {
        // Speed 0 freezes the voice box until Speak sets animSpeed.
        anim_voiceBox.speed = 0f;
        aud_voice = gameObject.GetComponent<AudioSource>();
        // The tip appears after one second. OnTabChange cancels any pending call, so only the
        // latest tab's tip shows.
        Invoke("ShowTip", 1);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    #endregion

    #region event_functions

    void OnTabChange(int _prevTab, int _currentTab)
    {
        CancelInvoke();
        currentTab = _currentTab;
        // Every running DOTween tween and coroutine is stopped, including fades and Speak from the
        // previous tab, before this tab starts new ones.
        DOTween.KillAll();
        StopAllCoroutines();

        anim_voiceBox.speed = 0f;
        // The animation rewinds to time 0 on layer 0 while staying frozen at speed 0.
        anim_voiceBox.Play(0, 0, 0);
        aud_voice.Stop();
        // The wave texture returns to an offset and scale of one, undoing Speak's scrolling.
        mr_soundWaves.material.SetTextureOffset("_MainTex", Vector2.one);
        mr_soundWaves.material.mainTextureScale = Vector2.one;

        CameraManager.ChangeCameraTarget(tr_camLocations[currentTab - 1], tr_camTarget, 2, false, true);

        if(currentTab == 3)
        {
            StartCoroutine(FadeMaterial(mr_meshToFade.material, 0.2f, 0.5f, _blendmode: BlendMode.Fade));
            foreach(MeshRenderer meshR in mr_meshesToFade) StartCoroutine(FadeMaterial(meshR.material, 0.2f, 0.5f, _blendmode: BlendMode.Fade));

            StartCoroutine(Speak());
        }
        else 
        {
            // Back on tabs 1 and 2 the meshes fade to alpha 1, and FadeMaterial switches them to
            // Opaque once the 0.5-second fade ends.
            StartCoroutine(FadeMaterial(mr_meshToFade.material, 1, 0.5f, false, BlendMode.Fade));
            foreach(MeshRenderer meshR in mr_meshesToFade) StartCoroutine(FadeMaterial(meshR.material, 1, 0.5f, false, BlendMode.Fade));
        }

        // The human model is hidden on tabs 2 and 3 and faintly visible (alpha 0.15) on tab 1.
        if(currentTab != 1) mr_human.material.DOFade(0, 0.5f).Play();
        else mr_human.material.DOFade(0.15f, 0.5f).Play();

        Invoke("ShowTip", 1);
    }

    IEnumerator Speak()
    {
        yield return new WaitForSeconds(2);

        anim_voiceBox.speed = animSpeed;

        while(currentTab == 3)
        {
            /* Offset and scale of texture for vibration */
            float _direction;
            // Repeat takes the fraction of the current loop. For example, a normalized time of 2.7
            // becomes 0.7, which gives direction -2 and scale 3, so the offset moves by -0.1 each
            // frame. Fractions up to 0.4 use direction 1 and scale 10, and restart the voice if it
            // has stopped.
            if(Mathf.Repeat(anim_voiceBox.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f) > 0.4f)
            {
                _direction = -2;
                mr_soundWaves.material.mainTextureScale = new Vector2(1, 3);
            }
            else 
            {
                _direction = 1;
                mr_soundWaves.material.mainTextureScale = new Vector2(1, 10);
                if(!aud_voice.isPlaying) aud_voice.Play();
            }
            Vector2 _offset = mr_soundWaves.material.GetTextureOffset("_MainTex") + new Vector2(0, 0.05f*_direction);
            mr_soundWaves.material.SetTextureOffset("_MainTex", _offset);
            
            yield return null;
        }
    }

    /// <summary>
    /// When fading out, the blend mode changes first so that alpha changes are visible. When fading
    /// back in, the switch to Opaque waits until the fade time has passed, so the fade can still be
    /// seen.
    /// </summary>
    IEnumerator FadeMaterial(Material _material, float _alpha = 0, float _time = 1, bool _toFade = true, BlendMode _blendmode = BlendMode.Fade)
    {
        if(_toFade)
        {
            Utilities.ChangeRenderMode(_material, _blendmode);
            _material.DOFade(_alpha, _time).Play();
            yield return new WaitForSeconds(_time);
        }
        else 
        {
            _material.DOFade(_alpha, _time).Play();
            yield return new WaitForSeconds(_time);
            Utilities.ChangeRenderMode(_material, BlendMode.Opaque);
        }
    }

    #endregion

    #endregion
}
