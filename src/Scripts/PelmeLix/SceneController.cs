namespace PelmeLix
{
    /// <summary>The simulation opened: the launcher sets its experiment code (e.g. GARNOVO091001) before loading it.</summary>
    public static class SceneController
    {
        public static string currentExperiment;
        public static SceneParameters currentSimulation;
    }

    /// <summary>A simulation's scene and experiment code.</summary>
    [System.Serializable]
    public class SceneParameters
    {
        public string sceneName;
        public string experimentName;

        public SceneParameters(string _sceneName, string _experimentName)
        {
            sceneName = _sceneName;
            experimentName = _experimentName;
        }

        // Whether there is one, as for Unity's objects
        public static implicit operator bool(SceneParameters _sceneParameters)
        {
            return (object)_sceneParameters != null;
        }
    }
}
