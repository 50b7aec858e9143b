// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour, written for this project from the calls in src/, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_prefab;
        private readonly Transform m_transform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Host.s_objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsLive
        {
            get
            {
                Transform root = m_transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !m_destroyed && !root.gameObject.m_prefab;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            if (value)
            {
                Host.AwakeHierarchy(this);
            }
            else
            {
                Host.StopInactiveCoroutines();
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (!Host.s_building && IsLive && activeInHierarchy)
            {
                Host.AwakeComponent(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.m_activeSelf)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Collect(go.transform.GetChild(i).gameObject, found, includeInactive);
            }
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

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutinesOf(this);
        }
    }
}
