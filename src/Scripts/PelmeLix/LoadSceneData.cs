using UnityEngine;

namespace PelmeLix 
{
    /// <summary>
    /// Used to pass scene names and data to the loading scene to correctly load the requested simulation.
    /// </summary>
    public class LoadSceneData : MonoBehaviour
    {
        /// <summary>
        /// Scene to open after the loading scene, and the simulation name it should set up there.
        /// </summary>
        public string sceneName;
        public string simulationName;

        public LoadSceneData(string _sceneName, string _simulationName)
        {
            sceneName = _sceneName;
            simulationName = _simulationName;
        }
    }
}
