/*
 * Fades tagged objects inside this trigger by setting the _Transparency float on their first
 * material. Entering records the object. Each stay frame lowers the value from 1 toward 0 as
 * m_lerpTime grows, and leaving restores 1 and resets the shared progress. One value and one timer
 * serve every object, so all overlapping objects fade together.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraFader : MonoBehaviour
{
    private const float TRANSPARENCY_MAX = 1f;
    private const float TRANSPARENCY_MIN = 0f;

    private const float LERP_TIME_MAX = 1f;
    private const float LERP_TIME_MIN = 0f;

    private List<GameObject> m_objectsHit = new List<GameObject>();

    private Transform m_parentObject;

    private float m_transparencyValue = TRANSPARENCY_MAX;
    private float m_lerpTime;

    [SerializeField]
    private float m_fadeRate;

    [SerializeField]
    private string m_fadeObjectTag;

    // Use this for initialization
    void Start()
    {
        // Requires a parent transform; a root object has none.
        m_parentObject = gameObject.transform.parent.transform;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == m_fadeObjectTag && !m_objectsHit.Contains(other.gameObject))
        {
            m_objectsHit.Add(other.gameObject);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == m_fadeObjectTag)
        {
            Renderer objectRenderer = other.GetComponent<Renderer>();

            // Example: with m_fadeRate 2, m_lerpTime passes 0.9 after about half a second; the
            // value then drops below 0.1, and on the next frame it snaps to 0.
            if(m_transparencyValue > 0.1f)
                m_transparencyValue = Mathf.Lerp(TRANSPARENCY_MAX, TRANSPARENCY_MIN, m_lerpTime);
            else
                m_transparencyValue = TRANSPARENCY_MIN;

            objectRenderer.materials[0].SetFloat("_Transparency", m_transparencyValue);

            if (m_lerpTime < LERP_TIME_MAX)
                m_lerpTime += m_fadeRate * Time.deltaTime;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (m_objectsHit.Contains(other.gameObject))
        {
            Renderer objectRenderer = other.gameObject.GetComponent<Renderer>();
            objectRenderer.materials[0].SetFloat("_Transparency", TRANSPARENCY_MAX);
            m_objectsHit.Remove(other.gameObject);

            m_transparencyValue = TRANSPARENCY_MAX;
            m_lerpTime = LERP_TIME_MIN;
        }
    }
}
