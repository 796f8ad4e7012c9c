/*
 * Gives lazily created access to resources of one assembly: a LocaleProvider for it, and culture
 * lists looked up by key in UI's Cache. Each property computes its value on its first read and
 * keeps it in a field, so later changes to that cache do not change the returned arrays.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Reflection;

namespace BrateVik.Mobile.Core.Providers
{
    public partial class EmbeddedResourceProvider
    {
        public const string ActiveCulturesKey = "activeCultures";
        public const string MachineTranslatedCulturesKey = "machineTranslatedCultures";

        #region Members

        private LocaleProvider _Locale;
        private JObjectCacheProvider _UI;
        private string[] _ActiveCultures;
        private string[] _MachineTranslatedCultures;
        private string[] _NonMachineTranslatedCultures;

        #endregion

        #region Properties

        public Assembly Assembly { get; }

        #endregion

        #region Constructors

        public EmbeddedResourceProvider(Assembly assembly)
        {
            Assembly = assembly;
        }

        #endregion

        #region Locale

        public LocaleProvider Locale
        {
            // Created on first access; the LocaleProvider constructor throws then if Assembly is
            // null.
            get => _Locale ?? (_Locale = new LocaleProvider(Assembly));
        }

        #endregion

        #region List of Active Cultures

        public string[] ActiveCultures
        {
            // Falls back to just "en" when UI is null or the key is absent.
            get => _ActiveCultures ?? (_ActiveCultures = UI?.Cache[ActiveCulturesKey]?.Values<string>()?.ToArray() ?? new[] { "en" });
        }

        public string[] MachineTranslatedCultures
        {
            // Falls back to an empty array under the same conditions.
            get => _MachineTranslatedCultures ?? (_MachineTranslatedCultures = UI?.Cache[MachineTranslatedCulturesKey]?.Values<string>()?.ToArray() ?? new string[0]);
        }

        public string[] NonMachineTranslatedCultures
        {
            // A set difference that also drops duplicates: active en, fr, de minus de gives en,
            // fr.
            get => _NonMachineTranslatedCultures ?? (_NonMachineTranslatedCultures = ActiveCultures.Except(MachineTranslatedCultures).ToArray());
        }

        #endregion
    }
}
