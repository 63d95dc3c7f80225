using UnityEngine;

namespace PelmeLix
{
    /// <summary>On a simulation's object: the details the platform reads from it, such as its voice-over audio list.</summary>
    public class SimulationDetails : MonoBehaviour
    {
        /// <summary>
        /// Public, so Unity serializes it and it can be assigned in the inspector.
        /// </summary>
        public AudioList audioList;
    }
}
