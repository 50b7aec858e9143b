/*
 * A pickup that, on trigger contact with a "Player"-tagged collider, reports a collected coin to
 * TrickManager and destroys itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour, IAirPickUpInterface
{
    public string HasCollided()
    {
        TrickManager.Instance.CoinCollected();
        Destroy(gameObject);
        return string.Empty;
    }

    public void Init(TrickInventoryItem trick = null, Vector3? position = null)
    {
        return;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            HasCollided();
        }
    }
}
