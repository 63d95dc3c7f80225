/*
 * Sets a lens flare's brightness to a base value divided by the square root of the distance to the
 * main camera. It recomputes this whenever CameraManager reports a camera change. One
 * SetBulbIntensity overload fixes the base value. The other stores distance and brightness ranges,
 * and each recompute then derives the base value through Utilities.GetLinearValue.
 */
using UnityEngine;
using PelmeLix;

[RequireComponent(typeof(LensFlare))]
public class BulbIntensityControl : MonoBehaviour 
{
    private LensFlare lf_lensflare;

    public float brightnessValue;

    private float minCamDistance;
    private float maxCamDistance;
    private float minBrighness;
    private float maxBrightness;
    private bool isDynamicRangeRequired;

    private void Awake()
    {
        lf_lensflare = GetComponent<LensFlare>();
    }

    private void Start()
    {
        isDynamicRangeRequired = false;
        AdjustLensFlare();

        // Subscribed after the first adjustment. OnDestroy removes the handler, so a destroyed
        // bulb is not called on later camera changes.
        CameraManager.OnCameraChange += AdjustLensFlare;
    }

    private void OnDestroy()
    {
        CameraManager.OnCameraChange -= AdjustLensFlare;
    }

    private void AdjustLensFlare()
    {
        if(lf_lensflare != null)
        {
            // A camera 16 units away gives 4, so a base of 2 yields a flare brightness of 0.5.
            float _distance = Mathf.Sqrt(Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position));

            if(isDynamicRangeRequired)
            {
                // The stored ranges are compared against the square-rooted distance, not the raw
                // one. The result overwrites brightnessValue, where it stays until the next
                // recompute or fixed-value call.
                brightnessValue = Utilities.GetLinearValue(minCamDistance, maxCamDistance, maxBrightness, minBrighness, _distance);

                lf_lensflare.brightness = brightnessValue / _distance;
            }
            else
            {
                lf_lensflare.brightness = brightnessValue / _distance;
            }        
        }
    }

    public void SetBulbIntensity(float _brightness)
    {
        brightnessValue = _brightness;

        // Returns to fixed mode, so later camera changes keep this value instead of deriving a new
        // one.
        isDynamicRangeRequired = false;

        if(lf_lensflare != null)
        {
            AdjustLensFlare();
        }
    }

    public void SetBulbIntensity(float _minCamDist, float _maxCamDist, float _minBrightness, float _maxBrightness)
    {
        minCamDistance = _minCamDist;
        maxCamDistance = _maxCamDist;
        minBrighness = _minBrightness;
        maxBrightness = _maxBrightness;
        isDynamicRangeRequired = true;

        AdjustLensFlare();
    }
}
