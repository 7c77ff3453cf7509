// A stand-in for the Unity engine, not Unity itself: objects, components, the scene and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(null, map);
            foreach (Component component in map.Values.OfType<Component>())
            {
                foreach (FieldInfo field in Host.Fields(component.GetType()))
                {
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                }
            }
            // The copy is always activated here; Unity's Instantiate keeps the original's active
            // state.
            copy.SetActive(true);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Results come in object creation order here; Unity promises no order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && inScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !Host.loading && activeInHierarchy)
            {
                Host.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            // Deactivating never calls OnDisable here, as Unity does.
            if (!wasActive && activeInHierarchy && !Host.loading)
            {
                Host.Enable(this);
            }
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = parent != null && activeSelf };
            map[this] = copy;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            map[transform] = copy.transform;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Clone(copy);
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone(GameObject owner)
        {
            // A shallow copy of every field, private ones too, so arrays and lists are shared with
            // the original; Unity copies serialized fields anew and leaves unserialized fields at
            // their defaults.
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<(IEnumerator routine, int frame)> coroutines = new List<(IEnumerator, int)>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((routine, Host.frame));
            }
        }

        internal override Component Clone(GameObject owner)
        {
            var clone = (MonoBehaviour)base.Clone(owner);
            clone.awoken = clone.started = false;
            clone.coroutines = new List<(IEnumerator, int)>();
            return clone;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Only adds the parents' positions; Unity also applies their rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = worldPosition;
        }

        /// <summary>
        /// relativeTo is ignored and the move is always in world space; in Unity, Space.Self turns
        /// the move by the object's rotation.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) => position += translation;

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180 / MathF.PI, MathF.Atan2(d.x, d.z) * 180 / MathF.PI, 0);
        }

        public void LookAt(Transform target) => LookAt(target.position);
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    /// <summary>The host's side of the stand-in: scenes, the frame step, input and the quit flag.</summary>
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        internal static int frame;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void Load(int buildIndex)
        {
            objects.ForEach(o => o.inScene = false);
            objects = new List<GameObject>();
            touching.Clear();
            axes.Clear();
            loading = true;
            // Loads at once here; Unity's LoadScene takes effect at the end of the frame and does
            // not clear input axes.
            try { scenes[buildIndex](); }
            finally { loading = false; }
            foreach (GameObject o in objects.ToList())
            {
                foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (o.activeInHierarchy && !behaviour.awoken)
                    {
                        Wake(behaviour);
                    }
                }
            }
        }

        /// <summary>One frame: Start and Update, then triggers, then coroutines.</summary>
        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
            // Triggers are checked after Update, as spheres by radius; Unity runs physics before
            // Update and needs a Rigidbody and a trigger collider.
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            touching.RemoveWhere(pair => !pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy || !Overlap(pair.Item1, pair.Item2));
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy && Overlap(a, b) && touching.Add((a, b)))
                    {
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", b));
                        b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", a));
                    }
                }
            }
            // As in Unity, deactivating an object stops its coroutines.
            foreach (MonoBehaviour behaviour in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                foreach (var coroutine in behaviour.coroutines.ToList())
                {
                    // Whatever a coroutine yields is ignored here, so each yield, WaitForSeconds
                    // included, waits exactly one frame.
                    if (coroutine.frame < frame && behaviour.gameObject.activeInHierarchy && !coroutine.routine.MoveNext())
                    {
                        behaviour.coroutines.Remove(coroutine);
                    }
                }
                if (!behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.coroutines.Clear();
                }
            }
        }

        private static bool Overlap(Collider a, Collider b) => Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;

        private static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void Enable(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Wake(behaviour);
            }
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Enable(child.gameObject);
                }
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, "OnEnable");
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // An exception from a script leaves Step here; Unity logs it and goes on with the
            // other scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.Load(sceneBuildIndex);
    }
}
