// Stand-in for UnityEngine.SceneManagement (Unity is not rebuilt here): a scene is built by the player's
// recipe for its name, in place of Unity's scene files.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        /// <summary>The scene names by build index, as the player's build settings list them.</summary>
        public static string[] BuildScenes = { "SceneManager" };

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene, buildIndex = Array.IndexOf(BuildScenes, Engine.ActiveScene) };

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.AfterFrame(() => LoadNow(sceneName));
        static void LoadNow(string sceneName)
        {
            // A scene's path (Assets/…/NAME.unity, as a bundle lists it) names the same scene as NAME
            if (sceneName.EndsWith(".unity")) sceneName = System.IO.Path.GetFileNameWithoutExtension(sceneName);
            var old = GetActiveScene();
            if (!Engine.LoadScene(sceneName)) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else sceneUnloaded?.Invoke(old);
        }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(BuildScenes[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(BuildScenes[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            int start = Time.frameCount; bool loaded = false;
            op.doneWhen = () =>
            {
                if (loaded) return true;
                // Loads over the frames that pass (reading it does not move it on)
                op.progressValue = Math.Min(0.9f, (Time.frameCount - start + 1) * 0.3f);
                if (op.progressValue < 0.9f || !op.allowSceneActivation) return false;
                loaded = true;
                Engine.AfterFrame(() => { LoadNow(sceneName); op.Complete(); });
                return true;
            };
            return op;
        }

        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
    }
}
