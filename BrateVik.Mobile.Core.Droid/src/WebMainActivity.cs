/*
 * Keeps the old name as an empty, obsolete subclass of MainWebActivity, so code using it compiles
 * with a warning.
 */
using System;
using BrateVik.Mobile.Core.Droid.WebActivity;

namespace BrateVik.Mobile.Core.Droid
{
    [Obsolete($"{nameof(WebMainActivity)} is deprecated, please use {nameof(WebActivity)}.{nameof(MainWebActivity)} instead.")]
    public abstract class WebMainActivity : MainWebActivity { }
}
