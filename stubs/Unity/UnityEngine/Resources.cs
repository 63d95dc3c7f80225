// Stand-in for UnityEngine.Resources and TextAsset (Unity is not rebuilt here): reads files under a
// Resources folder in src/, as Unity reads the Assets' Resources folders; missing art is a blank placeholder.
using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public static class Resources
    {
        internal static string FindFile(string path)
        {
            if (!Directory.Exists(Paths.Source)) return null;
            foreach (var dir in Directory.EnumerateDirectories(Paths.Source, "Resources", SearchOption.AllDirectories))
            {
                var full = Path.Combine(dir, path);
                var d = Path.GetDirectoryName(full);
                if (!Directory.Exists(d)) continue;
                var f = Directory.EnumerateFiles(d, Path.GetFileName(full) + ".*").FirstOrDefault(x => !x.EndsWith(".cs") && !x.EndsWith(".meta"));
                if (f != null) return f;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            var file = FindFile(path);
            if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && file != null && IsText(file)))
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (type == typeof(Object) && file == null) return null;
            // An asset file (.asset) names the type of the asset that it stands for: a blank placeholder of it
            if (type == typeof(Object) && file.EndsWith(".asset"))
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(File.ReadAllText(file).Trim())).FirstOrDefault(t => t != null) ?? type;
            if (type == typeof(GameObject)) return null;
            var t = SceneFill.Concrete(type);
            if (t == null) return null;
            var asset = (Object)SceneFill.NewInstance(t);
            asset.name = Path.GetFileName(path);
            return asset;
        }
        static bool IsText(string f) => new[] { ".txt", ".json", ".csv", ".xml", ".bytes" }.Contains(Path.GetExtension(f));
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }
}
