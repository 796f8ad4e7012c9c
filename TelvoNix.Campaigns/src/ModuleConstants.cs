/*
 * Holds the module scope name, the same value as CampaignsModule.Scope.
 */
namespace TelvoNix.Campaigns
{
    public class ModuleConstants
    {
        public const string SCOPE = "campaigns";
    }

}
