/*
 * On Awake, registers with ChunkManager under its name and the current chunk number.
 */
using DradaVia.Utils;
using UnityEngine;

public class EnvironmentChunk : MonoBehaviour
{
    public string m_name;

    private void Awake()
    {
        ChunkManager.Instance.ChunkCreated(this, m_name, ChunkManager.Instance.GetChunkNum());
    }
}
