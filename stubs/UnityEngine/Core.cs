// Stand-in for the engine's plain services (Debug, Mathf, Random, Time, Input, Screen, Application,
// PlayerPrefs, Resources, Color, Vector2/3, AudioSource, Animator and the inspector attributes):
// only the members the scripts and the host call. Sounds, URLs, quitting and log lines are printed
// for the person at the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Say("[log] " + message);
        public static void LogWarning(object message) => Engine.Say("[warning] " + message);

        public static void LogError(object message)
        {
            Engine.Errors++;
            Engine.Say("[error] " + message);
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        /// <summary>
        /// Only the int overloads exist here, unlike Unity, whose Mathf also has float Max, Min and
        /// Clamp.
        /// </summary>
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Abs(float value) => Math.Abs(value);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>Both bounds are included.</summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s every frame, unlike Unity, where deltaTime follows the real time between
        /// frames.
        /// </summary>
        public static float deltaTime => Engine.DeltaTime;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        /// <summary>
        /// Only button 0 ever reports in this stub; in Unity the other mouse buttons report too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && Engine.mouseUp;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080x1920, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        /// <summary>The folder named by PERSISTENT_DATA_PATH, else one under the user's local data; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "card-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

        public static void OpenURL(string url) => Engine.Say("[url] " + url);

        public static void Quit()
        {
            Engine.Say("[app] quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Kept as key=value lines in a file under persistentDataPath, so choices last between runs.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static int GetInt(string key) => Read().TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// Does nothing in this stub, since SetInt already writes the file; in Unity, Save writes
        /// pending changes to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Resources
    {
        /// <summary>Reads Assets/Resources/&lt;path&gt;.json under the working directory; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine("Assets", "Resources", path + ".json");
            // Only TextAsset loads in this stub, any other type gives null, while Unity's
            // Resources.Load loads any asset type.
            if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);

        /// <summary>
        /// Prints "#RRGGBB" without alpha, unlike Unity's "RGBA(r, g, b, a)".
        /// </summary>
        public override string ToString() => "#" + string.Concat(new[] { r, g, b }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")));
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.Say("[audio] play " + clip?.name);
        }

        public void Stop()
        {
            isPlaying = false;
            Engine.Say("[audio] stop " + clip?.name);
        }
    }

    /// <summary>A store of parameters; no clip plays. The scene may give it clip events: when a
    /// trigger is set, the named method is called on this object after the delay.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<(string trigger, float delay, string method)> events = new List<(string, float, string)>();

        public void AddClipEvent(string trigger, float delay, string method) => events.Add((trigger, delay, method));

        public IEnumerable<string> FlagsOn => flags.Where(f => f.Value).Select(f => f.Key);

        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.TryGetValue(name, out var value) && value;
        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            flags[name] = true;
            foreach (var e in events.Where(e => e.trigger == name)) Engine.SendLater(this, e.method, e.delay);
        }

        /// <summary>
        /// Always empty in this stub, unlike Unity, which returns the clips playing on that layer.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class AnimationClip : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
