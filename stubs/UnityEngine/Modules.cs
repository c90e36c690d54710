// Stand-in for the Unity engine's modules that the scripts call: Time, Input, Physics, Camera,
// Screen, Application, Debug, PlayerPrefs, JsonUtility, WaitForSeconds, the inspector attributes,
// and the audio, particle and animation components. There is no speaker or renderer here: sounds
// and effects are written to EngineHost.Played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => EngineHost.time;
        /// <summary>
        /// This is a fixed 1/60 second on every frame, whereas Unity reports the measured length of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Keys and touches are those the host set for the current frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        /// <summary>True when an active sphere collider on a layer in the mask overlaps the sphere.</summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            // Only sphere colliders count, and each one's centre is its transform position with
            // the radius unscaled. In Unity, every collider shape on the masked layers takes part.
            return EngineHost.Objects.Any(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0
                && go.components.OfType<SphereCollider>().Any(c => Vector3.Distance(c.transform.position, position) < radius + c.radius));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920, whereas Unity reads the size of the actual display or
        /// window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>A camera looking straight down the y axis, orthographic.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => EngineHost.Objects.Where(go => go.activeInHierarchy && go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>World x goes to screen x and world z to screen y; the screen centre is the camera's.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Camera rotation is ignored, so every camera looks straight down. Unity projects
            // through the camera's own rotation and projection.
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            Vector3 eye = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - eye.x) * pixelsPerUnit, Screen.height / 2f + (position.z - eye.z) * pixelsPerUnit, eye.y - position.y);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// This is the current directory, whereas Unity gives a per-application data folder.
        /// </summary>
        public static string persistentDataPath = ".";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Keys kept in a plain text file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string text = Regex.Unescape(parts[2]);
                        values[parts[1]] = parts[0] == "int" ? int.Parse(text) : text;
                    }
                }
                return values;
            }
        }

        internal static void Forget() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => (kv.Value is int ? "int" : "string") + "\t" + kv.Key + "\t"
                + kv.Value.ToString().Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")));
        }
    }

    /// <summary>Public fields to JSON and back, through System.Text.Json.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// With IncludeFields, public fields and public properties are written, while private
        /// [SerializeField] fields are not. Unity's JsonUtility writes serializable fields only,
        /// including those private ones.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// This stays true until Stop is called, since no clip ever ends here, whereas Unity clears
        /// it when playback finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            EngineHost.Record("sound " + (clip?.name ?? name));
        }

        public void Stop()
        {
            if (isPlaying) EngineHost.Record("stopped " + (clip?.name ?? name));
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot) => EngineHost.Record("sound " + oneShot?.name);
    }

    public class ParticleSystem : Behaviour
    {
        public bool playOnAwake = true;
        float lifetime = 1f;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public float startLifetimeMultiplier { get => system.lifetime; set => system.lifetime = value; }
        }

        void Awake()
        {
            if (playOnAwake) Play();
        }

        public void Play() => EngineHost.Record("effect " + name);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }
}
