/*
 * Search cache options; CacheAllCultures defaults to true.
 */
namespace BrateVik.Core.SpareParts
{
    public class RALNEZOSparePartsSearchCacheConfig
    {
        public bool CacheAllCultures { get; set; } = true;
    }
}
