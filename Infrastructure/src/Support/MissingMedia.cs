using System;
using System.Management;

namespace Infrastructure.Support
{
    /// <summary>Whether media devices the client needs are present.</summary>
    public static class MissingMedia
    {
        /// <summary>True when Windows lists a camera (a present device of class Camera or Image).</summary>
        public static bool IsThereCamera()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Name FROM Win32_PnPEntity WHERE (PNPClass = 'Camera' OR PNPClass = 'Image') AND Present = TRUE"))
                using (ManagementObjectCollection found = searcher.Get())
                {
                    return found.Count > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
