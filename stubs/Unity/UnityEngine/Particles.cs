// Stand-in for UnityEngine's ParticleSystem (Unity is not rebuilt here): nothing is drawn; a system holds its
// modules' values and its play state, and counts the particles alive: emitted (rate and bursts) while it
// emits, each living its start lifetime, at most maxParticles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        /// <summary>A constant, or a random value between two constants.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            /// <summary>
            /// Rates and start delays use this midpoint, so two constants give one fixed value
            /// here; Unity draws a random value between them instead.
            /// </summary>
            internal float Mean => (constantMin + constantMax) * 0.5f;
            internal float Max => Mathf.Max(constantMin, constantMax);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct Burst
        {
            internal float time;
            internal int cycleCount;
            internal float repeatInterval;
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public Burst(float time, short minCount, short maxCount, int cycleCount, float repeatInterval) : this()
            { this.time = time; this.minCount = minCount; this.maxCount = maxCount; this.cycleCount = cycleCount; this.repeatInterval = repeatInterval; }
        }

        /// <summary>The main module's values (held by the system; the module is a view of them).</summary>
        [Serializable]
        class MainData
        {
            public float duration = 5f;
            public bool loop = true;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public int maxParticles = 1000;
        }

        [Serializable]
        class EmissionData
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public Burst[] bursts = new Burst[0];
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            MainData D { get { ps.Sync(); return ps.main_; } }
            public bool loop { get => D.loop; set => D.loop = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            EmissionData D { get { ps.Sync(); return ps.emission_; } }
            public bool enabled
            {
                get => D.enabled;
                set { if (D.enabled == value) return; ps.CloseWindow(); D.enabled = value; ps.OpenWindow(); }
            }
            public MinMaxCurve rateOverTime { get => D.rateOverTime; set { ps.Sync(); ps.CloseWindow(); D.rateOverTime = value; ps.OpenWindow(); } }
            public void SetBursts(Burst[] bursts) => D.bursts = (Burst[])bursts.Clone();
        }

        MainData main_ = new MainData();
        EmissionData emission_ = new EmissionData();

        /// <summary>A stretch of (simulation) time during which the system emitted at a rate; end is NaN while open.</summary>
        struct Window { public float start, end, rate; }

        // Play state. simTime runs with game time × simulationSpeed while playing and not paused.
        bool playing, paused, emitting;
        float simTime, lastSync, playStart;
        List<Window> windows = new List<Window>();
        /// <summary>Bursts emitted: (simulation time, count).</summary>
        List<Vector2> bursts = new List<Vector2>();

        /// <summary>A scene's system plays on awake (Unity's default): from the moment it is made.</summary>
        internal ParticleSystem() { lastSync = Time.time; Play(false); }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// The larger of the two start lifetimes serves for every particle, so with two constants
        /// all particles here live as long as the longest one Unity could give.
        /// </summary>
        float Lifetime => Mathf.Max(0f, main_.startLifetime.Max);

        void OpenWindow()
        {
            if (playing && emitting && emission_.enabled && !windows.Exists(w => float.IsNaN(w.end)))
                windows.Add(new Window { start = Mathf.Max(simTime, playStart), end = float.NaN, rate = emission_.rateOverTime.Mean });
        }
        void CloseWindow() => CloseWindow(simTime);
        void CloseWindow(float at)
        {
            int i = windows.FindIndex(w => float.IsNaN(w.end));
            if (i >= 0) { var w = windows[i]; w.end = Mathf.Max(w.start, at); windows[i] = w; }
        }

        /// <summary>Brings the system up to the present game time.</summary>
        internal void Sync()
        {
            float dt = (Time.time - lastSync) * main_.simulationSpeed;
            lastSync = Time.time;
            if (dt > 0 && playing && !paused) Advance(simTime + dt);
            Prune();
        }

        void Advance(float to)
        {
            float from = simTime;
            float end = main_.loop ? float.PositiveInfinity : playStart + main_.duration;
            if (emitting && emission_.enabled && main_.duration > 0)
                foreach (var b in emission_.bursts)
                    for (int c = 0; c < Math.Max(1, b.cycleCount); c++)
                    {
                        // A cycle count of 0 still plays the burst once here, since the loop runs
                        // at least one cycle; Unity repeats a burst with a cycle count of 0
                        // without end.
                        float first = playStart + b.time + c * b.repeatInterval;
                        int k = Math.Max(0, (int)Math.Floor((from - first) / main_.duration));
                        // Each burst adds the integer midpoint of minCount and maxCount, so 3 and
                        // 6 give 4 each time; Unity picks a random count in that range.
                        for (float at = first + k * main_.duration; at < to && at < end; at = main_.loop ? at + main_.duration : float.PositiveInfinity)
                            if (at >= from) bursts.Add(new Vector2(at, (b.minCount + b.maxCount) / 2));
                    }
            simTime = to;
            if (emitting && simTime >= end) { CloseWindow(end); emitting = false; }
        }

        /// <summary>Forgets what has died; a system that no longer emits stops when nothing is left alive.</summary>
        void Prune()
        {
            float life = Lifetime;
            windows.RemoveAll(w => !float.IsNaN(w.end) && w.end <= simTime - life);
            bursts.RemoveAll(b => b.x <= simTime - life);
            if (playing && !emitting && windows.Count == 0 && bursts.Count == 0) { playing = false; paused = false; }
        }

        void Clear() { windows.Clear(); bursts.Clear(); }

        public bool isPlaying { get { Sync(); return playing && !paused; } }

        /// <summary>Particles alive: those emitted (at the rate, and in bursts) within the last start lifetime, at most maxParticles.</summary>
        public int particleCount
        {
            get
            {
                Sync();
                float from = simTime - Lifetime, alive = 0f;
                foreach (var w in windows)
                {
                    float e = float.IsNaN(w.end) ? simTime : w.end;
                    alive += w.rate * Mathf.Max(0f, Mathf.Min(e, simTime) - Mathf.Max(w.start, from));
                }
                foreach (var b in bursts) if (b.x > from) alive += b.y;
                // Only the reported count is capped here. Particles past maxParticles are still
                // counted as emitted, so the count stays at the cap as older ones die. Unity does
                // not emit particles past the cap at all.
                return Mathf.Clamp(Mathf.FloorToInt(alive + 1e-3f), 0, main_.maxParticles);
            }
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren))
            {
                p.Sync();
                if (!p.playing) { p.simTime = 0; p.Clear(); }
                if (!p.playing || !p.emitting) p.playStart = p.simTime + p.main_.startDelay.Mean;
                p.playing = true; p.paused = false; p.emitting = true;
                p.OpenWindow();
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>StopEmitting lets the particles alive die off (the system plays until then); StopEmittingAndClear stops at once.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Systems(withChildren))
            {
                p.Sync();
                p.paused = false;
                p.CloseWindow();
                p.emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.Clear();
                p.Prune();
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || p.particleCount == 0) { p.playing = false; p.Clear(); }
            }
        }
        public void Pause() { foreach (var p in Systems(true)) { p.Sync(); if (p.playing) p.paused = true; } }

        /// <summary>The main module's start colour (the property of old versions).</summary>
        public Color startColor { get => main_.startColor.color; set => main_.startColor = value; }
    }
}
