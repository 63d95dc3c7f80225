// Stand-in for UnityEngine's Animator and legacy Animation (Unity is not rebuilt here): nothing is animated;
// an Animator holds its parameters and the state it was told to play, an Animation plays each clip for its
// length of game time (no clip files here: a clip is a one-second placeholder, made on demand by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public class Animator : Behaviour
    {
        struct Param { public int id; public float value; }
        List<Param> parameters = new List<Param>();
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        /// <summary>No controller files here: each state lasts one second.</summary>
        internal const float StateLength = 1f;
        string state = "";
        float stateTime, lastSync = float.NaN, spd = 1f;

        /// <summary>A stable id per name.</summary>
        public static int StringToHash(string name)
        {
            lock (hashes)
            {
                if (!hashes.TryGetValue(name, out var h))
                {
                    h = hashes.Count + 1;
                    hashes[name] = h; names[h] = name;
                }
                return h;
            }
        }

        public float speed { get { Sync(); return spd; } set { Sync(); spd = value; } }

        /// <summary>Advances the current state's time with game time while enabled.</summary>
        void Sync()
        {
            if (float.IsNaN(lastSync)) lastSync = Time.time;
            if (isActiveAndEnabled) stateTime += (Time.time - lastSync) * spd;
            lastSync = Time.time;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>Held until a state machine would consume it (none runs here).</summary>
        public void SetTrigger(int id)
        {
            var p = new Param { id = id, value = 1f };
            int i = parameters.FindIndex(x => x.id == id);
            if (i >= 0) parameters[i] = p; else parameters.Add(p);
        }
        internal bool TriggerSet(string name) => parameters.Any(p => p.id == StringToHash(name) && p.value != 0f);

        /// <summary>Plays the state from normalizedTime (from its start when switching state; negative infinity keeps the time).</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Sync();
            bool same = stateName == state;
            state = stateName ?? "";
            if (!float.IsNegativeInfinity(normalizedTime)) stateTime = normalizedTime * StateLength;
            else if (!same) stateTime = 0f;
        }
        /// <summary>Hash 0 is the current state.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            Play(stateNameHash == 0 ? state : names.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            return new AnimatorStateInfo { stateName = state, normalizedTime = stateTime / StateLength };
        }
    }

    /// <summary>A legacy animation's play state: its time runs with game time (× speed) while it plays; a clip
    /// that runs past its end (or back past 0 at negative speed) stops and rewinds.</summary>
    [Serializable]
    public class AnimationState
    {
        internal Animation owner;
        internal const float ClipLength = 1f;
        bool playing;
        float baseTime, since, spd = 1f;
        internal AnimationState() { }

        public string name { get; internal set; } = "";
        public float length => ClipLength;

        bool Running => playing && owner != null && owner.isActiveAndEnabled;

        internal void Sync()
        {
            if (Running) baseTime += (Time.time - since) * spd;
            since = Time.time;
            if (playing && (spd >= 0 ? baseTime >= length : baseTime <= 0)) { playing = false; baseTime = 0f; }
        }

        internal bool Playing { get { Sync(); return playing; } set { Sync(); playing = value; } }
        public float speed { get { Sync(); return spd; } set { Sync(); spd = value; } }
        public float time { get { Sync(); return baseTime; } set { Sync(); baseTime = value; } }
        public float normalizedTime { get => time / length; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        AnimationState Find(string name) => states.FirstOrDefault(s => s.name == name);
        AnimationState State(string name)
        {
            var s = Find(name);
            if (s == null) states.Add(s = new AnimationState { owner = this, name = name });
            s.owner = this;
            return s;
        }
        /// <summary>The default clip's name (no clips here): the object's name.</summary>
        string DefaultClip => states.Count > 0 ? states[0].name : name;

        public AnimationState this[string name] => State(name);
        public IEnumerator GetEnumerator()
        {
            foreach (var s in states) s.owner = this;
            return states.ToList().GetEnumerator();
        }

        public bool isPlaying => states.Any(s => s.owner == this && s.Playing);
        public bool IsPlaying(string name) { var s = Find(name); return s != null && s.Playing; }

        public bool Play() => Play(DefaultClip);
        /// <summary>Plays from the state's present time (a stopped state was rewound), stopping the others; on an inactive object, nothing.</summary>
        public bool Play(string animation)
        {
            if (!gameObject.activeInHierarchy) return false;
            var s = State(animation);
            foreach (var o in states) if (o != s) StopState(o);
            s.Playing = true;
            return true;
        }

        static void StopState(AnimationState s) { s.Playing = false; s.time = 0f; }
        /// <summary>Stopping rewinds, as in Unity.</summary>
        public void Stop() { foreach (var s in states) StopState(s); }
        public void Stop(string name) { var s = Find(name); if (s != null) StopState(s); }
    }
}
