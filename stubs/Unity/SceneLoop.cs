// The stand-in engine's own host interface (not a Unity name): the host (example/ and the tests) loads the scene it
// built, steps frames in Unity's message order and clears everything. It also runs Instantiate, Destroy, messages,
// coroutines and Invoke for the UnityEngine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class SceneLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loaded;

        private class Routine { public MonoBehaviour owner; public string name; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public float wakeTime; public int lastFrame; }
        private class Pending { public MonoBehaviour owner; public string name; public float dueTime; }

        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Pending> invokes = new List<Pending>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;

        /// <summary>Exceptions thrown by the scripts' messages: logged and passed over, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>The URLs Application.OpenURL was asked to open.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>The PlayerPrefs file; the default is PlayerPrefs.txt in the working folder.</summary>
        public static string PrefsPath { get => PlayerPrefs.path; set { PlayerPrefs.path = value; PlayerPrefs.values = null; } }

        /// <summary>Every object the host built, in the order it built them.</summary>
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>Sends Awake and OnEnable to each component of every active object.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) Wake(c);
            }
        }

        /// <summary>One frame of 1/60 s (scaled by Time.timeScale).</summary>
        public static void Step()
        {
            frame++;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Live()) if (!b.started && IsLive(b)) { b.started = true; Send(b, "Start"); }
            // Triggers are checked once a frame and FixedUpdate is never sent, unlike Unity's
            // fixed-timestep physics loop.
            if (Time.timeScale > 0) Triggers.Step();
            foreach (MonoBehaviour b in Live()) if (b.started && IsLive(b)) Send(b, "Update");
            RunInvokes();
            RunCoroutines();
            DG.Tweening.DOTween.Step();
            foreach (MonoBehaviour b in Live()) if (b.started && IsLive(b)) Send(b, "LateUpdate");
            foreach (AudioSource source in objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<AudioSource>()))
            {
                if (source.isPlaying) source.time += Time.frameTime;
            }
            Input.keysDown.Clear();
        }

        /// <summary>Runs frames for that many seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)MathF.Round(seconds / Time.frameTime); i > 0 && !QuitRequested; i--) Step();
        }

        /// <summary>Presses a key: Input.GetKeyDown sees it during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>Disables and forgets every object, routine, tween, trigger contact and the loaded PlayerPrefs.</summary>
        public static void Clear()
        {
            // OnDisable first, so the scripts let go of static events.
            if (loaded) foreach (GameObject go in objects.Where(go => go.transform.parent == null && go.activeSelf).ToArray()) Deactivate(go);
            objects.Clear(); routines.Clear(); invokes.Clear(); Exceptions.Clear(); OpenedURLs.Clear();
            DG.Tweening.DOTween.Clear();
            Triggers.Clear();
            loaded = false; QuitRequested = false;
            Time.time = 0; Time.timeScale = 1;
            AudioListener.volume = 1;
            PlayerPrefs.values = null;
            Input.keysDown.Clear();
            VoxelBusters.NativePlugins.NPBinding.UI.Reset();
        }

        private static List<MonoBehaviour> Live() =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        private static bool IsLive(Component c) =>
            !c.destroyed && c.enabledSent && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        // ---------------------------------------------------------------- messages

        internal static void Wake(Component c)
        {
            if (!c.gameObject.activeInHierarchy || c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (!c.enabledSent && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform) if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.enabledSent) continue;
                c.enabledSent = false;
                Send(c, "OnDisable");
                routines.RemoveAll(r => r.owner == c);
            }
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>Calls the named method whatever its access; returns its result, or null where there is none.</summary>
        internal static object Send(Component target, string method, params object[] args)
        {
            MethodInfo info = Find(target.GetType(), method, args.Length);
            if (info == null) return null;
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
                return null;
            }
        }

        private static void Log(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        private static MethodInfo Find(Type type, string method, int argCount)
        {
            if (methods.TryGetValue((type, method + argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == argCount);
            }
            return methods[(type, method + argCount)] = found;
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            Routine r = new Routine { owner = owner, name = name };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name) => routines.RemoveAll(r => r.owner == owner && r.name == name);

        private static void RunCoroutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.lastFrame == frame || !routines.Contains(r) || Time.time < r.wakeTime) continue;
                Advance(r);
            }
        }

        private static void Advance(Routine r)
        {
            r.lastFrame = frame;
            while (r.stack.Count > 0)
            {
                bool more;
                try { more = r.stack.Peek().MoveNext(); }
                catch (Exception e) { Log(e); routines.Remove(r); return; }
                if (!more) { r.stack.Pop(); continue; }
                object current = r.stack.Peek().Current;
                if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                // Any yielded value other than an enumerator or WaitForSeconds resumes next frame,
                // so yielding the Coroutine from StartCoroutine does not wait for it to finish,
                // unlike Unity.
                r.wakeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
            routines.Remove(r);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay) =>
            invokes.Add(new Pending { owner = owner, name = name, dueTime = Time.time + delay });

        private static void RunInvokes()
        {
            foreach (Pending p in invokes.Where(p => Time.time >= p.dueTime).ToArray())
            {
                invokes.Remove(p);
                if (!p.owner.destroyed) Send(p.owner, p.name);
            }
        }

        // ---------------------------------------------------------------- Instantiate and Destroy

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject copy = CloneObject(source, map, pairs);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, from.GetType(), map);
            if (loaded && copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            // The copy keeps the source's name, unlike Unity, which appends "(Clone)" to an
            // instantiated object's name.
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component twin = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(twin);
                map[c] = twin;
                pairs.Add((c, twin));
            }
            foreach (Transform child in source.transform)
            {
                CloneObject(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied too, unless readonly or [NonSerialized], unlike
                    // Unity, which copies only public fields and those marked [SerializeField].
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        // References inside the copied hierarchy point at the copy; [Serializable] classes, arrays and lists are copied.
        private static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Object && !map.ContainsKey(value) || value.GetType().IsValueType || value is Delegate) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            // An instance of a class without [Serializable] is shared with the copy, unlike Unity,
            // which does not serialize such a field and leaves the copy's field as its constructor
            // set it.
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object twin = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = twin;
            CopyFields(value, twin, type, map);
            return twin;
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (loaded && go.activeInHierarchy) Deactivate(go);
                go.transform.SetParent(null, false);
                Forget(go);
            }
            else if (obj is Component c)
            {
                if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
                routines.RemoveAll(r => r.owner == c);
                c.gameObject.components.Remove(c);
            }
            // OnDestroy is never sent here, unlike Unity, which sends it to the scripts of a
            // destroyed object that had been active.
            obj.destroyed = true;
        }

        private static void Forget(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform) Forget(child.gameObject);
        }
    }
}
