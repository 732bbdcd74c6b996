/*
 * Windows-client helpers: link and plain e-mail checks, the favourites cap over personal and
 * corporate contacts, the per-user start-up registry entry, and raising another running instance's
 * window through user32. They share only constants and the precompiled link pattern; the start-up
 * pair writes and reads the same Constants.AppName value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using BogheCore.Services;
using Infrastructure.Services.Impl;
using Microsoft.Win32;

namespace Infrastructure.Support
{
    public static class Tools
    {
        /// <summary>
        /// Per-user Run key, whose values Windows starts at logon; both auto-start methods must use
        /// this same path.
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private static readonly Regex HyperlinkRegex = new Regex(@"^(https?|ftp)://[^\s/$.?#][^\s]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        [DllImport("user32.dll")] private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")] private static extern bool IsIconic(IntPtr hWnd);
        /// <summary>
        /// ShowWindow commands: 9 restores a minimised window, 5 shows it at its current size and
        /// place.
        /// </summary>
        private const int SW_RESTORE = 9;
        private const int SW_SHOW = 5;

        /// <summary>
        /// True for an absolute http, https or ftp address such as "https://example.org/a".
        /// </summary>
        public static bool IsHyperlink(string text) => !string.IsNullOrEmpty(text) && HyperlinkRegex.IsMatch(text.Trim());

        /// <summary>
        /// True for a plain address "name@domain.tld" (no display name).
        /// </summary>
        public static bool IsValidEmail(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            try
            {
                var address = new MailAddress(text.Trim());
                return address.Address == text.Trim() && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a favourites limit is set (Constants.FavoritesLimit ≥ 0) and the favourite contacts reach it.
        /// </summary>
        public static bool IsFavouritesLimitReached()
        {
            IContactService contacts = Win32ServiceManager.SharedManager.ContactService;
            int favourites = 0;
            if (contacts?.Contacts != null)
            {
                favourites += contacts.Contacts.Count(c => c != null && c.IsFavourite);
            }
            if (contacts?.CorporateContacts != null)
            {
                favourites += contacts.CorporateContacts.Count(c => c != null && c.IsFavourite);
            }
            return IsFavouritesLimitReached(favourites, Constants.FavoritesLimit);
        }

        /// <summary>
        /// A negative limit means no cap; with limit 3, favourites 3 gives true and 2 gives false,
        /// and a limit of 0 is always reached.
        /// </summary>
        public static bool IsFavouritesLimitReached(int favourites, int limit) => limit >= 0 && favourites >= limit;

        /// <summary>
        /// Adds or removes the client in the user's Windows start-up list (HKCU Run).
        /// </summary>
        public static void EnableAutoStart(bool enable)
        {
            // CreateSubKey opens the key writable, creating it if absent; registry errors are not
            // caught here and reach the caller.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (key == null)
                {
                    return;
                }
                if (enable)
                {
                    // The path is quoted so a folder with spaces is read as one program path at
                    // logon.
                    key.SetValue(Constants.AppName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
                }
                else if (key.GetValue(Constants.AppName) != null)
                {
                    key.DeleteValue(Constants.AppName, false);
                }
            }
        }

        public static bool IsAutoStartEnabled()
        {
            try
            {
                // Read-only open; a missing key gives null and so false, and any registry error
                // also reads as disabled.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    return key?.GetValue(Constants.AppName) != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Restores and brings to the front the main window of the other running instance of this program.
        /// </summary>
        public static void BringExistingApplicationInstanceUp()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process other in Process.GetProcessesByName(current.ProcessName))
            {
                // Skips this process and instances without a main window handle; only the first
                // remaining one is raised.
                if (other.Id == current.Id || other.MainWindowHandle == IntPtr.Zero)
                {
                    continue;
                }
                ShowWindow(other.MainWindowHandle, IsIconic(other.MainWindowHandle) ? SW_RESTORE : SW_SHOW);
                SetForegroundWindow(other.MainWindowHandle);
                return;
            }
        }
    }
}
