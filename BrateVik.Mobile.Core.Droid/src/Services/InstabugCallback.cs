/*
 * Adapts a .NET Action to Instabug's dismiss and invoke callback interfaces, so either SDK event
 * runs the same action. A null action makes both callbacks do nothing.
 */
using Com.Instabug.Library;
using Com.Instabug.Library.Invocation;
using Java.Lang;
using System;

namespace BrateVik.Mobile.Core.Droid.Services
{
    class InstabugCallback : Java.Lang.Object, IOnSdkDismissCallback, IOnInvokeCallback
    {
        private readonly Action action;

        public InstabugCallback(Action action)
        {
            this.action = action;
        }
        public void Call(OnSdkDismissCallbackDismissType dismissType, OnSdkDismissCallbackReportType reportType)
        {
            action?.Invoke();
        }

        public void OnInvoke()
        {
            action?.Invoke();
        }
    }
}
