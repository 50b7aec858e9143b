/*
 * Steps a target x position by spacing on each A or D key press and glides the object toward it at
 * speed units per second.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    Vector3 pos;
    public float speed = 1.5f;
    public float spacing = 1.0f;

    void Start()
    {
        pos = transform.position;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            pos.x -= spacing;
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            pos.x += spacing;
        }

        transform.position = Vector3.MoveTowards(transform.position, pos, speed * Time.deltaTime);
    }
}
