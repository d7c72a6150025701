// Stand-in for the Unity engine: time, the input device, logs, the application, JSON and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    /// <summary>A device: the host sets keys, named axes and buttons, the mouse and the joysticks.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>(), lastAxes = new Dictionary<string, float>();
        internal static bool[] mouseButtons = new bool[3], lastMouseButtons = new bool[3];
        internal static string[] joysticks = new string[0];

        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta => new Vector2(0, GetAxis("Mouse ScrollWheel"));

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        /// <summary>
        /// Both readings are the same value here, whereas Unity's GetAxis smooths keyboard input by
        /// sensitivity and gravity and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetButtonDown(string name) => GetAxis(name) != 0 && (!lastAxes.TryGetValue(name, out float v) || v == 0);
        public static bool GetMouseButton(int button) => mouseButtons[button];
        public static string[] GetJoystickNames() => joysticks;

        static IEnumerable<string> Buttons(Dictionary<string, float> a) => a.Where(p => p.Value != 0 && !p.Key.StartsWith("Mouse")).Select(p => p.Key);
        public static bool anyKey => keys.Count > 0 || mouseButtons.Any(b => b) || Buttons(axes).Any();
        public static bool anyKeyDown => keys.Except(lastKeys).Any() || Enumerable.Range(0, 3).Any(i => mouseButtons[i] && !lastMouseButtons[i])
            || Buttons(axes).Except(Buttons(lastAxes)).Any();

        internal static void EndFrame()
        {
            lastKeys = new HashSet<KeyCode>(keys);
            lastAxes = new Dictionary<string, float>(axes);
            lastMouseButtons = (bool[])mouseButtons.Clone();
        }

        internal static void Clear()
        {
            keys.Clear();
            axes.Clear();
            mouseButtons = new bool[3];
            joysticks = new string[0];
            mousePosition = Vector3.zero;
            EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isPlaying => true;
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class LayerMask
    {
        static Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            // An unknown name gets the next free number from 8 up, so the first one gets 8,
            // whereas Unity returns -1 for a layer name that is not defined.
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = 8 + layers.Count;
            return layer;
        }
    }

    /// <summary>Hands on to System.Text.Json: public fields.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes public properties and skips private fields marked
        /// SerializeField, whereas Unity's JsonUtility writes public and SerializeField fields and
        /// no properties.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>Reads the Resources folder of the build output; the file's extension gives the asset's type.</summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                if (!cache.TryGetValue(file, out Object asset)) cache[file] = asset = Read(file);
                if (type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".wav": return new AudioClip(name, File.ReadAllBytes(file));
                case ".mixer": return new Audio.AudioMixer(name, File.ReadAllLines(file));
                case ".mat": return new Material(name);
                case ".png": return new Sprite { name = name };
                case ".prefab": return Host.Asset(Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement));
                default: return null;
            }
        }

        /// <summary>A prefab file: { "name", "components": [type names], "children": [prefabs] }.</summary>
        static GameObject Build(JsonElement e)
        {
            Type[] types = e.GetProperty("components").EnumerateArray().Select(c => typeof(Object).Assembly.GetType(c.GetString())).ToArray();
            GameObject go = new GameObject(e.GetProperty("name").GetString(), types);
            foreach (JsonElement child in e.GetProperty("children").EnumerateArray()) Build(child).transform.SetParent(go.transform, false);
            return go;
        }
    }
}
