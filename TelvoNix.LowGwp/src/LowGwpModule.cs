/*
 * Holds the low-gwp module's shared statics: the embedded resource provider over this assembly,
 * the app container, debug output tagged with the scope, and file paths based on the scope.
 */
using Autofac;
using BrateVik.Core.LowGWP.Models;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Reflection;

namespace TelvoNix.LowGwp
{
    public class LowGwpModule
    {
        static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// Assigned once during type initialization, so every handler that reads Providers gets the
        /// same instance.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new(Assembly));

        public const string Scope = "low-gwp";

        public static Assembly Assembly => typeof(LowGwpModule).Assembly;

        public static IContainer Container => App.Container;

        public static void DebugOutput(object value) {
            DebugOutput(() => value);
        }
        public static void DebugOutput(Func<object> value) {
            // The scope is attached to every message; value() runs only if App.DebugOutput invokes
            // the outer delegate.
            App.DebugOutput(() => new { Scope, value = value() });
        }

        public static string GetFilePath(string fileName) {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }

    public class ModuleConstants
    {
        public const string SCOPE = "low-gwp";
    }
}
