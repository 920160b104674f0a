// Stand-in for the Unity player: the scene and the loop that runs its scripts, driven frame by frame by the start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static List<GameObject> roots = new List<GameObject>();
        static List<Coroutine> routines = new List<Coroutine>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        // what the phone was asked to open (sms:, tel:), and whether the app asked to quit
        public static List<string> opened = new List<string>();
        public static bool quit;

        public static bool busy => routines.Count > 0;

        // the active objects of the scene, in hierarchy order
        public static IEnumerable<GameObject> scene()
        {
            return roots.ToList().SelectMany(active);
        }

        static IEnumerable<GameObject> active(GameObject g)
        {
            return g.activeSelf ? new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => active(c.gameObject))) : Enumerable.Empty<GameObject>();
        }

        // takes an object out of the scene: a prefab, an asset that Instantiate copies
        public static void asset(GameObject g)
        {
            g.transform.detach();
        }

        public static void clear()
        {
            roots.Clear();
            routines.Clear();
            keys.Clear();
            opened.Clear();
            quit = false;
        }

        public static void press(KeyCode key)
        {
            keys.Add(key);
        }

        public static void frame()
        {
            List<MonoBehaviour> scripts = scene().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in scripts.Where(b => !b.started))
            {
                b.started = true;
                send(b, "Start");
            }
            foreach (MonoBehaviour b in scripts)
            {
                send(b, "Update");
            }
            // Each coroutine moves one step per frame whatever it yielded, so any wait lasts one
            // frame here, unlike Unity.
            foreach (Coroutine c in routines.ToList())
            {
                if (!step(c))
                {
                    routines.Remove(c);
                }
            }
            keys.Clear();
        }

        public static void focus(bool focus)
        {
            foreach (MonoBehaviour b in scene().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                send(b, "OnApplicationFocus", focus);
            }
        }

        internal static Coroutine start(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            if (step(c))
            {
                routines.Add(c);
            }
            return c;
        }

        static bool step(Coroutine c)
        {
            try
            {
                return c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
        }

        static void send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
