// Stand-in for the rest of UnityEngine that the project names (Unity is not rebuilt here): the spring joint,
// WWW and asset bundles (no network and no bundle files here: a download fails at once with an error, as
// offline), the cursor and system info.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Holds its values; joints are not solved here.</summary>
    public class SpringJoint : Component
    {
        public float spring { get; set; } = 10f;
        public float maxDistance { get; set; }
    }

    public struct Hash128 { }

    public static class Caching
    {
        public static bool ready => true;
    }

    public class AssetBundleManifest : Object
    {
        internal AssetBundleManifest() { }
        public string[] GetAllAssetBundles() => new string[0];
        public Hash128 GetAssetBundleHash(string assetBundleName) => new Hash128();
    }

    /// <summary>A bundle read from a file: no bundle holds assets or scenes here.</summary>
    public class AssetBundle : Object
    {
        internal AssetBundle() { }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { name = Path.GetFileName(path) };
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        public Object LoadAsset(string name) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object[] LoadAllAssets() => new Object[0];
        public string[] GetAllAssetNames() => new string[0];
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    /// <summary>A download: a file:// URL or a local path is read; there is no network, so any other URL fails at once.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        readonly byte[] data;
        public WWW(string url)
        {
            this.url = url;
            string path = url != null && url.StartsWith("file://") ? url.Substring(7) : url;
            if (path != null && File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "Cannot connect to destination host";
        }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url);

        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
        public int size => bytes.Length;
        public ulong bytesDownloaded => (ulong)bytes.Length;
        public AssetBundle assetBundle => data == null ? null : new AssetBundle { name = Path.GetFileName(url) };
        public void Dispose() { }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>The player runs on a desktop.</summary>
        public static DeviceType deviceType => DeviceType.Desktop;
    }
}
