/*
 * Gives the base store handler this module's scope and resource provider, plus its JSON file
 * storage keys.
 */
using Autofac;
using System.Net.Http;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductDataTool.Handlers
{
    [Handler("store", ProductDataToolModule.Scope)]
    public class ProductDataToolStoreHandler : StoreHandler
    {
        public override string Scope => ProductDataToolModule.Scope;

        public override EmbeddedResourceProvider Providers => ProductDataToolModule.Providers;

        /// <summary>
        /// Getter-only with an initializer, so every read returns the same one-element array.
        /// </summary>
        public override string[] JsonFileStorageKeys { get; } = new string[] { "dataOptions" };
    }
}
