/*
 * Registers the unit and refrigerant calculation providers as Autofac single instances and gives
 * the handlers the module's scope, assembly and embedded resources. Initialize must run before the
 * container is built.
 */
using Autofac;
using System.Reflection;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Core.Units;
using BrateVik.Core.Refrigerants;
using Autofac.Core;

namespace TelvoNix.Refrigerants
{
    public class RefrigerantsModule
    {
        private static EmbeddedResourceProvider _Providers;
        public const string Scope = "refrigerants";
        /// <summary>
        /// Built once when the type initializes, from this assembly's embedded resources.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));
        public static Assembly Assembly => typeof(RefrigerantsModule).Assembly;
        public static IContainer Container => BrateVik.Mobile.Core.App.Container;
        public static bool IsInitialized { get; private set; }

        public static void Initialize(ContainerBuilder container)
        {

            // The flag is process-wide, so any later call, even with another builder, registers
            // nothing.
            if (IsInitialized)
            {
                return;
            }

            /// CALCULATIONS
            container.RegisterType<RALNEZOUnitsProvider>().As<IDCSUnitsProvider>().SingleInstance(); // Units

            container.RegisterType<RALNEZORefrigerantsProvider>().As<IDCSRefrigerantsProvider>().SingleInstance(); // Refrigerants

            IsInitialized = true;
        }

    }
}
