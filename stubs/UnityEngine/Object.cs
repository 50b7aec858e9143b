// Stand-in for Unity's UnityEngine.Object, written for this project from the calls in src/, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override bool Equals(object other)
        {
            return other is Object obj ? this == obj : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // The type part is the short type name, so a GameObject prints as "name (GameObject)";
            // Unity prints the full name, as in "name (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Host.Instantiate(original, null, null, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Host.Instantiate(original, parent, null, null, false);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Host.Instantiate(original, null, position, rotation, true);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Host.Instantiate(original, parent, position, rotation, true);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Host.Instantiate(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Host.Instantiate(original, parent, null, null, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Instantiate(original, null, position, rotation, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Instantiate(original, parent, position, rotation, true);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Host.ScheduleDestroy(obj, t);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            for (int i = Host.s_objects.Count - 1; i >= 0; i--)
            {
                GameObject go = Host.s_objects[i];
                if (go.IsLive && go.activeInHierarchy)
                {
                    if (go is T asT)
                    {
                        found.Add(asT);
                    }
                    for (int c = go.m_components.Count - 1; c >= 0; c--)
                    {
                        Component component = go.m_components[c];
                        if (component is T match && !component.m_destroyed)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // The instance is only constructed here, with no Awake or OnEnable call, unlike Unity,
            // which runs both when CreateInstance creates a ScriptableObject.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_offsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            return m_offsets.TryGetValue(name, out value) ? value : Vector2.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity's HeaderAttribute keeps it in a public
        /// header field, just as its TooltipAttribute and RangeAttribute keep tooltip, min and max,
        /// which the stubs below also discard.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}

namespace Unity.Collections
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReadOnlyAttribute : System.Attribute
    {
    }
}
