using Camera_NET;

namespace Infrastructure.Support
{
    public static class MissingMedia
    {
        /// <summary>
        /// True when the camera library lists a video input device.
        /// </summary>
        public static bool IsThereCamera()
        {
            var cameras = new CameraChoice();
            cameras.UpdateDeviceList();
            return cameras.Devices.Count > 0;
        }
    }
}
