/*
 * Carries the outcome of one Android permission request as event arguments: the permission string,
 * its grant result, and whether a rationale should be shown.
 */
using Android.Content.PM;
using System;

namespace BrateVik.Mobile.Core.Droid.Events
{
    public class PermissionRequestResult : EventArgs
    {
        public PermissionRequestResult(string permission, Permission grantResult, bool shouldShowRationale)
        {
            Permission = permission;
            GrantResult = grantResult;
            ShouldShowRationale = shouldShowRationale;
        }

        public string Permission { get; }
        public Permission GrantResult { get; }
        public bool ShouldShowRationale { get; }
    }
}
