// Stand-in for UnityEngine.Resources: reads Engine.ResourcesRoot (views, text, WAV, images); assets are cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, object> cache = new Dictionary<string, object>();
        static readonly string[] exts = { ".prefab", ".txt", ".lrc", ".json", ".csv", ".bytes", ".xml", ".wav", ".png", ".jpg" };
        internal static void Reset() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var ext in exts)
            {
                var file = Find(path + ext);
                var asset = file == null ? null : Asset(file, ext, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        static Object Asset(string file, string ext, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (ext)
            {
                case ".prefab":
                    bool comp = typeof(Component).IsAssignableFrom(type);
                    if (!comp && !type.IsAssignableFrom(typeof(GameObject))) return null;
                    var go = View(file).FirstOrDefault();
                    return go == null ? null : comp ? go.GetComponent(type) : (Object)go;
                case ".wav":
                    return type.IsAssignableFrom(typeof(AudioClip)) ? (Object)Cached(file, () => AudioClip.FromWav(File.ReadAllBytes(file), name)) : null;
                case ".png":
                case ".jpg":
                    // Every PNG or JPG gives a Sprite here, unlike Unity, where Resources.Load
                    // returns a Sprite only for images imported with the Sprite texture type.
                    if (type == typeof(Sprite)) return (Object)Cached(file + "#sprite", () => new Sprite(name, (Texture2D)Asset(file, ext, typeof(Texture2D))));
                    if (!type.IsAssignableFrom(typeof(Texture2D))) return null;
                    return (Object)Cached(file, () => { var t = new Texture2D(2, 2) { name = name }; t.LoadImage(File.ReadAllBytes(file)); return t; });
                default:
                    return type.IsAssignableFrom(typeof(TextAsset)) ? (Object)Cached(file, () => new TextAsset(File.ReadAllBytes(file), name)) : null;
            }
        }
        static object Cached(string key, Func<object> make)
        {
            if (!cache.TryGetValue(key, out var v)) cache[key] = v = make();
            return v;
        }
        static List<GameObject> View(string file)
        {
            return (List<GameObject>)Cached(file, () => ViewLoader.Parse(File.ReadAllText(file), Path.GetRelativePath(Engine.ResourcesRoot, file)));
        }
        /// <summary>All top-level objects of a view (for scenes).</summary>
        internal static List<GameObject> LoadView(string path)
        {
            var file = Find(path + ".prefab");
            return file == null ? null : View(file);
        }
        internal static Sprite BlankSprite(string name) { return (Sprite)Cached("blank#" + name, () => Sprite.Blank(name)); }

        /// <summary>The file for a resource path, matched case-insensitively as Unity does; null when missing.</summary>
        static string Find(string rel)
        {
            return (string)Cached("find#" + rel, () =>
            {
                var exact = Path.Combine(Engine.ResourcesRoot, rel);
                if (File.Exists(exact)) return exact;
                var dir = Engine.ResourcesRoot;
                var parts = rel.Split('/');
                for (int i = 0; i < parts.Length && dir != null; i++)
                {
                    if (!Directory.Exists(dir)) return null;
                    var entries = i == parts.Length - 1 ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                    dir = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                }
                return dir;
            });
        }
    }
}
