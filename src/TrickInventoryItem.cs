/*
 * Data asset describing one trick; TrickRing.Init reads its animName and animIcon.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Trick_", menuName = "KWGameplay/Trick Inventory Item", order = 1)]
public class TrickInventoryItem : ScriptableObject
{
    public string clientID;
    public string animName;
    public Sprite animIcon;
    public float distance;
    public int coinReward;
    public bool isRare;
}
