// Stand-in for what Unity's scenes and prefabs would have deserialized (Unity is not rebuilt here, and no
// scene file is written): fills a component's serialized fields with scene objects, and clones hierarchies
// for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    public static class SceneFill
    {
        public const int ArrayLength = 12;
        /// <summary>
        /// Nested serializable values and the components they reach are filled only three levels
        /// deep here; Unity's serializer goes ten levels deep.
        /// </summary>
        const int MaxDepth = 3;
        static readonly Assembly standIn = typeof(Object).Assembly;
        /// <summary>Objects that the scene's recipe holds (MasterScript, InputManager, the main camera): a field of their type points at them.</summary>
        public static readonly List<Component> SceneSingletons = new List<Component>();
        /// <summary>Abstract stand-in types and the concrete one a scene would hold.</summary>
        public static readonly Dictionary<Type, Type> Concretes = new Dictionary<Type, Type>
        {
            [typeof(Renderer)] = typeof(MeshRenderer),
            [typeof(Collider)] = typeof(BoxCollider),
            [typeof(UI.Graphic)] = typeof(UI.Image),
            [typeof(UI.MaskableGraphic)] = typeof(UI.Image),
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
            [typeof(TMPro.TMP_Asset)] = typeof(TMPro.TMP_FontAsset),
            [typeof(UI.LayoutGroup)] = typeof(UI.HorizontalLayoutGroup),
            [typeof(UI.HorizontalOrVerticalLayoutGroup)] = typeof(UI.HorizontalLayoutGroup),
            [typeof(EventSystems.BaseRaycaster)] = typeof(UI.GraphicRaycaster),
            [typeof(EventSystems.BaseInputModule)] = typeof(EventSystems.StandaloneInputModule),
            [typeof(EventSystems.PointerInputModule)] = typeof(EventSystems.StandaloneInputModule),
            [typeof(UI.BaseMeshEffect)] = typeof(UI.Shadow),
        };

        public static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            if (Concretes.TryGetValue(type, out var c)) return c;
            c = type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && type.IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
            Concretes[type] = c;
            return c;
        }

        public static bool CanAdd(Type type) => typeof(Component).IsAssignableFrom(type) && !type.IsInterface && Concrete(type) != null;

        internal static Component AddFilled(GameObject go, Type type) => AddFilled(go, type, 1);
        static Component AddFilled(GameObject go, Type type, int depth)
        {
            Component c = null;
            Engine.Deferred(() =>
            {
                c = go.AddComponent(type);
                if (filling.Count > 0) { if (!made.TryGetValue(filling.Peek(), out var list)) made[filling.Peek()] = list = new List<Component>(); list.Add(c); }
                Fill(c, depth);
            });
            return c;
        }

        // The components that filling a component's fields made: loaded with it, they start before it, as the
        // objects a scene's component points at are set up by the time it starts.
        static readonly Dictionary<Component, List<Component>> made = new Dictionary<Component, List<Component>>();
        static readonly Stack<Component> filling = new Stack<Component>();

        internal static List<MonoBehaviour> DependenciesFirst(List<MonoBehaviour> all)
        {
            var order = new List<MonoBehaviour>();
            var seen = new HashSet<MonoBehaviour>();
            var inAll = new HashSet<MonoBehaviour>(all);
            void Visit(MonoBehaviour m)
            {
                if (!seen.Add(m)) return;
                if (made.TryGetValue(m, out var deps))
                    foreach (var d in deps) if (d is MonoBehaviour dm && inAll.Contains(dm)) Visit(dm);
                order.Add(m);
            }
            foreach (var m in all) Visit(m);
            made.Clear();
            return order;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t.Assembly != standIn && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        /// <summary>Gives each serialized field of <paramref name="target"/> what a scene would have held.</summary>
        public static void Fill(object target, int depth) => Fill(target, depth, null);

        /// <summary>As Fill; <paramref name="path"/> names an element of a scene-held array or list, which its strings and objects are named after.</summary>
        static void Fill(object target, int depth, string path)
        {
            Engine.Filling = true;
            if (target is Component holder) filling.Push(holder);
            try
            {
                foreach (var f in Fields(target.GetType()))
                {
                    var cur = f.GetValue(target);
                    if (f.IsDefined(typeof(HideInInspector), true))
                    {
                        // still serialized, as saved from code: a string, array or List is never null after loading
                        if (cur == null) f.SetValue(target, Empty(f.FieldType));
                        continue;
                    }
                    var ft = f.FieldType;
                    if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && IsSerializableType(ft) && depth < MaxDepth)
                    {
                        Fill(cur, depth + 1);
                        f.SetValue(target, cur);
                        continue;
                    }
                    if (cur is Array held && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        // an array the code only sizes: the scene's own array (its size too) replaced it when loaded
                        if (held.Cast<object>().All(e => e == null)) f.SetValue(target, held = Array.CreateInstance(ft.GetElementType(), Math.Max(held.Length, ArrayLength)));
                        for (int i = 0; i < held.Length; i++)
                            if (held.GetValue(i) == null) held.SetValue(Make(ft.GetElementType(), f.Name + "[" + i + "]", depth), i);
                        continue;
                    }
                    if (cur != null && !(cur is Object o && !Object.IsAlive(o))) continue;
                    var v = Make(ft, path != null ? path + "." + f.Name : f.Name, depth);
                    if (v != null) f.SetValue(target, v);
                }
            }
            finally { Engine.Filling = false; if (target is Component) filling.Pop(); }
        }

        static bool IsSerializableType(Type t) => t.Assembly != standIn && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum && t != typeof(string);

        static object Empty(Type ft) =>
            ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
            : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft) : null;

        static object Make(Type ft, string name, int depth)
        {
            // A string in an array or list element is named after it, so that the entries stay distinct.
            if (ft == typeof(string)) return name.Contains("[") ? name : "";
            if (ft.IsValueType && IsSerializableType(ft) && depth < MaxDepth)
            {
                var inst = Activator.CreateInstance(ft);
                Fill(inst, depth + 1, name.EndsWith("]") ? name : null);
                return inst;
            }
            if (ft.IsArray)
            {
                var et = ft.GetElementType();
                var arr = Array.CreateInstance(et, ArrayLength);
                for (int i = 0; i < ArrayLength; i++) { var e = Make(et, name + "[" + i + "]", depth); if (e != null) arr.SetValue(e, i); }
                return arr;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = ft.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(ft);
                for (int i = 0; i < ArrayLength; i++) list.Add(Make(et, name + "[" + i + "]", depth) ?? (et.IsValueType ? Activator.CreateInstance(et) : null));
                return list;
            }
            if (ft == typeof(GameObject)) return FieldObject(name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                var single = SceneSingletons.FirstOrDefault(s => Object.IsAlive(s) && ft.IsInstanceOfType(s));
                if (single != null) return single;
                if (ft == typeof(Transform) || ft == typeof(RectTransform)) return FieldObject(name).transform;
                if (!CanAdd(ft) || depth >= MaxDepth) return null;
                return AddFilled(FieldObject(name), ft, depth + 1);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || depth >= MaxDepth) return null;
                var so = ScriptableObject.CreateInstance(ft);
                so.name = name;
                Fill(so, depth + 1);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                var t = Concrete(ft);
                if (t == null) return null;
                var asset = (Object)NewInstance(t);
                asset.name = name;
                return asset;
            }
            if ((ft.IsClass || ft.IsValueType) && IsSerializableType(ft) && depth < MaxDepth)
            {
                var inst = NewInstance(ft);
                Fill(inst, depth + 1, name.EndsWith("]") ? name : null);
                return inst;
            }
            if (ft.IsClass && ft.Assembly == standIn && ft.IsDefined(typeof(SerializableAttribute), false)) return NewInstance(ft);
            return null;
        }

        /// <summary>The object a scene's field points at, with the children its scene had (see Transform.childCount).</summary>
        static GameObject FieldObject(string name)
        {
            var go = new GameObject(name) { isSceneObject = true };
            go.transform.sceneChildren = true;
            return go;
        }

        internal static object NewInstance(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    /// <summary>Instantiate: clones a whole hierarchy with its components' field values, and points references
    /// inside the clone at the clone.</summary>
    public static class Cloner
    {
        static readonly Assembly standIn = typeof(Object).Assembly;
        static readonly HashSet<string> bookkeeping = new HashSet<string> { "attachedGameObject", "destroyed", "instanceId", "parentTransform", "children", "awoken", "started", "startQueued", "onEnableCalled" };

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)SceneFill.NewInstance(original.GetType());
                // Every field, serialized or not, is copied for an Object that is neither a
                // GameObject nor a Component; Unity copies only serialized fields, so a script's
                // private unserialized fields come out differently.
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Engine.Deferred(() =>
            {
                clone = CloneStructure(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map, c.GetType().Assembly == standIn);
                if (parent != null) clone.transform.SetParent(parent, worldSpace);
                if (pos.HasValue) clone.transform.position = pos.Value;
                if (rot.HasValue) clone.transform.rotation = rot.Value;
            });
            return original is Component oc ? (Object)map[oc] : clone;
        }

        static GameObject CloneStructure(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isSceneObject = src.isSceneObject };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr) { dr.sizeDelta = sr.sizeDelta; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)SceneFill.NewInstance(c.GetType());
                nc.attachedGameObject = go;
                go.components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
            }
            foreach (var child in st.children.ToList())
            {
                if (child.destroyed) continue;
                var cc = CloneStructure(child.gameObject, map);
                cc.transform.parentTransform = dt;
                dt.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || bookkeeping.Contains(f.Name)) continue;
                    // Readonly fields pass this test, so a public or [SerializeField] readonly
                    // field takes the original's value; Unity does not serialize readonly fields,
                    // so its clone keeps the value its own initializer gives.
                    bool serialized = !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
                    if (!all && !serialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, all, 0));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, bool standInField, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a when !a.GetType().GetElementType().IsPrimitive:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, standInField, depth), i);
                    return na;
                case Array pa: return pa.Clone();
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, standInField, depth));
                return nl;
            }
            // Serializable class values are copied only six levels deep, and below that the clone
            // shares the original's objects; Unity's serializer goes ten levels deep.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && depth < 6)
            {
                var copy = SceneFill.NewInstance(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral)
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, standInField, depth + 1));
                return copy;
            }
            // Any other reference, such as a Dictionary or an object of a class without
            // [Serializable], is shared by the clone and the original; Unity does not serialize
            // such a field of a script, so its clone keeps what its own initializer gives.
            return v;
        }
    }
}
