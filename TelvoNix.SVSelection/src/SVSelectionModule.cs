/*
 * Exposes static, module-wide access to this assembly's embedded resources, the app container,
 * debug output and file paths, all tied to the sv-selection scope.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using Autofac;
using System;
using System.Reflection;

namespace TelvoNix.SVSelection
{
    public class SVSelectionModule
    {
        private static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// The initializer runs once, when the type is initialized, so every handler shares one
        /// provider built from this assembly.
        /// </summary>
        public static EmbeddedResourceProvider Providers = (_Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly)));
        public static Assembly Assembly => typeof(SVSelectionModule).Assembly;
        public static IContainer Container => App.Container;
        public static void DebugOutput(object value) => DebugOutput(() => value);
        /// <summary>
        /// The output pairs Scope with value(), which runs only when App.DebugOutput calls the
        /// lambda.
        /// </summary>
        public static void DebugOutput(Func<object> value) => App.DebugOutput(() => new { Scope, Value = value() });
        public static string GetFilePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);
        public const string Scope = "sv-selection";
    }
}
