// Stand-in for Unity's engine services (no renderer, no audio output): Debug to stdout, a simulated
// clock, host-fed input, Application, PlayerPrefs (memory + optional JSON file), assets, audio and
// animator bookkeeping, attributes, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Simulated clock advanced by Engine.Step.</summary>
    public static class Time
    {
        internal static double Now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float time => (float)Now;
        public static float realtimeSinceStartup => (float)Now;
    }

    public enum KeyCode
    {
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303
    }

    /// <summary>Fed by the host; what is fed applies from the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _pending = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
        static readonly Queue<(Vector3, bool)> _pointer = new Queue<(Vector3, bool)>();
        static bool _held, _pressed, _released;

        /// <summary>Host: key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => _pending.Add(key);

        /// <summary>Host: pointer (mouse button 0) position and state; each queued change applies to its own frame.</summary>
        public static void SetPointer(Vector3 position, bool down) => _pointer.Enqueue((position, down));

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && _pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && _released;

        internal static void NextFrame()
        {
            _down.Clear();
            _down.UnionWith(_pending);
            _pending.Clear();
            _pressed = _released = false;
            if (_pointer.Count == 0) return;
            var (pos, down) = _pointer.Dequeue();
            mousePosition = pos;
            _pressed = down && !_held;
            _released = !down && _held;
            _held = down;
        }

        internal static void Reset()
        {
            _pending.Clear(); _down.Clear(); _pointer.Clear();
            _held = _pressed = _released = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by Quit: the host ends its loop.</summary>
        public static bool isQuitting { get; internal set; }
        public static void Quit() => isQuitting = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>In memory; also saved to the JSON file named by GAME_PREFS_FILE (if set) on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS_FILE");

        static Dictionary<string, object> Values => _values ??= Load();

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)) return d;
            foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                d[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                          : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
            return d;
        }

        public static void Save()
        {
            if (!string.IsNullOrEmpty(FilePath)) File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);

        internal static void Reset() => _values = null;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
    }

    public class Camera : Behaviour { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Host: a silent clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    /// <summary>No sound: playing state and time follow the clock.</summary>
    public class AudioSource : Behaviour
    {
        double _startedAt;
        bool _playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public void Play()
        {
            _playing = true;
            _startedAt = Time.Now;
            Debug.Log("Audio: " + clip?.name + " plays at volume " + Math.Round(volume, 2));
        }
        public void Stop() => _playing = false;
        float Elapsed => (float)(Time.Now - _startedAt);
        public bool isPlaying => _playing && clip != null && (loop || Elapsed < clip.length);
        public float time => !isPlaying ? 0 : loop && clip.length > 0 ? Elapsed % clip.length : Elapsed;
    }

    /// <summary>No animation: keeps parameters; a trigger given a clip (SetClip) sends its event method to the GameObject when the clip ends.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        readonly Dictionary<string, (float length, string method)> _clips = new Dictionary<string, (float, string)>();
        internal double _eventAt;
        internal string _eventMethod;
        internal bool _pending;

        /// <summary>Host: SetTrigger(trigger) plays a clip of that length, then sends eventMethod (if any); a newer such trigger replaces it.</summary>
        public void SetClip(string trigger, float length, string eventMethod) => _clips[trigger] = (length, eventMethod);

        public void SetTrigger(string name)
        {
            _params[name] = true;
            if (!_clips.TryGetValue(name, out var clip)) return;
            _eventAt = Time.Now + clip.length;
            _eventMethod = clip.method;
            _pending = true;
            if (!Engine.Animators.Contains(this)) Engine.Animators.Add(this);
        }

        public void SetInteger(string name, int value) => _params[name] = value;
        public void SetFloat(string name, float value) => _params[name] = value;
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && v is bool b && b;
    }

    public static class RectTransformUtility
    {
        /// <summary>Plain mapping: the screen point is the world point (overlay canvas), keeping the rect's z.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>Raised at the end of the frame after LoadScene, once the old scene's roots (but DontDestroyOnLoad ones) are destroyed; the host builds the scene in it.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);

        internal static void Loaded(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}

namespace UnityEngine.Serialization
{
    internal class Placeholder { }
}
