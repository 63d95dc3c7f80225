// Stand-in for the project's Unity scenes (no scene file is written): builds, on demand, what each scene held,
// as ../shared/DESIGN.md's scene rule says.
using System;
using System.Linq;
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

        public static void Install()
        {
            Engine.SceneBuilder = Build;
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
            SceneFill.AddFilled(SceneObject("AssetBundleTrial"), ProjectType("AssetBundleTrial"));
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
            ms.isVoiceOverNeeded = false;

            // The simulation's component is the scene's own too: a field of its type (a helper's back-reference) points at it.
            var simulation = SceneObject(sim.Name).AddComponent(sim);
            SceneFill.SceneSingletons.Add(simulation);
            SceneFill.Fill(simulation, 1);
        }
    }
}
