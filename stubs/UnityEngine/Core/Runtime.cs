// Stand-in for Unity's runtime services (Time, Application, scenes, Debug, PlayerPrefs, Screen, clipboard), so the scripts can run without the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// deltaTime is fixed at one thirtieth of a second and ignores timeScale in this stub,
        /// unlike Unity, where it is the measured frame time scaled by timeScale.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        public static float realtimeSinceStartup => time;
        public static float timeScale { get; set; } = 1f;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static string absoluteURL => "";
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static int levelCount => EngineHost.sceneNames.Count;

        public static void LoadLevel(string name) => EngineHost.LoadScene(name);
        public static void LoadLevel(int index) => EngineHost.LoadScene(EngineHost.sceneNames[index]);
        public static void LoadLevelAdditive(string name) => EngineHost.LoadScene(name, true);
        public static float GetStreamProgressForLevel(int levelIndex) => 1f;
        public static float GetStreamProgressForLevel(string levelName) => 1f;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => true;
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static void OpenURL(string url) => EngineHost.OpenedURLs.Add(url);
        public static void ExternalEval(string script) => EngineHost.EvaluatedScripts.Add(script);
        public static void ExternalCall(string functionName, params object[] args) =>
            EngineHost.EvaluatedScripts.Add(functionName + "(" + string.Join(", ", args) + ")");
        /// <summary>
        /// Quit does nothing in this stub, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { }
    }

    public static class Debug
    {
        static bool On => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TIMECLICKERS_LOG"));
        static void Write(string kind, object message) { if (On) Console.Error.WriteLine(kind + message); }

        public static bool isDebugBuild => false;
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Data data;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static string FilePath
        {
            get { string p = Environment.GetEnvironmentVariable("TIMECLICKERS_PREFS"); return string.IsNullOrEmpty(p) ? "playerprefs.json" : p; }
        }
        static Data D => data ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath), options) : new Data();
        internal static void Forget() => data = null;
        static void Remove(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }

        /// <summary>
        /// Each Set and DeleteKey writes the whole file at once in this stub, unlike Unity, which
        /// writes to disk only on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); D.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); D.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); D.strings[key] = value; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => D.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => D.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { data = new Data(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(D, options));
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = -2;
        public static Resolution currentResolution => new Resolution { width = 1280, height = 720, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Resolution requestedResolution { get; private set; } = currentResolution;
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // Width and height keep returning 1280 by 720 after this call in this stub, unlike
            // Unity, where Screen.width and Screen.height follow the new resolution.
            requestedResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get => EngineHost.Clipboard; set => EngineHost.Clipboard = value ?? ""; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
    }

    public class TextEditor
    {
        public GUIContent content = new GUIContent();
        bool allSelected;
        public string text { get => content.text; set => content.text = value; }
        public void SelectAll() => allSelected = true;
        public void Copy() { if (allSelected) EngineHost.Clipboard = content.text ?? ""; }
        public bool Paste()
        {
            content.text = (allSelected ? "" : content.text ?? "") + EngineHost.Clipboard;
            allSelected = false;
            return EngineHost.Clipboard.Length > 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public int buildIndex;
        public bool isLoaded => true;
    }

    public static class SceneManager
    {
        /// <summary>
        /// sceneCount stays 1 even after additive loads in this stub, unlike Unity, where it counts
        /// every loaded scene.
        /// </summary>
        public static int sceneCount => 1;
        public static void LoadScene(string sceneName) => Application.LoadLevel(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.LoadScene(sceneName, mode == LoadSceneMode.Additive);
        public static void LoadScene(int sceneBuildIndex) => Application.LoadLevel(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
    }
}
