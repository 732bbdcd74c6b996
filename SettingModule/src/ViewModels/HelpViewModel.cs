/*
 * Turns a numeric string from the view into a help action. Codes 1 to 5 pick a link from Constants
 * and pass it to Process.Start, code 6 places an audio call to the call-centre number, and any
 * other number throws. The command is created on first access and reused afterwards.
 */
using System;
using Infrastructure.BaseClasses;
using Prism.Commands;
using Infrastructure.Global;
using BogheCore.Utils;
using Infrastructure.Support;
using System.Diagnostics;


namespace SettingModule.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        private DelegateCommand<string> _openLinkCommand;
        public DelegateCommand<string> OpenLinkCommand
        {
            get
            {
                return _openLinkCommand ?? (_openLinkCommand = new DelegateCommand<string>(OpenLink));
            }
        }

        public HelpViewModel()
        {

        }

        private void OpenLink(string type)
        {
            String url = "";
            // int.Parse throws on null or non-numeric text before any case is reached, so the
            // command parameter must be an integer string.
            switch (int.Parse(type))
            {
                case 1:
                    url = Constants.InfoSupportLink;
                    break;
                case 2:
                    url = Constants.FaqLink;
                    break;
                case 3:
                    url = Constants.GuideLink;
                    break;
                case 4:
                    url = Constants.EulaLink;
                    break;
                case 5:
                    url = Constants.MarketingLink;
                    break;
                case 6:
                    // Case 6 returns directly, so the URL launch below is skipped; when no
                    // call-centre number is set it does nothing at all.
                    if(!String.IsNullOrEmpty(Constants.CallCentreNumber))
                                Global.MakeAudioCall(UriUtils.GetValidSipUri(Constants.CallCentreNumber), false);
                    return;
                default:
                    throw new NotImplementedException();
            }

            // An empty constant for the chosen link skips the launch, and any exception from
            // Process.Start is caught and discarded, so a failed launch gives no feedback.
            if (!String.IsNullOrEmpty(url))
            {
                try
                {
                    Process.Start(url);
                }
                catch (Exception)
                {
                    
                }
            }
        }

        protected override void Navigate(string path)
        {
            throw new NotImplementedException();
        }
        
    }
}
