/*
 * Static access point for the module's scope, assembly, resource provider and container, with
 * helpers that tag debug output and resolve file paths by scope.
 */
using Autofac;
using System;
using System.Reflection;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductDataTool
{
    public class ProductDataToolModule
    {
        private static EmbeddedResourceProvider _Providers;

        public const string Scope = "product-data-tool";

        public static Assembly Assembly => typeof(ProductDataToolModule).Assembly;

        /// <summary>
        /// _Providers is still null when this static field is initialized, so this creates one
        /// provider over this assembly and stores it in both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ??= new EmbeddedResourceProvider(Assembly);

        public static IContainer Container => App.Container;

        public static void DebugOutput(object value) =>
            DebugOutput(() => value);

        public static void DebugOutput(Func<object> value) =>
            App.DebugOutput(() => new { Scope, Value = value.Invoke() });

        public static string GetFilePath(string fileName) =>
            App.GetFilePath(App.GetIOScope(Scope), fileName);
    }
}
