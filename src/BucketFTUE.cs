/*
 * Defines a save-data bucket that holds one key and registers that key against this bucket in the
 * shared key-to-bucket dictionary.
 */
using DradaVia.SaveData;
using System.Collections.Generic;

public class BucketFTUE : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_FTUE";

    public const string COMPLETED_FTUE = "COMPLETED_FTUE";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(COMPLETED_FTUE, this);
    }
}
