// Stand-in for the project's Unity scenes (no scene file is written): builds, on demand, what each scene held,
// as ../shared/DESIGN.md's scene rule says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using PelmeLix;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Scenes
    {
        public const string Launcher = "SceneManager";
        public static PelmeLix.SimulationType Mode = PelmeLix.SimulationType.NonGuided;
        /// <summary>What the scene's inspector held that no code sets (NAME=VALUE, see SetValue), given to the next simulation scene built.</summary>
        public static string[] Values = new string[0];

        static readonly Type[] projectTypes = typeof(MasterScript).Assembly.GetTypes();

        public static Type ProjectType(string name) => projectTypes.First(t => t.Name == name);

        /// <summary>The simulation class a scene is named by, or null.</summary>
        public static Type SimulationType(string scene) =>
            projectTypes.FirstOrDefault(t => t.Name == scene && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);

        /// <summary>
        /// The launcher's settings that its scene held (AssetBundleTrial's fields by name), from Launcher.json beside
        /// this file; an environment variable of a setting's name overrides it.
        /// </summary>
        public static readonly Dictionary<string, string> LauncherSettings = ReadLauncherSettings();
        /// <summary>MasterScript.isVoiceOverNeeded in a simulation's scene, with a blank clip for each tab.</summary>
        public static bool VoiceOvers;

        static Dictionary<string, string> ReadLauncherSettings()
        {
            var file = Path.Combine(Paths.Source, "..", "stubs", "Player", "Launcher.json");
            var settings = JsonNode.Parse(File.ReadAllText(file)).AsObject().ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
            foreach (var key in settings.Keys.ToList())
                settings[key] = Environment.GetEnvironmentVariable(key) ?? settings[key];
            return settings;
        }

        public static void Install()
        {
            Engine.SceneBuilder = Build;
            // The address a relative URL is taken from: the asset-bundle server's folder of this version
            Application.absoluteURL = LauncherSettings["assetBundleBaseURL"] + "/" + AssetBundles.Utility.GetPlatformName() + "/v" + LauncherSettings["assetBundleVersion"] + "/";
        }

        /// <summary>Loads a scene by name, as the player's first scene or SceneManager.LoadScene.</summary>
        public static bool Load(string name) => Engine.LoadScene(name);

        static bool Build(string name)
        {
            SceneFill.SceneSingletons.Clear();
            if (name == Launcher) return BuildLauncher();
            var sim = SimulationType(name);
            if (sim == null) return false;
            BuildSimulation(sim);
            return true;
        }

        static GameObject SceneObject(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name) { isSceneObject = true };
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static Camera MainCamera()
        {
            var go = SceneObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 1, -10);
            var cam = go.AddComponent<Camera>();
            SceneFill.SceneSingletons.Add(cam);
            go.AddComponent<AudioListener>();
            return cam;
        }

        static bool BuildLauncher()
        {
            MainCamera();
            var canvas = SceneObject("Canvas");
            canvas.AddComponent<Canvas>();
            var trial = SceneFill.AddFilled(SceneObject("AssetBundleTrial"), ProjectType("AssetBundleTrial"));
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var kv in LauncherSettings)
            {
                var f = trial.GetType().GetField(kv.Key, flags);
                f.SetValue(trial, System.Convert.ChangeType(kv.Value, f.FieldType, CultureInfo.InvariantCulture));
            }
            // Hidden until the launcher shows them
            foreach (var name in new[] { "go_loadingScreen", "go_retry", "go_update" })
                ((GameObject)trial.GetType().GetField(name, flags).GetValue(trial)).SetActive(false);
            return true;
        }

        static void BuildSimulation(Type sim)
        {
            var cam = MainCamera();
            SceneFill.AddFilled(cam.gameObject, typeof(CameraManager));

            // The platform's canvas: the UI canvas and the world-space UI beside it, with the templates that the
            // UI modes clone (inactive, as in the scene) in the order the modes index them.
            var root = SceneObject("PelmeLix-Canvas");
            var ui = SceneObject("UICanvas", root.transform);
            ui.AddComponent<Canvas>();
            var panel = SceneObject("Panel", SceneObject("Footer", ui.transform).transform);
            SceneObject("SeekBar", panel.transform, false);
            var tab = SceneObject("Tab", panel.transform, false);
            SceneObject("Slider", SceneObject("Sliders", tab.transform, false).transform, false);
            var toggles = SceneObject("Toggles", tab.transform, false);
            SceneObject("Toggle", toggles.transform, false);
            SceneObject("ToggleGroup", toggles.transform);
            SceneObject("Button1", ui.transform.Find("Footer/Buttons Scroll View/Viewport/ButtonsHolder"), false);
            var wsTab = SceneObject("Tab", SceneObject("WorldSpaceUI", root.transform).transform, false);
            foreach (var holder in new[] { "Buttons/Button", "TemperatureBubbles/TemperatureBubble", "FloatingWindows/FloatingWindow", "MessageBoxes/MessageBox" })
                wsTab.transform.Find(holder).gameObject.SetActive(false);

            var master = SceneObject("MasterScript");
            var input = master.AddComponent<InputManager>();
            SceneFill.SceneSingletons.Add(input);
            var ms = master.AddComponent<MasterScript>();
            SceneFill.SceneSingletons.Add(ms);
            SceneFill.Fill(ms, 1);
            ms.simulationType = Mode;
            ms.tr_uiCanvas = ui.transform;
            ms.isVoiceOverNeeded = VoiceOvers;
            if (VoiceOvers) VoiceOverClips();

            // The simulation's component is the scene's own too: a field of its type (a helper's back-reference) points at it.
            var simulation = SceneObject(sim.Name).AddComponent(sim);
            SceneFill.SceneSingletons.Add(simulation);
            SceneFill.Fill(simulation, 1);
            foreach (var v in Values) SetValue(simulation, v);
        }

        /// <summary>A scene-held value, NAME=VALUE. NAME is a serialized field of the simulation, or FIELD[i], an element of its
        /// array or list, and VALUE a number, a layer mask's bits, true/false, an enum's name, text, x,y[,z] for a vector,
        /// r,g,b[,a] for a colour (0-255 for a Color32), or @PATH for the scene object of that path; or FIELD.SUB, FIELD[i].SUB,
        /// FIELD[i].SUB[j]…, a field (or an element) of the struct or class a field (or an element) holds; or ….Length=N, the
        /// array or list that many elements long; or NAME is OBJECT[/CHILD…].position|localPosition|localScale|eulerAngles, OBJECT
        /// the object a field (or an element, at any depth) points at, or else the scene object of that name, and CHILD a child's
        /// name or index; or OBJECT[/CHILD…].collider=x,y,z, a box collider of that size on it; or
        /// OBJECT[/CHILD…].name|layer|active|childCount|parent, its name, layer (by name), active state, number of children or
        /// holder (the scene object of that name); or OBJECT[/CHILD…].FIELD, a serialized field of a component on it.</summary>
        public static void SetValue(Component sim, string assignment)
        {
            int eq = assignment.IndexOf('=');
            string name = assignment.Substring(0, eq), value = assignment.Substring(eq + 1);
            if (SetMember(sim, name, value)) return;
            int cut = name.Contains('/') ? name.IndexOf('/') : name.LastIndexOf('.');
            if (cut < 0) throw new ArgumentException("no field " + name + " on " + sim.GetType().Name);
            SetOnObject(GameObject.Find(name.Substring(0, cut)), name.Substring(cut + 1), value);
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>FIELD[i][.REST|/REST] on the simulation or a value it holds (a struct is boxed, set and put back); false
        /// where FIELD is none of its fields.</summary>
        static bool SetMember(object holder, string path, string value)
        {
            var m = Regex.Match(path, @"^(\w+)(?:\[(\d+)\])?(?:[./](.+))?$");
            FieldInfo field = null;
            for (var t = holder.GetType(); m.Success && field == null && t != null; t = t.BaseType) field = t.GetField(m.Groups[1].Value, Any | BindingFlags.DeclaredOnly);
            if (field == null) return false;
            var list = field.GetValue(holder) as System.Collections.IList;
            int i = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1;
            object v = i < 0 ? field.GetValue(holder) : list[i];
            string rest = m.Groups[3].Value;
            if (rest == "Length" && i < 0 && list != null) { Resize(holder, field, int.Parse(value)); return true; }
            if (rest == "") v = Parse(value, i < 0 ? field.FieldType : field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0]);
            else if (v is UnityEngine.Object o) SetOnObject(o, rest, value);
            else if (!SetMember(v, rest, value)) throw new ArgumentException("no scene value " + path);
            if (i < 0) field.SetValue(holder, v); else list[i] = v;
            return true;
        }

        /// <summary>[CHILD/…/CHILD.]MEMBER of a scene object (see SetValue).</summary>
        static void SetOnObject(UnityEngine.Object target, string name, string value)
        {
            var tr = target as Transform ?? (target as GameObject)?.transform ?? ((Component)target).transform;
            int dot = name.LastIndexOf('.');
            if (dot >= 0) foreach (var child in name.Substring(0, dot).Split('/')) tr = int.TryParse(child, out int i) ? tr.GetChild(i) : tr.Find(child);
            switch (name.Substring(dot + 1))
            {
                case "name": tr.name = value; return;
                case "layer": tr.gameObject.layer = LayerMask.NameToLayer(value); return;
                case "active": tr.gameObject.SetActive(value == "true"); return;
                case "childCount": if (int.Parse(value) > 0) tr.GetChild(int.Parse(value) - 1); tr.sceneChildren = false; return;
                case "parent": tr.SetParent((Transform)Parse("@" + value, typeof(Transform)), false); return;
            }
            // OBJECT.FIELD: a serialized field (or a value the inspector shows) of a component on that object
            var placements = new[] { "position", "localPosition", "localScale", "eulerAngles", "collider" };
            var owner = placements.Contains(name.Substring(dot + 1)) ? null : tr.GetComponents<Component>().FirstOrDefault(c => !(c is Transform) && (c.GetType().GetField(name.Substring(dot + 1), Any) != null || c.GetType().GetProperty(name.Substring(dot + 1))?.CanWrite == true));
            if (owner != null)
            {
                var f = owner.GetType().GetField(name.Substring(dot + 1), Any);
                if (f != null) f.SetValue(owner, Parse(value, f.FieldType));
                else { var p = owner.GetType().GetProperty(name.Substring(dot + 1)); p.SetValue(owner, Parse(value, p.PropertyType)); }   // e.g. a line renderer's positionCount
                return;
            }
            var v = (Vector3)Parse(value, typeof(Vector3));
            switch (name.Substring(dot + 1))
            {
                case "position": tr.position = v; break;
                case "localPosition": tr.localPosition = v; break;
                case "localScale": tr.localScale = v; break;
                case "eulerAngles": tr.eulerAngles = v; break;
                case "collider": tr.gameObject.AddComponent<BoxCollider>().size = v; break;
                default: throw new ArgumentException("no scene value " + name);
            }
        }

        /// <summary>FIELD.Length=N: the scene held N elements of the array or list that the scene rule filled with 12.</summary>
        public static void Resize(object sim, System.Reflection.FieldInfo field, int n)
        {
            var list = (System.Collections.IList)field.GetValue(sim);
            if (field.FieldType.IsArray)
            {
                var a = Array.CreateInstance(field.FieldType.GetElementType(), n);
                Array.Copy((Array)list, a, Math.Min(n, list.Count));
                field.SetValue(sim, a);
            }
            else while (list.Count > n) list.RemoveAt(list.Count - 1);
        }

        static object Parse(string s, Type t)
        {
            if (s.StartsWith("@"))
            {
                var go = Engine.AllGameObjects().FirstOrDefault(g => g.name == s.Substring(1)) ?? GameObject.Find(s.Substring(1));
                return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.GetComponent(t);
            }
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return s == "true" || s == "1";
            if (t == typeof(string)) return s;
            var n = s.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (t == typeof(Color32)) return new Color32((byte)n[0], (byte)n[1], (byte)n[2], (byte)(n.Length > 3 ? n[3] : 255));
            if (t == typeof(LayerMask)) return (LayerMask)(int)n[0];
            return System.Convert.ChangeType(n[0], t, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The simulation's voice-overs as its scene held them: on the object named by its code, SimulationDetails
        /// with an AudioList of blank clips (three seconds long), an introduction for each tab, in each language.
        /// </summary>
        static void VoiceOverClips()
        {
            var details = (SimulationDetails)SceneFill.AddFilled(SceneObject(DataManager.currentExperiment), typeof(SimulationDetails));
            var clips = Enumerable.Range(1, SceneFill.ArrayLength)
                .Select(tab => new AudioClip { name = "tab" + tab + "_introduction", length = 3f }).ToList();
            var list = details.audioList;
            list.englishAudioClips = clips; list.hindiAudioClips = clips; list.kannadaAudioClips = clips;
            list.malyalamAudioClips = clips; list.tamilAudioClips = clips;
        }
    }
}
