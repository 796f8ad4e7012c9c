namespace BrateVik.Mobile.Core.Providers
{
    public partial class EmbeddedResourceProvider
    {
        /// <summary>
        /// The assembly's embedded resources.ui.json, read on first use and kept.
        /// </summary>
        public JObjectCacheProvider UI
        {
            get => _UI ?? (_UI = new JObjectCacheProvider(() => Assembly.GetUIResources()));
        }
    }
}
