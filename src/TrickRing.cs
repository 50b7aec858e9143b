/*
 * Air pickup ring for tricks: Init fills it from a TrickInventoryItem, and the first contact
 * reports a trick to TrickManager, hides the ring and returns the trick's animation name.
 */
using UnityEngine;
using KWCore.Utils;

public class TrickRing : MonoBehaviour,IAirPickUpInterface
{
    private const string ANIM_COLLIDED = "bmx_trick_ring_hit";
    [SerializeField]
    private ParticleSystem m_particle;
    [SerializeField]
    private SpriteRenderer m_spriteRenderer;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private string m_animName;
    [SerializeField]
    private MeshRenderer m_meshRenderer;
    [SerializeField]
    private GameObject m_iconHolder;
    private bool m_hit;

    /// <summary>
    /// m_hit keeps later contacts from counting again while the ring waits for its particles to
    /// finish; those contacts get an empty string.
    /// </summary>
    public string HasCollided()
    {
        if (!m_hit)
        {

            TrickManager.Instance.PlayerHitTrick();
            m_iconHolder.SetActive(false);
            m_meshRenderer.enabled = false;
            m_animator.Play(ANIM_COLLIDED);
            // Removal waits for the particles: a duration of 1 s plus a start lifetime of 0.5 s
            // removes the ring 1.5 s after the hit.
            Destroy(gameObject, m_particle.main.duration + m_particle.main.startLifetime.constant);
            m_hit = true;
            return m_animName;
        }
        return string.Empty;
    }
    public void Init(TrickInventoryItem trick = null, Vector3? position = null)
    {
        m_animName = trick.animName;
        m_spriteRenderer.sprite = trick.animIcon;
        transform.position = position.Value;
        m_hit = false;
    }
}
