/*
 * Fills a spline with copies of a prefab when the scene starts. Spawn parameters are spaced evenly
 * from 0, and each copy is parented to this object. Each copy can optionally be turned to face the
 * spline's travel direction.
 */
namespace KWGameplay
{
    using UnityEngine;

    public class SplinePlacer : MonoBehaviour
    {
        public enum DirectionVector
        {
            UP,
            DOWN,
            FORWARD,
            BACKWARD,
            LEFT,
            RIGHT,
        }

        // Editor variables
        //------------------------------------------------------------
        [SerializeField]
        private Spline m_spline;
        [SerializeField]
        private GameObject m_objectToSpawn;
        [SerializeField]
        private float m_density = 3.0f;
        [SerializeField]
        private bool m_faceDirection;
        [SerializeField]
        private DirectionVector m_rotationDirection;

        // Methods
        //------------------------------------------------------------
        void Start()
        {
            if (m_spline != null)
            {
                float t = 0.0f;
                // Spacing in spline parameter: a density of 3 gives t = 0, 1/3, 2/3, so the end
                // point t = 1 is never used.
                float steps = 1.0f / m_density;

                if (m_objectToSpawn != null)
                {
                    // The float comparison rounds non-integer densities up: 2.5 spawns three
                    // copies at t = 0, 0.4 and 0.8; a density of 0 or less spawns nothing.
                    for (int i = 0; i < m_density; i++)
                    {
                        Vector3 pos = m_spline.GetPoint(t);
                        GameObject obj = Instantiate(m_objectToSpawn, pos, Quaternion.identity, transform);

                        if (m_faceDirection)
                        {
                            // The up hint comes from this placer's axes, not the spawned copy's,
                            // so all copies share the same reference axis.
                            Vector3 dirVector = Vector3.zero;

                            switch(m_rotationDirection)
                            {
                                case DirectionVector.UP: { dirVector = transform.up;          break; }
                                case DirectionVector.DOWN: { dirVector = -transform.up;       break; }
                                case DirectionVector.LEFT: { dirVector = -transform.right;    break; }
                                case DirectionVector.RIGHT: { dirVector = transform.right;    break; }
                                case DirectionVector.FORWARD: { dirVector = transform.forward; break; }
                                case DirectionVector.BACKWARD: { dirVector = -transform.forward; break; }
                            }

                            // The velocity is not normalised, which does not matter here because
                            // LookAt uses only the direction to its target.
                            obj.transform.LookAt(obj.transform.position + m_spline.GetVelocity(t), dirVector);
                        }

                        t += steps;
                    }
                }
                else
                {
                    Debug.LogError("Object to spawn on spline is null", gameObject);
                }
            }
            else
            {
                Debug.LogError("Spline is null", gameObject);
            }
        }
    }
}
