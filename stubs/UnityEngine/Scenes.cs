// Stand-in for the Unity engine: scene loading, Resources, PlayerPrefs (one JSON file) and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Carries only the name; Unity's Scene also exposes the path, build index and load state,
    /// which are absent here.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        /// <summary>
        /// Only Single is defined, and sceneLoaded always reports it; Unity's LoadSceneMode also
        /// has Additive.
        /// </summary>
        Single
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Immediate: the old scene's objects are destroyed and the new one is built before this returns.
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null)
            {
                return;
            }
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    handler(scene, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        string content;

        TextAsset()
        {
        }

        public string text => content;

        internal static TextAsset FromFile(string path) =>
            new TextAsset { name = Path.GetFileNameWithoutExtension(path), content = File.ReadAllText(path) };
    }

    public static class Resources
    {
        // A registered asset (a component of a registered GameObject), or for TextAsset a file under Resources/.
        public static T Load<T>(string path) where T : Object
        {
            if (Engine.resources.TryGetValue(path, out Object asset))
            {
                if (asset is T found)
                {
                    return found;
                }
                GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
                if (go != null)
                {
                    return typeof(T) == typeof(GameObject) ? (T)(Object)go : go.GetComponent<T>();
                }
                return null;
            }
            if (typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? (T)(Object)TextAsset.FromFile(files[0]) : null;
        }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    Load();
                }
                return store;
            }
        }

        internal static void Load()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        // Written on every change, so progress outlives the process.
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        // One value per key, whatever its type.
        static void Set<T>(Dictionary<string, T> target, string key, T value)
        {
            Remove(key);
            target[key] = value;
            Save();
        }

        static bool Remove(string key) => Data.Ints.Remove(key) | Data.Floats.Remove(key) | Data.Strings.Remove(key);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(Data.Ints, key, value);

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static void SetFloat(string key, float value) => Set(Data.Floats, key, value);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => Set(Data.Strings, key, value);

        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Built on System.Text.Json with fields included, so public properties are written and
        /// private fields marked SerializeField are not, whereas Unity's JsonUtility writes public
        /// and SerializeField fields and skips properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
