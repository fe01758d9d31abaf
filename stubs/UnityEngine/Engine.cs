// Stand-in for the Unity engine: the objects, the messages it sends to scripts and the frame loop
// that sends them. The example and the tests build a level and drive it with Engine.Step and Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();
        public static bool HasQuit { get; internal set; }

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            touching.Clear();
            Input.Held.Clear();
            Input.Axes.Clear();
            Time.time = 0;
            Application.targetFrameRate = -1;
            HasQuit = false;
        }

        // Sets a serialized field by name, private [SerializeField] ones too, as a scene does.
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, AnyInstance).SetValue(target, value);
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end && !HasQuit)
            {
                Step();
            }
        }

        public static void Step()
        {
            // Each step is a fixed 1/targetFrameRate, or 1/60 when none is set, whatever real time
            // passes; Unity measures the frame.
            Time.deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awake))
            {
                b.awake = true;
                Send(b, "Awake");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled))
            {
                Send(b, "Update");
            }
            Physics();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled))
            {
                Send(b, "LateUpdate");
            }
            // Coroutines run after LateUpdate here, and one started during this step's Update
            // resumes again within the same step after a yield of null, where Unity waits a frame.
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (coroutines.Contains(c) && Time.time >= c.resumeAt)
                {
                    Advance(c);
                }
            }
            foreach (var invoke in invokes.Where(i => Time.time >= i.at).ToArray())
            {
                invokes.Remove(invoke);
                Send(invoke.target, invoke.method);
            }
        }

        internal static IEnumerable<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

        private static IEnumerable<MonoBehaviour> Behaviours() => Active<MonoBehaviour>();

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            // Any value but WaitForSeconds, WaitForEndOfFrame too, counts as no wait here; Unity
            // resumes WaitForEndOfFrame late in the same frame.
            c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add((target, method, Time.time + delay));
        }

        private static void Send(Component target, string message, params object[] args)
        {
            target.GetType().GetMethod(message, AnyInstance)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // Bodies move by their velocity (no gravity, no collisions); a trigger's scripts hear of the
        // colliders that overlap it. Colliders under one body, or under none, don't meet.
        private static void Physics()
        {
            foreach (Rigidbody body in Active<Rigidbody>().Where(r => !r.isKinematic))
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            var colliders = Active<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                Rigidbody triggerBody = Body(trigger);
                foreach (Collider other in colliders.Where(c => Body(c) != triggerBody && Overlap(c, trigger)))
                {
                    now.Add((trigger, other));
                    Tell(trigger, other, touching.Contains((trigger, other)) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            }
            foreach (var (trigger, other) in touching.Except(now))
            {
                Tell(trigger, other, "OnTriggerExit");
            }
            touching = now;
        }

        private static void Tell(Collider trigger, Collider other, string message)
        {
            foreach (MonoBehaviour b in trigger.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message, other);
            }
        }

        private static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() is Rigidbody body)
                {
                    return body;
                }
            }
            return null;
        }

        private static bool Overlap(Collider a, Collider b)
        {
            // Boxes are compared along world axes and rotation is ignored, unlike Unity's
            // BoxCollider, which turns with its transform.
            Vector3 gap = a.transform.position - b.transform.position, reach = (a.size + b.size) * .5f;
            return Math.Abs(gap.x) <= reach.x && Math.Abs(gap.y) <= reach.y && Math.Abs(gap.z) <= reach.z;
        }
    }

    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() where T : Object => Engine.Active<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also sends OnEnable or OnDisable to the object's
            // scripts.
            activeSelf = value;
        }

        // As loading a scene does, a script's events are there before anything is added to them.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields(Engine.AnyInstance))
            {
                if (field.FieldType == typeof(UnityEvent) && field.GetValue(component) == null)
                {
                    field.SetValue(component, new UnityEvent());
                }
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Any tag string is compared as given; Unity throws for a tag the project does not define.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable, as Unity does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class SerializeField : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        A,
        D,
        S,
        W,
        Space
    }

    // Plain stand-in for keyboard and mouse: the keys and axes that the example or a test holds.
    public static class Input
    {
        public static HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public static Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            // Quit only sets HasQuit, which Run and the example's loop check; Unity closes the
            // player instead.
            Engine.HasQuit = true;
        }
    }
}
