/*
 * Adapts a .NET Action to Android's dialog dismiss listener; a null action makes dismissal do
 * nothing.
 */
using System;
using Android.Content;
using Java.Lang;

namespace BrateVik.Mobile.Core.Droid.WebActivity
{
  class DialogInterfaceOnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
  {
    private readonly Action action;

    public DialogInterfaceOnDismissListener(Action action)
    {
      this.action = action;
    }

    public void OnDismiss(IDialogInterface dialog)
    {
      this.action?.Invoke();
    }
  }
}
