/*
 * Subclasses Android's Application to raise a shared going-to-background event when the app's UI
 * is hidden, then leaves normal memory trimming to the base class.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace BrateVik.Mobile.Core.Droid
{
    public class BaseApplication : Application
    {
        protected BaseApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // Android reports UiHidden once all of the app's UI leaves view; other trim levels
            // only pass through to the base class.
            if (level == TrimMemory.UiHidden)
                App.RaiseOnGoneToBackground(this, null);
            base.OnTrimMemory(level);
        }
    }
}
