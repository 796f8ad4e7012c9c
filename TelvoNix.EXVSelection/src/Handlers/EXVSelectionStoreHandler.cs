/*
 * Registers the store handler for exv-selection; as with the other handlers, its scope and
 * embedded resources come from EXVSelectionModule's static members.
 */
namespace TelvoNix.EXVSelection.Handlers
{
    using BrateVik.Mobile.Core.Handlers;
    using BrateVik.Mobile.Core.Providers;
    using Newtonsoft.Json.Linq;

    [Handler("store", "exv-selection")]
    public class EXVSelectionStoreHandler : StoreHandler
    {
        public override string Scope => EXVSelectionModule.Scope;
        public override EmbeddedResourceProvider Providers => EXVSelectionModule.Providers;

    }
}
