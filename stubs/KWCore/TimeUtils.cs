// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using System;

namespace KWCore.Utils
{
    public static class TimeUtils
    {
        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
