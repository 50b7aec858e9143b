/*
 * Reports the ragdoll's first floor contact to the player character, adds a forward kick and
 * starts its trail.
 */
using UnityEngine;

public class PlayerRagdoll : MonoBehaviour
{
    private PlayerCharacter m_player;
    [SerializeField] private TrailRenderer m_trail;
    private bool m_hasCollided;
    public void Init(PlayerCharacter playerCharacter)
    {
        m_player = playerCharacter;
        m_hasCollided = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The flag, cleared by Init, allows only the first floor hit, so the callback and impulse
        // happen once per ragdoll.
        if (collision.gameObject.CompareTag("Floor") && !m_hasCollided)
        {
            GetComponent<Rigidbody>().AddForce(Vector3.forward * 3, ForceMode.Impulse);
            m_player.RagdollHitFloor();
            m_trail.emitting = true;
            m_hasCollided = true;
        }
    }
}
