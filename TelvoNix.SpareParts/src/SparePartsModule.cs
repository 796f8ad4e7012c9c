/*
 * Module entry points that give handlers one embedded-resource provider built from this assembly,
 * and pass debug output, the container and file paths to App under the spare-parts scope.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;
using Autofac;

namespace TelvoNix.SpareParts
{
    public class SparePartsModule
    {
        private static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// The initializer runs once when the type loads, so handlers reading this field share one
        /// instance.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        public const string Scope = "spare-parts";

        public static void DebugOutput(object value) => DebugOutput(() => value);
        public static void DebugOutput(Func<object> value) => App.DebugOutput(() => new { Scope, Value = value() });

        public static Assembly Assembly => typeof(SparePartsModule).Assembly;

        public static IContainer Container => App.Container;

        /// <summary>
        /// Resolves fileName inside the IO scope derived from Scope.
        /// </summary>
        public static string GetFilePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);
    }
}
