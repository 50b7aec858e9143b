// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using System.Globalization;
using UnityEngine;

namespace KWCore.Utils
{
    public static class PlayerPrefsExtension
    {
        public static long GetLong(string key, long defaultValue = 0)
        {
            string value = PlayerPrefs.GetString(key, string.Empty);
            long result;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
