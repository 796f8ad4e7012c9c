namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// Callers match on these string values, not the member names; Handlers.Firebase, for example,
    /// registers under "analytics".
    /// </summary>
    public class Constants
    {
        public const string SCOPE = "global";
        public const string SharedAppScope = "app";

        public class Defaults
        {
            public const string Culture = "en";
        }

        public class ResourceNames
        {
            public const string Locale = "resources.locale.zip";

            public const string UI = "resources.ui.json";
        }

        public class StoreKeys
        {
            public const string Culture = "$culture";
        }

        public class Handlers
        {
            public const string Navigation = "navigation";
            public const string HTTP = "http";
            public const string STORE = "store";
            public const string CONSOLE = "console";
            public const string Firebase = "analytics";
            public const string RecentActivities = "recentActivities";
            public const string Hardware = "hardware";
        }
    }
}
