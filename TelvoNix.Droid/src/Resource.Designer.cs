#pragma warning disable 1591

namespace TelvoNix.Droid {
	/// <summary>AUTO-GENERATED Resource Designer. DO NOT EDIT!</summary>
    // Written to match ../Resources and the resources of 007 it shares: the same resource has the
    // same id in every Resource class.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Color {
            public const int drawableTintApp = 0x7f020002;
        }
        
        public partial class Mipmap {
            public const int appicon_notifications = 0x7f050001;
        }
        
        public partial class String {
            public const int app_name = 0x7f060001;
            public const int mobile_appconfig_url_webapp_base = 0x7f060002;
            public const int mobile_appconfig_url_api_host = 0x7f060003;
            public const int mobile_appconfig_instabug_android_token = 0x7f060004;
            public const int mobile_appconfig_auth0_client_id = 0x7f060005;
            public const int mobile_appconfig_auth0_domain = 0x7f060006;
            public const int mobile_appconfig_auth0_audience = 0x7f060007;
            public const int mobile_appconfig_dip_profilespa_domain = 0x7f060008;
            public const int universal_key_value_provider_reftools = 0x7f060009;
            public const int universal_key_value_provider_reftools_air_hvlp = 0x7f06000a;
            public const int universal_key_value_provider_reftools_airless = 0x7f06000b;
            public const int universal_key_value_provider_reftools_dust = 0x7f06000c;
            public const int universal_key_value_provider_reftools_electric = 0x7f06000d;
            public const int universal_key_value_provider_reftools_suction = 0x7f06000e;
            public const int universal_key_value_provider_reftools_tips = 0x7f06000f;
        }
        
        public partial class Style {
            public const int AppTheme_MainActivity = 0x7f070001;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
