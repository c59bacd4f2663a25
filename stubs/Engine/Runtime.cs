// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, PlayerPrefs,
// JsonUtility, Debug, Camera, textures, and plain recorders for meshes, batching, the animator and
// the Android bridge. Only what the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double last;
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
        /// <summary>Real time at the start of the frame.</summary>
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; internal set; }
        internal static void BeginFrame()
        {
            var now = Engine.clock.Elapsed.TotalSeconds;
            deltaTime = last == 0 ? 1f / 60 : (float)Math.Min(now - last, 1.0 / 3);
            last = now;
            time = (float)now;
        }
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Set by the host: one touch and mouse button that begin on the frame of a press, keys down for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool pressed, began;
        public static Vector3 mousePosition;
        public static int touchCount { get { return pressed ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            // The index is ignored and the same single touch is returned for any value, whereas
            // Unity throws for an index at or past touchCount.
            return new Touch { phase = began ? TouchPhase.Began : TouchPhase.Moved, position = mousePosition };
        }
        public static bool GetMouseButtonDown(int button) { return button == 0 && began; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        internal static void Press(Vector3 at) { mousePosition = at; pressed = began = true; }
        internal static void Move(Vector3 by) { mousePosition += by; }
        internal static void Release() { pressed = false; }
        internal static void KeyDown(KeyCode key) { keys.Add(key); }
        internal static void EndFrame() { began = false; keys.Clear(); }
        internal static void Clear() { EndFrame(); pressed = false; mousePosition = Vector3.zero; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    /// <summary>Set by the host.</summary>
    public static class Screen
    {
        public static int width = 540, height = 960;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public static class Application
    {
        /// <summary>Desktop unless the host sets it.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        static string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valdara");
        /// <summary>Exists when read, as Unity makes it before the scripts run.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataFolder); return dataFolder; }
            set { dataFolder = value; }
        }
        /// <summary>The build output, which holds StreamingAssets/.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static int targetFrameRate = -1;
    }

    /// <summary>Kept in a plain JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return values;
            }
        }
        static T Get<T>(string key, T defaultValue)
        {
            // A value stored under another type is converted with Convert.ChangeType here, while
            // Unity returns the default value when the stored type differs.
            lock (gate) return Values.TryGetValue(key, out var v) ? (T)Convert.ChangeType(v, typeof(T)) : defaultValue;
        }
        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values[key] = value;
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        /// <summary>Every change is already written.</summary>
        public static void Save() { }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key)
        {
            lock (gate) if (Values.Remove(key)) File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    /// <summary>Hands on to Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        /// <summary>
        /// Newtonsoft also writes public properties and dictionaries, which Unity's JsonUtility
        /// skips, since it handles only serializable fields.
        /// </summary>
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    /// <summary>Writes to stdout.</summary>
    public static class Debug
    {
        static readonly object gate = new object();
        public static void Log(object message) { lock (gate) Console.WriteLine(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception e) { Log("Exception: " + e); }
    }

    public static class WWW
    {
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    /// <summary>Maps screen pixels to world units one to one.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public enum TextureFormat { RGBA32 = 4, ETC2_RGBA8 = 47 }
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { }

        /// <summary>Reads width and height from a PNG or JPEG header; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4); height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
                {
                    int marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = BigEndian(data, i + 5, 2); width = BigEndian(data, i + 7, 2);
                        return true;
                    }
                }
            return false;
        }
        static int BigEndian(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = v << 8 | d[at + i];
            return v;
        }

        /// <summary>Places the textures in rows in this atlas and returns each one's UV rect, in input order.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            // The atlas width has no upper bound here, unlike Unity's overload, which caps the
            // atlas at 2048 pixels and scales textures down to fit.
            int rowWidth = Math.Max(textures.Max(t => t.width), (int)Math.Sqrt(textures.Sum(t => (double)t.width * t.height)));
            var places = new List<int[]>();
            int x = 0, y = 0, rowHeight = 0;
            foreach (var t in textures)
            {
                if (x > 0 && x + t.width > rowWidth) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                places.Add(new[] { x, y, t.width, t.height });
                x += t.width + padding;
                rowHeight = Math.Max(rowHeight, t.height);
            }
            width = places.Max(p => p[0] + p[2]);
            height = y + rowHeight;
            return places.Select(p => new Rect((float)p[0] / width, (float)p[1] / height, (float)p[2] / width, (float)p[3] / height)).ToArray();
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Only the name is copied, whereas Unity's copy constructor also takes the source's shader
        /// and all its properties.
        /// </summary>
        public Material(Material source) { name = source == null ? "" : source.name; }
    }

    /// <summary>Records what it is asked to combine.</summary>
    public class Mesh : Object
    {
        public CombineInstance[] combined = new CombineInstance[0];
        public void CombineMeshes(CombineInstance[] combine) { combined = combine; }
    }
    public struct CombineInstance { public Mesh mesh; public Matrix4x4 transform; }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    /// <summary>Records the roots it is asked to batch.</summary>
    public static class StaticBatchingUtility
    {
        public static readonly List<GameObject> Combined = new List<GameObject>();
        public static void Combine(GameObject root) { Combined.Add(root); }
    }

    public class Animator : Behaviour { }
    public struct AnimatorStateInfo { }
    public class ScriptableObject : Object { }
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class TouchScreenKeyboard { }

    /// <summary>Stands in for the Android bridge: records each object made and each call; answers nothing.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Calls.Add("new " + className); }
        public void Call(string methodName, params object[] args) { Calls.Add(className + "." + methodName); }
        public T GetStatic<T>(string fieldName) { Calls.Add(className + "." + fieldName); return default(T); }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
