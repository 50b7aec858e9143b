/*
 * Something the rider can pick up in the air, a trick ring or a coin: HasCollided reports the hit
 * and returns the trick's animation name (empty for none), Init places it.
 */
using UnityEngine;

public interface IAirPickUpInterface
{
    string HasCollided();
    void Init(TrickInventoryItem trick = null, Vector3? position = null);
}
