using UnityEngine;

namespace PelmeLix
{
    /// <summary>Utilities.ChangeRenderMode in the form the simulations call it: material.ChangeRenderMode(mode).</summary>
    public static class MaterialExtensions
    {
        public static void ChangeRenderMode(this Material _material, BlendMode _blendMode)
        {
            Utilities.ChangeRenderMode(_material, _blendMode);
        }
    }
}
