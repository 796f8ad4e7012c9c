/*
 * Camera permission result that also reports whether the camera is unavailable.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.Hardware
{
    public class CameraPermissionResult : PermissionResult<CameraPermissionResultAction>
    {
        [JsonProperty("isCameraUnavailable")]
        public bool IsCameraUnavailable { get; set; }
    }
}
