/*
 * Shows and hides an animated alveolar sac model. Enable fades the listed renderers in, limits the
 * camera, activates the first child and plays its animation. Disable stops the animation, fades
 * the renderers out and deactivates the child half a second later, and Start hides everything at
 * once.
 */
using DG.Tweening;
using PelmeLix;
using UnityEngine;

public class GARNOVO100603_AlveolarSacs : MonoBehaviour 
{
    [SerializeField]
    private MeshRenderer[] mr_objectsToFadeInOut;
    private GameObject go_alveolarSacMain;
    private Animation anim_sac;
    private int numberOfSacs;
    private Coroutine cr_fadeInOut; 
    private string str_alveolarSacs = "GARNOVO100603_AlveolarSacs";
    private string str_alveolarSacsMain = "GARNOVO100603_AlveolarSacsMain";
    void Start()
    {
        GetReferenecs();
        Disable();
    }
    void GetReferenecs()
    {
        go_alveolarSacMain = transform.GetChild(0).gameObject;
        anim_sac = go_alveolarSacMain.GetComponent<Animation>();
    }
    public void Enable()
    {
        // Cancelling the pending fade and the pending deactivation keeps a recent Disable from
        // hiding the child after this call.
        Utilities.CancelExecution(cr_fadeInOut);
        CancelInvoke("DisableSupprtingGameObjects");
        cr_fadeInOut = Utilities.MakeOpaque(mr_objectsToFadeInOut, 1f, 0.5f);
        ControlCameraAndViewCube();
        EnableSupportingGameObjects();
        PlayAllAnimations();
        SetAnimationSpeed(0.5f);
    }
    void ControlCameraAndViewCube()     {
        CameraManager.isManualRotationNeeded = true;
        // Only manual orbiting is allowed, held between 30 and 120 on x and between 10 and 90 on
        // y.
        CameraManager.isAutoRotationNeeded = false;         CameraManager.isPanRequired = false;         CameraManager.orbitAngle.x.minimum = 30;         CameraManager.orbitAngle.x.maximum = 120;         CameraManager.orbitAngle.y.minimum = 10;         CameraManager.orbitAngle.y.maximum = 90;
        UIManager.DisableViewCube(false, false);
    }
    void EnableSupportingGameObjects()
    {
        go_alveolarSacMain.SetActive(true);
    }
    void PlayAllAnimations()
    {
        anim_sac.Play();
    }
    public void SetAnimationSpeed(float _sliderValue)
    {
        // The slider value maps to a speed: 0 gives 0.35, 0.5 gives 0.9, 0.95 gives 1.35 and 1
        // gives 1.6, so the speed jumps just above 0.95.
        float _animSpeed = (_sliderValue == 0) ? 0.35f
                            : (_sliderValue > 0.95f) ? _sliderValue + 0.6f
                            : _sliderValue + 0.4f;
        Utilities.SetAnimationSpeed(anim_sac, str_alveolarSacsMain, _animSpeed);
    }
    public void Disable()
    {
        Utilities.CancelExecution(cr_fadeInOut);
        anim_sac.Stop();
        cr_fadeInOut = Utilities.MakeTransparent(mr_objectsToFadeInOut, 0, 0.5f);
        Invoke("DisableSupprtingGameObjects", 0.5f);
    }
    void DisableSupprtingGameObjects()
    {
        go_alveolarSacMain.SetActive(false);
    }
}
