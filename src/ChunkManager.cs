/*
 * Loads terrain chunks as additive scenes and places them along the z axis, so the ground keeps
 * appearing ahead of the runner and disappears behind it. At startup and on restart, the player is
 * first moved to its start spot before the ramp. Enough pre-ramp chunks are loaded to cover the
 * ground back to m_startPos, and then m_numStartChunks environment chunks are loaded from
 * m_startPos forward. Each load records a target position before the async scene load, and
 * ChunkCreated applies it once the scene reports in. While a run is active, Update unloads the
 * oldest chunk and sends its name to the back of the waiting queue, so the chunks in m_chunks
 * repeat in a fixed cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using KWCore.Utils;

public class ChunkManager : MonoSingleton<ChunkManager>
{
    private const int CHUNK_BUFFER = 12;

    /// <summary>
    /// Number of chunk lengths that the first pre-ramp offset sits behind m_startPos: with
    /// m_startPos 0 and m_chunkSize 10 it is -21.75.
    /// </summary>
    private const float PRE_RAMP_OFFSET = 2.175f;

    [SerializeField]
    int m_chunkSize;

    [SerializeField]
    int m_startPos;

    [SerializeField]
    int m_numStartChunks;


    [SerializeField]
    EnvironmentChunk[] m_chunks;
    [Space]
    [Header("Start area chunks")]
    [SerializeField]
    string[] m_startDesertChunks;

    /// <summary>
    /// Scene names waiting to load, in use order; recycled names rejoin at the tail, so a name is
    /// either here or in m_activeChunkQueue.
    /// </summary>
    Queue<string> m_environmentChunkQueue = new Queue<string>();
    /// <summary>
    /// Loaded environment chunk names, oldest at the head, which is always the one RecycleLastChunk
    /// unloads first.
    /// </summary>
    Queue<string> m_activeChunkQueue = new Queue<string>();
    List<string> m_activeStartChunks = new List<string>();
    /// <summary>
    /// Pre-ramp scene names loaded so far; it only grows, so a longer start distance adds chunks
    /// but a shorter one removes none.
    /// </summary>
    List<string> m_activePreRampChunks = new List<string>();

    private bool                m_shouldChunksRecycle = true;
    /// <summary>
    /// Z where the next environment chunk goes; it is set to m_startPos before the start chunks and
    /// rises by m_chunkSize per load.
    /// </summary>
    private int                 m_chunkZPos;
    private Transform           m_playerTransform;
    private int                 m_numPreRampChunks;
    private bool                m_gameStarted;
    private int                 m_preRampChunkNum;
    private int                 m_aciveStartChunkNum;


    /// <summary>
    /// Target position per environment scene name, written before the async load and read back in
    /// ChunkCreated; being keyed by name, each scene has one pending position.
    /// </summary>
    Dictionary<string, ChunkManager.ChunkSceneSpawnData> m_chunkScenesSpawnData = new Dictionary<string, ChunkSceneSpawnData>();

    /// <summary>
    /// Target position per pre-ramp chunk index, counted from 0 in load order.
    /// </summary>
    Dictionary<int, ChunkSceneSpawnData> m_chunkStartScenesSpawnData = new Dictionary<int, ChunkSceneSpawnData>();


    protected override void Init()
    {
    }

    /// <summary>
    /// The player must be found and placed before the pre-ramp chunk count is derived from its
    /// position, and the queue must be filled before the start chunks dequeue from it.
    /// </summary>
    public void Start()
    {
        GameplayEvents.RestartedGame += OnGameRestarted;
        var player = FindObjectOfType<PlayerCharacter>();
        m_playerTransform = player.transform;
        //instnatiate chunks
        SortAndQueueChunks();
        m_aciveStartChunkNum = 0;
        m_preRampChunkNum = 0;
        InstantiatePreRampChunks();
        InstantiateStartingChunks();
        GameplayEvents.GameOver             += OnGameOver;
        GameplayEvents.GameStarted          += GameplayEvents_GameStarted;
        GameplayEvents.UpgradePurchased     += GameplayEvents_UpgradePurchased;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.RestartedGame -= OnGameRestarted;
        GameplayEvents.GameOver -= OnGameOver;
        GameplayEvents.GameStarted          -= GameplayEvents_GameStarted;
        GameplayEvents.UpgradePurchased     -= GameplayEvents_UpgradePurchased;
    }


    void Update()
    {
        if (!m_gameStarted) return;
        float playerZPos = m_playerTransform.position.z;

        // Example with m_startPos 0, m_chunkSize 10, m_numStartChunks 5: chunks sit at 0 to 40 and
        // m_chunkZPos is 50, so passing z 10 unloads the chunk at 0 and loads one at 50, and the
        // next trigger is at z 20.
        if (playerZPos > (m_chunkZPos - m_chunkSize * (m_numStartChunks - 1)))
        {
            if (m_shouldChunksRecycle)
            {
                RecycleLastChunk();
            }
        }

    }

    /// <summary>
    /// Positions a chunk whose scene has just loaded: environment chunks are matched by scene name
    /// first, and otherwise pre-ramp chunks are matched by their index, which also counts them.
    /// </summary>
    public void ChunkCreated(EnvironmentChunk environmentChunk, string chunkName, int chunkNum = -1 ) 
    {

        if (m_chunkScenesSpawnData.ContainsKey(chunkName))
        {
            var chunkSceneSpawnData = m_chunkScenesSpawnData[chunkName];
            environmentChunk.transform.position = chunkSceneSpawnData.chunkZPos;
        } else if (m_chunkStartScenesSpawnData.ContainsKey(chunkNum))
        {
            var chunkSceneSpawnData = m_chunkStartScenesSpawnData[chunkNum];
            environmentChunk.transform.position = chunkSceneSpawnData.chunkZPos;
            m_aciveStartChunkNum++;
        }
    }

    private void InstantiateStartingChunks()
    {
        //unload any loaded scenes
        var numActiveChunks = m_activeChunkQueue.Count;
        if (numActiveChunks > 0)
        {
            for (int i = 0; i < numActiveChunks; i++)
            {
                var activeChunk = m_activeChunkQueue.Dequeue();
                SceneManager.UnloadSceneAsync(activeChunk);
            }
        }

        m_chunkZPos = m_startPos;
        for (int i = 0; i < m_numStartChunks; i++)
        {
            InstantiateNextChunk();
        }
        GameplayEvents.SendLevelGenerated();
    }

    private void InstantiatePreRampChunks()
    {
        var playerPos = m_playerTransform.position;
        var rampPos = MonoSingleton<PreRampGenerationManager>.Instance.GetRampPostion();
        var rampZ = rampPos.z;
        // The player stands ahead of the ramp by the distance from the PLAYERSTART upgrade, so
        // buying it moves the start point and needs more ground behind.
        playerPos.z = rampZ - MonoSingleton<UpgradeManager>.Instance.GetPlayerStartingPosZ();
        m_playerTransform.position = playerPos;
        // This is a 3D distance to (0, 0, m_startPos), rounded up to whole chunks: 45 units with
        // m_chunkSize 10 gives 5 chunks.
        float distance = Vector3.Distance(m_playerTransform.position, new Vector3(0, 0, m_startPos));
        int chunks = Mathf.CeilToInt(distance / m_chunkSize);
        m_numPreRampChunks = chunks;
        if (m_activePreRampChunks.Count > 0)
        {
            // Only the shortfall is loaded; if enough chunks already exist, just the boosters are
            // moved to fit the new start point.
            var additionalChunks = m_numPreRampChunks - m_activePreRampChunks.Count;
            if (additionalChunks > 0)
            {
                InstantiateStartRampChunks(additionalChunks);
            } else
            {
                MonoSingleton<PreRampGenerationManager>.Instance.PositionStartObjects();
            }
        } else if (m_numPreRampChunks > 0)
        {
            InstantiateStartRampChunks(m_numPreRampChunks);
        }
    }

    private void InstantiateStartRampChunks(int numChunks)
    {
        var start = Vector3.zero;
        int preChunkCount = m_activePreRampChunks.Count;
        int chunknum = 0;
        if (preChunkCount == 0)
        {
            start.z = m_startPos - m_chunkSize * PRE_RAMP_OFFSET;
        }
        else
        {
            start.z = m_startPos - m_chunkSize * PRE_RAMP_OFFSET;

            // Further chunks continue from where the existing ones end, and their indices continue
            // from the current count, so earlier entries keep their positions.
            start.z += m_chunkSize * preChunkCount;

            chunknum = preChunkCount;
        }
        var yOffset = start.z;
        if (numChunks > 0)
        {
            for (int i = 0; i < numChunks; i++)
            {
                var preChunkName = string.Empty;
                preChunkName = GetNextPreChunkName();
                var spawnData = new ChunkSceneSpawnData();
                // The world z is the negated offset, so each later chunk sits m_chunkSize lower in
                // z: with m_startPos 0 and m_chunkSize 10, the first lands at z 21.75 and the
                // second at 11.75.
                spawnData.chunkZPos = (-Vector3.forward) * (yOffset);
                spawnData.chunknum = chunknum;
                if (m_chunkStartScenesSpawnData.ContainsKey(chunknum))
                {
                    m_chunkStartScenesSpawnData[chunknum] = spawnData;
                } else
                {
                    m_chunkStartScenesSpawnData.Add(chunknum, spawnData);
                }
                SceneManager.LoadSceneAsync(preChunkName, LoadSceneMode.Additive);
                m_activePreRampChunks.Add(preChunkName);
                yOffset += m_chunkSize;
                chunknum++;
            }
        }
        // Boosters are laid out from the player's current position, which InstantiatePreRampChunks
        // has already moved.
        MonoSingleton<PreRampGenerationManager>.Instance.PositionStartObjects();
    }



    void InstantiateNextChunk()
    {
        if (m_environmentChunkQueue.Count > 0)
        {
            string nextChunkName = m_environmentChunkQueue.Dequeue();
            var spawnData = new ChunkSceneSpawnData();
            // The position is stored before the load starts, because the scene reports back to
            // ChunkCreated only after it loads.
            spawnData.chunkZPos = Vector3.forward * m_chunkZPos;
            if (m_chunkScenesSpawnData.ContainsKey(nextChunkName))
            {
                m_chunkScenesSpawnData[nextChunkName] = spawnData;
            } else
            {
                m_chunkScenesSpawnData.Add(nextChunkName, spawnData);
            }
            SceneManager.LoadSceneAsync(nextChunkName, LoadSceneMode.Additive);

            m_chunkZPos += m_chunkSize;
            m_activeChunkQueue.Enqueue(nextChunkName);
        }
    }

    /// <summary>
    /// Keeps the number of loaded environment chunks constant: the oldest goes back to the waiting
    /// queue and is unloaded, then the next waiting one is loaded at m_chunkZPos.
    /// </summary>
    void RecycleLastChunk()
    {
        string chunk = m_activeChunkQueue.Dequeue();

        m_environmentChunkQueue.Enqueue(chunk);

        SceneManager.UnloadSceneAsync(chunk);

        InstantiateNextChunk();
    }

    void SortAndQueueChunks()
    {
        int len = m_chunks.Length;
        for (int i = 0; i < len; i++)
        {
            // (i) % len always equals i here, so the queue follows the inspector order of
            // m_chunks.
            int nextIndex = (i) % len;

            m_environmentChunkQueue.Enqueue(m_chunks[nextIndex].m_name);
        }
    }

    void OnGameRestarted()
    {
        //recycle all back into the queue
        m_environmentChunkQueue.Clear();
        // The queue is rebuilt from m_chunks because InstantiateStartingChunks unloads the active
        // chunks without returning them to the queue.
        SortAndQueueChunks();
        InstantiatePreRampChunks();
        InstantiateStartingChunks();
        m_shouldChunksRecycle   = true;
        // Recycling is re-enabled but stays idle until GameStarted sets m_gameStarted.
        m_gameStarted = false;
    }

    void OnGameOver()
    {
        // Stops recycling so the ground already loaded stays in place after the run ends.
        m_shouldChunksRecycle = false;
        m_gameStarted         = false;
    }

    public int GetChunkNum()
    {
        return m_aciveStartChunkNum;
    }

    private void GameplayEvents_GameStarted()
    {
        m_gameStarted = true;
    }

    private void GameplayEvents_UpgradePurchased(UpgradeManager.UpgradeType type)
    {
        if (type == UpgradeManager.UpgradeType.PLAYERSTART)
        {
            InstantiatePreRampChunks();
        }
    }

    private string GetNextPreChunkName()
    {
        // The index moves on before it is read, so the first name returned is index 1 when there
        // are several names, and always index 0 when there is only one.
        if (m_preRampChunkNum >= m_startDesertChunks.Length - 1)
        {
            m_preRampChunkNum = 0;
        } else
        {
            m_preRampChunkNum++;
        }

        string chunk = m_startDesertChunks[m_preRampChunkNum];

        return chunk;
    }



    public class ChunkSceneSpawnData
    {
        /// <summary>
        /// Despite its name, this holds a full world position, which ChunkCreated assigns as is.
        /// </summary>
        public Vector3 chunkZPos;
        public int chunknum;
    }
}
