// Stand-in for DOTween's DOTween class (Unity is not rebuilt here): the defaults, sequences and the
// operations on every tween; and TweenRunner, which the engine's frame loop ticks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // The project's DOTween settings (its DOTweenSettings asset is not in the first commit): its code makes
        // its tweens in Start and plays them later with Restart or Play, and rewinds them after they complete,
        // so tweens are made paused and are not killed when they complete.
        internal const AutoPlay ProjectAutoPlay = AutoPlay.None;
        internal const bool ProjectAutoKill = false;

        public static AutoPlay defaultAutoPlay = ProjectAutoPlay;
        public static bool defaultAutoKill = ProjectAutoKill;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static float timeScale = 1f;

        public static Sequence Sequence() => new Sequence();

        public static int KillAll(bool complete = false) => ForEach(null, t => { if (complete) t.DoComplete(false); t.DoKill(); });
        public static int PauseAll() => ForEach(null, t => t.isPlaying = false);
        public static int RestartAll(bool includeDelay = true) => ForEach(null, t => t.DoRestart(includeDelay, -1));
        public static int RewindAll(bool includeDelay = true) => ForEach(null, t => t.DoRewind(includeDelay));
        public static int Kill(object targetOrId, bool complete = false) => ForEach(targetOrId, t => { if (complete) t.DoComplete(false); t.DoKill(); });

        /// <summary>Runs <paramref name="op"/> on every active tween (of that target or id), the latest first, as DOTween does.</summary>
        static int ForEach(object targetOrId, Action<Tween> op)
        {
            var all = TweenRunner.Active.ToArray();
            int n = 0;
            for (int i = all.Length - 1; i >= 0; i--)
            {
                var t = all[i];
                if (!t.active || (targetOrId != null && !Equals(t.target, targetOrId) && !Equals(t.id, targetOrId))) continue;
                op(t);
                n++;
            }
            return n;
        }
    }

    /// <summary>The stand-in's tween manager: every live tween, ticked once a frame by the engine.</summary>
    public static class TweenRunner
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        internal static void Add(Tween t) => Active.Add(t);
        internal static void Remove(Tween t) => Active.Remove(t);

        /// <summary>Advances every playing tween by <paramref name="dt"/> (unscaled time for SetUpdate(true)); kills those whose target was destroyed.</summary>
        public static void Tick(float dt)
        {
            if (Active.Count == 0) return;
            foreach (var t in Active.ToArray())
            {
                if (!t.active) continue;
                if (!t.TargetAlive()) { t.DoKill(); continue; }
                if (t.isPlaying) t.Update((t.isIndependentUpdate ? Time.unscaledDeltaTime : dt) * DOTween.timeScale);
            }
        }

        /// <summary>Kills every tween without callbacks and restores the defaults: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var t in Active.ToArray()) { t.active = false; t.isPlaying = false; (t as Sequence)?.KillChildren(true); }
            Active.Clear();
            DOTween.defaultAutoPlay = DOTween.ProjectAutoPlay;
            DOTween.defaultAutoKill = DOTween.ProjectAutoKill;
            DOTween.defaultEaseType = Ease.OutQuad;
            DOTween.defaultLoopType = LoopType.Restart;
            DOTween.timeScale = 1f;
        }
    }
}
