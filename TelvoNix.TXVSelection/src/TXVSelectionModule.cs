/*
 * Gives static access to the module's scope, assembly, embedded resources, app container,
 * scope-tagged debug output and scope-relative file paths.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace TelvoNix.TXVSelection
{
    public class TXVSelectionModule
    {
        public const string Scope = "txv-selection";

        /// <summary>
        /// This is a field, so it is evaluated once at type initialization. At that point
        /// _Providers is still null, so one provider over this assembly is created and stored in
        /// both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(TXVSelectionModule.Assembly));
        private static EmbeddedResourceProvider _Providers;

        public static Assembly Assembly => typeof(TXVSelectionModule).Assembly;

        public static IContainer Container => App.Container;

        public static void DebugOutput(object value) => DebugOutput(() => value);
        public static void DebugOutput(Func<object> value)
        {
            // The value() delegate runs only when App.DebugOutput invokes this wrapper.
            App.DebugOutput(() => new
            {
                IO = Scope,
                Data = value()
            });
        }
        public static string GetFilePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);

    }
}
