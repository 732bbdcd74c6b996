using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Infrastructure.Properties;
using Infrastructure.Support;

namespace SettingModule.Views
{
    public partial class WindowAbout
    {
        public WindowAbout()
        {
            InitializeComponent();
            Show();
            Topmost = true;
            String[] datebuild = Infrastructure.Properties.Resources.BuildDate.Split(' ');

            String date = "";
            // Keeps every space-separated word except the first and last, each preceded by a
            // space. For example, the words A B C D E give " B C D"; three or fewer words give at
            // most one word.
            for (int i = 1; i < datebuild.Length - 1; i++)
            {
                date = date + " " + datebuild[i]; 
            }
            String versionName = "";
            // versionName stays empty if no loaded assembly has that name; if several match, the
            // last one checked wins.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name.Equals("Infrastructure"))
                {
                    versionName = assembly.GetName().Version.ToString();
                }
            }
            LabelVersion.MouseDoubleClick += LabelVersionOnMouseDoubleClick;
            LabelVersion.Content = Constants.AppName + " v" + versionName;
            LabelDate.Content = Infrastructure.embedded.Strings.BuildDate + ": " + date;
            LabelCopyright.Content = string.Format(Infrastructure.embedded.Strings.Copyright, Constants.CompanyName);
        }

        private void LabelVersionOnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs mouseButtonEventArgs)
        {
            
        }
    }
}
