/*
 * Sets the installer property VCREDISTINSTALLED to "1" when any of four Visual C++ runtime keys
 * exists under HKLM, otherwise "0", for later installer steps to read.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
namespace WixCustomActions
{
    public class CustomActions
    {
        /// <summary>
        /// Checks if the Visual Studio 2013 or Visual Studio 2015 vcredist is installed
        /// </summary>
        [CustomAction]
        public static ActionResult CheckVcredistInstalled(Session session)
        {
            session.Log("Begin CheckVcredistInstalled");
            RegistryKey regVs2013x86 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\12.0\\VC\\Runtimes\\x86");
            RegistryKey regVs2015x86 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86");
            RegistryKey regVs2013x64 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\12.0\\VC\\Runtimes\\x64");
            RegistryKey regVs2015x64 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64");
            // OpenSubKey gives null for a missing key, so the flag is "0" only when all four are
            // absent; the 2015 x64 key alone gives "1".
            if ((regVs2015x64 == null) && (regVs2013x64 == null) && (regVs2015x86 == null) && (regVs2013x86 == null))
                session["VCREDISTINSTALLED"] = "0";
            else
                session["VCREDISTINSTALLED"] = "1";
            // The null-conditional calls close only the keys that were opened.
            regVs2013x86?.Close();
            regVs2015x86?.Close();
            regVs2013x64?.Close();
            regVs2015x64?.Close();
            // Success is returned either way, so the outcome is carried only by the property.
            return ActionResult.Success;
        }
    }
}
