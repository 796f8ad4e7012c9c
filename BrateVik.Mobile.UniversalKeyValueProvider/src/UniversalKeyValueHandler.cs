/*
 * Serves store requests for the universal scope by passing them to a key/value service that the
 * application host supplies. Each read or write first resolves that service through the host. The
 * host must therefore implement the host interface and return a service before any store call, or
 * the call throws.
 */
using System;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Models.Store;

namespace BrateVik.Mobile.UniversalKeyValueProvider;

[Handler("store", UniversalKeyValueConstants.UNIVERSAL_SCOPE)]
public class UniversalKeyValueHandler : StoreHandler
{
    public UniversalKeyValueHandler()
    {
    }

    public override EmbeddedResourceProvider Providers => throw new NotImplementedException();

    public override string Scope => UniversalKeyValueConstants.UNIVERSAL_SCOPE;

    private IUniversalKeyValueProviderService GetService()
    {
        // The as-cast yields null when the host lacks the interface, so a missing interface and a
        // null service both reach the exception below.
        IUniversalKeyValueProviderService? service = (App.Host as IUniversalKeyValueProviderHost)?.UniversalKeyValueProviderService;

        if (service == null)
        {
            throw new InvalidOperationException("UniversalKeyValueProvider is not defined.");
        }

        return service;
    }

    protected override StoreKeyValue[] ReadPreferences(string[] keys, bool selfOrDefault = true)
    {
        IUniversalKeyValueProviderService service = GetService();
        // There is one entry per key, in the same order as the keys array; an empty array returns
        // an empty result.
        StoreKeyValue[] result = new StoreKeyValue[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            string key = keys[i];
            result[i] = new StoreKeyValue(key, service.GetValue(key));
        }
        return result;
    }

    protected override void StorePreferences(params StoreKeyValue[] items)
    {
        IUniversalKeyValueProviderService service = GetService();
        foreach (StoreKeyValue item in items)
        {
            // Each value is serialized to a string because the service stores only strings; items
            // are written one by one in array order.
            service.SetValue(item.Key, StoreKeyValue.SerializeValue(item.Value));
        }
    }

    protected override void RemovePreferences(params string[] keys)
    {
        throw new NotImplementedException("Removing a key/value from the universal storage is not implemented");
    }
}
