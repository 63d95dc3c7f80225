// The player's commands: each acts on the scene through the stand-in, as a touch, a scene's button or the
// Unity player would. Tests call the same methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using PelmeLix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public static class Driver
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A fresh player in <paramref name="scene"/> (the launcher when null), with the scene-held <paramref name="values"/> (NAME=VALUE), run past its first frames.</summary>
        public static bool Start(string scene, SimulationType mode = PelmeLix.SimulationType.NonGuided, params string[] values)
        {
            Engine.Reset();
            Scenes.Install();
            Scenes.Mode = mode;
            Scenes.Values = values;
            Application.ResetQuit();
            bool ok = Scenes.Load(scene ?? Scenes.Launcher);
            if (ok) Wait(1f);
            return ok;
        }

        public static void Wait(float seconds) => Engine.Run(seconds);
        static void Frame() => Engine.Step();

        static ParameterData Parameters => UIManager.GetParameterData();

        /// <summary>A touch that moves the slider to <paramref name="value"/>: a hidden or not interactable slider ignores it.</summary>
        public static void Slider(string key, float value)
        {
            var slider = (Slider)typeof(Sliders).GetField("slider", Any).GetValue(Keyed(Parameters.slider, key));
            if (slider.IsActive() && slider.IsInteractable()) slider.value = value;
            Frame();
        }

        /// <summary>A touch on the toggle when it isn't already <paramref name="on"/>: a hidden or not interactable toggle ignores it.</summary>
        public static void Toggle(string key, bool on)
        {
            var toggle = ToggleOf(Keyed(Parameters.toggle, key));
            if (toggle.isOn != on) toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            Frame();
        }

        /// <summary>A touch on the group's <paramref name="index"/>-th toggle: a hidden or not interactable group ignores it.</summary>
        public static void Group(string key, int index)
        {
            var toggle = ToggleOf(Keyed(Parameters.toggleGroup, key).toggles.Values.ElementAt(index));
            if (!toggle.isOn) toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            Frame();
        }

        /// <summary>The control of that key; a typed key matches one with spaces around it ("polish " is typed "polish").</summary>
        static T Keyed<T>(Dictionary<string, T> controls, string key) =>
            controls.TryGetValue(key, out var c) ? c : controls.First(kv => kv.Key.Trim() == key.Trim()).Value;

        static Toggle ToggleOf(Toggles t) => typeof(Toggles).GetFields(Any).Select(f => f.GetValue(t)).OfType<Toggle>().First();

        public static void Press(string key)
        {
            var b = Keyed(Parameters.worldSpaceButton, key);
            var button = typeof(WorldSpaceButton).GetFields(Any).Select(f => f.GetValue(b)).OfType<Button>().FirstOrDefault()
                ?? typeof(WorldSpaceButton).GetFields(Any).Select(f => f.GetValue(b)).OfType<Transform>().First().GetComponent<Button>();
            button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));   // a touch: a hidden or disabled button does nothing
            Frame();
        }

        /// <summary>Presses the UI mode's button for tab <paramref name="n"/> (1 is the first tab), as a touch would.</summary>
        public static void Tab(int n)
        {
            var canvas = UIManager.go_UICanvas.transform;
            if (MasterScript.instance.simulationType == PelmeLix.SimulationType.Guided)
                canvas.Find("Procced").GetComponent<Button>().onClick.Invoke();
            else
                canvas.Find("Footer/Buttons Scroll View/Viewport/ButtonsHolder").GetChild(n).GetComponent<Button>().onClick.Invoke();
            Wait(1f);
        }

        public static void Labels(bool on)
        {
            UIManager.ShowLabel(on);
            Frame();
        }

        /// <summary>What a scene's UI button does: calls a public method of the simulation (in the launcher's scene, of
        /// AssetBundleTrial); or what an event of an animation clip (art, not here) does, which calls a method by name, a private one too.</summary>
        public static object Call(string method, string arg = null)
        {
            var sim = Engine.ActiveScene == Scenes.Launcher ? UnityEngine.Object.FindObjectOfType(Scenes.ProjectType("AssetBundleTrial")) : Simulation();
            var m = sim.GetType().GetMethods(Any).OrderBy(x => !x.IsPublic)
                .Where(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1)).FirstOrDefault()
                ?? throw new ArgumentException("no method " + method + " on " + sim.GetType().Name);
            object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            var result = m.Invoke(sim, args);
            Frame();
            return result;
        }

        static object Convert(string s, Type t)
        {
            if (t == typeof(bool)) return s == "on" || s == "true" || s == "1";
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(string)) return s;
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        /// <summary>The simulation's component in the open scene.</summary>
        public static MonoBehaviour Simulation()
        {
            var type = Scenes.SimulationType(Engine.ActiveScene) ?? throw new InvalidOperationException("no simulation is open");
            return (MonoBehaviour)UnityEngine.Object.FindObjectOfType(type);
        }

        public static GameObject Find(string name) =>
            Engine.FindGameObject(name) ?? Engine.AllGameObjects().FirstOrDefault(g => ("/" + Path(g.transform)).EndsWith("/" + name))
            ?? throw new ArgumentException("no object named " + name);

        static Vector3 ScreenPoint(GameObject go)
        {
            var p = Camera.main.WorldToScreenPoint(go.transform.position);
            return new Vector3(p.x, p.y, 0);
        }

        /// <summary>Mouse input: the pointer reaches the object unpressed, presses, moves by (dx, dy) pixels over several frames, releases.</summary>
        public static void Drag(string name, float dx, float dy)
        {
            var p = ScreenPoint(Find(name));
            const int steps = 10;
            Input.Enqueue(new Input.Frame { mousePosition = p });
            Input.Enqueue(new Input.Frame { mousePosition = p, held = new[] { true, false, false } });
            for (int i = 1; i <= steps; i++)
                Input.Enqueue(new Input.Frame { mousePosition = p + new Vector3(dx, dy) * i / steps, held = new[] { true, false, false } });
            Input.Enqueue(new Input.Frame { mousePosition = p + new Vector3(dx, dy) });
            while (Input.PendingFrames > 0) Frame();
            Frame();
        }

        public static void Tap(string name)
        {
            var p = ScreenPoint(Find(name));
            Input.Enqueue(new Input.Frame { mousePosition = p });   // the pointer reaches the point unpressed: no movement counted on the press
            Input.Enqueue(new Input.Frame { mousePosition = p, held = new[] { true, false, false } });
            Input.Enqueue(new Input.Frame { mousePosition = p });
            while (Input.PendingFrames > 0) Frame();
            Frame();
        }

        public static void Key(KeyCode key)
        {
            Input.Enqueue(new Input.Frame { key = key });
            while (Input.PendingFrames > 0) Frame();
            Frame();
        }

        /// <summary>Puts a project component on a scene object, as a scene would (its fields filled, and given the scene-held <paramref name="values"/>).</summary>
        public static Component Add(string name, string component, params string[] values)
        {
            var type = ComponentType(component);
            var go = Engine.FindGameObject(name) ?? GameObject.Find(name);
            var c = SceneFill.AddFilled(go, type);
            foreach (var v in values) Scenes.SetValue(c, v);
            Frame();
            return c;
        }

        /// <summary>A project component, or one of the stand-in's that only a scene held (a collider…).</summary>
        static Type ComponentType(string name) =>
            typeof(MasterScript).Assembly.GetTypes().Concat(typeof(Component).Assembly.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            ?? throw new ArgumentException("no component " + name);

        /// <summary>What a scene's inspector held: sets a serialized field of a component on a scene object (FIELD.Length: its array's length).</summary>
        public static void Set(string name, string component, string field, string value)
        {
            var c = Find(name).GetComponent(ComponentType(component));
            var f = c.GetType().GetField(field.Replace(".Length", ""), Any) ?? throw new ArgumentException("no field " + field + " on " + component);
            if (field.EndsWith(".Length")) Scenes.Resize(c, f, int.Parse(value));   // FIELD.Length N: the array its scene held had N elements
            else f.SetValue(c, Convert(value, f.FieldType));
            Frame();
        }

        public static void Language(string name)
        {
            LanguageManager.LoadLanguage(Enum.Parse<PelmeLix.Language>(name, true));
            Frame();
        }

        /// <summary>Every active text in the scene, with its words.</summary>
        public static List<(string path, string text)> Texts()
        {
            var list = new List<(string, string)>();
            foreach (var go in Engine.AllGameObjects().Where(g => g.activeInHierarchy))
                foreach (var c in go.GetComponents<Component>())
                {
                    string text = c switch
                    {
                        TMPro.TMP_Text t when t.enabled => t.text,
                        Text t when t.enabled => t.text,
                        TextMesh t => t.text,
                        _ => null
                    };
                    if (!string.IsNullOrEmpty(text)) list.Add((Path(go.transform), text));
                }
            return list;
        }

        public static string Path(Transform t) => t.parentTransform == null ? t.name : Path(t.parentTransform) + "/" + t.name;

        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var (path, text) in Texts()) sb.AppendLine(path + ": " + text);
            return sb.ToString();
        }

        public static string Show(string name)
        {
            var go = Find(name);
            var t = go.transform;
            var sb = new StringBuilder();
            sb.AppendLine(Path(t) + ": active " + go.activeSelf + " (in hierarchy " + go.activeInHierarchy + ")");
            sb.AppendLine("  position " + t.position + ", local " + t.localPosition);
            sb.AppendLine("  rotation " + t.eulerAngles + ", scale " + t.localScale + " (lossy " + t.lossyScale + ")");
            var color = Colour(go);
            if (color.HasValue) sb.AppendLine("  colour " + color.Value);
            var cam = go.GetComponents<Component>().OfType<Camera>().FirstOrDefault();
            if (cam != null) sb.AppendLine("  camera field of view " + cam.fieldOfView + ", orthographic size " + cam.orthographicSize);
            var line = go.GetComponents<Component>().OfType<LineRenderer>().FirstOrDefault();
            if (line != null) sb.AppendLine("  line " + string.Join(" ", Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i).ToString())));
            var liquid = go.GetComponents<Component>().OfType<LiquidVolumeAnimator>().FirstOrDefault();
            if (liquid != null) sb.AppendLine("  liquid level " + liquid.level.ToString("0.00"));
            foreach (var a in go.GetComponents<Component>().OfType<AudioSource>().Where(a => a.isPlaying)) sb.AppendLine("  playing " + (a.clip?.name ?? "a one-shot"));
            return sb.ToString();
        }

        public static Color? Colour(GameObject go)
        {
            var g = go.GetComponents<Graphic>().FirstOrDefault();
            if (g != null) return g.color;
            var sr = go.GetComponents<Renderer>().OfType<SpriteRenderer>().FirstOrDefault();
            if (sr != null) return sr.color;
            var tmp = go.GetComponents<TMPro.TMP_Text>().FirstOrDefault();
            if (tmp != null) return tmp.color;
            var r = go.GetComponents<Renderer>().FirstOrDefault();
            if (r != null && r.sharedMaterial != null) return r.sharedMaterial.color;
            return null;
        }
    }
}

namespace Player
{
    /// <summary>The launcher's own controls: its scene-name field and Open button.</summary>
    public static class Launcher
    {
        public static void Open(string name)
        {
            var type = Scenes.ProjectType("AssetBundleTrial");
            var trial = UnityEngine.Object.FindObjectOfType(type);
            var field = (UnityEngine.UI.InputField)type.GetField("input_sceneName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(trial);
            field.text = name;
            type.GetMethod("OnOpenClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(trial, null);
            Driver.Wait(0.1f);
        }
    }
}
