/*
 * Sets up the app's start. Initialize fills App's config and host, then builds one Autofac
 * container from the refrigerants module, the platform's module initializers and every handler
 * class found in a fixed list of assemblies. Line order matters: App.Container is assigned only
 * after the build, and the culture is then read through a handler resolved from it. Last, the
 * basket's HTTP handler is given the authorized client factory.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using TelvoNix.Basket.Handlers;
using TelvoNix.Refrigerants;

namespace TelvoNix
{
    /// <summary>
    /// A module's part of the app start: it registers what its handlers resolve.
    /// </summary>
    public interface IModuleInitializer
    {
        void Initialize(ContainerBuilder builder);
    }

    /// <summary>
    /// Starts the modules: the app's config and host, then one container with every handler of
    /// the framework, the modules and the app, each registered under "name.scope"; the culture is
    /// the stored one.
    /// </summary>
    public static class Modules
    {
        /// <summary>
        /// Only these assemblies are scanned, so a handler class in any other assembly is never
        /// registered.
        /// </summary>
        private static readonly Assembly[] HandlerAssemblies =
        {
            typeof(App).Assembly,
            typeof(BrateVik.Mobile.UniversalKeyValueProvider.UniversalKeyValueHandler).Assembly,
            typeof(TelvoNix.Ambassador.AmbassadorModule).Assembly,
            typeof(TelvoNix.Basket.BasketModule).Assembly,
            typeof(TelvoNix.Campaigns.CampaignsModule).Assembly,
            typeof(TelvoNix.EXVSelection.EXVSelectionModule).Assembly,
            typeof(TelvoNix.FDSelection.FDSelectionModule).Assembly,
            typeof(TelvoNix.MagneticTool.MagneticToolModule).Assembly,
            typeof(TelvoNix.PartnerPortal.PartnerPortalModule).Assembly,
            typeof(TelvoNix.Podcast.PodcastModule).Assembly,
            typeof(TelvoNix.ProductDataTool.ProductDataToolModule).Assembly,
            typeof(TelvoNix.ProductFinder.ProductFinderModule).Assembly,
            typeof(RefrigerantsModule).Assembly,
            typeof(TelvoNix.SVSelection.SVSelectionModule).Assembly,
            typeof(TelvoNix.TXVSelection.TXVSelectionModule).Assembly,
            typeof(TelvoNix.LowGwp.LowGwpModule).Assembly,
            typeof(TelvoNix.SpareParts.SparePartsModule).Assembly,
            typeof(Modules).Assembly,
        };

        /// <summary>
        /// THost needs a parameterless constructor because the host is created with new. The given
        /// initializers register after the refrigerants module, in the order passed.
        /// </summary>
        public static void Initialize<THost>(AppConfig appConfig, params IModuleInitializer[] initializers) where THost : IHost, new()
        {
            appConfig.AppScope = Constants.SCOPE;
            appConfig.AppProviders = typeof(Modules).Assembly.CreateProvider();
            App.Config = appConfig;
            App.Host = new THost();

            var builder = new ContainerBuilder();
            RefrigerantsModule.Initialize(builder);
            foreach (var initializer in initializers)
            {
                initializer.Initialize(builder);
            }
            builder.RegisterType<ActivityTokenProvider>().As<IActivityTokenProvider>().SingleInstance();

            // Each concrete class carrying HandlerAttribute becomes a singleton IHandler keyed
            // "name.scope". If two classes share a name and scope, Autofac's last registration
            // wins for a single resolve, and that order follows the assembly list and GetTypes.
            foreach (var type in HandlerAssemblies.SelectMany(x => x.GetTypes()).Where(x => x.IsClass && !x.IsAbstract))
            {
                var handler = type.GetCustomAttribute<HandlerAttribute>();
                if (handler == null) continue;
                builder.RegisterType(type).Keyed<IHandler>(Handler.GetInjectionKey(handler.Name, handler.Scope)).SingleInstance();
            }

            App.Container = builder.Build();
            // The culture comes from the STORE handler of the app scope. If no culture is stored,
            // the null-conditionals leave CurrentCulture null.
            App.CurrentCulture = App.GetRegisteredHandler<IStoreHandler>(Constants.Handlers.STORE, Constants.SCOPE).Get(Constants.StoreKeys.Culture)?.Value?.ToString();

            BasketHttpHandler.Configure(AuthorizedHttpClientFactory.GetHttpClient);
        }
    }
}
