/*
 * Destroys its own GameObject when a game restart is announced, clearing per-round objects; the
 * handler is removed on destroy.
 */
using UnityEngine;

public class RoundCleaner : MonoBehaviour
{
    void Start()
    {
        GameplayEvents.RestartedGame += GameplayEvents_RestartedGame;
    }
    private void OnDestroy()
    {
        GameplayEvents.RestartedGame -= GameplayEvents_RestartedGame;
    }

    private void GameplayEvents_RestartedGame()
    {
        Destroy(gameObject);
    }
}
