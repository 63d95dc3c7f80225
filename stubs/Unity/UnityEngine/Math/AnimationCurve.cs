// Stand-in for UnityEngine's AnimationCurve, Keyframe and Gradient (Unity is not rebuilt here): real maths, written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    public enum GradientMode { Blend = 0, Fixed = 1, PerceptualBlend = 2 }

    [Serializable]
    public struct Keyframe
    {
        private const float DefaultWeight = 1.0f / 3.0f;

        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;
        private int m_WeightedMode;
        private float m_InWeight;
        private float m_OutWeight;

        public Keyframe(float time, float value) : this(time, value, 0F, 0F) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
            : this(time, value, inTangent, outTangent, DefaultWeight, DefaultWeight)
        {
            m_WeightedMode = (int)WeightedMode.None;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
            m_WeightedMode = (int)WeightedMode.Both; m_InWeight = inWeight; m_OutWeight = outWeight;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
        public float inWeight { get { return IsZeroed ? DefaultWeight : m_InWeight; } set { m_InWeight = value; } }
        public float outWeight { get { return IsZeroed ? DefaultWeight : m_OutWeight; } set { m_OutWeight = value; } }
        public WeightedMode weightedMode { get { return (WeightedMode)m_WeightedMode; } set { m_WeightedMode = (int)value; } }

        [Obsolete("Use AnimationUtility.SetKeyLeftTangentMode, AnimationUtility.SetKeyRightTangentMode, AnimationUtility.GetKeyLeftTangentMode or AnimationUtility.GetKeyRightTangentMode instead.")]
        public int tangentMode { get { return 0; } set { } }

        // default(Keyframe) has zero weights; Unity treats unset weights as 1/3.
        private bool IsZeroed { get { return m_InWeight == 0F && m_OutWeight == 0F && m_WeightedMode == 0; } }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { if (keys != null) SetKeys(keys); }
        public AnimationCurve() { }

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys.Clear();
            m_Keys.AddRange(keys);
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys { get { return m_Keys.ToArray(); } set { SetKeys(value ?? new Keyframe[0]); } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public int length { get { return m_Keys.Count; } }

        public void ClearKeys() { m_Keys.Clear(); }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangents(index, 0F);
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentException("Index out of bounds.");
            m_Keys.RemoveAt(index);
            int i = AddKey(key);
            return i;
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentException("Index out of bounds.");
            m_Keys.RemoveAt(index);
        }

        public void SmoothTangents(int index, float weight)
        {
            int n = m_Keys.Count;
            if (index < 0 || index >= n || n < 2) return;
            Keyframe k = m_Keys[index];
            float m;
            if (index == 0)
            {
                m = Slope(k, m_Keys[1]);
            }
            else if (index == n - 1)
            {
                m = Slope(m_Keys[n - 2], k);
            }
            else
            {
                float m1 = Slope(m_Keys[index - 1], k), m2 = Slope(k, m_Keys[index + 1]);
                m = (1F + weight) * 0.5F * m1 + (1F - weight) * 0.5F * m2;
            }
            k.inTangent = m;
            k.outTangent = m;
            m_Keys[index] = k;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return Math.Abs(dx) > 1e-12F ? (b.value - a.value) / dx : 0F;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0F;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (m_Keys[mid].time <= time) lo = mid; else hi = mid;
            }
            return Interpolate(m_Keys[lo], m_Keys[hi], time);
        }

        private static float Interpolate(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0F) return k0.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            bool outWeighted = (k0.weightedMode & WeightedMode.Out) != 0;
            bool inWeighted = (k1.weightedMode & WeightedMode.In) != 0;
            if (!outWeighted && !inWeighted)
            {
                double t = (time - k0.time) / dt;
                double t2 = t * t, t3 = t2 * t;
                double m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
                double h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
                return (float)(h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1);
            }
            return WeightedBezier(k0, k1, time, outWeighted ? k0.outWeight : 1F / 3F, inWeighted ? k1.inWeight : 1F / 3F);
        }

        // Weighted tangents: cubic Bezier in (time, value) with handle lengths weight*dt; solve for the Bezier parameter.
        private static float WeightedBezier(Keyframe k0, Keyframe k1, float time, float w0, float w1)
        {
            double dt = k1.time - k0.time;
            double x0 = k0.time, x1 = k0.time + w0 * dt, x2 = k1.time - w1 * dt, x3 = k1.time;
            double y0 = k0.value, y1 = k0.value + w0 * dt * k0.outTangent, y2 = k1.value - w1 * dt * k1.inTangent, y3 = k1.value;
            double lo = 0, hi = 1, s = (time - x0) / dt;
            for (int i = 0; i < 64; i++)
            {
                double x = Bezier(x0, x1, x2, x3, s) - time;
                if (Math.Abs(x) < 1e-9) break;
                if (x < 0) lo = s; else hi = s;
                double dx = 3 * (1 - s) * (1 - s) * (x1 - x0) + 6 * (1 - s) * s * (x2 - x1) + 3 * s * s * (x3 - x2);
                double next = dx != 0 ? s - x / dx : double.NaN;
                s = (next > lo && next < hi) ? next : 0.5 * (lo + hi);
            }
            return (float)Bezier(y0, y1, y2, y3, s);
        }

        private static double Bezier(double p0, double p1, double p2, double p3, double s)
        {
            double u = 1 - s;
            return u * u * u * p0 + 3 * u * u * s * p1 + 3 * u * s * s * p2 + s * s * s * p3;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0.0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, 0.0f), new Keyframe(timeEnd, valueEnd, 0.0f, 0.0f));
        }

        public override bool Equals(object o) { return o is AnimationCurve c && Equals(c); }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.m_Keys.Count != m_Keys.Count) return false;
            for (int i = 0; i < m_Keys.Count; i++) if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int h = 17;
            foreach (Keyframe k in m_Keys) h = h * 31 + k.GetHashCode();
            return h;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0F), new GradientColorKey(Color.white, 1F) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1F, 0F), new GradientAlphaKey(1F, 1F) };
        }

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortedColors(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortedAlphas(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortedColors(colorKeys);
            m_AlphaKeys = SortedAlphas(alphaKeys);
        }

        private static GradientColorKey[] SortedColors(GradientColorKey[] keys)
        {
            GradientColorKey[] k = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            return k;
        }

        private static GradientAlphaKey[] SortedAlphas(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] k = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            return k;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
                else
                {
                    int i = 1;
                    while (m_ColorKeys[i].time < time) i++;
                    GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
                    if (mode == GradientMode.Fixed) c = k1.color;
                    else
                    {
                        float dt = k1.time - k0.time;
                        float t = dt > 0F ? (time - k0.time) / dt : 1F;
                        c = Color.LerpUnclamped(k0.color, k1.color, t);
                    }
                }
            }
            float alpha = 1F;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
                else
                {
                    int i = 1;
                    while (m_AlphaKeys[i].time < time) i++;
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
                    if (mode == GradientMode.Fixed) alpha = k1.alpha;
                    else
                    {
                        float dt = k1.time - k0.time;
                        float t = dt > 0F ? (time - k0.time) / dt : 1F;
                        alpha = k0.alpha + (k1.alpha - k0.alpha) * t;
                    }
                }
            }
            c.a = alpha;
            return c;
        }

        public override bool Equals(object o) { return o is Gradient g && Equals(g); }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (!m_ColorKeys[i].color.Equals(other.m_ColorKeys[i].color) || m_ColorKeys[i].time != other.m_ColorKeys[i].time) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha || m_AlphaKeys[i].time != other.m_AlphaKeys[i].time) return false;
            return true;
        }

        public override int GetHashCode() { return m_ColorKeys.Length * 31 + m_AlphaKeys.Length; }
    }
}
