// Stand-in for Unity's Transform, written for this project from the calls in src/, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = FromToRotation(Vector3.up, value); }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>
        /// With worldPositionStays set, only the world position and rotation are kept, while Unity
        /// also changes the local scale to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.m_children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(unrotated.x / m_localScale.x, unrotated.y / m_localScale.y, unrotated.z / m_localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        private static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 axis = Vector3.Cross(from, to);
            float angle = Mathf.Atan2(axis.magnitude, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
            if (axis.sqrMagnitude < 1e-12f)
            {
                return angle < 90f ? Quaternion.identity : Quaternion.AngleAxis(180f, Vector3.right);
            }
            return Quaternion.AngleAxis(angle, axis.normalized);
        }
    }
}
