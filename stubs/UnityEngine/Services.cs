// Stand-in for the Unity engine (UnityEngine): engine services (Time, Debug, PlayerPrefs, Resources, Application,
// Screen, Input, Camera). Game time moves only with StandIns.Engine.Frame; PlayerPrefs live in a file in the folder
// that StandIns.StandInSettings.PrefsFolder names; Debug writes to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIns;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("WARNING: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("EXCEPTION: " + exception);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> values;

        static string FilePath => Path.Combine(StandInSettings.PrefsFolder, "playerprefs.json");

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                return values;
            }
        }

        internal static void Reload() => values = null;

        static string Get(string key, string type) =>
            Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, "int") is string s ? int.Parse(s) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = new[] { "int", value.ToString() };

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, "float") is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public static void SetFloat(string key, float value) =>
            Values[key] = new[] { "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) };

        public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;
        public static void SetString(string key, string value) => Values[key] = new[] { "string", value };

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public static class Resources
    {
        // What the host registered under the path; a sound with nothing registered is a blank clip named by its path.
        public static Object Load(string path)
        {
            if (Engine.resources.TryGetValue(path, out Object asset))
                return asset;
            if (!path.StartsWith("sounds/"))
                return null;
            var clip = new AudioClip { name = path };
            Engine.resources[path] = clip;
            return clip;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is a fixed value. Unity returns the version string set for the project.
        /// </summary>
        public static string version => "1.0.0";
        /// <summary>
        /// This is a fixed value, so NotReachable never comes back here. Unity reports the device's
        /// actual network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit() => Engine.QuitRequested = true;
    }

    // A 1080x1920 phone screen.
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static KeyCode? keyUp;

        public static bool GetKeyUp(KeyCode key) => keyUp == key;
    }

    // An orthographic camera: orthographicSize world units from the screen's centre to its top edge.
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        /// <summary>
        /// Unity's default orthographic size for a new camera is 5.
        /// </summary>
        public float orthographicSize = 10f;

        Camera()
        {
            cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera" && Engine.InScene(c.gameObject));
            }
        }

        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        /// <summary>
        /// Only the camera's position is used here and its rotation is ignored. Unity maps the
        /// point through the camera's full transform.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + c.x, (p.y - Screen.height / 2f) / PixelsPerUnit + c.y, p.z + c.z);
        }
    }
}
