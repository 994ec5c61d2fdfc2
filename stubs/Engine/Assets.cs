// Stand-in for the Unity engine's assets: Resources, TextAsset, textures, sprites, audio clips, fonts,
// materials, meshes and asset bundles. A stand-in bundle is a folder named like the bundle file; each file
// in it is one asset named by its file name less its last extension (.png/.jpg: a Texture2D and a Sprite,
// .wav/.ogg: an AudioClip, .prefab: a placeholder GameObject, else a TextAsset). A plain file is one TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A blank texture of the image's size (no pixels are decoded).</summary>
    public class Texture2D : Texture
    {
        internal static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        internal static Texture2D fromImage(string name, byte[] data)
        {
            Texture2D t = new Texture2D(1, 1);
            t.name = name;
            // PNG: the size stands in the IHDR chunk.
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                t.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                t.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return t;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture { width = width, height = height };
        }
        /// <summary>
        /// Empty here; Unity returns the texture to its temporary pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Pivot and pixelsPerUnit are dropped here, where Unity keeps them on the sprite.
            return new Sprite { texture = texture, rect = rect, name = texture == null ? string.Empty : texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Font : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a shader for any name here; Unity returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; colors = new Dictionary<string, Color>(source.colors); }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
        public int[] triangles { get; set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>A file under Assets/Resources/ when one is there, else a blank placeholder named after the path's last part.</summary>
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object obj;
            if (loaded.TryGetValue(key, out obj) && obj) return obj;
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            string leaf = Path.GetFileName(path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, leaf + ".*"))
                {
                    if (file.EndsWith(".meta")) continue;
                    foreach (Object asset in AssetBundle.assetsOf(file, leaf))
                        if (type.IsInstanceOfType(asset)) { obj = asset; break; }
                    if (obj != null) break;
                }
            }
            // A missing resource gives a placeholder here and never null, where Unity's
            // Resources.Load returns null, so code that checks for null never takes that branch.
            if (obj == null) obj = placeholder(leaf, type);
            loaded[key] = obj;
            return obj;
        }

        static Object placeholder(string name, Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Create(blankTexture(name), new Rect(0, 0, 1, 1), Vector2.zero);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return blankTexture(name);
            if (type == typeof(Font)) return new Font { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(TextAsset)) return new TextAsset(name, new byte[0]);
            return new GameObject(name, true, true);
        }

        static Texture2D blankTexture(string name) { Texture2D t = new Texture2D(1, 1); t.name = name; return t; }

        internal static void reset() { loaded.Clear(); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        /// <summary>The bundle at a local path: a folder of assets, or a plain file as one TextAsset.</summary>
        internal static AssetBundle fromPath(string path)
        {
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                    bundle.assets.AddRange(assetsOf(file, Path.GetFileNameWithoutExtension(file)));
                return bundle;
            }
            if (File.Exists(path)) return fromBytes(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path));
            return null;
        }

        internal static AssetBundle fromBytes(string name, byte[] data)
        {
            AssetBundle bundle = new AssetBundle { name = name };
            bundle.assets.Add(new TextAsset(name, data));
            return bundle;
        }

        internal static IEnumerable<Object> assetsOf(string file, string name)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg")
            {
                Texture2D tex = Texture2D.fromImage(name, File.ReadAllBytes(file));
                yield return tex;
                yield return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (ext == ".wav" || ext == ".ogg") yield return new AudioClip { name = name, length = wavLength(File.ReadAllBytes(file)) };
            else if (ext == ".prefab") yield return new GameObject(name, true, true);
            else yield return new TextAsset(name, File.ReadAllBytes(file));
        }

        /// <summary>A WAV file's length in seconds (data size over byte rate); 0 for anything else.</summary>
        static float wavLength(byte[] d)
        {
            // Any header other than the expected WAV layout, including every OGG file, gives
            // length 0 here; Unity reports each clip's real duration.
            if (d.Length < 44 || d[0] != 'R' || d[8] != 'W') return 0f;
            int byteRate = BitConverter.ToInt32(d, 28);
            return byteRate > 0 ? BitConverter.ToInt32(d, 40) / (float)byteRate : 0f;
        }

        public Object mainAsset { get { return assets.Count > 0 ? assets[0] : null; } }
        public Object[] LoadAllAssets() { return assets.ToArray(); }
        public Object LoadAsset(string name) { return assets.Find(a => a.name == name); }
        /// <summary>
        /// Finishes at once with isDone set, where Unity loads the asset in the background.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { asset = LoadAsset(name), isDone = true }; }
        /// <summary>
        /// Empty here; Unity unloads the bundle, and when the argument is true, also the objects
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
