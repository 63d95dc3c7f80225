using UnityEngine;

namespace PelmeLix
{
    /// <summary>Utilities' transform lerps, called on the transform itself (tr.MoveTowards(...), tr.ChangeMaterialColor(...)).</summary>
    public static class TransformExtensions
    {
        public static Coroutine MoveTowards(this Transform _transform, Vector3 _targetPos, float _time, Ease _ease = Ease.Linear) =>
            Utilities.MoveTowards(_transform, _targetPos, _time, _ease);

        public static Coroutine ChangeMaterialColor(this Transform _tr_WithMaterial, Color32 _targetColor, float _time) =>
            Utilities.ChangeMaterialColor(_tr_WithMaterial, _targetColor, _time);
    }
}
