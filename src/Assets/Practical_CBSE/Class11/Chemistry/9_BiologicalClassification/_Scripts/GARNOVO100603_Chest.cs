/*
 * Runs the chest scene. It fades the scene's renderers in and out, switches the right lung between
 * an opaque textured look and a bare translucent one, and plays the lung animation at a speed set
 * by a slider. Enable and Disable are the entry points the scene controller calls. Disable fades
 * everything to 0 and deactivates the first five children half a second later; Enable cancels that
 * pending deactivation, so a quick re-enable leaves them active. Separate coroutine handles for
 * the whole-scene fade and the right-lung fade let each be cancelled without touching the other.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100603_Chest : MonoBehaviour
{
    [SerializeField]
    MeshRenderer mr_rightLung;

    [SerializeField]
    Texture2D tex_respiratorySystem;

    [SerializeField]
    MeshRenderer[] mr_objectsToFadeInOut;

    /// <summary>
    /// Fetched in Start, so it is null until Start has run, and every animation call depends on it.
    /// </summary>
    Animation anim_lungs;

    string str_animationName = "GARNOVO100603_Chest";

    Coroutine cr_fadeInOut;
    Coroutine cr_fadeInOutOfRightLung;

    void Start()
    {
        anim_lungs = GetComponent<Animation>();
    }

    public void MakeRightLungOpaque()
    {
        Utilities.CancelExecution(cr_fadeInOutOfRightLung);
        cr_fadeInOutOfRightLung = Utilities.MakeOpaque(new MeshRenderer[] { mr_rightLung }, 1f);
        // The texture is swapped at once, while the opacity change runs over time in the coroutine
        // returned by Utilities.MakeOpaque.
        mr_rightLung.material.mainTexture = tex_respiratorySystem;
    }

    public void MakeRightLungTransparent()
    {
        Utilities.CancelExecution(cr_fadeInOutOfRightLung);
        cr_fadeInOutOfRightLung = Utilities.MakeTransparent(new MeshRenderer[] { mr_rightLung }, 0.12f);
        RemoveTextureForRightLung();
    }

    void RemoveTextureForRightLung()
    {
        mr_rightLung.material.mainTexture = null;
    }

    public void Enable()
    {
        // Without this, a Disable shortly before this call would still hide the child objects 0.5
        // s after they were switched back on.
        CancelInvoke(nameof(DisableSupprtingGameObjects));
        Utilities.CancelExecution(cr_fadeInOut);
        cr_fadeInOut = Utilities.MakeOpaque(mr_objectsToFadeInOut, 1f);
        ControlCameraAndViewCube();
        EnableSupprtingGameObjects();

        StartAnimation();
        // A value of 0.5 goes through SetAnimationSpeed as 0.5 + 0.85, so the lungs start at speed
        // 1.35.
        SetAnimationSpeed(0.5f);
    }

    void ControlCameraAndViewCube()
    {
        UIManager.DisableViewCube(false, false);
        CameraManager.isManualRotationNeeded = true;
        CameraManager.isAutoRotationNeeded = true;
        CameraManager.isPanRequired = true;
        CameraManager.orbitAngle.x.minimum = -360;
        CameraManager.orbitAngle.x.maximum = 360;
        CameraManager.orbitAngle.y.minimum = 0f;
        CameraManager.orbitAngle.y.maximum = 90f;
    }

    void EnableSupprtingGameObjects()
    {
        // The first five children (indices 0 to 4) are the supporting objects, so the transform
        // must have at least five children.
        for (int i = 0; i < 5; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void StartAnimation()
    {
        anim_lungs.Play();
    }

    public void SetAnimationSpeed(float _sliderValue)
    {
        // Zero is a special case. Slider 0 gives 0.5, slider 0.5 gives 1.35 and slider 1 gives
        // 1.85.
        var tempSpeed = _sliderValue == 0 ? 0.5f : _sliderValue + 0.85f;
        Utilities.SetAnimationSpeed(anim_lungs, str_animationName, tempSpeed);
    }

    public void Disable()
    {
        Utilities.CancelExecution(cr_fadeInOut);
        Utilities.CancelExecution(cr_fadeInOutOfRightLung);

        StopAnimation();
        cr_fadeInOut = Utilities.MakeTransparent(mr_objectsToFadeInOut, 0f);
        cr_fadeInOutOfRightLung = Utilities.MakeTransparent(new MeshRenderer[] { mr_rightLung }, 0);

        // The delay leaves time for the fade-out started above before the objects are deactivated.
        Invoke(nameof(DisableSupprtingGameObjects), 0.5f);
    }

    public void StopAnimation()
    {
        anim_lungs.Stop();
    }

    void DisableSupprtingGameObjects()
    {
        for (int i = 0; i < 5; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
