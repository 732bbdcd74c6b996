using Camera_NET;

namespace Infrastructure.Support
{
    /// <summary>Whether media devices the client needs are present.</summary>
    public static class MissingMedia
    {
        /// <summary>True when the camera library lists a video input device.</summary>
        public static bool IsThereCamera()
        {
            var cameras = new CameraChoice();
            cameras.UpdateDeviceList();
            return cameras.Devices.Count > 0;
        }
    }
}
