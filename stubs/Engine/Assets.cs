// Stand-in for Unity's assets: Resources.Load (files under dataPath/Resources), AssetBundle (a
// folder stands in for the bundle file), TextAsset, Texture2D (size read from the PNG header)
// and Sprite.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }

        public override string ToString() { return text; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>Throws on a null texture, as Unity does.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
        }
    }

    public static class Resources
    {
        /// <summary>The file path.* under Application.dataPath/Resources; null if none.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
            return file == null ? null : AssetBundle.Read(file);
        }
    }

    public class AssetBundle : Object
    {
        string folder;

        /// <summary>path is a folder standing in for the bundle; null and an error if missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { folder = Path.GetFullPath(path), name = Path.GetFileName(path) };
        }

        string[] Files() { return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray(); }

        string Relative(string file) { return Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant(); }

        /// <summary>Lower-case paths relative to the folder, '/' separated.</summary>
        public string[] GetAllAssetNames() { return Files().Select(Relative).OrderBy(n => n, StringComparer.Ordinal).ToArray(); }

        public Object LoadAsset(string name) { return LoadAsset<Object>(name); }

        /// <summary>By relative path or bare file name (with or without extension),
        /// case-insensitive: a Texture2D for .png, a TextAsset for any other file.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            string key = name.Replace('\\', '/').ToLowerInvariant();
            bool found = false;
            foreach (string file in Files())
            {
                string rel = Relative(file), bare = Path.GetFileName(rel);
                if (rel != key && bare != key && Path.GetFileNameWithoutExtension(bare) != key) continue;
                found = true;
                if (Read(file) is T asset) return asset;
            }
            if (!found) Debug.LogError("AssetBundle " + this.name + ": no asset named " + name);
            return null;
        }

        internal static Object Read(string file)
        {
            string stem = Path.GetFileNameWithoutExtension(file);
            if (!string.Equals(Path.GetExtension(file), ".png", StringComparison.OrdinalIgnoreCase))
                return new TextAsset(File.ReadAllText(file)) { name = stem };
            byte[] header = new byte[24];
            using (FileStream s = File.OpenRead(file)) s.ReadExactly(header, 0, 24);
            return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20))) { name = stem };
        }
    }
}
