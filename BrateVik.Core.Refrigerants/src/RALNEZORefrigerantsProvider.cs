/*
 * Gives refrigerant lookups, rounded pressure and temperature queries, and a sorted UI model of
 * refrigerant options. Every lookup goes through the virtual GetRefrigerant, which by default uses
 * the navigator's switch. The string overloads of GetPressure and GetTemperature resolve a
 * refrigerant first and then delegate. An optional metadata provider supplies per-id metadata and
 * sort order, and its OnUpdate event and Dispose both call the virtual ClearCache.
 */
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Core.Refrigerants.Fluids;
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants.Models.UI;
using BrateVik.Core.Providers;
using BrateVik.Core.Models.UI;
using System.Linq;

namespace BrateVik.Core.Refrigerants
{
    public class RALNEZORefrigerantsProvider : IDCSRefrigerantsProvider, IDisposable
    {
        #region IDCSRefrigerantsProvider

        private readonly IDCSRefrigerantsMetadataProvider metadataProvider;

        public RALNEZORefrigerantsProvider(IDCSRefrigerantsMetadataProvider metadataProvider = null)
        {
            // The subscription makes this instance reachable from the metadata provider until
            // Dispose removes it. With no provider, every option's metadata stays null.
            this.metadataProvider = metadataProvider;

            if (metadataProvider != null)
                metadataProvider.OnUpdate += HandlerMetadataProviderUpdate;
        }

        public string[] AvailableRefrigerants
            => RALNEZORefrigerantsNavigator.AvailableRefrigerantsCache.Value;
        public string[] AvailableRefrigerantIds
            => RALNEZORefrigerantsNavigator.AvailableRefrigerantIdsCache.Value;

        public UIModel UIModel
            => UIModelCache.Value.Cache;

        public bool TryGetRefrigerant(string fluid, out IRefrigerant refrigerant, out string fluidId)
        {
            refrigerant = null;
            fluidId = null;

            // The catch swallows every exception, including the navigator's ArgumentException for
            // unknown ids, and returns false. fluidId is passed by reference, so after a failed
            // lookup it may hold the converted id rather than null.
            try { 
                refrigerant = GetRefrigerant(fluid, out fluidId);
                return true;
            } catch { }

            return false;
        }

        public IRefrigerant GetRefrigerant(string fluid)
            => GetRefrigerant(fluid, out var fluidId);

        /// <summary>
        /// This is virtual so the cached subclass can reuse instances. Every other lookup here goes
        /// through this overload.
        /// </summary>
        public virtual IRefrigerant GetRefrigerant(string fluid, out string fluidId)
            => RALNEZORefrigerantsNavigator.GetRefrigerant(fluid, out fluidId);

        public double GetPressure(string fluid, PressureQuery query) => GetPressure(GetRefrigerant(fluid), query);
        public double GetPressure(IRefrigerant refrigerant, PressureQuery query)
        {
            // Both arguments are checked before the refrigerant computes anything. The string
            // overload reaches this point only after a successful lookup, because an unknown id
            // throws first.
            if (refrigerant == null)
            {
                throw new ArgumentNullException(nameof(refrigerant));
            }

            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            refrigerant.GetPressure(query, out var output);
            // Math.Round uses its default to-even midpoint rule here. For example, 12.3456789
            // becomes 12.34568.
            return Math.Round(output, 5);
        }

        public double GetTemperature(string fluid, TemperatureQuery query) => GetTemperature(GetRefrigerant(fluid), query);
        public double GetTemperature(IRefrigerant refrigerant, TemperatureQuery query)
        {
            if (refrigerant == null)
            {
                throw new ArgumentNullException(nameof(refrigerant));
            }

            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            refrigerant.GetTemperature(query, out var output);
            return Math.Round(output, 5);
        }

        #endregion 

        #region ClearCache

        /// <summary>
        /// Clear all cached operations
        /// </summary>
        public virtual void ClearCache()
        {
            if (UIModelCache.IsValueCreated)
                UIModelCache.Value.Clear();
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            // ClearCache is virtual, so the cached subclass also empties its instance dictionary
            // during Dispose.
            ClearCache();

            if (metadataProvider != null)
                metadataProvider.OnUpdate -= HandlerMetadataProviderUpdate;
        }

        private void HandlerMetadataProviderUpdate(object sender, Dictionary<string, MetadataModel> metadata)
        {
            ClearCache();
        }
        #endregion

        #region UIModel

        /// <summary>
        /// Cached refrigerants because otherwise the sort order picks from a randomize library
        /// </summary>
        private Lazy<CacheProvider<UIModel>> uiModelCache;
        /// <summary>
        /// The Lazy is created on first access. Each id is paired with the display name at the same
        /// index. Options without metadata get a null sort key, which the default comparer places
        /// before any value; ties, including nulls, are ordered by name. ToDictionary throws if an
        /// id repeats.
        /// </summary>
        private Lazy<CacheProvider<UIModel>> UIModelCache => uiModelCache ?? (uiModelCache = new Lazy<CacheProvider<UIModel>>(() => new CacheProvider<UIModel>(() => {
            
            var refrigerants = AvailableRefrigerantIds
                .Select((id, index) => {
                    var name = AvailableRefrigerants[index];
                    var metadata = metadataProvider?[id];

                    return (id, metadata, name);
                })
                .OrderBy(x => x.metadata?.Sortorder)
                .ThenBy(x => x.name)
                .ToDictionary((item) => item.id, (item) => {
                    return new UIOptionModel<MetadataModel>()
                    {
                        Id = item.id,
                        Name = item.name,
                        Metadata = item.metadata
                    };
                });

            return new UIModel()
            {
                Refrigerants = refrigerants
            };
        })));
        #endregion
    }
}
