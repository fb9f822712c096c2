// A stand-in for the Unity engine: the GameObject tree, its components and the assets that Resources loads.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Unity's operator also gives false for a destroyed object; here only a null reference
        /// does, so a destroyed object still tests true.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;

        // Copies a prefab tree into the scene as a new root.
        public static Object Instantiate(Object original)
        {
            GameObject copy = Copy((GameObject)original);
            copy.name += "(Clone)";
            SceneManager.roots.Add(copy);
            return copy;
        }

        static GameObject Copy(GameObject original)
        {
            // Unlike Unity's Instantiate, which clones every component, the copy gets only names,
            // active flags and children, with no components beyond a fresh Transform.
            GameObject copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Player.doomed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public bool activeSelf = true;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Sets the flag only; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public Component GetComponent(System.Type type) => components.Find(type.IsInstanceOfType);

        // The engine's own components are added the first time they are asked for; scripts are not.
        public T GetComponent<T>() where T : Component, new() =>
            (T)GetComponent(typeof(T)) ?? (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)) ? null : AddComponent<T>());

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour script)
            {
                Player.scripts.Add(script);
                // Awake runs at once even on an inactive object, while Unity waits until the
                // object is first active.
                Player.Call(script, "Awake");
            }
            return component;
        }

        // A name with '/' is a path from a root; a plain name matches an object at any depth.
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Player.active)
                if (name.Contains('/') ? Player.PathOf(g.transform) == name : g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;
        public T GetComponent<T>() where T : Component, new() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Vector3 localPosition;
        public Quaternion localRotation;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform root => parent == null ? this : parent.root;

        // Finds inactive children too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
                if ((t = t.children.Find(c => c.name == n)) == null) break;
            return t;
        }

        /// <summary>
        /// worldPositionStays is ignored and the local values are kept, whereas Unity with true
        /// changes them to keep the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            SceneManager.roots.Remove(gameObject);
            (parent = p).children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Player.Step(new Player.Routine { owner = this, run = routine });
        public void StopCoroutine(IEnumerator routine) => Player.routines.RemoveAll(r => r.run == routine);
        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Player.Call(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Collider : Component { }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class TextAsset : Object { public string text; }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    // Plays no sound: the clip is what it would play.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public void Play() { }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 zero => new Vector3(0, 0, 0);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Image : Component { public Sprite sprite; }
    public class CanvasScaler : Component { public float matchWidthOrHeight; }
    public class Toggle : Component { public bool isOn; }
}
