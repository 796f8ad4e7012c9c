/*
 * Binds the basket module to the shared App: it fixes the "basket" scope, lazily builds one
 * embedded-resource provider over this assembly, and sends debug output and file paths through App
 * under that scope.
 */
using System;
using System.Reflection;

using Autofac;

using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Basket;

public class BasketModule
{
    public const string Scope = "basket";

    private static EmbeddedResourceProvider? _Providers;

    public static Assembly Assembly => typeof(BasketModule).Assembly;

    public static IContainer Container => App.Container;

    /// <summary>
    /// Built on first access, then reused by every handler that returns BasketModule.Providers.
    /// </summary>
    public static EmbeddedResourceProvider Providers => _Providers ??= new(Assembly);

    public static void DebugOutput(object value)
            => DebugOutput(() => value);

    /// <summary>
    /// Pairs each value with Scope; value() runs only when App invokes the lambda.
    /// </summary>
    public static void DebugOutput(Func<object> value)
        => App.DebugOutput(() => (Scope, value()));

    public static string GetFilePath(string fileName)
        => App.GetFilePath(App.GetIOScope(Scope), fileName);
}

public class ModuleConstants
{
    public const string SCOPE = "basket";
}
