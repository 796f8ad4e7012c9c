/*
 * Store handler for the basket scope that shares the module's resource provider.
 */
using System.Text.Json;

using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

using static BrateVik.Mobile.Core.App;


namespace TelvoNix.Basket.Handlers;

[HandlerAttribute("store", BasketModule.Scope)]
public class BasketStoreHandler : StoreHandler
{
    public override string Scope => BasketModule.Scope;

    public override EmbeddedResourceProvider Providers => BasketModule.Providers;

    /// <summary>
    /// Lists one key, basketState, as JSON file storage for this handler.
    /// </summary>
    public override string[] JsonFileStorageKeys { get; } = new[] { "basketState" };
}
