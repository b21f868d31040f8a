using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// The asset "ValsafenCacheSettings": downloads of models that name a hashCode are kept in memory
    /// by URL and hashCode, up to maxCacheSizeInMB, so loading the same model again does not download
    /// it.
    /// </summary>
    public class CacheSettings : ScriptableObject
    {
        public float maxCacheSizeInMB = 64f;
    }
}
