// Stand-in for UnityEngine's rendering, particles, sound, input, Application and PlayerPrefs: plain state, no output
// device. PlayerPrefs keeps its values for real, in a plain text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] private Material instance;

        // A copy of its own on first read, as Unity does.
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = sharedMaterial = new Material(sharedMaterial);
                return instance;
            }
            set => instance = sharedMaterial = value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        internal MinMaxCurve rate = 10;
        internal MinMaxGradient gradient;

        /// <summary>
        /// Play only sets isPlaying here, whereas Unity's Play starts emitting particles.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public EmissionModule emission => new EmissionModule { system = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value; }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxGradient color { get => system.gradient; set => system.gradient = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float time;
        public bool ignoreListenerVolume;
        public bool ignoreListenerPause;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() { isPlaying = false; time = 0; }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// This prints the link and records it in SceneLoop.OpenedURLs, instead of opening it as
        /// Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Opens " + url);
            SceneLoop.OpenedURLs.Add(url);
        }

        /// <summary>
        /// This only raises a flag for the host loop, whereas Unity's Quit shuts down the player.
        /// </summary>
        public static void Quit() => SceneLoop.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        internal static string path = "PlayerPrefs.txt";
        internal static Dictionary<string, string> values;

        // Read on first use: one "key<TAB>value" a line.
        private static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('\t', 2)).ToDictionary(kv => kv[0], kv => kv[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllLines(path, Values.Select(kv => kv.Key + "\t" + kv.Value));

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string v) ? v : defaultValue;
    }
}
