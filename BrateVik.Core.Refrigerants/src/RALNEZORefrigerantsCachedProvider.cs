/*
 * Caches refrigerant objects by converted id, so repeated lookups return one shared instance
 * instead of a new one each time. ClearCache empties this dictionary after the base UI-model
 * cache. The base class calls ClearCache on metadata updates and on Dispose, so both also reset
 * this cache.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Concurrent;

namespace BrateVik.Core.Refrigerants
{
    public class RALNEZORefrigerantsCachedProvider : RALNEZORefrigerantsProvider
    {
        public readonly Lazy<ConcurrentDictionary<string, IRefrigerant>> RefrigerantsCache = new Lazy<ConcurrentDictionary<string, IRefrigerant>>(() => new ConcurrentDictionary<string, IRefrigerant>());

        public RALNEZORefrigerantsCachedProvider(IDCSRefrigerantsMetadataProvider metadataProvider = null) : base(metadataProvider)
        { }

        public override IRefrigerant GetRefrigerant(string fluid, out string fluidId)
        {
            // Converting first lets different spellings that share an id hit one entry. An unknown
            // id throws in the base call, so nothing is stored for it.
            fluidId = RALNEZORefrigerantsNavigator.FluidNameToId(fluid);
            
            if (RefrigerantsCache.Value.TryGetValue(fluidId, out var refrigerant))
            {
                return refrigerant;
            }
            else
            {
                refrigerant = base.GetRefrigerant(fluid, out fluidId);
                RefrigerantsCache.Value[fluidId] = refrigerant;
                return refrigerant;
            }
        }

        public override void ClearCache()
        {
            base.ClearCache();

            // Checking IsValueCreated avoids building an empty dictionary just to clear it.
            if (RefrigerantsCache.IsValueCreated)
                RefrigerantsCache.Value.Clear();
        }
    }
}
