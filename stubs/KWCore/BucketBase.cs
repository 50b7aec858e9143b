// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public abstract class BucketBase
    {
        public abstract string GetBucketKey();

        public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
        }
    }
}
