using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using BogheControls.Utils;
using BogheCore.Model;
using CallModule.Events;
using CallModule.Model;
using Infrastructure.Support;
using Prism.Events;

namespace CallModule.Views
{
    /// <summary>
    /// Details of the caller chosen in the call history, shown in the CallContent region. The row
    /// navigates here and then publishes CallChangeContactDetailsEvent; with LoadLdap the caller is
    /// also looked up in the directory and shown when found.
    /// </summary>
    public partial class CallContactDetails : UserControl
    {
        private string _number;

        public CallContactDetails(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            eventAggregator?.GetEvent<CallChangeContactDetailsEvent>().Subscribe(ChangeContactDetails, ThreadOption.UIThread, false);
        }

        private void ChangeContactDetails(CallChangeContactDetailsParameters parameters)
        {
            string number = _number = parameters.Number;
            ShowContact(parameters.Contact);
            if (parameters.LoadLdap)
            {
                Task.Run(() =>
                {
                    var ldapClient = new LdapConnect();
                    Contact found = ldapClient.IsConnected() ? ldapClient.GetContact(number) : null;
                    ldapClient.CloseConnection();
                    return found;
                }).ContinueWith(t =>
                {
                    // A later choice of another row wins over a late answer.
                    if (t.Result != null && number == _number)
                    {
                        ShowContact(t.Result);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void ShowContact(Contact contact)
        {
            LabelDisplayName.Content = contact?.DisplayName;
            LabelTitle.Content = contact?.Title;
            LabelDepartment.Content = contact?.Department;
            LabelNumber.Content = HttpUtility.UrlDecode(_number);
            LabelWorkPhone.Content = contact?.Work1Phone;
            LabelMobilePhone.Content = contact?.MobilePhone;
            LabelHomePhone.Content = contact?.HomePhone;
            ImageAvatar.Source = null;
            MyImageConverter.FromLdapBase64(contact?.Avatar, ImageAvatar);
        }
    }
}
