// Stand-in for the Unity engine: the scene's objects, components and scripts, only as the app's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // copies the whole hierarchy with its components; references to objects inside the original point at their copies
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here, and no Awake runs on the copies, unlike Unity,
            // which also copies from a component and calls Awake.
            var source = original as GameObject;
            GameObject copy = GameObject.copy(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object value = f.GetValue(c);
                            f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            copy.name = source.name + "(Clone)";
            Player.roots.Add(copy);
            return (T)map[original];
        }

        /// <summary>
        /// The object only leaves the scene, at once, where Unity destroys it after the current
        /// frame and also accepts a single component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).transform.detach();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        GameObject(string name, bool inscene)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform.
            components.Add(new RectTransform { gameObject = this });
            if (inscene)
            {
                Player.roots.Add(this);
            }
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // a script added to an object gets what a loaded scene gives its serialized fields
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            serialized(c, 0);
            components.Add(c);
            return c;
        }

        static void serialized(object target, int depth)
        {
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && t == typeof(string))
                {
                    value = string.Empty;
                }
                else if (value == null && t.IsArray)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (value == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && t.Assembly != typeof(string).Assembly && depth < 7)
                {
                    value = value ?? Activator.CreateInstance(t);
                    serialized(value, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        public static GameObject Find(string name)
        {
            // A name containing '/' is matched whole here, not taken as a hierarchy path as in
            // Unity.
            return Player.scene().FirstOrDefault(g => g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws.
            return Player.scene().Where(g => g.tag == tag).ToArray();
        }

        internal static GameObject copy(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name, false) { tag = source.tag, active = source.active };
            var t = (RectTransform)g.transform;
            var s = (RectTransform)source.transform;
            t.localPosition = s.localPosition;
            t.localScale = s.localScale;
            t.sizeDelta = s.sizeDelta;
            map[source] = g;
            map[s] = t;
            foreach (Component c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in s.children)
            {
                copy(child.gameObject, map).transform.parent = t;
            }
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine is not tied to this script and keeps running after its object is
            // deactivated, unlike Unity, which stops it.
            return Player.start(routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentof;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentof;
            set
            {
                // localPosition is kept, so the world position moves, unlike Unity, which keeps
                // the world position when parent is set.
                detach();
                parentof = value;
                if (value == null)
                {
                    Player.roots.Add(gameObject);
                }
                else
                {
                    value.children.Add(this);
                }
            }
        }

        public Vector3 position
        {
            // Parent scale and rotation are ignored here, unlike Unity.
            get => parentof == null ? localPosition : parentof.position + localPosition;
            set => localPosition = parentof == null ? value : value - parentof.position;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            if (parentof != null)
            {
                parentof.children.Remove(this);
                parentof.children.Add(this);
            }
        }

        internal void detach()
        {
            if (parentof == null)
            {
                Player.roots.Remove(gameObject);
            }
            else
            {
                parentof.children.Remove(this);
            }
            parentof = null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
