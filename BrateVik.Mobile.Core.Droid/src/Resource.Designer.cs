#pragma warning disable 1591

namespace BrateVik.Mobile.Core.Droid
{
    /// <summary>
    /// The ids of the resources in ../Resources that this library reads; they are the app's ids of
    /// the same resources (019 Resource.Designer.cs).
    /// </summary>
    public partial class Resource
    {
        public partial class Color
        {
            public const int navigationBarColor = 0x7f020001;
        }

        public partial class Id
        {
            public const int webview = 0x7f030001;
            public const int subWebView_toolbar = 0x7f030002;
            public const int subWebView_progressbar = 0x7f030003;
            public const int subWebView_webview = 0x7f030004;
        }

        public partial class Layout
        {
            public const int activity_main = 0x7f040001;
            public const int activity_subweb = 0x7f040002;
        }

        public partial class Style
        {
            public const int AppTheme_MainActivity = 0x7f070001;
        }
    }
}
#pragma warning restore 1591
