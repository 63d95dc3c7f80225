// Stand-in for the rest of UnityEngine that the project names (Unity is not rebuilt here): the spring joint,
// WWW and asset bundles (fetched over HTTP from this machine, in a plain format), the cursor and system info.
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

    /// <summary>A 128-bit hash, as the manifest gives each bundle (32 hexadecimal digits).</summary>
    public struct Hash128 : IEquatable<Hash128>
    {
        readonly string hex;
        Hash128(string hex) { this.hex = hex; }
        public static Hash128 Parse(string hashString) => new Hash128((hashString ?? "").Trim().ToLowerInvariant());
        public bool isValid => !string.IsNullOrEmpty(hex) && hex.Trim('0').Length > 0;
        public override string ToString() => string.IsNullOrEmpty(hex) ? new string('0', 32) : hex;
        public bool Equals(Hash128 other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => ToString().GetHashCode();
    }

    /// <summary>The cache of downloaded bundles, kept on disk by URL and version (or hash) across runs.</summary>
    public static class Caching
    {
        public static bool ready => true;
        internal static string PathFor(string url, string version)
        {
            string key = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(url ?? "")));
            return Path.Combine(Application.temporaryCachePath, "UnityCache", key, version);
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly System.Collections.Generic.List<(string name, Hash128 hash)> bundles = new System.Collections.Generic.List<(string, Hash128)>();
        internal AssetBundleManifest() { }
        public string[] GetAllAssetBundles() => bundles.ConvertAll(b => b.name).ToArray();
        public Hash128 GetAssetBundleHash(string assetBundleName) => bundles.Find(b => b.name == assetBundleName).hash;
    }

    /// <summary>
    /// A bundle, read from the stand-in's plain format: the first line "AssetBundle", then one entry a line:
    /// "scene PATH" (a scene it holds), "asset NAME [TEXT]" (a text asset), "bundle NAME HASH" (a bundle that
    /// its AssetBundleManifest asset lists: the platform's manifest bundle). Anything else is no bundle.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly System.Collections.Generic.List<string> scenes = new System.Collections.Generic.List<string>();
        readonly System.Collections.Generic.List<Object> assets = new System.Collections.Generic.List<Object>();
        internal AssetBundle() { }

        internal static AssetBundle FromBytes(byte[] bytes, string source)
        {
            var lines = bytes == null ? new string[0] : System.Text.Encoding.UTF8.GetString(bytes).Replace("\r", "").Split('\n');
            if (lines.Length == 0 || lines[0].Trim() != "AssetBundle") { Debug.LogError("Failed to decompress data for the AssetBundle '" + source + "'."); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(source) };
            AssetBundleManifest manifest = null;
            foreach (var line in lines)
            {
                var w = line.Trim().Split(' ', 3);
                if (w[0] == "scene" && w.Length > 1) bundle.scenes.Add(w[1]);
                else if (w[0] == "asset" && w.Length > 1) bundle.assets.Add(new TextAsset(w.Length > 2 ? w[2] : "") { name = w[1] });
                else if (w[0] == "bundle" && w.Length > 2)
                {
                    if (manifest == null) bundle.assets.Add(manifest = new AssetBundleManifest { name = "AssetBundleManifest" });
                    manifest.bundles.Add((w[1], Hash128.Parse(w[2])));
                }
            }
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), path);
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };

        /// <summary>An asset by its name or path, in any case, as Unity finds them.</summary>
        public Object LoadAsset(string name) => LoadAsset<Object>(name);
        public T LoadAsset<T>(string name) where T : Object =>
            assets.Find(a => a is T && (string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(a.name), name, StringComparison.OrdinalIgnoreCase))) as T;
        public Object[] LoadAllAssets() => assets.ToArray();
        public string[] GetAllAssetNames() => assets.ConvertAll(a => a.name.ToLowerInvariant()).ToArray();
        public string[] GetAllScenePaths() => scenes.ToArray();
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    /// <summary>A download: fetched over HTTP (or read from a local path) when made, as Http.Fetch says.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        readonly byte[] data;
        AssetBundle bundle;
        public WWW(string url)
        {
            this.url = url;
            if (url != null && File.Exists(url)) data = File.ReadAllBytes(url);
            else (data, error, _) = StandIn.Http.Fetch(url);
        }

        WWW(string url, byte[] data, string error) { this.url = url; this.data = data; this.error = error; }

        /// <summary>The bundle from the cache when that version is there, else downloaded and cached; checked against its CRC-32 when one is given.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => FromCache(url, version.ToString(), crc);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => FromCache(url, hash.ToString(), 0);

        static WWW FromCache(string url, string version, uint crc)
        {
            string cached = Caching.PathFor(url, version);
            var www = File.Exists(cached) ? new WWW(url, File.ReadAllBytes(cached), null) : new WWW(url);
            if (www.data == null) return www;
            if (crc != 0 && System.IO.Hashing.Crc32.HashToUInt32(www.data) != crc)
                return new WWW(url, null, "CRC Mismatch. Provided " + crc + ", calculated " + System.IO.Hashing.Crc32.HashToUInt32(www.data) + " from data. Will not load AssetBundle");
            if (!File.Exists(cached)) { Directory.CreateDirectory(Path.GetDirectoryName(cached)); File.WriteAllBytes(cached, www.data); }
            return www;
        }

        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
        public int size => bytes.Length;
        public ulong bytesDownloaded => (ulong)bytes.Length;
        public AssetBundle assetBundle => data == null ? null : bundle ?? (bundle = AssetBundle.FromBytes(data, url));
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
