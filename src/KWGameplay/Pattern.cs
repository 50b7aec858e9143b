/*
 * Marks an object whose PatternMovements are played by a pattern rather than on their own: its
 * presence keeps them from playing at start, looping or ping-ponging.
 */
namespace KWGameplay
{
    using UnityEngine;

    public class Pattern : MonoBehaviour
    {
    }
}
