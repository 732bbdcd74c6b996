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
            // OpenSubKey returns null when the key is absent, so each variable records whether
            // that runtime's key exists; the keys are opened read-only.
            RegistryKey regVso2012x86 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\12.0\\VC\\Runtimes\\x86");
            RegistryKey regVso2015x86 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86");
            RegistryKey regVso2012x64 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\12.0\\VC\\Runtimes\\x64");
            RegistryKey regVso2015x64 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64");
            // The property is "1" as soon as any one of the four keys exists, and "0" only when
            // all are missing.
            if ((regVso2015x64 == null) && (regVso2012x64 == null) && (regVso2015x86 == null) && (regVso2012x86 == null))
                session["VCREDISTINSTALLED"] = "0";
            else
                session["VCREDISTINSTALLED"] = "1";
            regVso2012x86?.Close();
            regVso2015x86?.Close();
            regVso2012x64?.Close();
            regVso2015x64?.Close();
            // The action always reports success, so a missing runtime never stops the setup.
            return ActionResult.Success;
        }
    }
}
