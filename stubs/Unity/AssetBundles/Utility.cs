// Stand-in for the AssetBundles helper (Unity's asset-bundle manager scripts, not served by a registry here):
// the platform's name, which names the asset-bundle server's folder and its manifest.
using UnityEngine;

namespace AssetBundles
{
    public class Utility
    {
        /// <summary>The name of the platform the player runs on, as the bundles are built for it.</summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WebGLPlayer: return "WebGL";
                case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return "Windows";
                case RuntimePlatform.OSXPlayer: case RuntimePlatform.OSXEditor: return "OSX";
                default: return "Linux";
            }
        }
    }
}
