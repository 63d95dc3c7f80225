// Stand-in for DOTween's shortcut extensions (Unity is not rebuilt here): DO* tweens of a Transform
// and a Material.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds only some of DOTween's Transform and Material shortcuts; DOTween's punch, shake, jump
    /// and path tweens, for example, are not here. Each tween is a TweenerCore or RotationTweener
    /// over getter and setter lambdas, with the transform or material as its target, so
    /// DOTween.Kill of that object finds it.
    /// </summary>
    public static class ShortcutExtensions
    {
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, bool snapping = false)
            => new TweenerCore<T>(get, set, end, duration, target) { snapping = snapping };

        static Tweener Axis(Transform t, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration, bool snapping)
            => Make(t, () => get()[axis], v => { var p = get(); p[axis] = v; set(p); }, end, duration, snapping);

        // ---- Transform ----
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => Make(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 0, endValue, duration, snapping);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 1, endValue, duration, snapping);
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 2, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration, snapping);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 2, endValue, duration, snapping);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new RotationTweener(() => t.rotation, q => t.rotation = q, endValue, duration, mode, t);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new RotationTweener(() => t.localRotation, q => t.localRotation = q, endValue, duration, mode, t);
        /// <summary>Turns the transform to look at <paramref name="towards"/> (taken when the tween starts), only about the constrained axis if one is given.</summary>
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var tw = new RotationTweener(() => t.rotation, q => t.rotation = q, towards, duration, RotateMode.Fast, t);
            tw.lookAt = start =>
            {
                var dir = towards - t.position;
                if (dir.sqrMagnitude < 1e-12f) return start;
                var e = Quaternion.LookRotation(dir, up ?? Vector3.up).eulerAngles;
                if (axisConstraint == AxisConstraint.X) return new Vector3(e.x, start.y, start.z);
                if (axisConstraint == AxisConstraint.Y) return new Vector3(start.x, e.y, start.z);
                if (axisConstraint == AxisConstraint.Z) return new Vector3(start.x, start.y, e.z);
                return e;
            };
            return tw;
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Make(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => Make(t, () => t.localScale, v => t.localScale = v, Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration, false);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration, false);

        // ---- Material ----
        public static Tweener DOColor(this Material m, Color endValue, float duration) => Make(m, () => m.color, v => m.color = v, endValue, duration);
        public static Tweener DOColor(this Material m, Color endValue, string property, float duration) => Make(m, () => m.GetColor(property), v => m.SetColor(property, v), endValue, duration);
        public static Tweener DOFade(this Material m, float endValue, float duration) => Make(m, () => m.color.a, a => m.color = WithAlpha(m.color, a), endValue, duration);
        public static Tweener DOFade(this Material m, float endValue, string property, float duration) => Make(m, () => m.GetColor(property).a, a => m.SetColor(property, WithAlpha(m.GetColor(property), a)), endValue, duration);
        public static Tweener DOFloat(this Material m, float endValue, string property, float duration) => Make(m, () => m.GetFloat(property), v => m.SetFloat(property, v), endValue, duration);

        internal static Color WithAlpha(Color c, float a) { c.a = a; return c; }
    }
}
