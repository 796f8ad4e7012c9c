/*
 * Holds the module scope string, the same value as PartnerPortalModule.Scope.
 */
namespace TelvoNix.PartnerPortal
{
    public class ModuleConstants
    {
        public const string SCOPE = "partner-portal";
    }
}
