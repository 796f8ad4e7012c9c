/*
 * Gives the product-finder module its static entry points: its assembly, the app container, a
 * resource provider, scope-tagged debug output and scoped file paths.
 */
using System;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductFinder
{
    public class ProductFinderModule
    {
        public const string Scope = "product-finder";

        public static Assembly Assembly => typeof(ProductFinderModule).Assembly;

        public static IContainer Container => App.Container;

        private static EmbeddedResourceProvider? _Providers = null;

        /// <summary>
        /// Set once at type initialization; _Providers is still null then, so a provider over this
        /// assembly is built.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        public static void DebugOutput(object value) => DebugOutput(() => value);
        /// <summary>
        /// value() runs only when App.DebugOutput invokes the wrapper, which pairs it with Scope.
        /// </summary>
        public static void DebugOutput(Func<object> value) => App.DebugOutput(() => new { Scope, Value = value() });

        public static string GetFilePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);
    }
}
