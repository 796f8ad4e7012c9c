/*
 * Registers the store handler for the spare-parts scope, which persists only the basketState key
 * as JSON file storage.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.SpareParts.Handlers
{
    [Handler("store", SparePartsModule.Scope)]
    public class SparePartsStoreHandler : StoreHandler
    {
        public override string[] JsonFileStorageKeys { get; } = new[] { "basketState" };

        public override string Scope => ModuleConstants.SCOPE;

        public override EmbeddedResourceProvider Providers => SparePartsModule.Providers;
    }
}
