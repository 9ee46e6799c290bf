// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, PlayerPrefs, Resources,
// SceneManager and the Input the host feeds. Written from the scripts' calls; not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Host-fed clocks, logging, preferences kept in a text file, sound loading and scene requests
    /// are provided here. BeginFrame advances Time once per frame, scaling the step by timeScale,
    /// and Reset zeroes every clock except realtimeSinceStartup.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        static float scale = 1;
        public static float timeScale { get => scale; set => scale = Math.Max(0, value); }
        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * scale;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = 0; scale = 1; frameCount = 0; fixedDeltaTime = 0.02f; }
    }

    public static class Debug
    {
        /// <summary>Where the log lines go; standard output unless the host says otherwise.</summary>
        public static Action<string> Sink = Console.WriteLine;
        public static void Log(object message) => Sink(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Log(message);
        /// <summary>
        /// Warnings and errors are printed exactly like Log, with no level and no stack trace,
        /// unlike Unity.
        /// </summary>
        public static void LogError(object message) => Log(message);
        /// <summary>One line: the type, the message and the method that threw.</summary>
        public static void LogException(Exception e) =>
            Log($"{e.GetType().Name}: {e.Message} (at {e.TargetSite?.DeclaringType?.Name}.{e.TargetSite?.Name})");
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float t) { }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always Android, and isMobilePlatform is always true, unlike Unity, which reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => AppContext.BaseDirectory;
        /// <summary>No browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Engine.Quit();
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 320;
    }

    /// <summary>Ints, floats and strings kept in a file beside the running build.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length < 3) continue;
                        values[p[1]] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                                     : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
                    }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }
        /// <summary>Forgets what is in memory, so that the next read comes from the file, as in a new run.</summary>
        public static void Reload() => values = null;
    }

    public static class Resources
    {
        /// <summary>The folder Resources/ beside the build.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>
        /// Only .wav files load, as AudioClip; any other type gives null, unlike Unity, which also
        /// loads textures, prefabs and other assets.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(AudioClip) || type == typeof(Object))
            {
                var file = Path.Combine(Folder, path + ".wav");
                return File.Exists(file) ? AudioClip.FromWav(path, File.ReadAllBytes(file)) : null;
            }
            return null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        static readonly List<(string name, AsyncOperation op, MonoBehaviour runner)> loads = new List<(string, AsyncOperation, MonoBehaviour)>();
        /// <summary>
        /// Always one scene, and GetSceneAt ignores its index, unlike Unity, which counts and
        /// returns each loaded scene.
        /// </summary>
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
        public static Scene GetSceneAt(int index) => new Scene { name = Engine.sceneName };
        /// <summary>The scene is loaded at the end of this frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so Additive goes through the same request as Single, unlike Unity,
        /// which keeps the open scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName);
        /// <summary>
        /// The index is ignored and the current scene is requested again, where Unity loads the
        /// scene at that build index.
        /// </summary>
        public static void LoadScene(int index) => Engine.RequestScene(Engine.sceneName);

        /// <summary>Progress rises to 0.9 over a few frames and holds there until allowSceneActivation; then the scene loads.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            var host = new GameObject("AsyncSceneLoad");
            host.hideFlags = HideFlags.DontSave;
            Object.DontDestroyOnLoad(host);
            host.AddComponent<AsyncLoader>().Begin(sceneName, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void SceneLoaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);

        sealed class AsyncLoader : MonoBehaviour
        {
            string scene;
            AsyncOperation op;
            internal void Begin(string s, AsyncOperation o) { scene = s; op = o; }
            void Update()
            {
                // Progress climbs 0.3 per frame, so it goes 0.3, 0.6, 0.9 over three Update calls
                // before activation is checked.
                if (op.progress < 0.9f) { op.progress = Mathf.Min(0.9f, op.progress + 0.3f); return; }
                if (!op.allowSceneActivation) return;
                op.progress = 1;
                op.isDone = true;
                Engine.RequestScene(scene);
                Destroy(gameObject);
            }
        }
    }
}
