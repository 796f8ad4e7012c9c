/*
 * Collects the shared hooks for the "ambassador" scope: one embedded-resource provider over this
 * assembly, the app container, debug output tagged with the scope, and scoped file paths. Each of
 * these delegates to App.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;


namespace TelvoNix.Ambassador
{
    public class AmbassadorModule
    {
        private static EmbeddedResourceProvider _Providers = null;
        /// <summary>
        /// Static initializers run in textual order, so _Providers is still null here. A new
        /// provider is built once, when the type is initialized.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? ( _Providers = new EmbeddedResourceProvider(Assembly));

        public const string Scope = ModuleConstants.SCOPE;
        public static Assembly Assembly { get { return typeof(AmbassadorModule).Assembly; } }
        public static Autofac.IContainer Container { get { return App.Container; } }
        public static void DebugOutput(object value)
        { 
            DebugOutput(() => value);
        }
        public static void DebugOutput(Func<object> value)
        { 
            // value() runs inside the lambda, so it is evaluated only when App.DebugOutput invokes
            // that lambda.
            App.DebugOutput(() => new { Scope, value = value() });
        }
        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }
}
