// Stands in for the engine: objects, game objects, components and transforms, as the scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string m_name;
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        // A destroyed object counts as null.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? b && ReferenceEquals(a, b) : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object FindObjectOfType(Type type) { return Found(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type) { return (Object[]) Typed(type, Found(type)); }

        // Only components of active objects in the loaded scene are found.
        static IEnumerable<Component> Found(Type type)
        {
            foreach (GameObject g in Engine.s_objects)
                if (g.active && !g.m_destroyed)
                    foreach (Component c in g.m_components)
                        if (type.IsInstanceOfType(c)) yield return c;
        }

        // An array of the asked type, so that casts such as (AI[]) hold.
        internal static Array Typed(Type type, IEnumerable<Component> found)
        {
            Component[] all = found.ToArray();
            Array result = Array.CreateInstance(type, all.Length);
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static Object Instantiate(Object original)
        {
            Transform t = Root(original).transform;
            return Instantiate(original, t.position, t.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject g = Root(original);
            GameObject clone = g.Clone();
            clone.name = g.name + " (Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Component c = original as Component;
            return c ? clone.m_components[g.m_components.IndexOf(c)] : clone;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object o) { Engine.s_destroy.Add(o); }

        public static void DontDestroyOnLoad(Object o) { Root(o).m_keep = true; }

        static GameObject Root(Object o) { Component c = o as Component; return c ? c.gameObject : (GameObject) o; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_keep;
        public int layer;
        public bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform) m_components[0]; } }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.m_children)
                child.gameObject.SetActiveRecursively(state);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            return (Component[]) Typed(type, m_components.FindAll(type.IsInstanceOfType));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component) Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            return c;
        }

        internal Component GetComponentInChildren(Type type)
        {
            if (!active) return null;
            Component c = GetComponent(type);
            foreach (Transform child in transform.m_children)
                c = c ?? child.gameObject.GetComponentInChildren(type);
            return c;
        }

        internal GameObject Clone()
        {
            GameObject g = new GameObject(name);
            g.layer = layer;
            g.active = active;
            g.m_components.Clear();
            foreach (Component c in m_components)
                g.m_components.Add(c.CloneTo(g));
            foreach (Transform child in transform.m_children)
                child.gameObject.Clone().transform.parent = g.transform;
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public Rigidbody rigidbody { get { return (Rigidbody) GetComponent(typeof(Rigidbody)); } }
        public Renderer renderer { get { return (Renderer) GetComponent(typeof(Renderer)); } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
        public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }

        internal virtual Component CloneTo(GameObject g)
        {
            Component c = (Component) MemberwiseClone();
            c.m_gameObject = g;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool m_started;

        internal override Component CloneTo(GameObject g)
        {
            MonoBehaviour b = (MonoBehaviour) base.CloneTo(g);
            b.m_started = false;
            return b;
        }
    }

    // World positions only: moving a parent does not move its children.
    public sealed class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value) value.m_children.Add(this);
            }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { if (value.sqrMagnitude > 0) rotation = Quaternion.LookRotation(value); }
        }

        internal override Component CloneTo(GameObject g)
        {
            Transform t = (Transform) base.CloneTo(g);
            t.m_parent = null;
            t.m_children = new List<Transform>();
            return t;
        }
    }
}
