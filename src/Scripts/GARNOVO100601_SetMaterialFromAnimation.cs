using System.Collections;
using UnityEngine;

/// <summary>
/// This is used mainly for the animation event that will be called when the
/// animation frame reaches to set the material to certain values (explained in below code).
/// </summary>
public class GARNOVO100601_SetMaterialFromAnimation : MonoBehaviour
{
    /// <summary>
    /// Every enable switches the materials to fade mode and turns the object off 0.5 s later.
    /// Re-enabling the object repeats the cycle.
    /// </summary>
    private void OnEnable()
    {
        SetMaterialToFadeMode();

        StartCoroutine(DisableSelf());
    }

    /// <summary>
    /// To set the renderer mode to 'Fade' and the required values.
    /// </summary>
    public void SetMaterialToFadeMode()
    {
        // Get all mesh renderer
        Transform _meshRendererParent = transform;
        // GetComponentsInChildren includes this object's own renderer and skips inactive children.
        MeshRenderer[] _meshRenderers = _meshRendererParent.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            // Getting the material of the mesh renderer.
            Material tempMat = _meshRenderers[i].material;

            // Setting the necessary values to the material.
            tempMat.SetFloat("_Mode", 2);
            // _Mode, blend, ZWrite and keywords follow Unity's Standard shader fade setup:
            // blending by source alpha with no depth write. The .material call gives each renderer
            // its own copy, so the shared asset is left unchanged.
            tempMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            tempMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            tempMat.SetInt("_ZWrite", 0);
            tempMat.DisableKeyword("_ALPHATEST_ON");
            tempMat.EnableKeyword("_ALPHABLEND_ON");
            tempMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");

            // Setting the render queue to 'Transparent' mode.
            tempMat.renderQueue = 3000;
        }
    }

    /// <summary>
    /// To set the renderer mode to 'Opaque' and the required values.
    /// </summary>
    public void SetMaterialToOpaqueMode()
    {
        // Get all mesh renderer
        Transform _meshRendererParent = transform;
        MeshRenderer[] _meshRenderers = _meshRendererParent.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            // Getting the material of the mesh renderer.
            Material tempMat = _meshRenderers[i].material;

            // Setting the necessary values to the material.
            tempMat.SetFloat("_Mode", (int)0);
            // Setting renderQueue to -1 below hands the queue back to the shader's own default.
            tempMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            tempMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            tempMat.SetInt("_ZWrite", (int)1);
            tempMat.DisableKeyword("_ALPHATEST_ON");
            tempMat.DisableKeyword("_ALPHABLEND_ON");
            tempMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");

            // Setting the render queue to 'Opaque' mode.
            tempMat.renderQueue = -1;
        }
    }

    /// <summary>
    /// Waits half a second, then sets the game object inactive.
    /// </summary>
    private IEnumerator DisableSelf()
    {
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
    }
}
