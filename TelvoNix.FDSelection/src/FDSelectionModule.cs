/*
 * Holds what the fd-selection module's handlers share: one embedded-resource provider over this
 * assembly, the app container, and helpers that tag debug output and file paths with the module
 * scope.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace TelvoNix.FDSelection
{
    public class FDSelectionModule
    {
        private static EmbeddedResourceProvider _Providers;

        /// <summary>
        /// This static field initializer runs once, when the class is initialized, so every handler
        /// reading Providers gets the same provider instance.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));
        public static Assembly Assembly => typeof(FDSelectionModule).Assembly;
        public static IContainer Container => App.Container;
        public const string Scope = "fd-selection";

        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }

        public static void DebugOutput(Func<object> value)
        {
            // value() runs only when App.DebugOutput invokes this lambda, so the payload is built
            // lazily and wrapped with the scope tag.
            App.DebugOutput(() => new { scope = Scope, data = value() });
        }

        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }
}
