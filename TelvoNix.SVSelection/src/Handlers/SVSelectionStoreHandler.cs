/*
 * Gives the base StoreHandler, registered under "store", the sv-selection scope and the
 * module-wide embedded resource provider.
 */
using Newtonsoft.Json.Linq;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Models;


namespace TelvoNix.SVSelection.Handlers
{
    [Handler("store", "sv-selection")]
    public class SVSelectionStoreHandler : StoreHandler
    {
        public override string Scope => "sv-selection";
        public override EmbeddedResourceProvider Providers => SVSelectionModule.Providers;
    }
}
