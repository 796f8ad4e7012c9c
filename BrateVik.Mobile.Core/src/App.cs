/*
 * Holds app-wide static state: the platform host, config, Autofac container, a camelCase JSON
 * serializer, culture and background events. Handlers are found by scanning the container's keyed
 * IHandler registrations and matching the key from Handler.GetInjectionKey regardless of case, so
 * Container has to be set before any lookup succeeds. Setting CurrentCulture stores it, pushes it
 * to the host and then raises OnCultureSet. Files live in per-scope folders under the app data
 * directory, created on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Autofac.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// The running app: its host, config, container of handlers, culture and log.
    /// </summary>
    public static class App
    {
        public static IHost Host { get; set; }

        public static AppConfig Config { get; set; }

        /// <summary>
        /// Null while Config is unset.
        /// </summary>
        public static EmbeddedResourceProvider Providers => Config?.AppProviders;

        public static IContainer Container { get; set; }

        /// <summary>
        /// Writes and reads JSON with camelCase property names, e.g. a property RegisteredScope
        /// becomes "registeredScope".
        /// </summary>
        public static JsonSerializer CamelCaseJsonSerializer { get; } = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        #region Log

        public static void DebugOutput(Func<object> output) => System.Diagnostics.Debug.WriteLine(output?.Invoke());

        public static void DebugOutput(object output) => System.Diagnostics.Debug.WriteLine(output);

        /// <summary>
        /// Info and error lines go to standard error with a level prefix, while DebugOutput goes to
        /// the debug listeners.
        /// </summary>
        public static void LogInfo(string message) => Console.Error.WriteLine($"[info] {message}");

        public static void LogError(string message) => Console.Error.WriteLine($"[error] {message}");

        #endregion

        #region Files

        /// <summary>
        /// Creates the scope's folder under the app data folder, but not the file or folder named.
        /// </summary>
        public static string GetFilePath(string ioScope, string fileName)
        {
            // Scope "shared-files" and name "a.pdf" give the path shared-files/a.pdf under the app
            // data folder; CreateDirectory does nothing when the folder already exists.
            var folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, ioScope);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        public static string GetIOScope(string scope) => Handler.TidyValueForFileSystem(scope);

        #endregion

        #region Handlers

        /// <summary>The handlers in the container: their keys and classes.</summary>
        static IEnumerable<(string Key, Type Type)> RegisteredHandlers => Container?.ComponentRegistry.Registrations
            .SelectMany(x => x.Services.OfType<KeyedService>().Where(s => s.ServiceType == typeof(IHandler)).Select(s => (s.ServiceKey as string, x.Activator.LimitType)))
            ?? Enumerable.Empty<(string, Type)>();

        /// <summary>
        /// Scopes come from each registered class's [Handler] attribute; classes without one are
        /// dropped, and a scope shared by several registrations is listed once.
        /// </summary>
        public static string[] RegisteredHandlerScopes => RegisteredHandlers
            .Select(x => (Attribute.GetCustomAttribute(x.Type, typeof(HandlerAttribute)) as HandlerAttribute)?.Scope)
            .Where(x => x != null).Distinct().ToArray();

        /// <summary>
        /// The handler registered under Handler.GetInjectionKey(name, scope), matched ignoring case.
        /// </summary>
        public static IHandler GetRegisteredHandler(string name, string scope)
        {
            var key = Handler.GetInjectionKey(name, scope);
            // Case-insensitive matching lets a differently cased name find its registration; the
            // stored key, not the computed one, is then resolved, since Autofac compares keys
            // exactly.
            var registeredKey = RegisteredHandlers.Select(x => x.Key).FirstOrDefault(x => string.Equals(x, key, StringComparison.OrdinalIgnoreCase));
            // An unknown name throws rather than returning null, and so does any lookup while
            // Container is unset, because the registration list is then empty.
            if (registeredKey == null) throw new Exception($"No handler is registered as '{key}'.");
            return Container.ResolveKeyed<IHandler>(registeredKey);
        }

        /// <summary>
        /// Throws InvalidCastException when the handler found is not a T.
        /// </summary>
        public static T GetRegisteredHandler<T>(string name, string scope) => (T)GetRegisteredHandler(name, scope);

        public static INavigationHandler GlobalNavigationHandler => GetRegisteredHandler<INavigationHandler>(Constants.Handlers.Navigation, Constants.SCOPE);

        #endregion

        #region Culture

        public static event EventHandler<string> OnCultureSet;

        public static string DefaultCultureIso => Constants.Defaults.Culture;

        private static string currentCulture;

        public static string CurrentCulture
        {
            get => currentCulture;
            set
            {
                // The field is set first so the host and listeners read the new value through
                // CurrentCulture; the event then fires with a null sender.
                currentCulture = value;
                Host?.SetCulture(value);
                OnCultureSet?.Invoke(null, value);
            }
        }

        /// <summary>
        /// Falls back through SelfOrDefault to Constants.Defaults.Culture when no culture has been
        /// set.
        /// </summary>
        public static string CurrentOrDefaultCulture => CurrentCulture.SelfOrDefault(DefaultCultureIso);

        #endregion

        public static event EventHandler OnGoneToBackground;

        /// <summary>
        /// Passes the given sender on; does nothing when no one subscribed.
        /// </summary>
        public static void RaiseOnGoneToBackground(object sender, EventArgs e) => OnGoneToBackground?.Invoke(sender, e);
    }
}
