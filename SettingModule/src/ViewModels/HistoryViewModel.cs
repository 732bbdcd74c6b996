/*
 * Backs the history settings screen with four confirmed delete actions: calls, SMS, chat and the
 * whole history. The constructor takes the history service and account list from the shared
 * service manager. It then sets button visibility from the current SIP account's IM and SMS flags
 * and from Constants.AreCorporateContacts. Each command is created on first access. Its handler
 * asks a Yes/No question and calls the matching clear method on the history service only when the
 * answer is Yes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BogheCore.Services;
using Infrastructure.BaseClasses;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Commands;

namespace SettingModule.ViewModels
{
    public class HistoryViewModel : BaseViewModel
    {
        IHistoryService _historyService;

        private SipEvents _sipEvents;

        private List<IAccount> _accountServiceCollection;

        /// <summary>
        /// InitializeHistoryButtons must run after _accountServiceCollection is assigned, because
        /// it indexes that list with Global.SipAccountNumber; an index outside the list throws
        /// during construction.
        /// </summary>
        public HistoryViewModel(SipEvents sipEvents)
        {
            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipEvents = sipEvents;
            InitializeHistoryButtons();
        }

        /// <summary>
        /// This method only collapses buttons and never shows them. The visibility fields start at
        /// default(Visibility), which is Visible, so a button stays visible unless a rule below
        /// collapses it. The call-history button is never changed here.
        /// </summary>
        private void InitializeHistoryButtons()
        {
            // The chat button follows the account's ImEnabled flag.
            if(!_accountServiceCollection[Global.SipAccountNumber].ImEnabled)
                DeleteChatHistoryBtVisibility = Visibility.Collapsed;

            if (!_accountServiceCollection[Global.SipAccountNumber].SmsEnabled)
                DeleteSmsHistoryBtVisibility = Visibility.Collapsed;

           // The entire-history button is collapsed here only when both IM and SMS are disabled;
           // with either one enabled this rule leaves it alone.
           if (!_accountServiceCollection[Global.SipAccountNumber].ImEnabled && !_accountServiceCollection[Global.SipAccountNumber].SmsEnabled)
                DeleteEntireHistoryBtVisibility = Visibility.Collapsed;

           // This check runs independently of the one above: without corporate contacts the
           // entire-history button is collapsed whatever the account flags are.
           if(!Constants.AreCorporateContacts)
                DeleteEntireHistoryBtVisibility = Visibility.Collapsed;
        }

        #region Commands

        private DelegateCommand deleteCallHistoryCommand;

        /// <summary>
        /// Like the other commands, the instance is built once and cached, so bindings that read
        /// the property repeatedly get the same object.
        /// </summary>
        public DelegateCommand DeleteCallHistoryCommand
        {
            get
            {
                return deleteCallHistoryCommand ?? (deleteCallHistoryCommand = new DelegateCommand(DeleteCallHistory));
            }
        }


        private DelegateCommand deleteSmsHistoryCommand;

        public DelegateCommand DeleteSmsHistoryCommand
        {
            get
            {
                return deleteSmsHistoryCommand ?? (deleteSmsHistoryCommand = new DelegateCommand(DeleteSmsHistory));
            }
        }


        private DelegateCommand deleteChatHistoryCommand;

        public DelegateCommand DeleteChatHistoryCommand
        {
            get
            {
                return deleteChatHistoryCommand ?? (deleteChatHistoryCommand = new DelegateCommand(DeleteChatHistory));
            }
        }



        private DelegateCommand _deleteEntireHistoryCommand;

        public DelegateCommand DeleteEntireHistoryCommand
        {
            get
            {
                return _deleteEntireHistoryCommand ?? (_deleteEntireHistoryCommand = new DelegateCommand(DeleteEntireHistory));
            }
        }

        #endregion

        #region Button Visibility Properties

        private Visibility _deleteCallHistoryBtVisibility;

        /// <summary>
        /// SetProperty raises change notification, so a bound button reacts when
        /// InitializeHistoryButtons collapses it.
        /// </summary>
        public Visibility DeleteCallHistoryBtVisibility
        {
            get { return _deleteCallHistoryBtVisibility; }
            set { SetProperty(ref _deleteCallHistoryBtVisibility, value); }
        }

        private Visibility _deleteSmsHistoryBtVisibility;

        public Visibility DeleteSmsHistoryBtVisibility
        {
            get { return _deleteSmsHistoryBtVisibility; }
            set { SetProperty(ref _deleteSmsHistoryBtVisibility, value); }
        }

        private Visibility _deleteChatHistoryBtVisibility;

        public Visibility DeleteChatHistoryBtVisibility
        {
            get { return _deleteChatHistoryBtVisibility; }
            set { SetProperty(ref _deleteChatHistoryBtVisibility, value); }
        }

        private Visibility _deleteEntireHistoryBtVisibility;

        public Visibility DeleteEntireHistoryBtVisibility
        {
            get { return _deleteEntireHistoryBtVisibility; }
            set { SetProperty(ref _deleteEntireHistoryBtVisibility, value); }
        }

        #endregion
        
        /// <summary>
        /// Nothing is cleared unless the dialog returns Yes; any other result leaves SMS history
        /// untouched.
        /// </summary>
        private void DeleteSmsHistory()
        {
            if(MyMessageBox.Show(Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.MessageBox_DelSMSHistory, MessageBoxButton.YesNo, MyMessageBox.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _historyService.ClearSMS();
            }
        }

        private void DeleteCallHistory()
        {
            if (MyMessageBox.Show(Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.MessageBox_DelCallsHistory, MessageBoxButton.YesNo, MyMessageBox.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _historyService.ClearCalls();
            }
        }

        private void DeleteChatHistory()
        {
            if (MyMessageBox.Show(Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.MessageBox_DelIMHistory, MessageBoxButton.YesNo, MyMessageBox.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _historyService.ClearIM();
            }
        }

        /// <summary>
        /// Uses the service's single Clear call rather than calling the three specific clears one
        /// after another.
        /// </summary>
        private void DeleteEntireHistory()
        {
            if (MyMessageBox.Show(Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.MessageBox_DelHistory, MessageBoxButton.YesNo, MyMessageBox.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _historyService.Clear();
            }
        }
     
        protected override void Navigate(string path)
        {
            throw new NotImplementedException();
        }
    }
}
