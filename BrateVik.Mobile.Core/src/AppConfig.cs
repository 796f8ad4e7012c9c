/*
 * Holds the app's settings, with each serializable property filled by Newtonsoft JSON and the two
 * `JsonIgnore` properties assigned in code. The web app base URL is resolved on every read rather
 * than stored resolved.
 */
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using System.Reflection;

namespace BrateVik.Mobile.Core
{
    public class AppConfig
    {
        public string AppScope { get; set; }

        public string BrateVikApiHost { get; set; }

        private string brateVikWebAppBaseUrl;
        public string BrateVikWebAppBaseUrl
        {
            // Falls back to BrateVikApiHost when the stored value is null or whitespace.
            get => brateVikWebAppBaseUrl.SelfOrDefault(BrateVikApiHost);
            // The raw value is kept as given. If both it and `BrateVikApiHost` are blank, the
            // getter returns null.
            set => brateVikWebAppBaseUrl = value;
        }

        public string BrateVikInstabugToken { get; set; }

        [JsonIgnore]
        public EmbeddedResourceProvider AppProviders { get; set; }

        [JsonIgnore]
        public Assembly OnBoardingResourcesSource { get; set; }

        /// <summary>
        /// Reads through `AppProviders` on every access, so that property must be assigned before
        /// this one is read.
        /// </summary>
        public string[] CultureIsoFilter => AppProviders.NonMachineTranslatedCultures;
    }
}
