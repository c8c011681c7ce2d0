/*
 * Stand-in for the Unity engine's object model and player loop: objects, components, transforms,
 * MonoBehaviour messages (Awake, Start, Update), coroutines and the deferred Destroy. It is not
 * the engine, only what the game's scripts call of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => this == o as Object;
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame, as in the engine.
        public static void Destroy(Object o) => EngineHost.pendingDestroy.Add((GameObject)o);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Only a GameObject can be the original here; Unity also instantiates a component,
            // returning the copy's matching component.
            GameObject copy = Copy(((GameObject)(Object)original).transform, parent);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            return (T)(Object)copy;
        }

        static GameObject Copy(Transform source, Transform parent)
        {
            var go = new GameObject(source.gameObject.name) { active = source.gameObject.active };
            go.transform.parent = parent;
            foreach (Component c in source.gameObject.components.Skip(1))
            {
                // MemberwiseClone leaves list and reference fields shared with the original, and
                // references into the original's hierarchy unchanged; Unity's Instantiate copies
                // serialized values and remaps such references to the copy.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = go;
                go.components.Add(clone);
            }
            go.transform.localPosition = source.localPosition;
            go.transform.localScale = source.localScale;
            foreach (Transform child in source)
                Copy(child, go.transform);
            return go;
        }

        public static T FindObjectOfType<T>() where T : Object => EngineHost.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineHost.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        Vector3 euler;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        // Children move with their parent; rotation and scale are not passed on.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value + parent.position * -1f;
        }

        public Vector3 localEulerAngles
        {
            get => euler;
            set => euler = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        // Finds a direct child by name, active or not.
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<(IEnumerator routine, int frame, float until)> routines = new List<(IEnumerator, int, float)>();

        // An exception in a script is logged, and the player loop goes on, as in the engine.
        internal void Send(string message)
        {
            try { GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        // Runs to the first yield at once; the player loop resumes it in a later frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Resume(routine);
            return new Coroutine();
        }

        internal void Resume(IEnumerator routine)
        {
            try { if (!routine.MoveNext()) return; }
            catch (Exception e) { Debug.LogError(e); return; }
            // Only WaitForSeconds delays; any other yielded value, a nested coroutine included,
            // resumes one frame later here, whereas Unity waits for a nested coroutine to finish.
            float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
            routines.Add((routine, Time.frameCount, Time.time + wait));
        }
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        internal static int frameCount;
    }

    public static class Input
    {
        internal static int buttonDown = -1;
        public static Vector3 mousePosition;
        /// <summary>
        /// Input here holds one button at a time, set by EngineHost.Click; Unity reports each
        /// button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => buttonDown == button;
    }

    // The host side of the stand-in: what the engine's own executable does around the scripts.
    public static class EngineHost
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> pendingDestroy = new List<GameObject>();
        internal static bool pointerOverUI;
        public static bool QuitRequested;

        // The mouse input that the next frame sees.
        public static void Click(int button, float x, float y, bool overUI)
        {
            Input.buttonDown = button;
            Input.mousePosition = new Vector3(x, y, 0f);
            pointerOverUI = overUI;
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (AudioSource source in Live<AudioSource>()) source.Advance(deltaTime);
            // Awake waits for the next Step in this stub; Unity calls it as soon as an active
            // object gets the script.
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.awoken)) { b.awoken = true; b.Send("Awake"); }
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.started)) { b.started = true; b.Send("Start"); }
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) b.Send("Update");
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) ResumeRoutines(b);
            DestroyPending();
            Input.buttonDown = -1;
            pointerOverUI = false;
        }

        // The components of the objects active in the hierarchy.
        internal static List<T> Live<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        static void ResumeRoutines(MonoBehaviour b)
        {
            var due = b.routines.Where(r => r.frame < Time.frameCount && r.until <= Time.time).ToList();
            foreach (var r in due)
            {
                b.routines.Remove(r);
                if (!b.destroyed) b.Resume(r.routine);
            }
        }

        static void DestroyPending()
        {
            foreach (GameObject go in pendingDestroy)
            {
                go.transform.parent = null;
                foreach (Transform t in Tree(go.transform))
                {
                    objects.Remove(t.gameObject);
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(c => c.destroyed = true);
                }
            }
            pendingDestroy.Clear();
        }

        static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.SelectMany(Tree));

        // Unloads the scene and the engine's state, as a new start of the program would find it.
        public static void Unload()
        {
            objects.Clear();
            pendingDestroy.Clear();
            Time.time = 0f;
            QuitRequested = false;
            PlayerPrefs.values = null;
            UnityEngine.EventSystems.EventSystem.current = null;
            UnityEngine.Localization.Settings.LocalizationSettings.Reset();
        }
    }
}
