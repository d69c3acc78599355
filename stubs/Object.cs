// Stand-in for the game engine's objects and components (see README). Host plays the engine:
// it keeps the objects, sends their messages and runs their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return base.Equals(other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Done at the end of the frame.</summary>
        public static void Destroy(Object obj) { Host.s_pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // Only this GameObject's scene is cleared: its children keep theirs and a child object
            // is not refused. Unity keeps the whole root hierarchy and warns when given a child.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.m_scene = null;
        }

        /// <summary>
        /// Clones the original's GameObject with all its components and their field values, and
        /// returns the clone's counterpart of original.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.m_active = false;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = source.transform.localScale;

            // Children are not cloned, and every field, serialized or not, is copied as it is, so
            // references still point at the source's objects. Unity clones the hierarchy, copies
            // serialized data only and remaps references inside the clone.
            foreach (Component component in source.m_components.Where(c => !(c is Transform)))
            {
                Component copy = clone.AddComponent(component.GetType());
                for (Type type = component.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(copy, field.GetValue(component));
            }

            clone.SetActive(source.activeSelf);
            return original is GameObject ? clone : clone.m_components[source.m_components.IndexOf((Component)original)];
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.LiveComponents().FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.LiveComponents().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        /// <summary>The scene it belongs to; null once given to DontDestroyOnLoad.</summary>
        internal string m_scene;
        readonly Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_scene = SceneManagement.SceneManager.s_loading ?? SceneManagement.SceneManager.s_active;
            Host.s_objects.Add(this);
            m_transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get { return m_transform; } }

        public bool activeSelf { get { return m_active; } }

        /// <summary>
        /// Activating wakes the behaviours that have not woken yet and enables the others;
        /// deactivating disables them and stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;

            foreach (Behaviour behaviour in m_components.OfType<Behaviour>().ToArray())
            {
                if (!value)
                {
                    behaviour.Disable();
                    Host.StopRoutines(behaviour, null);
                }
                else if (!behaviour.m_awoken) behaviour.Wake();
                else behaviour.Enable();
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            // RequireComponent is not honoured in this stub, unlike Unity, which first adds any
            // required component that is missing.
            Component component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (m_active && component is Behaviour) ((Behaviour)component).Wake();
            return component;
        }

        public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject.transform; } }

        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_gameObject.m_components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return m_gameObject.m_components.OfType<T>().ToArray(); }
    }

    /// <summary>A component that can be enabled; the engine sends messages to behaviours.</summary>
    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;
        bool m_onEnableSent;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!value) Disable();
                else if (m_awoken) Enable();
            }
        }

        /// <summary>Enabled, awake and on an active GameObject: it gets Start and updates.</summary>
        internal bool running { get { return m_enabled && m_awoken && !m_destroyed && m_gameObject.m_active; } }

        internal void Wake()
        {
            m_awoken = true;
            Host.Send(this, "Awake");
            Enable();
        }

        internal void Enable()
        {
            if (m_onEnableSent || !running) return;
            m_onEnableSent = true;
            Host.Send(this, "OnEnable");
        }

        internal void Disable()
        {
            if (!m_onEnableSent) return;
            m_onEnableSent = false;
            Host.Send(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield.</summary>
        public void StartCoroutine(IEnumerator routine) { Host.StartRoutine(this, routine, null); }

        /// <summary>Starts a method by name; only these are stopped by StopCoroutine(string).</summary>
        public void StartCoroutine(string methodName)
        {
            Host.StartRoutine(this, (IEnumerator)Host.FindMessage(GetType(), methodName).Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) { Host.StopRoutines(this, methodName); }

        public void StopAllCoroutines() { Host.StopRoutines(this, null); }
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>Its state callbacks are called by the engine's animator (played by the host).</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Transform : Component
    {
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * Scale(m_parent.lossyScale, m_localPosition, false); }
            set
            {
                m_localPosition = m_parent == null ? value :
                    Scale(m_parent.lossyScale, new Quaternion(Num.Quaternion.Inverse(m_parent.rotation.m_q)) * (value - m_parent.position), true);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : new Quaternion(m_parent.rotation.m_q * m_localRotation.m_q); }
            set { m_localRotation = m_parent == null ? value : new Quaternion(Num.Quaternion.Inverse(m_parent.rotation.m_q) * value.m_q); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Scale(m_parent.lossyScale, m_localScale, false); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }

        static Vector3 Scale(Vector3 scale, Vector3 v, bool divide)
        {
            return divide ? new Vector3(v.x / scale.x, v.y / scale.y, v.z / scale.z) : new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);
        }
    }
}
