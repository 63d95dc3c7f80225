// Stand-in for the Unity player loop (Unity is not rebuilt here): a deterministic frame loop with a fixed
// Time.deltaTime, the lifecycle calls found by name, coroutines, Invoke, destroys and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<string> logs = new List<string>();

        /// <summary>Builds a scene by name; set by the player (the project's scene recipes).</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>Called each frame before FixedUpdate: the player's simulated input.</summary>
        public static Action BeforeFrame;
        /// <summary>Called once per frame after Update (DOTween's tweens).</summary>
        public static Action<float> TweenTick = DG.Tweening.TweenRunner.Tick;
        /// <summary>Called each fixed step (Rigidbody integration).</summary>
        public static Action<float> PhysicsTick = PhysicsStep.Tick;
        /// <summary>Every log line and exception, as printed.</summary>
        public static Action<string> LogSink = Console.WriteLine;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool Filling;
        internal static bool Loading;
        public static string ActiveScene { get; internal set; } = "";
        static int deferDepth;

        public static IReadOnlyList<string> Logs => logs;
        internal static void Log(string line) { logs.Add(line); LogSink?.Invoke(line); }
        internal static void Report(Exception e, string where)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Exceptions.Add(e);
            Log("Exception in " + where + ": " + e);
        }

        internal static void Register(GameObject go) => gameObjects.Add(go);
        public static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed).ToList();
        public static IEnumerable<GameObject> RootObjects() => AllGameObjects().Where(g => g.transform.parentTransform == null);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject) == type) return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        public static GameObject FindGameObject(string path)
        {
            if (path == null) return null;
            var parts = path.TrimStart('/').Split('/');
            foreach (var g in AllGameObjects().Where(g => g.activeInHierarchy && g.name == parts[parts.Length - 1]))
            {
                var t = g.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentTransform; ok = t != null && t.name == parts[i]; }
                if (ok && (!path.StartsWith("/") || t.parentTransform == null)) return g;
            }
            return null;
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy && deferDepth == 0) Lifecycle.Activate(mb);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (deferDepth > 0) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (t.gameObject != go && !t.gameObject.activeSelfFlag) continue;
                foreach (var c in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Lifecycle.Activate(c);
                    else
                    {
                        if (c.enabled && c.onEnableCalled) { c.onEnableCalled = false; Lifecycle.Call(c, "OnDisable"); }
                        StopCoroutines(c, _ => true);
                    }
                }
            }
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
        }

        /// <summary>Runs the Awake/OnEnable of every component made inside <paramref name="build"/> after it returns, as a scene load does.</summary>
        public static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            var all = AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => !m.awoken).ToList();
            // This stub runs every Awake first and only then the OnEnable calls. In a Unity scene
            // load, each script gets Awake immediately followed by its OnEnable, before the next
            // script's Awake.
            foreach (var mb in all) if (!mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Lifecycle.Call(mb, "Awake"); }
            foreach (var mb in SceneFill.DependenciesFirst(all)) if (mb.gameObject != null && mb.gameObject.activeInHierarchy) Lifecycle.Activate(mb);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    if (Lifecycle.Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }

        // ---- frame ----
        static float fixedTime;
        public static void Step()
        {
            Time.Advance(FrameTime);
            try { BeforeFrame?.Invoke(); } catch (Exception e) { Report(e, "input"); }
            Input.BeginFrame();
            RunStarts();
            // As Unity's fixed loop: a FixedUpdate and a physics step for each fixedDeltaTime of game time.
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-6f; fixedTime -= Time.fixedDeltaTime)
            {
                ForEachBehaviour("FixedUpdate");
                try { PhysicsTick?.Invoke(Time.fixedDeltaTime); } catch (Exception e) { Report(e, "physics"); }
            }
            RunStarts();
            ForEachBehaviour("Update");
            StepCoroutines(false);
            StepInvokes();
            try { TweenTick?.Invoke(Time.deltaTime); } catch (Exception e) { Report(e, "DOTween"); }
            ForEachBehaviour("LateUpdate");
            StepCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            while (afterFrame.Count > 0)
            {
                var a = afterFrame[0]; afterFrame.RemoveAt(0);
                try { a(); } catch (Exception e) { Report(e, "scene load"); }
            }
        }

        static readonly List<Action> afterFrame = new List<Action>();
        /// <summary>Runs an action at the end of the current frame (a scene load, as Unity loads in the next frame).</summary>
        public static void AfterFrame(Action a) => afterFrame.Add(a);

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }

        static void ForEachBehaviour(string method)
        {
            foreach (var mb in AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Lifecycle.Call(mb, method);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { Owner = owner, Root = routine, MethodName = method };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) { co.Done = true; coroutines.Remove(co); }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.Waiting)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.WaitUntilTime - 1e-5f;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cyi: return !cyi.keepWaiting;
                default: return !endOfFrame;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.Done) continue;
                if (co.Owner == null || co.Owner.destroyed) { co.Done = true; coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.Waiting = null;
            while (co.Stack.Count > 0)
            {
                var top = co.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e, "coroutine " + (co.MethodName ?? top.GetType().Name)); co.Stack.Clear(); break; }
                if (co.Done) return;
                if (!more) { co.Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.Stack.Push(nested); continue; }
                co.Waiting = y;
                if (y is WaitForSeconds w) co.WaitUntilTime = Time.time + w.seconds;
                if (Ready(co, false) && (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction)) continue;
                return;
            }
            co.Done = true;
            coroutines.Remove(co);
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat) => invokes.Add((mb, method, Time.time + delay, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == mb && (method == null || i.method == method));

        static void StepInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || Time.time < inv.at - 1e-5f) continue;
                invokes.Remove(inv);
                if (inv.mb == null || inv.mb.destroyed) continue;
                if (inv.repeat > 0) invokes.Add((inv.mb, inv.method, inv.at + inv.repeat, inv.repeat));
                // Unity's Invoke can only call a method with no parameters. Through CallByName,
                // this stub also calls a method with one parameter and passes null for it.
                if (inv.mb.gameObject.activeInHierarchy || inv.repeat <= 0) Lifecycle.CallByName(inv.mb, inv.method, null);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            foreach (var d in destroys.ToList())
                if (Time.time >= d.at - 1e-5f) { destroys.Remove(d); if (Object.IsAlive(d.obj)) DestroyNow(d.obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform handed to DestroyNow takes its whole GameObject with it. Unity refuses
            // to destroy a Transform component and logs an error.
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList()) DestroyGameObject(t.gameObject);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnableCalled && mb.enabled) { mb.onEnableCalled = false; Lifecycle.Call(mb, "OnDisable"); }
                if (mb.awoken) Lifecycle.Call(mb, "OnDestroy");
                StopCoroutines(mb, _ => true);
                CancelInvoke(mb, null);
            }
            c.destroyed = true;
        }

        // ---- scenes ----
        /// <summary>Unloads the current scene (all but DontDestroyOnLoad objects) and builds <paramref name="name"/>.</summary>
        public static bool LoadScene(string name)
        {
            if (SceneBuilder == null) throw new InvalidOperationException("no scene builder");
            foreach (var g in RootObjects().Where(g => !g.dontDestroyOnLoad).ToList()) DestroyNow(g);
            // Pending timed destroys are dropped on every scene load, including those aimed at
            // DontDestroyOnLoad objects. Unity would still destroy those objects when their delay
            // ran out.
            destroys.Clear();
            invokes.RemoveAll(i => i.mb == null || i.mb.destroyed);
            ActiveScene = name;
            Time.SceneLoaded();
            bool ok = false;
            Loading = true;
            try { Deferred(() => ok = SceneBuilder(name)); }
            finally { Loading = false; }
            SceneManagement.SceneManager.RaiseLoaded(name);
            return ok;
        }

        /// <summary>Forgets every object, coroutine and log: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var g in RootObjects().ToList()) DestroyNow(g);
            gameObjects.Clear(); coroutines.Clear(); afterFrame.Clear(); invokes.Clear(); destroys.Clear(); pendingStart.Clear();
            logs.Clear(); Exceptions.Clear();
            Time.Reset(); Input.Reset(); DG.Tweening.TweenRunner.Reset();
            ActiveScene = "";
        }
    }

    /// <summary>Finds and calls lifecycle methods by name, private ones too, as Unity does.</summary>
    public static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int args = -1)
        {
            if (cache.TryGetValue((type, name + "/" + args), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && (args < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == args))
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            cache[(type, name + "/" + args)] = m;
            return m;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(m.IsStatic ? null : mb, null); }
            catch (Exception e) { Engine.Report(e, mb.GetType().Name + "." + name); return null; }
        }

        public static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            try { return m.Invoke(m.IsStatic ? null : mb, ps.Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { Engine.Report(e, mb.GetType().Name + "." + name); return null; }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnableCalled) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
            if (mb.enabled) Engine.QueueStart(mb);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) Activate(mb);
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
        }
    }
}
