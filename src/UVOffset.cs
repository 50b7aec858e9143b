/*
 * Scrolls this object's main texture by an offset equal to elapsed game time times scrollSpeed.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class UVOffset : MonoBehaviour
{
    MeshRenderer renderer;
    public float scrollSpeed = 0.5f;
    public bool scrollY = true;
    // Use this for initialization
    void Start()
    {
        renderer = GetComponent<MeshRenderer>();

    }
    // Update is called once per frame
    void Update()
    {
        // Because the offset comes from Time.time, it tracks elapsed time whatever the frame rate.
        float offset = Time.time * scrollSpeed;
        renderer.material.SetTextureOffset("_MainTex", scrollY ? new Vector2(0, offset) : new Vector2(offset, 0));

    }
}
