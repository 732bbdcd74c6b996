// Hand-written designer class for Properties/Resources.resx (public: LoginModule, SettingModule and the application read it).
using System.ComponentModel;
using System.Resources;

namespace Infrastructure.Properties
{
    /// <summary>
    /// Non-display resources: the log4net configuration template, the default provisioning document, the build
    /// date, and the sounds (streams named ringtone_&lt;Name&gt; and notification_&lt;Name&gt;, "_" standing for a space).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Infrastructure.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// log4net XML configuration; format it with {0} = the data folder.
        /// </summary>
        public static string log4net_xml => ResourceManager.GetString("log4net_xml");

        /// <summary>
        /// The default provisioning document (&lt;dmsresponse&gt;) used when none is cached.
        /// </summary>
        public static string IDMS => ResourceManager.GetString("IDMS");

        /// <summary>
        /// "Built yyyy-MM-dd HH:mm UTC", written at build time.
        /// </summary>
        public static string BuildDate => ResourceManager.GetString("BuildDate")?.Trim();

        /// <summary>
        /// The sound prefix + name, "_" standing for each space of the name; else the one of defaultName.
        /// </summary>
        internal static System.IO.Stream GetSound(string prefix, string name, string defaultName) =>
            ResourceManager.GetStream(prefix + (name ?? string.Empty).Replace(" ", "_")) ?? ResourceManager.GetStream(prefix + defaultName.Replace(" ", "_"));
    }
}
