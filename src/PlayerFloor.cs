/*
 * Keeps this object under a target on the ground plane, copying its x and z each frame with y
 * pinned to zero.
 */
using UnityEngine;

public class PlayerFloor : MonoBehaviour
{
    private PlayerCharacter m_player;
    private Transform m_target;

    public void Init(Transform target)
    {
        m_player = FindObjectOfType<PlayerCharacter>();
        m_target = target;
    }

    private void Update()
    {
        Vector3 pos = m_target.transform.position;
        pos.y = 0;

        transform.position = pos;
    }
}
