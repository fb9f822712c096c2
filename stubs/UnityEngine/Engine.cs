// A stand-in for the Unity engine: scenes, saved values, resources, input, screen and the phone's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Kept in memory, read from a file in the working directory at first use and written back by Save.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, object> saved;

        static Dictionary<string, object> prefs => saved ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 3)).ToDictionary(p => p[0], p => p[1] == "i" ? int.Parse(p[2]) : (object)p[2])
            : new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        public static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + (p.Value is int ? "\ti\t" : "\ts\t") + p.Value));
    }

    // Reads the Resources folder beside the build output: a .csv is a TextAsset, a .prefab a GameObject whose
    // lines name its child paths, any other file a blank Sprite or AudioClip; a missing path gives null.
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            switch (Path.GetExtension(file))
            {
                case ".csv":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".prefab":
                    GameObject prefab = new GameObject(name);
                    foreach (string line in File.ReadAllLines(file)) Player.Make(line, prefab.transform);
                    return prefab;
                default:
                    return systemTypeInstance == typeof(AudioClip) ? new AudioClip { name = name } : new Sprite { name = name };
            }
        }
    }

    public enum TouchPhase { Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector3 position;
        public TouchPhase phase;
    }

    // The host sets the touch for one frame.
    public static class Input
    {
        public static Touch? touch;
        public static int touchCount => touch == null ? 0 : 1;
        public static Touch GetTouch(int index) => touch.Value;
    }

    public struct Ray { }
    public struct RaycastHit { public Collider collider; }

    public class Camera
    {
        public static Camera main { get; } = new Camera();
        public Ray ScreenPointToRay(Vector3 pos) => new Ray();
    }

    // Nothing has a shape or a place: a ray hits the first active object with a Collider.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { collider = Player.active.Select(g => g.GetComponent(typeof(Collider))).FirstOrDefault(c => c != null) as Collider };
            return hitInfo.collider != null;
        }
    }

    public struct Resolution { public int width, height; }
    public static class Screen { public static Resolution currentResolution; }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // The phone's sign-in and ad calls: each is printed and does nothing else.
    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName) => Console.WriteLine("android: " + methodName);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) where T : new() => new T();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    // LoadScene takes effect at the end of the frame, when the host builds the scene.
    public static class SceneManager
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        public static string pending;
        static Scene scene;

        public static Scene GetActiveScene() => scene;
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Open(string name)
        {
            scene.name = name;
            pending = null;
        }
    }
}

namespace UnityEngine.EventSystems
{
    // The host's tap is never over a UI control: buttons are pressed with its `press` command instead.
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
