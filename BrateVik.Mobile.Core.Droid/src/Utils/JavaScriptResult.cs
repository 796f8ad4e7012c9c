/*
 * An IValueCallback that ignores every value it receives.
 */
using System;
using Android.Webkit;
using Java.Lang;

namespace BrateVik.Mobile.Core.Droid.Utils
{
  public class JavaScriptResult : Java.Lang.Object, IValueCallback
  {
    public void OnReceiveValue(Java.Lang.Object result)
    {
    }
  }
}
