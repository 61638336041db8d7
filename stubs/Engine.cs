// Stand-in for the Unity engine, not the engine: the scene, messages, coroutines and frames that the
// game's scripts call, and Engine, the part a host calls to build a scene and step it (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        internal virtual bool gone => destroyed;

        // False when missing or destroyed, as the scripts test objects.
        public static implicit operator bool(Object o) { return (object)o != null && !o.gone; }

        // Copies the object with its children and component fields; references inside the copy
        // point at the copies.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Engine.Copy((GameObject)(Object)original, map);
            copy.name += "(Clone)";
            copy.transform.parent = parent;
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out object to))
                            f.SetValue(c, to);
            if (Engine.running)
                foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().ToList())
                    Engine.Message(b, "Awake");
            return (T)(Object)copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { Engine.doomed.Add(obj); }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { active = value; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (Engine.running && c is MonoBehaviour b)
                Engine.Message(b, "Awake");
            return c;
        }

        // Active scene objects only: prefabs are outside the scene.
        public static GameObject Find(string name) { return Engine.Live().FirstOrDefault(g => g.name == name); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(g => g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool gone => gameObject.destroyed;
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        internal Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) { Engine.Run(this, routine); }
        public void StopAllCoroutines()
        {
            foreach (Engine.Routine r in Engine.routines.Where(r => r.owner == this).ToList())
            {
                r.stopped = true;
                Engine.routines.Remove(r);
            }
        }
        public static void print(object message) { Debug.Log(message); }
    }

    // Positions are world positions; a child moves with its parent, without scale or rotation.
    public class Transform : Component
    {
        Vector3 place;
        Transform up;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => place;
            set
            {
                foreach (Transform child in children)
                    child.position += value - place;
                place = value;
            }
        }
        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        public void Rotate(Vector3 eulers) { eulerAngles += eulers; }
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }

        // Setting it keeps the world position.
        public Transform parent
        {
            get => up;
            set
            {
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
            }
        }
    }

    /// <summary>
    /// The host's part: builds nothing itself, but wakes the scene a host built, steps its frames,
    /// presses keys and delivers messages by name.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
            public bool stopped;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static HashSet<object> pressed = new HashSet<object>();
        internal static bool running;
        static int frame;
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The scene's objects, active or not, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => g.activeInHierarchy); }

        /// <summary>Keeps a built object out of the scene as a prefab for Resources.Load.</summary>
        public static void Prefab(string path, GameObject prefab)
        {
            foreach (Transform t in Tree(prefab.transform))
                objects.Remove(t.gameObject);
            Resources.prefabs[path] = prefab;
        }

        static IEnumerable<Transform> Tree(Transform t) { return new[] { t }.Concat(t.children.SelectMany(Tree)); }

        /// <summary>Sends Awake to the scene the host has built; later objects wake as they come.</summary>
        public static void Begin()
        {
            running = true;
            foreach (MonoBehaviour b in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()))
                Message(b, "Awake");
        }

        /// <summary>A key or mouse button (an int) that reads as down for the next frame.</summary>
        public static void Press(object keyOrButton) { pressed.Add(keyOrButton); }

        /// <summary>One frame of 1/60 s: Start, FixedUpdate, Update, coroutines, then Destroy.</summary>
        public static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            Input.down = pressed;
            pressed = new HashSet<object>();
            List<MonoBehaviour> live = Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live.Where(started.Add))
                Message(b, "Start");
            foreach (MonoBehaviour b in live)
                Message(b, "FixedUpdate");
            foreach (MonoBehaviour b in live.Where(b => b))
                Message(b, "Update");
            foreach (Routine r in routines.ToList())
                if (!r.stopped && r.frame < frame && Time.time >= r.until)
                    Step(r);
            foreach (GameObject g in doomed.OfType<GameObject>())
            {
                g.transform.parent = null;
                foreach (Transform t in Tree(g.transform))
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            }
            doomed.Clear();
            routines.RemoveAll(r => !r.owner);
            Input.down.Clear();
        }

        /// <summary>
        /// Calls the named method, public or private, static too, on the object itself and on each of
        /// its scripts, with one argument or none; a string is parsed to the parameter's type.
        /// False when none has it.
        /// </summary>
        public static bool Send(GameObject target, string method, object arg = null)
        {
            bool found = false;
            foreach (object o in new object[] { target }.Concat(target.components.OfType<MonoBehaviour>()).ToList())
            {
                MethodInfo m = o.GetType().GetMethods(Any).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null)
                    continue;
                found = true;
                Type type = arg == null ? null : m.GetParameters()[0].ParameterType;
                Invoke(o, m, arg == null ? new object[0] : new[] { arg is string s && type != typeof(string) ? Convert.ChangeType(s, type, CultureInfo.InvariantCulture) : arg });
            }
            return found;
        }

        /// <summary>Saves PlayerPrefs, as the engine does on quitting.</summary>
        public static void Quit() { PlayerPrefs.Save(); }

        /// <summary>Empties the scene, prefabs, coroutines and clock, for a new scene in the same process.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            started.Clear();
            pressed.Clear();
            Resources.prefabs.Clear();
            running = false;
            frame = 0;
            Time.time = 0;
        }

        internal static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                Component clone = c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        internal static void Message(object target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, Any, Type.EmptyTypes);
            if (m != null)
                Invoke(target, m, new object[0]);
        }

        // An exception in a script is printed and the frame goes on, as in the engine.
        static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); more = false; }
            if (!more || r.stopped)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }
}
