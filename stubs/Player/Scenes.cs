// Stand-in for the project's Unity scenes (no scene file is written): builds, on demand, what each scene held,
// as ../shared/DESIGN.md's scene rule says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
