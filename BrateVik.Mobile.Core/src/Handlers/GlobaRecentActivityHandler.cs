/*
 * Registers the recent-activities handler for the global scope, giving the base snapshot handler
 * its token provider, the app's resource providers and the scope name.
 */
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    [Handler("recentActivities", "global")]
    public class GlobaRecentActivityHandler : ActivitySnapshotHandler
    {
        public GlobaRecentActivityHandler(IActivityTokenProvider activityTokenProvider) : base(activityTokenProvider)
        {
        }

        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";
    }
}
