/*
 * Collects the shared hooks for the "campaigns" scope: the module assembly, a resource provider
 * built over it, the app container, scope-tagged debug output and scoped file paths, each
 * forwarding to App.
 */
using System;
using System.Reflection;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Campaigns
{
    public class CampaignsModule
    {
        public const string Scope = "campaigns";
        public static Assembly Assembly { get { return typeof(CampaignsModule).Assembly; } }

        private static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// As a field initializer this runs once at type initialization, when _Providers is still
        /// null, so both end up holding the same provider.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(CampaignsModule.Assembly));
        public static Autofac.IContainer Container { get { return App.Container; } }
        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }
        /// <summary>
        /// The value is produced only when App invokes the outer delegate, and is wrapped with the
        /// scope name.
        /// </summary>
        public static void DebugOutput(Func<object> value)
        {
            App.DebugOutput(() => new { scope = Scope, output = value() });
        }
        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }

    }
}
