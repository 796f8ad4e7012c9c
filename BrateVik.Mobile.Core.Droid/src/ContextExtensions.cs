/*
 * Registers broadcast receivers so that on Android 14 and later the export flag comes from the
 * receiver class's own BroadcastReceiverAttribute, while older versions use the overload without
 * flags.
 */
using System;
using System.Reflection;
using Android.Content;

namespace BrateVik.Mobile.Core.Droid
{
    public static class ContextExtensions
    {
        private static bool IsReceiverExported(this BroadcastReceiver receiver)
        {
            var attribute = receiver.GetType().GetCustomAttribute<BroadcastReceiverAttribute>();
            // A receiver class without the attribute counts as not exported.
            return attribute != null ? attribute.Exported : false;
        }

        public static Intent RegisterBroadcastReceiver(this Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            if (OperatingSystem.IsAndroidVersionAtLeast(34))
            {
                // Android 14 (API 34) or higher requires setting Exported/NotExported on the receiver
                var flag = receiver != null && receiver.IsReceiverExported() ? ReceiverFlags.Exported : ReceiverFlags.NotExported;
                // A null receiver gets NotExported without any attribute being read.
                return context.RegisterReceiver(receiver, filter, flag);
            }
            else
            {
                return context.RegisterReceiver(receiver, filter);
            }
        }
    }
}
