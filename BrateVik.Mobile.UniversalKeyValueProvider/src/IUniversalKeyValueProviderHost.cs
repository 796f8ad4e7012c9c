/*
 * Lets an application host expose the key/value service the universal store handler uses.
 */
using BrateVik.Mobile.Core;

namespace BrateVik.Mobile.UniversalKeyValueProvider;

public interface IUniversalKeyValueProviderHost : IHost
{
    IUniversalKeyValueProviderService UniversalKeyValueProviderService { get; }
}
