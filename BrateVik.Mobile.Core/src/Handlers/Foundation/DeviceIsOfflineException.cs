/*
 * Thrown when work needs the network; without a message it says the device is offline.
 */
using System;

namespace BrateVik.Mobile.Core.Handlers.Foundation
{
    public class DeviceIsOfflineException : Exception
    {
        public DeviceIsOfflineException(string message = null) : base(message ?? "The device is offline.")
        {
        }
    }
}
