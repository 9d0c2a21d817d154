// Stand-in for the Unity engine's PlayerPrefs, Resources, AssetBundle and WWW (UnityEngine).
// PlayerPrefs are written through to <Engine.DataPath>/PlayerPrefs.json, so a second start sees them.
// Resources.Load reads TextAssets from Engine.ResourcesPath (any file extension); what the folder doesn't
// hold comes back as a blank placeholder named after the path (component prefabs as filled templates),
// or what the host registered with Engine.RegisterResource. AssetBundles hold no real assets: LoadAsset
// returns what the host registered under the asset's name, else a blank placeholder named after it.
// WWW downloads with HttpClient, from loopback addresses only (the server stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                            s_Values[kv.Key] = kv.Value[0] == "i" ? int.Parse(kv.Value[1]) : kv.Value[0] == "f" ? float.Parse(kv.Value[1], System.Globalization.CultureInfo.InvariantCulture) : (object)kv.Value[1];
                }
                catch (Exception e) { Debug.LogWarning("[PlayerPrefs] could not read " + FilePath + ": " + e.Message); }
                return s_Values;
            }
        }

        internal static void Reload() => s_Values = null;

        public static void Save()
        {
            var data = Values.ToDictionary(kv => kv.Key, kv => kv.Value is int i ? new[] { "i", i.ToString() }
                : kv.Value is float f ? new[] { "f", f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) } : new[] { "s", (string)kv.Value });
            Directory.CreateDirectory(Engine.DataPath);
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(data));
            File.Move(tmp, FilePath, true);
        }

        /// <summary>
        /// Every setter writes the whole file at once, where Unity writes PlayerPrefs to disk only
        /// on Save or at quit, so a crash here loses no set value.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        internal static void Register(string path, Object asset) => s_Registered[path] = asset;
        internal static void ClearCache() { s_Cache.Clear(); s_Registered.Clear(); }
        internal static IEnumerable<Object> CachedAssets() => s_Cache.Values.Concat(s_Registered.Values).Where(o => o != null);

        static string FindFile(string path)
        {
            var full = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
        }

        internal static Object Registered(string path, Type type) => s_Registered.TryGetValue(path, out var o) ? Resolve(o, type) : null;

        static Object Resolve(Object o, Type type)
        {
            if (o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            if (o is Component c && type == typeof(GameObject)) return c.gameObject;
            return null;
        }

        public static Object Load(string path) => LoadInternal(path, null);
        public static Object Load(string path, Type systemTypeInstance) => LoadInternal(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)LoadInternal(path, typeof(T));

        static Object LoadInternal(string path, Type type)
        {
            if (s_Registered.TryGetValue(path, out var reg)) return Resolve(reg, type ?? typeof(Object));
            var key = (path, type ?? typeof(Object));
            if (s_Cache.TryGetValue(key, out var cached) && Object.IsAlive(cached)) return cached;
            Object result = null;
            var file = FindFile(path);
            if (file != null && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
                result = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            else if (type != null && type != typeof(TextAsset) && type != typeof(Object))
                result = Engine.Placeholder(type, Path.GetFileName(path));
            if (result == null) return null;
            s_Cache[key] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (Directory.Exists(dir) && type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f))
                    list.Add(LoadInternal(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(TextAsset)));
            else if (!Directory.Exists(dir) && type != typeof(Object) && type != typeof(TextAsset))
            {
                // A folder that does not exist yields one placeholder of the type here, where
                // Unity returns an empty array.
                var one = LoadInternal(path, type);
                if (one != null) list.Add(one);
            }
            var arr = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return (Object[])arr;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindAll(type);
        /// <summary>
        /// The operation is complete on return and frees nothing, where Unity unloads unreferenced
        /// assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<(string, Type), Object> m_Loaded = new Dictionary<(string, Type), Object>();
        internal AssetBundle() { }

        /// <summary>
        /// The bytes are never read; any non-null array yields an empty bundle named "bundle",
        /// where Unity parses them and returns null for data that is not a bundle.
        /// </summary>
        internal static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle { name = "bundle" };

        Object Get(string name, Type type)
        {
            var n = Path.GetFileNameWithoutExtension(name ?? "");
            var reg = Resources.Registered(name ?? "", type) ?? Resources.Registered(n, type);
            if (reg != null) return reg;
            if (!m_Loaded.TryGetValue((n, type), out var o) || !IsAlive(o))
                m_Loaded[(n, type)] = o = Engine.Placeholder(type == typeof(Object) ? typeof(GameObject) : type, n);
            return o;
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => new[] { (T)Get(name, typeof(T)) };
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var r = new AssetBundleRequest { m_Asset = Get(name, type) }; r.Complete(); return r; }
        /// <summary>
        /// unloadAllLoadedObjects destroys only placeholders this bundle created, not assets Get
        /// found through Resources.Registered.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in m_Loaded.Values) DestroyImmediate(o);
            m_Loaded.Clear();
            m_Destroyed = true;
        }
    }

    /// <summary>Unity's old download class; fetches the URL with HttpClient in the background.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly Task<byte[]> m_Task;
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            this.url = url;
            Debug.Log("[WWW] GET " + url);
            System.Threading.Interlocked.Increment(ref Engine.NetworkRequests);
            m_Task = Fetch(url);
        }
        async Task<byte[]> Fetch(string u)
        {
            try
            {
                var uri = new Uri(u);
                if (!uri.IsLoopback)
                {
                    m_Error = "blocked: only loopback addresses are reachable here (" + uri.Host + ")";
                    Debug.LogWarning("[WWW] " + m_Error);
                    return new byte[0];
                }
                var resp = await s_Client.GetAsync(uri).ConfigureAwait(false);
                var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                return bytes;
            }
            catch (Exception e) { m_Error = e.Message; return new byte[0]; }
            finally { System.Threading.Interlocked.Decrement(ref Engine.NetworkRequests); }
        }

        /// <summary>
        /// version and crc are ignored and nothing is cached, so each call downloads again, where
        /// Unity reuses a cached bundle of the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);

        public string url { get; }
        public bool isDone => m_Task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? m_Error : null;
        public byte[] bytes => isDone ? m_Task.Result : new byte[0];
        public Texture2D texture { get { var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) }; t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable => texture;
        public AssetBundle assetBundle => m_Bundle ?? (m_Bundle = isDone && m_Error == null ? AssetBundle.LoadFromMemory(bytes) : null);
        /// <summary>
        /// This frees nothing, unlike Unity, where Dispose releases the download and its data.
        /// </summary>
        public void Dispose() { }
    }
}
