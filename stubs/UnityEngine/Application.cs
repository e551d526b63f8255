// Engine stand-in (not Unity): Application (scenes from the host's build list), PlayerPrefs (a file under
// persistentDataPath), Resources (registered objects, else text files under <output>/Resources), yield instructions, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Serves Unity's Application, PlayerPrefs and Resources calls from the static state held in
    /// Engine. Level loads are queued on Engine and carried out at the end of a frame. PlayerPrefs
    /// keeps ints and strings in memory until Save writes them as JSON under Engine.DataPath.
    /// Resources first looks up objects registered on Engine, then falls back to text files under
    /// Resources in the program's base directory.
    /// </summary>
    public class Application
    {
        public static int loadedLevel => Engine.loadedLevel;
        public static string loadedLevelName => Engine.loadedLevel >= 0 && Engine.loadedLevel < Engine.scenes.Length ? Engine.scenes[Engine.loadedLevel] : "";
        public static int levelCount => Engine.scenes.Length;
        public static bool isLoadingLevel => Engine.loads.Count > 0;
        public static void LoadLevel(int index) => Engine.QueueLoad(index);
        public static void LoadLevel(string name) => Engine.QueueLoad(Index(name));
        public static AsyncOperation LoadLevelAsync(int index) => Engine.QueueLoad(index);
        public static AsyncOperation LoadLevelAsync(string levelName) => Engine.QueueLoad(Index(levelName));
        static int Index(string name)
        {
            int i = Engine.SceneIndex(name);
            if (i < 0) Debug.LogError($"Level '{name}' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Always false in this stub, whatever the license; in Unity it reports the license the
        /// player was built with.
        /// </summary>
        public static bool HasProLicense() => false;
    }

    public class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Store => store ??= Read();
        static readonly JsonSerializerOptions json = new() { WriteIndented = true };
        internal static void Forget() => store = null;

        class Saved { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }

        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return d;
            try
            {
                var s = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath), json);
                foreach (var kv in s.ints) d[kv.Key] = kv.Value;
                foreach (var kv in s.strings) d[kv.Key] = kv.Value;
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs file unreadable: " + e.Message); }
            return d;
        }

        public static void Save()
        {
            var s = new Saved();
            foreach (var kv in Store)
                switch (kv.Value)
                {
                    case int i: s.ints[kv.Key] = i; break;
                    case string t: s.strings[kv.Key] = t; break;
                }
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s, json));
        }

        public static void SetInt(string key, int value) => Store[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) => Store[key] = value ?? "";
        public static string GetString(string key, string defaultValue) => Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
    }

    public sealed class Resources
    {
        internal static string Key(string path) => path.Replace('\\', '/').Trim().Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            if (Engine.resources.TryGetValue(Key(path), out var o) && o) return Match(o, systemTypeInstance);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            var file = TextFile(Key(path));
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var key = Key(path);
            var found = new List<T>();
            foreach (var kv in Engine.resources)
                if ((key.Length == 0 || kv.Key.StartsWith(key + "/") || kv.Key == key) && kv.Value && Match(kv.Value, typeof(T)) is T t) found.Add(t);
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", key);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                    if (!f.EndsWith(".meta")) found.Add((T)(Object)new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) });
            return found.ToArray();
        }

        /// <summary>
        /// Unloads nothing and returns an operation that is already done, unlike Unity, which frees
        /// unreferenced assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        // a registered prefab answers a request for one of its components too
        static Object Match(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            return o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        static string TextFile(string key)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", key);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!f.EndsWith(".meta")) return f;
            return null;
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // ---- yield instructions ----
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal Coroutine waiter;
        internal bool done;
        internal int frame;
        internal float until;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class AsyncOperation : YieldInstruction
    {
        internal int scene = -1;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    // ---- attributes ----
    public class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text and the space height are dropped here; Unity keeps them to lay out the
    /// Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
}
