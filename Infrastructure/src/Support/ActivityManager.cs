/*
 * Reports how long the user has been idle by asking Windows for the tick count of the last
 * keyboard or mouse input and subtracting it from the current tick count.
 */
using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Support
{
    public static class ActivityManager
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO info);

        /// <summary>
        /// Milliseconds since the last input; 0 if the system cannot tell.
        /// </summary>
        public static uint GetIdleTime()
        {
            try
            {
                var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
                if (!GetLastInputInfo(ref info))
                {
                    return 0;
                }
                // Both counts are milliseconds that wrap after about 49.7 days; unsigned
                // subtraction keeps the difference right across one wrap.
                return unchecked((uint)Environment.TickCount - info.dwTime);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
