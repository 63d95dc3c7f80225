// Stand-in for UnityEngine.Audio's mixer group (Unity is not rebuilt here): an asset that an AudioSource routes to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
