// Stand-in for UnityEngine's renderers, materials, shaders, textures and sprites (Unity is not rebuilt here):
// nothing is drawn; renderers and materials hold their values, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        internal Shader(string name) { this.name = name; }
        /// <summary>A stable id per property name, as Unity gives.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                // Ids count up from 1 in the order names are first asked for, so a name's number
                // depends on call order, and as in Unity only the pairing within one run can be
                // relied on.
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
        /// <summary>No shader files here: every name finds the one shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (found)
            {
                // Any name not asked for before makes a new shader, so Find here gives null only
                // for a null name, while Unity's gives null for a shader it cannot find.
                if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader(name);
                return s;
            }
        }
        /// <summary>
        /// The queue comes from the name alone here: 3000 when it contains Transparent in any
        /// letter case, and 2000 otherwise. Unity reads the queue the shader itself declares.
        /// </summary>
        public int renderQueue => name.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0 ? 3000 : 2000;
    }

    public class Material : Object
    {
        enum Kind { Float, Color, Vector, Texture, Offset, Scale }
        struct Prop { public int id; public Kind kind; public Vector4 v; public Texture tex; }

        List<Prop> props = new List<Prop>();
        List<string> keywords = new List<string>();
        int queue = -1;
        static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");

        /// <summary>A blank placeholder, as a scene's missing material.</summary>
        internal Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
            SetColor(colorId, Color.white);
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new List<Prop>(source.props);
            keywords = new List<string>(source.keywords);
            queue = source.queue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get => queue >= 0 ? queue : (shader?.renderQueue ?? 2000); set => queue = value; }

        int Index(int id, Kind kind) => props.FindIndex(p => p.id == id && p.kind == kind);
        void Put(int id, Kind kind, Vector4 v, Texture tex = null)
        {
            var p = new Prop { id = id, kind = kind, v = v, tex = tex };
            int i = Index(id, kind);
            if (i >= 0) props[i] = p; else props.Add(p);
        }
        bool TryGet(int id, Kind kind, out Prop p)
        {
            int i = Index(id, kind);
            p = i >= 0 ? props[i] : default;
            return i >= 0;
        }

        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => Put(id, Kind.Color, new Vector4(value.r, value.g, value.b, value.a));
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => TryGet(id, Kind.Color, out var p) ? new Color(p.v.x, p.v.y, p.v.z, p.v.w) : new Color(0, 0, 0, 0);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => Put(id, Kind.Float, new Vector4(value, 0, 0, 0));
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => TryGet(id, Kind.Float, out var p) ? p.v.x : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => Put(id, Kind.Vector, value);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => TryGet(id, Kind.Vector, out var p) ? p.v : Vector4.zero;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => Put(id, Kind.Texture, Vector4.zero, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => TryGet(id, Kind.Texture, out var p) ? p.tex : null;
        public void SetTextureOffset(string name, Vector2 value) => Put(Shader.PropertyToID(name), Kind.Offset, new Vector4(value.x, value.y, 0, 0));
        public void SetTextureOffset(int id, Vector2 value) => Put(id, Kind.Offset, new Vector4(value.x, value.y, 0, 0));
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int id) => TryGet(id, Kind.Offset, out var p) ? new Vector2(p.v.x, p.v.y) : Vector2.zero;
        void SetTextureScale(int id, Vector2 value) => Put(id, Kind.Scale, new Vector4(value.x, value.y, 0, 0));
        Vector2 GetTextureScale(int id) => TryGet(id, Kind.Scale, out var p) ? new Vector2(p.v.x, p.v.y) : Vector2.one;

        public Texture mainTexture { get => GetTexture(mainTexId); set => SetTexture(mainTexId, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(mainTexId); set => SetTextureScale(mainTexId, value); }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Texture : Object
    {
        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public class Sprite : Object
    {
        /// <summary>A blank placeholder (a scene's missing art): 100 × 100 pixels at 100 pixels per unit.</summary>
        internal Sprite() { }
        public Rect rect { get; } = new Rect(0, 0, 100, 100);
        public float pixelsPerUnit { get; } = 100f;
    }

    public abstract class Renderer : Component
    {
        Material[] mats;
        int[] ownedBy = new int[0];
        bool enabledFlag = true;

        public bool enabled { get => enabledFlag; set => enabledFlag = value; }

        Material[] Shared
        {
            get
            {
                // A scene's renderer holds a material for each of its mesh's parts: as many as a scene array holds.
                if (mats == null) SetShared(Enumerable.Range(0, gameObject != null && gameObject.isSceneObject ? StandIn.SceneFill.ArrayLength : 1).Select(_ => new Material { name = "Default-Material" }).ToArray());
                if (ownedBy.Length != mats.Length) Array.Resize(ref ownedBy, mats.Length);
                return mats;
            }
        }
        void SetShared(Material[] m) { mats = m; ownedBy = new int[m.Length]; }

        public Material sharedMaterial
        {
            get => Shared.Length > 0 ? Shared[0] : null;
            set
            {
                if (Shared.Length == 0) SetShared(new Material[1]);
                mats[0] = value;
                ownedBy[0] = 0;
            }
        }
        public Material[] sharedMaterials { get => (Material[])Shared.Clone(); set => SetShared((Material[])(value ?? new Material[0]).Clone()); }

        /// <summary>As Unity: a read of material(s) makes this renderer's own copy of each shared material it does not
        /// own yet (owner kept by instance id, so that a clone made by Instantiate copies again).</summary>
        void Instance()
        {
            var m = Shared;
            for (int i = 0; i < m.Length; i++)
                if (ownedBy[i] != GetInstanceID() && m[i] != null)
                {
                    m[i] = new Material(m[i]) { name = m[i].name.EndsWith(" (Instance)") ? m[i].name : m[i].name + " (Instance)" };
                    ownedBy[i] = GetInstanceID();
                }
        }
        public Material material
        {
            get { Instance(); return mats.Length > 0 ? mats[0] : null; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }

        /// <summary>World bounds: a unit cube through the transform's position and scale (no meshes here).</summary>
        public Bounds bounds
        {
            get
            {
                var t = transform;
                var s = t.lossyScale;
                return new Bounds(t.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly List<float> weights = new List<float>();
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) throw new IndexOutOfRangeException("blend shape index " + index);
            while (weights.Count <= index) weights.Add(0f);
            weights[index] = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount
        {
            get => points.Length;
            set { var p = new Vector3[Math.Max(0, value)]; Array.Copy(points, p, Math.Min(points.Length, p.Length)); points = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < points.Length ? points[index] : Vector3.zero;
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, points.Length); Array.Copy(points, positions, n); return n; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Gradient colorGradient { get; set; } = new Gradient();
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        /// <summary>
        /// Clear does nothing here, since this stub keeps no trail points, while Unity's Clear
        /// removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
