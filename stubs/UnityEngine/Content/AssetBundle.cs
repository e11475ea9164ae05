// Stand-in for UnityEngine's AssetBundle and AssetBundleCreateRequest: a bundle is UTF-8 text, a line "=== <asset path>" starting each asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A bundle file's assets as read from its bytes; no engine objects, so it can be built off the main thread.
    internal sealed class BundleData
    {
        internal readonly List<string> Paths = new List<string>();
        internal readonly List<string> Contents = new List<string>();

        // Null when the bytes are not UTF-8 text starting with an asset line.
        internal static BundleData Parse(byte[] bytes)
        {
            string text;
            try
            {
                // Bundles built by Unity are binary archives, so they give null here; only UTF-8
                // text in this layout loads.
                text = new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return null;
            }
            if (text.StartsWith('\uFEFF'))
            {
                text = text.Substring(1);
            }
            BundleData data = new BundleData();
            StringBuilder content = null;
            int pos = 0;
            while (pos < text.Length)
            {
                int newline = text.IndexOf('\n', pos);
                int end = newline < 0 ? text.Length : newline + 1;
                string line = text.Substring(pos, end - pos);
                pos = end;
                if (line.StartsWith("=== ", StringComparison.Ordinal))
                {
                    string path = line.Substring(4).Trim();
                    if (path.Length == 0)
                    {
                        return null;
                    }
                    if (content != null)
                    {
                        data.Contents.Add(content.ToString());
                    }
                    data.Paths.Add(path);
                    content = new StringBuilder();
                }
                else if (content == null)
                {
                    return null;
                }
                else
                {
                    content.Append(line);
                }
            }
            if (content == null)
            {
                return null;
            }
            data.Contents.Add(content.ToString());
            return data;
        }

        internal static BundleData ReadFile(string path)
        {
            return File.Exists(path) ? Parse(File.ReadAllBytes(path)) : null;
        }
    }

    public class AssetBundle : Object
    {
        private readonly BundleData m_Data;
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        private bool m_Unloaded;

        internal AssetBundle(BundleData data, string bundleName)
        {
            m_Data = data;
            name = bundleName;
        }

        // Makes a bundle from downloaded bytes (WWW.assetBundle); null when they are not a bundle.
        internal static AssetBundle FromBytes(byte[] bytes, string bundleName)
        {
            BundleData data = BundleData.Parse(bytes);
            return data == null ? null : new AssetBundle(data, bundleName);
        }

        // Android's in-package path (dataPath + "!assets/...") is read from the streaming assets folder.
        internal static string MapPath(string path)
        {
            string package = Application.dataPath + "!assets/";
            if (path.StartsWith(package, StringComparison.Ordinal))
            {
                return Application.streamingAssetsPath + "/" + path.Substring(package.Length);
            }
            return path;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string file = MapPath(path);
            BundleData data = BundleData.ReadFile(file);
            if (data == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(data, Path.GetFileName(file));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path, MapPath(path));
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        // Matches the full path, the file name or the file name less its last extension, ignoring case; the first
        // match that gives the requested type wins.
        public Object LoadAsset(string name, Type type)
        {
            CheckLoaded();
            for (int i = 0; i < m_Data.Paths.Count; i++)
            {
                string path = m_Data.Paths[i];
                string file = path.Substring(path.LastIndexOf('/') + 1);
                string stem = Path.GetFileNameWithoutExtension(file);
                if (!string.Equals(name, path, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(name, file, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(name, stem, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Type kind = KindOf(file, stem, type);
                if (type.IsAssignableFrom(kind))
                {
                    return Make(i, kind, stem);
                }
            }
            return null;
        }

        public string[] GetAllAssetNames()
        {
            CheckLoaded();
            string[] names = new string[m_Data.Paths.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = m_Data.Paths[i].ToLowerInvariant();
            }
            return names;
        }

        // The bundle is gone afterwards; with true the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Unloaded)
            {
                return;
            }
            m_Unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object loaded in m_Loaded.Values)
                {
                    if (loaded != null)
                    {
                        DestroyImmediate(loaded);
                    }
                }
            }
            m_Loaded.Clear();
            DestroyImmediate(this);
        }

        private void CheckLoaded()
        {
            if (m_Unloaded)
            {
                throw new NullReferenceException("The AssetBundle '" + name + "' has been unloaded.");
            }
        }

        // Images load as a Sprite unless a texture type is asked for.
        private static Type KindOf(string file, string stem, Type requested)
        {
            if (string.Equals(stem, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase))
            {
                return typeof(AssetBundleManifest);
            }
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    return typeof(GameObject);
                case ".png":
                case ".jpg":
                    return requested != typeof(Object) && requested.IsAssignableFrom(typeof(Texture2D)) ? typeof(Texture2D) : typeof(Sprite);
                case ".ttf":
                    return typeof(Font);
                default:
                    // Any other extension, such as a material or an animation clip, loads as a
                    // TextAsset of its text rather than as its Unity type.
                    return typeof(TextAsset);
            }
        }

        // Builds an asset once and hands out the same object afterwards.
        private Object Make(int index, Type kind, string assetName)
        {
            string key = index + ":" + kind.Name;
            Object asset;
            if (m_Loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            string content = m_Data.Contents[index];
            if (kind == typeof(GameObject))
            {
                asset = PrefabReader.Read(content, assetName);
            }
            else if (kind == typeof(AssetBundleManifest))
            {
                asset = new AssetBundleManifest(content);
            }
            else if (kind == typeof(Sprite))
            {
                // The image and font data are not read: the sprite, the 8x8 texture and the font
                // carry none of the asset's content.
                asset = new Sprite();
            }
            else if (kind == typeof(Texture2D))
            {
                asset = new Texture2D(8, 8);
            }
            else if (kind == typeof(Font))
            {
                asset = new Font();
            }
            else
            {
                asset = new TextAsset(content);
            }
            if (asset != null)
            {
                if (kind != typeof(GameObject))
                {
                    asset.name = assetName;
                }
                m_Loaded[key] = asset;
            }
            return asset;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly string m_Path;
        private readonly Task<BundleData> m_Task;
        private long m_Read;
        private long m_Length;
        private AssetBundle m_Bundle;
        private bool m_Made;

        // The file is read and parsed on a worker thread; the bundle object is made on the main thread.
        internal AssetBundleCreateRequest(string path, string file)
        {
            m_Path = path;
            m_Task = Task.Run(() =>
            {
                if (!File.Exists(file))
                {
                    return null;
                }
                using (FileStream stream = File.OpenRead(file))
                {
                    Interlocked.Exchange(ref m_Length, stream.Length);
                    MemoryStream bytes = new MemoryStream();
                    byte[] buffer = new byte[65536];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        bytes.Write(buffer, 0, n);
                        Interlocked.Add(ref m_Read, n);
                    }
                    return BundleData.Parse(bytes.ToArray());
                }
            });
        }

        public override bool isDone
        {
            get { return m_Task.IsCompleted; }
        }

        public override float progress
        {
            get
            {
                if (m_Task.IsCompleted)
                {
                    return 1f;
                }
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? 0.9f * Interlocked.Read(ref m_Read) / length : 0f;
            }
        }

        // Waits for the load when it is not done yet, as Unity does.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Made)
                {
                    m_Made = true;
                    BundleData data;
                    try
                    {
                        data = m_Task.Result;
                    }
                    catch (AggregateException)
                    {
                        data = null;
                    }
                    if (data == null)
                    {
                        Debug.LogError("Unable to open archive file: " + m_Path);
                    }
                    else
                    {
                        m_Bundle = new AssetBundle(data, Path.GetFileName(AssetBundle.MapPath(m_Path)));
                    }
                }
                return m_Bundle;
            }
        }
    }
}
