// Stand-in for DOTween's enums, callbacks and eases (Unity is not rebuilt here): the standard Robert Penner
// eases, evaluated on a tween's time and duration.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Ease, this enum has no Flash, InFlash, OutFlash or InOutFlash members and
    /// no internal ones, so code that names them does not compile against this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    [Flags] public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>Penner's eases: the eased fraction (0..1, overshooting for Elastic/Back) at <paramref name="time"/> of <paramref name="duration"/>.</summary>
    internal static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5), TwoPi = (float)(Math.PI * 2);

        public static float Evaluate(Ease ease, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0) return 1;
            float t = time, d = duration, s = overshootOrAmplitude;
            switch (ease)
            {
                case Ease.Linear: return t / d;
                case Ease.InSine: return -(float)Math.Cos(t / d * PiOver2) + 1;
                case Ease.OutSine: return (float)Math.Sin(t / d * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t / d) - 1);
                case Ease.InQuad: t /= d; return t * t;
                case Ease.InOutQuad: t /= d * 0.5f; if (t < 1) return 0.5f * t * t; t--; return -0.5f * (t * (t - 2) - 1);
                case Ease.InCubic: t /= d; return t * t * t;
                case Ease.OutCubic: t = t / d - 1; return t * t * t + 1;
                case Ease.InOutCubic: t /= d * 0.5f; if (t < 1) return 0.5f * t * t * t; t -= 2; return 0.5f * (t * t * t + 2);
                case Ease.InQuart: t /= d; return t * t * t * t;
                case Ease.OutQuart: t = t / d - 1; return -(t * t * t * t - 1);
                case Ease.InOutQuart: t /= d * 0.5f; if (t < 1) return 0.5f * t * t * t * t; t -= 2; return -0.5f * (t * t * t * t - 2);
                case Ease.InQuint: t /= d; return t * t * t * t * t;
                case Ease.OutQuint: t = t / d - 1; return t * t * t * t * t + 1;
                case Ease.InOutQuint: t /= d * 0.5f; if (t < 1) return 0.5f * t * t * t * t * t; t -= 2; return 0.5f * (t * t * t * t * t + 2);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t / d - 1));
                case Ease.OutExpo: return t >= d ? 1 : -(float)Math.Pow(2, -10 * t / d) + 1;
                case Ease.InOutExpo:
                    if (t == 0) return 0;
                    if (t >= d) return 1;
                    t /= d * 0.5f;
                    if (t < 1) return 0.5f * (float)Math.Pow(2, 10 * (t - 1));
                    return 0.5f * (-(float)Math.Pow(2, -10 * (t - 1)) + 2);
                case Ease.InCirc: t /= d; return -((float)Math.Sqrt(1 - t * t) - 1);
                case Ease.OutCirc: t = t / d - 1; return (float)Math.Sqrt(1 - t * t);
                case Ease.InOutCirc:
                    t /= d * 0.5f;
                    if (t < 1) return -0.5f * ((float)Math.Sqrt(1 - t * t) - 1);
                    t -= 2; return 0.5f * ((float)Math.Sqrt(1 - t * t) + 1);
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic: return Elastic(ease, t, d, s, period);
                case Ease.InBack: t /= d; return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t = t / d - 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    s *= 1.525f; t /= d * 0.5f;
                    if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2; return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                case Ease.InBounce: return 1 - OutBounce(d - t, d);
                case Ease.OutBounce: return OutBounce(t, d);
                case Ease.InOutBounce: return t < d * 0.5f ? (1 - OutBounce(d - t * 2, d)) * 0.5f : OutBounce(t * 2 - d, d) * 0.5f + 0.5f;
                default: t /= d; return -t * (t - 2); // Unset and OutQuad, DOTween's default ease
            }
        }

        static float Elastic(Ease ease, float t, float d, float a, float p)
        {
            if (t == 0) return 0;
            if (ease == Ease.InOutElastic)
            {
                t /= d * 0.5f;
                if (t >= 2) return 1;
                if (p == 0) p = d * (0.3f * 1.5f);
            }
            else
            {
                t /= d;
                if (t >= 1) return 1;
                if (p == 0) p = d * 0.3f;
            }
            float s;
            if (a < 1) { a = 1; s = p / 4; }
            else s = p / TwoPi * (float)Math.Asin(1 / a);
            t -= 1;
            if (ease == Ease.InElastic) return -(a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p));
            if (ease == Ease.OutElastic) { t += 1; return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p) + 1; }
            if (t < 0) return -0.5f * (a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p));
            return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p) * 0.5f + 1;
        }

        static float OutBounce(float t, float d)
        {
            t /= d;
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}
