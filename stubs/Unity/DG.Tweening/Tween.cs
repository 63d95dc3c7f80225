// Stand-in for DOTween's Tween, Tweener and Sequence (Unity is not rebuilt here): real tweening on a timeline
// of loops (Restart, Yoyo, Incremental), with eases, delays, relative values, callbacks, rewinding, nesting in
// sequences, and the safe mode's kill of a tween whose target was destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    /// <summary>How a position is reached: by playing (all callbacks), by a Goto, or silently (rewinds, loop jumps).</summary>
    internal enum UpdateMode { Update, Goto, Silent }

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;

        internal float duration, delay, elapsedDelay, overshootOrAmplitude = 1.70158f, period;
        internal int loops = 1;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal bool isRelative, autoKill, isIndependentUpdate;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;

        internal bool active = true, isPlaying, isBackwards, isComplete, startupDone, playedOnce, delayComplete = true;
        /// <summary>Time along all loops, delay excluded: 0..duration×loops (for a zero duration, the loops done).</summary>
        internal float elapsed;
        internal Sequence sequenceParent;

        internal void Setup(object target, float duration, bool isSequence)
        {
            this.target = target;
            this.duration = duration > 0 ? duration : 0;
            autoKill = DOTween.defaultAutoKill;
            if (isSequence) easeType = Ease.Linear;
            var ap = DOTween.defaultAutoPlay;
            isPlaying = ap == AutoPlay.All || ap == (isSequence ? AutoPlay.AutoPlaySequences : AutoPlay.AutoPlayTweeners);
            TweenRunner.Add(this);
        }

        internal float FullDuration => loops == -1 ? float.PositiveInfinity : duration > 0 ? duration * loops : loops;
        internal int LoopsDone
        {
            get
            {
                if (duration <= 0) return (int)elapsed;
                int k = (int)Math.Floor(elapsed / duration + 1e-5f);
                return loops != -1 && k > loops ? loops : k;
            }
        }
        /// <summary>The loop on show and the time in it (at a loop's boundary, the end of the loop just done).</summary>
        internal void Local(out int loop, out float pos)
        {
            int k = LoopsDone;
            if (duration <= 0) { loop = Math.Max(0, k - 1); pos = k > 0 ? 1 : 0; return; }
            pos = elapsed - k * duration;
            if (pos < 0) pos = 0;
            if (k > 0 && pos <= 1e-6f) { loop = k - 1; pos = duration; } else loop = k;
            if (pos > duration) pos = duration;
        }
        internal float DirectionalPercentage()
        {
            Local(out int loop, out float pos);
            float perc = duration > 0 ? pos / duration : pos;
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - perc : perc;
        }

        internal bool TargetAlive() => !(target is UnityEngine.Object o) || UnityEngine.Object.IsAlive(o);

        /// <summary>Takes the start values (the first time the tween is played or moved); false if it can't.</summary>
        internal virtual bool Startup() { startupDone = true; return true; }
        /// <summary>Shows the tween at <paramref name="loop"/> with the eased fraction <paramref name="eased"/> of that loop.</summary>
        internal abstract void Apply(int loop, float eased, UpdateMode mode);

        internal void Update(float dt)
        {
            if (!active || !isPlaying) return;
            dt *= timeScale;
            if (!isBackwards && !delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - 1e-4f * Math.Max(1f, delay)) return;
                dt = Math.Max(0, elapsedDelay - delay);
                elapsedDelay = delay;
                delayComplete = true;
            }
            float to = duration <= 0 ? (isBackwards ? 0 : loops == -1 ? elapsed + 1 : loops)
                : isBackwards ? elapsed - dt : elapsed + dt;
            DoGoto(to, UpdateMode.Update);
        }

        /// <summary>Moves the tween to <paramref name="to"/> (time along all loops); false if it was killed.</summary>
        internal bool DoGoto(float to, UpdateMode mode)
        {
            if (!active) return false;
            if (!TargetAlive()) { DoKill(); return false; }
            if (!startupDone)
            {
                try { if (!Startup()) { DoKill(); return false; } }
                catch (Exception e) { return Failed(e); }
            }
            if (!playedOnce && mode == UpdateMode.Update)
            {
                playedOnce = true;
                Fire(onStart); if (!active) return false;
                Fire(onPlay); if (!active) return false;
            }
            float prevElapsed = elapsed;
            int prevLoops = LoopsDone;
            bool wasComplete = isComplete;
            float full = FullDuration;
            // Frame times summed in floats fall a hair short of a whole duration: that counts as the end.
            elapsed = to <= 0 ? 0 : to >= full - 1e-4f * Math.Max(1f, full) ? full : to;
            isComplete = loops != -1 && elapsed >= full;
            int loopsNow = LoopsDone;
            int steps = mode == UpdateMode.Silent ? 0 : isBackwards
                ? (loopsNow < prevLoops ? prevLoops - loopsNow : elapsed <= 0 && prevElapsed > 0 ? 1 : 0)
                : Math.Max(0, loopsNow - prevLoops);
            if (isPlaying) isPlaying = isBackwards ? elapsed > 0 : !isComplete;

            Local(out int loop, out float pos);
            bool inverse = loopType == LoopType.Yoyo && loop % 2 == 1;
            float eased = duration > 0
                ? EaseManager.Evaluate(easeType, inverse ? duration - pos : pos, duration, overshootOrAmplitude, period)
                : (inverse ? 1 - pos : pos);
            try { Apply(loop, eased, mode); }
            catch (Exception e) { return Failed(e); }
            if (!active) return false;

            if (mode != UpdateMode.Silent)
            {
                Fire(onUpdate); if (!active) return false;
                for (int i = 0; i < steps && i < 100; i++) { Fire(onStepComplete); if (!active) return false; }
                if (isComplete && !wasComplete) { Fire(onComplete); if (!active) return false; }
            }
            if (isComplete && autoKill && sequenceParent == null) { DoKill(); return false; }
            return true;
        }

        /// <summary>DOTween's safe mode: a tween whose getter or setter fails (its target destroyed) is killed.</summary>
        bool Failed(Exception e)
        {
            if (TargetAlive()) Engine.Report(e, "a DOTween tween");
            DoKill();
            return false;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Engine.Report(e, "a DOTween callback"); }
        }

        // ---- control (called through TweenExtensions and DOTween) ----
        internal bool Controllable => active && sequenceParent == null;

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenRunner.Remove(this);
            if (this is Sequence s) s.KillChildren();
            Fire(onKill);
        }

        internal bool DoPlay()
        {
            if (isPlaying || (!isBackwards && isComplete) || (isBackwards && elapsed <= 0)) return false;
            isPlaying = true;
            if (playedOnce && delayComplete) Fire(onPlay);
            return true;
        }

        internal void DoRewind(bool includeDelay)
        {
            isPlaying = false;
            if (delay > 0)
            {
                if (includeDelay) { elapsedDelay = 0; delayComplete = false; }
                else { elapsedDelay = delay; delayComplete = true; }
            }
            if (elapsed > 0 || !startupDone) DoGoto(0, UpdateMode.Silent);
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            bool wasPaused = !isPlaying;
            isBackwards = false;
            if (changeDelayTo >= 0 && this is Tweener) delay = changeDelayTo;
            DoRewind(includeDelay);
            if (!active) return;
            isPlaying = true;
            if (wasPaused && playedOnce && delayComplete) Fire(onPlay);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (loops == -1 || isComplete) return;
            delayComplete = true; elapsedDelay = delay;
            bool wasBackwards = isBackwards;
            isBackwards = false;
            DoGoto(FullDuration, withCallbacks ? UpdateMode.Update : UpdateMode.Goto);
            isBackwards = wasBackwards;
            isPlaying = false;
        }

        internal void DoGotoPaused(float to, bool andPlay)
        {
            isPlaying = andPlay;
            delayComplete = true; elapsedDelay = delay;
            DoGoto(duration <= 0 ? (to > 0 ? (loops == -1 ? 1 : loops) : 0) : to, UpdateMode.Goto);
        }

        internal void DoSmoothRewind()
        {
            if (!delayComplete) { elapsedDelay = 0; isPlaying = false; return; }
            if (elapsed > 0 || !startupDone)
            {
                if (loopType != LoopType.Incremental)
                {
                    DoGotoPaused(DirectionalPercentage() * duration, false);
                    if (!active) return;
                }
                isBackwards = true;
                DoPlay();
            }
            else isPlaying = false;
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>Tweens a value of type T from the getter's value at startup to an end value.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        T endValue, startValue, changeValue;
        internal bool snapping;

        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, object target)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue;
            Setup(target, duration, false);
        }

        internal override bool Startup()
        {
            startValue = getter();
            if (isRelative) endValue = Arith<T>.Add(startValue, endValue);
            changeValue = Arith<T>.Sub(endValue, startValue);
            return base.Startup();
        }

        internal override void Apply(int loop, float eased, UpdateMode mode)
        {
            var v = Arith<T>.Eval(startValue, changeValue, (loopType == LoopType.Incremental ? loop : 0) + eased);
            setter(snapping ? Arith<T>.Snap(v) : v);
        }
    }

    /// <summary>Tweens a rotation: the end is Euler angles, by RotateMode (or a look-at point taken at startup).</summary>
    internal sealed class RotationTweener : Tweener
    {
        readonly Func<Quaternion> getter;
        readonly Action<Quaternion> setter;
        readonly RotateMode mode;
        internal Func<Vector3, Vector3> lookAt;
        Vector3 endValue, startValue, changeValue;
        Quaternion startRotation;

        internal RotationTweener(Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode, object target)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.mode = mode;
            Setup(target, duration, false);
        }

        internal override bool Startup()
        {
            startRotation = getter();
            startValue = startRotation.eulerAngles;
            if (lookAt != null) endValue = lookAt(startValue);
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) changeValue = endValue;
            else if (isRelative) changeValue = endValue;
            else if (mode == RotateMode.FastBeyond360) changeValue = endValue - startValue;
            else changeValue = new Vector3(Mathf.DeltaAngle(startValue.x, endValue.x), Mathf.DeltaAngle(startValue.y, endValue.y), Mathf.DeltaAngle(startValue.z, endValue.z));
            return base.Startup();
        }

        internal override void Apply(int loop, float eased, UpdateMode updateMode)
        {
            float f = (loopType == LoopType.Incremental ? loop : 0) + eased;
            if (mode == RotateMode.WorldAxisAdd) setter(Quaternion.Euler(changeValue * f) * startRotation);
            else if (mode == RotateMode.LocalAxisAdd) setter(startRotation * Quaternion.Euler(changeValue * f));
            else setter(Quaternion.Euler(startValue + changeValue * f));
        }
    }

    /// <summary>Arithmetic for the tweened value types.</summary>
    internal static class Arith<T>
    {
        internal static readonly Func<T, T, T> Add, Sub;
        internal static readonly Func<T, T, float, T> Eval;
        internal static readonly Func<T, T> Snap;

        /// <summary>
        /// Any T other than float, int, Vector2, Vector3, Vector4 and Color makes this initializer
        /// throw NotSupportedException, which C# surfaces as a TypeInitializationException on every
        /// use of Arith&lt;T&gt;; DOTween itself also tweens types such as double, long, string and
        /// Rect.
        /// </summary>
        static Arith()
        {
            object add, sub, eval, snap;
            var t = typeof(T);
            if (t == typeof(float))
            {
                add = (Func<float, float, float>)((a, b) => a + b); sub = (Func<float, float, float>)((a, b) => a - b);
                eval = (Func<float, float, float, float>)((s, c, f) => s + c * f); snap = (Func<float, float>)Mathf.Round;
            }
            else if (t == typeof(int))
            {
                add = (Func<int, int, int>)((a, b) => a + b); sub = (Func<int, int, int>)((a, b) => a - b);
                eval = (Func<int, int, float, int>)((s, c, f) => (int)Math.Round(s + c * f)); snap = (Func<int, int>)(a => a);
            }
            else if (t == typeof(Vector2))
            {
                add = (Func<Vector2, Vector2, Vector2>)((a, b) => a + b); sub = (Func<Vector2, Vector2, Vector2>)((a, b) => a - b);
                eval = (Func<Vector2, Vector2, float, Vector2>)((s, c, f) => s + c * f);
                snap = (Func<Vector2, Vector2>)(v => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)));
            }
            else if (t == typeof(Vector3))
            {
                add = (Func<Vector3, Vector3, Vector3>)((a, b) => a + b); sub = (Func<Vector3, Vector3, Vector3>)((a, b) => a - b);
                eval = (Func<Vector3, Vector3, float, Vector3>)((s, c, f) => s + c * f);
                snap = (Func<Vector3, Vector3>)(v => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)));
            }
            else if (t == typeof(Vector4))
            {
                add = (Func<Vector4, Vector4, Vector4>)((a, b) => a + b); sub = (Func<Vector4, Vector4, Vector4>)((a, b) => a - b);
                eval = (Func<Vector4, Vector4, float, Vector4>)((s, c, f) => s + c * f);
                snap = (Func<Vector4, Vector4>)(v => new Vector4(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z), Mathf.Round(v.w)));
            }
            else if (t == typeof(Color))
            {
                add = (Func<Color, Color, Color>)((a, b) => a + b); sub = (Func<Color, Color, Color>)((a, b) => a - b);
                eval = (Func<Color, Color, float, Color>)((s, c, f) => s + c * f); snap = (Func<Color, Color>)(c => c);
            }
            else throw new NotSupportedException("DOTween stand-in: no tweening of " + t.Name);
            Add = (Func<T, T, T>)add; Sub = (Func<T, T, T>)sub; Eval = (Func<T, T, float, T>)eval; Snap = (Func<T, T>)snap;
        }
    }

    /// <summary>A timeline of nested tweens; nested tweens take their start values when first reached.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public Tween tween; public float start, end; }
        readonly List<Item> items = new List<Item>();
        float lastInsert, shownPos;
        int shownLoop;

        internal Sequence() { Setup(null, 0, true); }

        internal void KillChildren(bool silent = false)
        {
            foreach (var it in items)
            {
                if (it.tween == null || !it.tween.active) continue;
                if (silent) { it.tween.active = false; (it.tween as Sequence)?.KillChildren(true); }
                else { it.tween.sequenceParent = null; it.tween.DoKill(); }
            }
        }

        internal bool CanAdd(Tween t) => active && !startupDone && t != null && t != this && t.active && t.sequenceParent == null;

        internal void AddAt(float at, Tween t)
        {
            if (!CanAdd(t)) return;
            TweenRunner.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = false;
            t.autoKill = false;
            if (t.loops == -1) t.loops = 1;
            at += t.delay;
            t.delay = t.elapsedDelay = 0; t.delayComplete = true;
            var it = new Item { tween = t, start = at, end = at + t.FullDuration };
            items.Add(it);
            lastInsert = at;
            if (it.end > duration) duration = it.end;
        }
        internal void AddJoin(Tween t) => AddAt(lastInsert, t);

        float StartOf(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1 ? duration : 0;
        float EndOf(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1 ? 0 : duration;

        internal override void Apply(int loop, float eased, UpdateMode mode)
        {
            float pos = duration * eased;
            if (loop > shownLoop + 1000 || loop < shownLoop - 1000) shownLoop = loop;
            if (loop == shownLoop) Sweep(shownPos, pos, mode);
            else if (loop > shownLoop)
            {
                Sweep(shownPos, EndOf(shownLoop), mode);
                for (int i = shownLoop + 1; i <= loop; i++)
                {
                    if (StartOf(i) != EndOf(i - 1)) Sweep(EndOf(i - 1), StartOf(i), UpdateMode.Silent);
                    Sweep(StartOf(i), i == loop ? pos : EndOf(i), mode);
                }
            }
            else
            {
                Sweep(shownPos, StartOf(shownLoop), mode);
                for (int i = shownLoop - 1; i >= loop; i--)
                {
                    if (EndOf(i) != StartOf(i + 1)) Sweep(StartOf(i + 1), EndOf(i), UpdateMode.Silent);
                    Sweep(EndOf(i), i == loop ? pos : StartOf(i), mode);
                }
            }
            shownLoop = loop; shownPos = pos;
        }

        void Sweep(float from, float to, UpdateMode mode)
        {
            if (to >= from)
            {
                foreach (var it in items.ToArray())
                {
                    if (!active) return;
                    if (it.tween.active && it.start <= to && it.end >= from)
                        it.tween.DoGoto(Math.Min(to - it.start, it.end - it.start), mode);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!active) return;
                    var it = items[i];
                    if (it.tween.active && it.start <= from && it.end >= to && (it.tween.startupDone || to > it.start))
                        it.tween.DoGoto(Math.Max(0, to - it.start), mode);
                }
            }
        }
    }
}
