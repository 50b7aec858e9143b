/*
 * Cubic Bezier spline over its control points, kept in the spline's own space: four points make one
 * curve, and each further three points add a curve. t runs from 0 to 1 across all the curves.
 */
namespace KWGameplay
{
    using UnityEngine;

    public class Spline : MonoBehaviour
    {
        [SerializeField]
        private Vector3[] m_points = new Vector3[]
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };

        public int ControlPointCount
        {
            get { return m_points.Length; }
        }

        public int CurveCount
        {
            // Extra points past a full curve are unused: 4 points make 1 curve, 7 make 2, and 5 or
            // 6 still make 1.
            get { return (m_points.Length - 1) / 3; }
        }

        public Vector3 GetControlPoint(int index)
        {
            return m_points[index];
        }

        public void SetControlPoint(int index, Vector3 point)
        {
            m_points[index] = point;
        }

        public Vector3 GetPointInternal(float t)
        {
            int i = GetCurveStart(ref t);
            return GetBezierPoint(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t);
        }

        public Vector3 GetPoint(float t)
        {
            // GetPointInternal stays in the spline's local space; this returns the same point in
            // world space.
            return transform.TransformPoint(GetPointInternal(t));
        }

        public Vector3 GetVelocity(float t)
        {
            int i = GetCurveStart(ref t);
            Vector3 derivative = GetBezierDerivative(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t);
            // Subtracting the world position leaves the derivative turned and scaled like a
            // direction, without the translation.
            return transform.TransformPoint(derivative) - transform.position;
        }

        /// <summary>
        /// Adds the straight-line distances between steps + 1 sampled world points. With steps = 0
        /// the loop does not run and the result is 0.
        /// </summary>
        public float GetLengthApproximately(float t0, float t1, int steps = 10)
        {
            float length = 0f;
            Vector3 previous = GetPoint(t0);
            for (int i = 1; i <= steps; i++)
            {
                Vector3 current = GetPoint(Mathf.Lerp(t0, t1, (float)i / steps));
                length += Vector3.Distance(previous, current);
                previous = current;
            }
            return length;
        }

        private int GetCurveStart(ref float t)
        {
            // Picks the curve and local t. With 7 points and t = 0.75: 0.75 * 2 = 1.5, curve 1
            // starts at point 3 and local t is 0.5. A t of 1 or more uses the last four points
            // with local t = 1.
            t = Mathf.Clamp01(t);
            int i;
            if (t >= 1f)
            {
                t = 1f;
                i = m_points.Length - 4;
            }
            else
            {
                t *= CurveCount;
                i = (int)t;
                t -= i;
                i *= 3;
            }
            return i;
        }

        private static Vector3 GetBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            // Cubic Bernstein form: t = 0 gives p0 and t = 1 gives p3.
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        private static Vector3 GetBezierDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            // Derivative of that cubic. At t = 0 it is 3 * (p1 - p0).
            return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        }
    }
}
