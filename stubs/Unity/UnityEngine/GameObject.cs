// Stand-in for UnityEngine.GameObject (Unity is not rebuilt here): components, tags, active state and the
// scene rule (a scene object's GetComponent adds what is missing), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isSceneObject;
        internal bool dontDestroyOnLoad;
        internal bool madeParent;
        /// <summary>How many made parents stand below this one (a made parent gets its own, up to the 3 levels the first commit reads).</summary>
        internal int madeDepth;
        Transform tr;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives objects not made for UI a
            // plain Transform.
            tr = new RectTransform();
            tr.attachedGameObject = this;
            this.components.Add(tr);
            Engine.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parentTransform == null || tr.parentTransform.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        /// <summary>
        /// Gives the active scene, where Unity gives the scene the object belongs to, which can
        /// differ when several scenes are loaded.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActiveChanged(this, now);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            if (type.IsAbstract) type = SceneFill.Concrete(type) ?? type;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && typeof(Component).IsAssignableFrom(r) && GetComponentNoAdd(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.attachedGameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal Component GetComponentNoAdd(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        internal Component GetOrAdd(Type type)
        {
            var c = GetComponentNoAdd(type);
            // The scene holds one of its own project components (MasterScript, InputManager, the simulation): a scene
            // object asked for one is that one's object, and gets no second.
            if (c == null && isSceneObject) c = SceneFill.SceneSingletons.FirstOrDefault(s => Object.IsAlive(s) && type.IsInstanceOfType(s) && s is MonoBehaviour && s.GetType().Assembly != typeof(GameObject).Assembly);
            if (c == null && isSceneObject && SceneFill.CanAdd(type)) c = SceneFill.AddFilled(this, type);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// On a scene object, a missing component comes from SceneFill (an existing singleton or a
        /// newly added one), where Unity returns null.
        /// </summary>
        public Component GetComponent(Type type) => GetOrAdd(type);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = (T)(object)GetComponentNoAdd(typeof(T)); return component != null; }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type)
        {
            // A scene object asked for the components of a concrete type it does not hold yet: the scene held
            // them, as many as a serialized array (12 covers every literal index in the first commit).
            if (isSceneObject && !type.IsAbstract && GetComponentNoAdd(type) == null && SceneFill.CanAdd(type))
                for (int i = 0; i < SceneFill.ArrayLength; i++) SceneFill.AddFilled(this, type);
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }
        IEnumerable<T> Held<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var t in tr.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponentNoAdd(type);
                    if (c != null) return c;
                }
            // Falls back to GetOrAdd, so a scene object may get the component added to itself,
            // where Unity returns null when none is found.
            return GetOrAdd(type);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            tr.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
              .SelectMany(t => t.gameObject.Held<T>()).ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = tr; t != null; t = t.parentTransform)
            {
                var c = t.gameObject.GetComponentNoAdd(type);
                if (c != null) return c;
            }
            return GetOrAdd(type);
        }
        /// <summary>
        /// includeInactive is ignored, so inactive parents are always searched, where Unity skips
        /// them unless it is true.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = tr; t != null; t = t.parentTransform) list.AddRange(t.gameObject.Held<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        /// <summary>
        /// options is ignored, so no error arises when nothing receives the message, where Unity
        /// logs one under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) Lifecycle.CallByName(mb, methodName, value);
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var t in tr.SelfAndDescendants().ToArray()) t.gameObject.SendMessage(methodName, parameter, options);
        }

        public static GameObject Find(string name)
        {
            // A path that matches nothing makes new objects along it, where Unity returns null.
            var found = Engine.FindGameObject(name);
            if (found != null) return found;
            var parts = name.TrimStart('/').Split('/');
            // A missing object is made below the deepest scene object of its path that there is.
            for (int n = parts.Length - 1; n >= 1; n--)
            {
                var above = Engine.FindGameObject((name.StartsWith("/") ? "/" : "") + string.Join("/", parts.Take(n)));
                if (above != null && above.isSceneObject) return above.transform.Find(string.Join("/", parts.Skip(n))).gameObject;
            }
            var root = new GameObject(parts[0]) { isSceneObject = true };
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }
    }
}
