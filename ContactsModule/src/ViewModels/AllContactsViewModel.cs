/*
 * View model for the "All" contacts tab: it only sets its Title to "All", and its Navigate
 * override has an empty body, so a navigation request to it changes nothing.
 */
using BogheCore;
using BogheCore.Events;
using BogheCore.Model;
using BogheCore.Model.Account;

using BogheControls;

using Infrastructure;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Global;

using static BogheCore.Model.Configuration;
using Infrastructure.Services.Impl;
using Infrastructure.embedded;
using System.Windows.Threading;
namespace ContactsModule.ViewModels
{
    public class AllContactsViewModel : BaseViewModel
    {
        public AllContactsViewModel()
        {
            Title = "All";
        }

        protected override void Navigate(string path)
        {
        }
    }
}
