/*
 * Sets the _MKGlowPower float on this object's renderer material. The value is a stored intensity
 * times a coefficient times the square root of the distance to the main camera, recomputed on each
 * CameraManager camera change. GlowTheObject stores new values and applies them at once.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;

[RequireComponent(typeof(Material))]
public class GlowFromMKMaterial : MonoBehaviour
{
    private MeshRenderer mr_glowObj;
    private float glowIntensity;
    private float filamentGlowIntensityCoEfficient = 1.0f;
    private float fadeInTime = 2.0f;

    private void Awake()
    {
        mr_glowObj = transform.GetComponent<MeshRenderer>();
    }

    private void Start () 
	{
        CameraManager.OnCameraChange += GlowTheObjectWRTCamChange;
    }

    private void OnDestroy()
    {
        CameraManager.OnCameraChange -= GlowTheObjectWRTCamChange;
    }

    private void GlowTheObjectWRTCamChange()
    {
        // A camera 9 units away gives 3, so intensity 2 with coefficient 1 sets 6. Before
        // GlowTheObject is first called, the intensity is 0.
        float _distance = Mathf.Sqrt(Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position));

        float _glowIntensity = glowIntensity * filamentGlowIntensityCoEfficient * _distance;

        if(mr_glowObj != null)
        {
            // Reading .material gives this renderer its own material instance, so objects sharing
            // the original material are unaffected.
            mr_glowObj.material.SetFloat("_MKGlowPower", _glowIntensity);
        }
    }

    public void GlowTheObject(float _glowIntensity, float _filamentGlowIntensityCoEfficient = 1.0f, float _fadeInTime = 2.0f)
    {
        glowIntensity = _glowIntensity;
        filamentGlowIntensityCoEfficient = _filamentGlowIntensityCoEfficient;
        fadeInTime = _fadeInTime;

        GlowTheObjectWRTCamChange();
    }
}
