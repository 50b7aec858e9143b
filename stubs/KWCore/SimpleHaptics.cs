// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
// The phone's vibration: this stand-in only logs each request.
using UnityEngine;

namespace KWCore.Utils
{
    public static class SimpleHaptics
    {
        public enum Type
        {
            LIGHT,
            MEDIUM,
            BURST
        }

        public static void Trigger(Type type, int amount, float duration)
        {
            Debug.Log("Haptics " + type + " x" + amount + " for " + duration + "s");
        }
    }
}
