// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (Unity is not rebuilt here): settings,
// callbacks, sequence building, control and waits, as extension methods so that a null tween is safe.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// A loops value below -1 becomes 1 here, while DOTween turns it into -1, which loops
        /// forever; 0 becomes 1 in both.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (Settable(t)) t.loops = loops < -1 || loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Settable(t)) { t.loops = loops < -1 || loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s?.AddAt(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s?.AddJoin(t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s?.AddAt(atPosition, t); return s; }

        static bool Settable(Tween t) => t != null && t.active;
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (Ok(t)) t.DoPlay(); return t; }
        public static T Pause<T>(this T t) where T : Tween { if (Ok(t)) t.isPlaying = false; return t; }
        // loopModify: the loops to restart with; -1 (as src/ calls it) keeps the tween's own loops.
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1, int loopModify = -1)
        {
            if (!Ok(t)) return;
            if (loopModify != -1) t.loops = loopModify;
            t.DoRestart(includeDelay, changeDelayTo);
        }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (Ok(t)) t.DoRewind(includeDelay); }
        public static void SmoothRewind(this Tween t) { if (Ok(t)) t.DoSmoothRewind(); }
        public static void Complete(this Tween t) { if (Ok(t)) t.DoComplete(false); }
        public static void Complete(this Tween t, bool withCallbacks) { if (Ok(t)) t.DoComplete(withCallbacks); }
        public static void Goto(this Tween t, float to, bool andPlay = false) { if (Ok(t)) t.DoGotoPaused(to, andPlay); }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Ok(t)) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null || !t.active ? 0 : includeLoops ? t.FullDuration : t.duration;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (includeLoops) { float full = t.FullDuration; return full > 0 && !float.IsInfinity(full) ? t.elapsed / full : 0; }
            t.Local(out _, out float pos);
            return t.duration > 0 ? pos / t.duration : pos;
        }

        // Waits for a coroutine: yield return tween.WaitForCompletion();
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => t == null ? null : new TweenWait(() => t.active && !t.isComplete);
        /// <summary>
        /// These waits, like WaitForCompletion above, are CustomYieldInstructions that the calling
        /// coroutine polls, whereas DOTween's WaitFor methods return the YieldInstruction of a
        /// coroutine that DOTween starts itself.
        /// </summary>
        public static CustomYieldInstruction WaitForRewind(this Tween t) => t == null ? null : new TweenWait(() => t.active && (!t.playedOnce || t.elapsed > 0));
        public static CustomYieldInstruction WaitForPosition(this Tween t, float position) => t == null ? null : new TweenWait(() => t.active && t.elapsed < position);

        static bool Ok(Tween t) => t != null && t.Controllable;

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly System.Func<bool> waiting;
            public TweenWait(System.Func<bool> waiting) { this.waiting = waiting; }
            public override bool keepWaiting => waiting();
        }
    }
}
