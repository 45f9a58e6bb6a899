// Stand-in for the Unity engine (not the real engine): Resources (files under {dataPath}/Resources), TextAsset, AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        private string m_text;

        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }

        public string text => m_text ?? (m_text = DecodeUtf8(m_bytes));

        /// <summary>UTF-8 text without a leading byte order mark.</summary>
        internal static string DecodeUtf8(byte[] data)
        {
            if (data == null || data.Length == 0) return "";
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    /// <summary>Load(path) finds {dataPath}/Resources/{path}.{any extension}: images become Texture2D, text files TextAsset,
    /// .ttf/.otf files a Font of that name (not read), .mat files a Material with the shader of that name (not read), .shader files the Shader of that name (not read), .prefab files (text: a PrimitiveType name) an inactive primitive. Other asset kinds load as null.</summary>
    public static class Resources
    {
        private static readonly string[] s_imageExt = { ".png", ".jpg", ".jpeg", ".bmp", ".tga", ".gif", ".psd" };
        private static readonly string[] s_textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            bool wantImage = type.IsAssignableFrom(typeof(Texture2D));
            bool wantText = type.IsAssignableFrom(typeof(TextAsset));
            bool wantFont = type.IsAssignableFrom(typeof(Font));
            bool wantMaterial = type.IsAssignableFrom(typeof(Material));
            bool wantShader = type.IsAssignableFrom(typeof(Shader));
            bool wantPrefab = type.IsAssignableFrom(typeof(GameObject));
            if (!wantImage && !wantText && !wantFont && !wantMaterial && !wantShader && !wantPrefab) return null;
            string key = path + "|" + type.FullName;
            lock (s_cache)
                if (s_cache.TryGetValue(key, out Object cached) && !Object.IsNull(cached)) return cached;

            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, file + ".*").OrderBy(x => x, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(f) != file) continue;
                string ext = Path.GetExtension(f).ToLowerInvariant();
                Object result = null;
                if (wantImage && s_imageExt.Contains(ext))
                {
                    var tex = new Texture2D(2, 2);
                    if (tex.LoadImage(File.ReadAllBytes(f))) { tex.name = file; result = tex; }
                }
                else if (wantText && s_textExt.Contains(ext))
                    result = new TextAsset(File.ReadAllBytes(f), file);
                else if (wantFont && (ext == ".ttf" || ext == ".otf"))
                    result = new Font(file);
                else if (wantMaterial && ext == ".mat")
                    result = new Material(Shader.Find(file));
                else if (wantShader && ext == ".shader")
                    result = Shader.Find(file);
                else if (wantPrefab && ext == ".prefab")
                {
                    // A prefab here is a text file naming the primitive it is made of; the asset itself stays inactive.
                    result = InactivePrimitive((PrimitiveType)Enum.Parse(typeof(PrimitiveType), File.ReadAllText(f).Trim()), file);
                }
                if (result != null)
                {
                    lock (s_cache) s_cache[key] = result;
                    return result;
                }
            }
            return null;
        }

        /// <summary>An asset made of a primitive (a prefab, a bundle's main asset): named, and inactive.</summary>
        internal static GameObject InactivePrimitive(PrimitiveType type, string name)
        {
            GameObject asset = GameObject.CreatePrimitive(type);
            asset.name = name;
            asset.SetActive(false);
            return asset;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => EngineHost.FindAll(type, true).ToArray();

        public static void UnloadAsset(Object assetToUnload)
        {
            lock (s_cache)
                foreach (string k in s_cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList())
                    s_cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
