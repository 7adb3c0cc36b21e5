// Stand-in for Unity's runtime services (UnityEngine, UnityEngine.SceneManagement): Time, Input,
// PlayerPrefs (in memory, for the run), Debug (to standard output), Application, Camera, Gizmos
// (editor drawing: nothing to do), scenes, JsonUtility, sprites, audio (state only) and particles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        internal static bool mouseDown;
        /// <summary>
        /// Only button 0 can report a press, while Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
    }

    public static class PlayerPrefs
    {
        internal static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        /// <summary>
        /// This does nothing, so values are lost at exit, while Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// The URL is printed instead of being opened in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5f;
        public float aspect = 9f / 16f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return EngineHost.Live().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also fills public properties and needs no Serializable type, unlike
        /// Unity's JsonUtility, and bad JSON throws JsonException rather than Unity's
        /// ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public class Sprite : Object { }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public SpriteDrawMode drawMode;
        public Vector2 size = new Vector2(1, 1);
        public Color color = Color.white;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true, loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// This only sets the flag: no sound plays, and isPlaying stays true until Stop even for a
        /// clip that would end, unlike Unity.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        internal float rate;
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value.constant; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) { return new MinMaxCurve { constant = value }; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }

        /// <summary>Swaps scenes at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName)) EngineHost.pendingScene = sceneName;
        }

        /// <summary>Progress rises to 0.9 over frames; the swap waits for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation { sceneName = sceneName };
            EngineHost.sceneLoads.Add(op);
            return op;
        }

        private static bool Known(string sceneName)
        {
            if (EngineHost.scenes.ContainsKey(sceneName)) return true;
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }
    }
}
