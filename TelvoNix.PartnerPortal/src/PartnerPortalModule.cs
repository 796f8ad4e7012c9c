/*
 * Holds module-wide static state (scope, assembly and one embedded resource provider over that
 * assembly) and forwards container, debug output and file-path requests to App.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace TelvoNix.PartnerPortal
{
    public class PartnerPortalModule
    {
        private static EmbeddedResourceProvider _Providers;

        public const string Scope = "partner-portal";

        public static Assembly Assembly => typeof(PartnerPortalModule).Assembly;

        /// <summary>
        /// Set once at type initialization, after which both fields hold the same provider.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ??= new EmbeddedResourceProvider(Assembly);

        public static Autofac.IContainer Container => App.Container;

        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }

        /// <summary>
        /// Output is tagged with Scope, and value() runs only when the wrapping delegate passed to
        /// App is invoked.
        /// </summary>
        public static void DebugOutput(Func<object> value)
        {
            App.DebugOutput(() => new
            {
                Scope,
                Value = value(),
            });
        }

        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }
}
