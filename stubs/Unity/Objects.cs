// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// inspector attributes. Messages, coroutines and Invoke are run by SceneLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object => SceneLoop.Instantiate(original);
        /// <summary>
        /// Destroy acts at once here and DestroyImmediate does the same, unlike Unity, where
        /// Destroy waits until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj) => SceneLoop.Destroy(obj);
        public static void DestroyImmediate(Object obj) => SceneLoop.Destroy(obj);
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public override string name { get; set; }
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            SceneLoop.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            if (SceneLoop.loaded && before != activeInHierarchy)
            {
                if (value) SceneLoop.Activate(this);
                else       SceneLoop.Deactivate(this);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (SceneLoop.loaded && activeInHierarchy) SceneLoop.Wake(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Any string works as a tag here, unlike Unity, which throws for a tag that is not defined
        /// in its tag manager.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            SceneLoop.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        [NonSerialized] internal bool awoken, enabledSent, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// The search also goes through inactive objects here, unlike Unity, whose
        /// GetComponentInParent skips inactive objects by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Itself first, then its children depth first.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, found, includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t) Collect(child, found, includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, unlike Unity, where turning a
        /// script on or off sends them.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => SceneLoop.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) =>
            SceneLoop.StartCoroutine(this, (IEnumerator)SceneLoop.Send(this, methodName), methodName);

        public void StopCoroutine(string methodName) => SceneLoop.StopCoroutines(this, methodName);

        public void Invoke(string methodName, float time) => SceneLoop.Invoke(this, methodName, time);

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Coroutine { }
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }
}
