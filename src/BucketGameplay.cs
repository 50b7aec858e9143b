/*
 * Defines the gameplay save bucket and its key names, and maps each key to this bucket in the
 * shared lookup built by AddKeys.
 */
using DradaVia.SaveData;
using System.Collections.Generic;

public class BucketGameplay : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_GAMEPLAY";

    public const string EARNINGS_DOUBLE_BUTTON = "earnings_double_button";
    public const string BEST_DISTANCE = "best_distance";
    public const string UNLOCKED_TRICKS = "unlocked_tricks";
    public const string CURRENT_HAT = "current_hat";
    public const string NUM_JUMPS = "num_jumps";

    public const string NATIVE_REVIEW_SEEN = "review_seen";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        // Dictionary.Add throws on a duplicate key, so each key string must be unique across every
        // bucket that registers into the same dictionary.
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(EARNINGS_DOUBLE_BUTTON, this);
        keyBucketDict.Add(BEST_DISTANCE, this);
        keyBucketDict.Add(UNLOCKED_TRICKS, this);
        keyBucketDict.Add(CURRENT_HAT, this);
        keyBucketDict.Add(NUM_JUMPS, this);
        keyBucketDict.Add(NATIVE_REVIEW_SEEN, this);
    }
}
