/*
 * Holds the exv-selection module's shared state: one embedded resource provider over this
 * assembly, plus debug logging and file paths that go through App under the module's scope.
 */
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.EXVSelection
{
    public class EXVSelectionModule
    {
        private static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// Runs at type initialization while _Providers is still null, so it builds one provider
        /// and stores it in both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        public const string Scope = "exv-selection";

        public static Assembly Assembly => typeof(EXVSelectionModule).Assembly;

        public static IContainer Container => App.Container;

        /// <summary>
        /// 输出控制台日志
        /// </summary>
        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }

        /// <summary>
        /// 输出控制台日志
        /// </summary>
        public static void DebugOutput(System.Func<object> value)
        {
            // Tags each log entry with Scope; value() runs only when App invokes the outer lambda.
            App.DebugOutput(() => new { Scope, Value = value() });
        }   

        /// <summary>
        /// 获取模块保存文件的路径
        /// </summary>
        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }
}
