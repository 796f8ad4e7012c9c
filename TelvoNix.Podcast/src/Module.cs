/*
 * Holds the podcast scope name and the pieces the podcast handlers share: one embedded resource
 * provider, the app container, scope-tagged debug output and file paths in the module's IO scope.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace TelvoNix.Podcast
{
    public class ModuleConstants
    {

        public const string SCOPE = "podcast";

    }

    public class PodcastModule
    {

        private static EmbeddedResourceProvider _Providers;

        public const string Scope = ModuleConstants.SCOPE;

        /// <summary>
        /// Runs once at type initialization while _Providers is still null, so a single provider is
        /// built from this assembly and kept in both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        public static Assembly Assembly { get { return typeof(PodcastModule).Assembly; } }

        public static Autofac.IContainer Container { get { return App.Container; } }

        public static void DebugOutput(object value) { DebugOutput(() => value); }

        public static void DebugOutput(Func<object> value) { App.DebugOutput(() => new { Scope, Value = value() }); }

        public static string GetFilePath(string fileName) { return App.GetFilePath(App.GetIOScope(Scope), fileName); }

    }
}
