// A stand-in for the Unity engine: the player loop that host/ drives, one fixed 0.02 s frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        public const float frameLength = 0.02f;
        static int frame;
        static float time => frame * frameLength;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator run;
            public float at;
        }

        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();

        // Start before a script's first Update, then Update, then the coroutines and invokes that are due;
        // at the end of the frame the destroyed objects leave the scene with their scripts and coroutines.
        public static void Frame()
        {
            foreach (MonoBehaviour s in Running())
                if (!s.started) { s.started = true; Call(s, "Start"); }
            foreach (MonoBehaviour s in Running()) Call(s, "Update");
            foreach (Routine r in routines.ToArray())
                if (time >= r.at - 0.001f && routines.Remove(r)) Step(r);
            foreach (GameObject g in doomed)
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                else SceneManager.roots.Remove(g);
            doomed.Clear();
            scripts.RemoveAll(s => !InScene(s));
            routines.RemoveAll(r => !InScene(r.owner));
            frame++;
        }

        static MonoBehaviour[] Running() => scripts.Where(s => InScene(s) && s.gameObject.activeInHierarchy).ToArray();
        static bool InScene(Component c) => SceneManager.roots.Contains(c.transform.root.gameObject);

        // Runs a coroutine to its next yield; a WaitForSeconds waits on the frame clock, any other yield one frame.
        internal static void Step(Routine r)
        {
            try
            {
                if (!r.run.MoveNext()) return;
            }
            catch (Exception e) { Log(e); return; }
            r.at = time + (r.run.Current is WaitForSeconds w ? w.seconds : frameLength);
            routines.Add(r);
        }

        // Calls a script's method, public or not, as the engine does; an exception is logged and play goes on.
        public static void Call(object target, string method, params object[] args)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        static void Log(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);

        // Closes the scene: its objects, scripts and coroutines are gone.
        public static void Clear(string scene)
        {
            SceneManager.roots.Clear();
            scripts.Clear();
            routines.Clear();
            doomed.Clear();
            SceneManager.Open(scene);
        }

        // The active objects of the scene, each before its children.
        public static IEnumerable<GameObject> active => Active(SceneManager.roots.Select(g => g.transform));

        static IEnumerable<GameObject> Active(IEnumerable<Transform> list) =>
            list.Where(t => t.gameObject.activeSelf).ToArray().SelectMany(t => Active(t.children).Prepend(t.gameObject));

        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // Makes each object of a path that is not there yet, under a parent or as a root of the scene;
        // a name that ends in '!' is made inactive.
        public static GameObject Make(string path, Transform under = null)
        {
            foreach (string part in path.Split('/'))
            {
                string name = part.TrimEnd('!');
                Transform t = under == null ? SceneManager.roots.Find(g => g.name == name)?.transform : under.Find(name);
                if (t == null)
                {
                    GameObject g = new GameObject(name) { activeSelf = !part.EndsWith("!") };
                    if (under == null) SceneManager.roots.Add(g);
                    else g.transform.SetParent(under, false);
                    t = g.transform;
                }
                under = t;
            }
            return under.gameObject;
        }
    }
}
