/*
 * Stand-in for the engine's object model: Object, GameObject, Component, Transform and
 * MonoBehaviour, with only the members the scripts call, and Engine, the stand-in's own frame
 * loop for the start and the tests.
 */
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// A new active GameObject named "name(Clone)" with the original's local transform values
        /// and a copy of each of its components; its behaviours start in the next frame.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.m_gameObject = copy;
                copy.m_components.Add(clone);
            }
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// The object leaves the scene at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.s_destroyed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform = new Transform();
        private bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
            m_transform.m_gameObject = this;
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public void SetActive(bool value)
        {
            m_active = value;
        }

        /// <summary>
        /// The first component of type T or of a type derived from it.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }
    }

    /// <summary>
    /// Start, Update and OnGUI are found by name and called by Engine.Frame.
    /// </summary>
    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        private Transform m_parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Setting it keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                m_parent = value;
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Turns both position and rotation by angle degrees about a world axis through point.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            return m_parent == null ? point : m_parent.TransformPoint(point);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_parent != null)
            {
                point = m_parent.InverseTransformPoint(point);
            }
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }
    }

    /// <summary>
    /// The stand-in's frame loop, for the start and the tests: the scene's objects and one call a frame.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> s_destroyed = new List<GameObject>();
        private static readonly HashSet<MonoBehaviour> s_started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// Empties the scene and sets the clock and the input back, for a new scene.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            s_destroyed.Clear();
            s_started.Clear();
            Time.time = 0;
            Input.mouseHeld = false;
            Input.touches = new Touch[0];
            Input.NextFrame();
        }

        /// <summary>
        /// Runs one frame: the clock advances, Start runs on each active behaviour not yet started,
        /// then Update on each, then OnGUI; destroyed objects leave at the end.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.time += seconds;
            Time.deltaTime = seconds;
            Input.NextFrame();
            GUI.drawn.Clear();
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeSelf)
                {
                    foreach (Component component in go.m_components)
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            behaviours.Add(behaviour);
                        }
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (s_started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (string message in new string[] { "Update", "OnGUI" })
            {
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    Call(behaviour, message);
                }
            }
            foreach (GameObject go in s_destroyed)
            {
                objects.Remove(go);
            }
            s_destroyed.Clear();
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(behaviour, null);
            }
        }
    }
}
