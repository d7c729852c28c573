// Plain stand-in for the Unity engine, not the engine itself: objects, components and scripts, with only the
// members that src/ and host/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in the engine.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the object with its components and children; references inside the original point at the copy's
        /// own parts. The copy is awake at once when it is active.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, map);
            foreach (Object o in map.Values)
            {
                for (Type t = o.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object mine))
                            f.SetValue(o, mine);
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.up = null;
            clone.transform.parent = parent;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (clone.activeInHierarchy)
                Engine.Awaken(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)original.MemberwiseClone();
            map[original] = copy;
            copy.components = new List<Component>();
            foreach (Component c in original.components)
            {
                var k = (Component)c.MemberwiseClone();
                map[c] = k;
                copy.components.Add(k);
                if (k is MonoBehaviour b)
                    b.awoken = b.started = false;
            }
            var t = (Transform)map[original.transform];
            t.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, map);
                t.children.Add((Transform)map[child]);
            }
            return copy;
        }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool kept;

        /// <summary>A new object stands in the running scene; typeof(RectTransform) gives it a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) < 0 ? new Transform() : new RectTransform();
            Attach(transform);
            Engine.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                    return found;
            }
            return default;
        }

        /// <summary>Active, with every parent active, in the running scene.</summary>
        public bool activeInHierarchy => activeSelf && (transform.up is null ? Engine.roots.Contains(this) : transform.up.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy)
                Engine.Awaken(this);
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().Find(g => g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    /// <summary>Position is the parent's position plus localPosition; children keep their creation order.</summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform up;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => up;
            set
            {
                if (up is null)
                    Engine.roots.Remove(gameObject);
                else
                    up.children.Remove(this);
                up = value;
                if (value is null)
                    Engine.roots.Add(gameObject);
                else
                    value.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => up is null ? localPosition : up.position + localPosition;
            set => localPosition = up is null ? value : value - up.position;
        }

        public Transform GetChild(int index) => children[index];
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>Scripts: the engine calls their Awake, Start, FixedUpdate, Update and OnTriggerEnter by name.</summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield; the engine resumes it once its WaitForSeconds has passed.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        public static void print(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
