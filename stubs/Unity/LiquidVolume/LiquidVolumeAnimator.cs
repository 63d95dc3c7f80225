// Stand-in for the LiquidVolume asset-store package's LiquidVolumeAnimator (not rebuilt here): it holds the
// liquid's fill level (0 to 1) and hands it to its renderer's material, where the package's shader reads it.
using UnityEngine;

public class LiquidVolumeAnimator : MonoBehaviour
{
    [SerializeField, Range(0, 1)] float levelValue = 0.5f;

    public float level
    {
        get => levelValue;
        set
        {
            levelValue = Mathf.Clamp01(value);
            var r = GetComponent<Renderer>();
            if (r != null) r.sharedMaterial?.SetFloat("_LevelPos", levelValue);
        }
    }
}
