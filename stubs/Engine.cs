// Stand-in for Unity (UnityEngine), not Unity itself: the scene's objects, behaviours and frame loop that the
// game's scripts call, with no renderer, physics or raycast. The host (example/) builds the scene and steps it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original)
        {
            // Unity clones a component's whole GameObject; here a non-GameObject is copied alone.
            return original.Copy();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)original.Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        internal virtual Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
        public ParticleEmitter particleEmitter => (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
        internal IEnumerable<Component> Components => components;

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.Call(component, "Main"); // Unity runs a UnityScript's Main when the script is loaded
            return component;
        }

        public void SendMessage(string methodName, object value = null)
        {
            // Unity's SendMessage logs an error when no component has the method; here such a
            // message is silently dropped.
            foreach (Component component in components.ToArray())
                Engine.Call(component, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.Find(g => g.active && g.name == name);
        }

        internal override Object Copy()
        {
            // Unity adds "(Clone)" only to the root copy; here each copied child gets it too.
            GameObject copy = new GameObject(name + "(Clone)") { active = active };
            transform.CopyTo(copy.transform);
            for (int i = 1; i < components.Count; i++)
                copy.Add(components[i].Clone());
            foreach (Transform child in transform.children)
                ((GameObject)child.gameObject.Copy()).transform.Attach(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public AudioSource audio => (AudioSource)gameObject.GetComponent(typeof(AudioSource));

        public bool active
        {
            get => gameObject.active;
            set => gameObject.active = value;
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine_Auto(IEnumerator routine)
        {
            // Unlike Unity, the routine is not tied to this behaviour, so it keeps running when
            // the object is deactivated.
            Engine.StartCoroutine(routine);
        }

        public static void print(object message)
        {
            Engine.log.Add("print " + message);
        }

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        Vector3 localPosition; // relative to the parent
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Unlike Unity, world position ignores the parents' localScale.
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value
                : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        // as in Unity, a new parent keeps the child where it is in the world
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);
        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public Vector3 up => rotation * Vector3.up;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        internal void CopyTo(Transform copy)
        {
            copy.localPosition = localPosition;
            copy.localRotation = localRotation;
            copy.localScale = localScale;
        }
    }

    // The frame loop that Unity runs: the host calls Step for each frame.
    public static class Engine
    {
        const float frameTime = 1f / 60f;
        static int frame;
        static float time => frame * frameTime;
        public static readonly List<string> log = new List<string>(); // sounds, addresses opened, prints
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<(IEnumerator routine, int frame, float until)> coroutines =
            new List<(IEnumerator, int, float)>();
        static readonly List<Event> events = new List<Event>();

        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            events.Clear();
            log.Clear();
            frame = 0;
            Application.quitting = false;
        }

        public static void Queue(Event input)
        {
            events.Add(input);
        }

        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in Behaviours())
                Call(b, "Update");
            Input.down.Clear();
            foreach (var c in coroutines.ToArray())
                if (c.frame < frame && c.until <= time)
                {
                    coroutines.Remove(c);
                    StartCoroutine(c.routine);
                }
            // Unity also sends a Layout event before each event; here OnGUI sees only the queued
            // input and one Repaint.
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events.ToArray())
            {
                Event.current = e;
                GUI.drawn.Clear();
                foreach (MonoBehaviour b in Behaviours())
                    Call(b, "OnGUI");
            }
            events.Clear();
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity's WaitForFixedUpdate or WWW, any yielded value other than
            // WaitForSeconds just waits one frame.
            if (routine.MoveNext())
                coroutines.Add((routine, frame, routine.Current is WaitForSeconds wait ? time + wait.seconds : time));
        }

        internal static void Call(Component target, string methodName, object value = null)
        {
            MethodInfo method = target.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return;
            object result;
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                // Unity logs a script callback's exception and goes on; here it is rethrown and
                // ends the run.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator routine)
                StartCoroutine(routine);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            // Unlike Unity's activeInHierarchy, only each object's own flag counts, so children of
            // an inactive object still run.
            foreach (GameObject g in scene.ToArray())
                if (g.active)
                    foreach (Component c in g.Components)
                        if (c is MonoBehaviour b)
                            list.Add(b);
            return list;
        }
    }
}
