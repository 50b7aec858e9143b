/*
 * Defines the upgrades save bucket and its key names; AddKeys maps each of the four keys to this
 * bucket in the shared lookup.
 */
using DradaVia.SaveData;
using System.Collections.Generic;

public class BucketUpgrades : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_UPGRADES";

    public const string UPGRADE_LEVEL = "upgrade_level";

    public const string TIMES_UPGRADE_SEEN = "times_upgrades_seen";
    public const string LAST_SESSION_TIME = "last_session_time";
    public const string TIME_BANK = "time_bank";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        // The base registration runs first; a key already added by another bucket makes Add throw.
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(UPGRADE_LEVEL, this);
        keyBucketDict.Add(TIMES_UPGRADE_SEEN, this);
        keyBucketDict.Add(LAST_SESSION_TIME, this);
        keyBucketDict.Add(TIME_BANK, this);
    }
}
