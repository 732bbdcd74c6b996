using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BogheCore.Events;
using BogheCore.Events.Contact;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using ContactsModule.Events;
using ContactsModule.Model;
using ContactsModule.ViewModels;
using Infrastructure.Events;
using Infrastructure.Exchange;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using Prism.Regions;
using Xunit;

namespace W10v2.Tests
{
    /// <summary>The contacts module's jobs: sorting, search relay, corporate favourites, Exchange.</summary>
    public class ContactsTests
    {
        private readonly IContactService _service;
        private readonly List<ContactEventArgs> _personal = new List<ContactEventArgs>();
        private readonly List<ContactEventArgs> _corporate = new List<ContactEventArgs>();

        public ContactsTests()
        {
            TestEnvironment.Init();
            // No UI thread here: service events are raised on the calling thread.
            Win32ServiceManager.SharedManager.UiContext = null;
            _service = Win32ServiceManager.SharedManager.ContactService;
            _service.onContactEvent += (s, e) => _personal.Add(e);
            _service.onCorporateContactEvent += (s, e) => _corporate.Add(e);
        }

        private static Contact Person(string name, int group, string title, string company, string department)
            => new Contact { DisplayName = name, GroupSortingIndex = group, Title = title, Company = company, Department = department };

        [Theory]
        [InlineData(0, "Bob,Zed,Amy,Ann")] // favourites (-1), default group, then group 1 by name
        [InlineData(1, "Amy,Ann,Bob,Zed")]
        [InlineData(2, "Zed,Bob,Amy,Ann")]
        [InlineData(3, "Zed,Ann,Bob,Amy")]
        [InlineData(4, "Bob,Amy,Ann,Zed")]
        public void PersonalSorterFollowsTheSortList(int index, string expected)
        {
            var list = new ArrayList
            {
                Person("Ann", 1, "Manager", "Beta", "Sales"), Person("Zed", 0, "Clerk", "Acme", "Support"),
                Person("Bob", -1, "Director", "Cargo", "Accounts"), Person("Amy", 1, "Engineer", "Delta", "R&D"),
            };
            list.Sort(new ContactsSorter(index));
            Assert.Equal(expected, string.Join(",", list.Cast<Contact>().Select(c => c.DisplayName)));
        }

        [Fact]
        public void ContactsScreenRelaysSearchSortAndAdd()
        {
            SynchronizationContext.SetSynchronizationContext(null); // UIThread subscribers are called directly
            var events = new EventAggregator();
            var navigations = new List<Tuple<string, string, NavigationParameters>>();
            var vm = new ContactsMainViewModel(new RecordingRegionManager(navigations), events);
            int relayed = 0, sortIndex = -1, details = 0;
            events.GetEvent<TextChangedEvent>().Subscribe(() => relayed++, ThreadOption.PublisherThread, true);
            events.GetEvent<SelectionIndexChangedEvent>().Subscribe(i => sortIndex = i, ThreadOption.PublisherThread, true);
            events.GetEvent<ContactsDetailsOpenCloseEvent>().Subscribe(i => details = i, ThreadOption.PublisherThread, true);

            vm.SearchCriteriaText = "ab";
            Assert.Equal(0, relayed);
            vm.SearchCriteriaText = "abc";
            vm.SearchCriteriaText = "";
            Assert.Equal(2, relayed);

            events.GetEvent<ComboBoxChangedEvent>().Publish(ComboBoxChangedEvent.FromPersonalContacts);
            Assert.Equal(5, vm.SortingComboBoxDataSource.Count);
            vm.SortingComboBoxSelectedIndex = 3;
            vm.ComboBoxSortingSelectionChangedCommand.Execute();
            Assert.Equal(3, sortIndex);

            vm.AddContactCommand.Execute();
            var request = Assert.Single(navigations);
            Assert.Equal("ContactsDetailsRegion", request.Item1);
            Assert.Equal("ContactEdit", request.Item2);
            Assert.Equal("AddMode", request.Item3["type"]);
            Assert.Equal(1, details);
        }

        [Fact]
        public void CorporateFavouritesMakeTheLocalListAndCountTowardsTheLimit()
        {
            var limit = Constants.FavoritesLimit;
            try
            {
                // ItemCorporateContact's star on a directory row.
                var row = new Contact { DisplayName = "Corporate " + Guid.NewGuid(), Work1Phone = "3001", IsCorporate = true, IsFavourite = true };
                Assert.True(_service.ContactAdd(row));
                Assert.Same(row, _service.ContactFindFromFullName(row.DisplayName));

                Constants.FavoritesLimit = _service.CorporateContacts.Count(c => c.IsFavourite) + _service.Contacts.Count(c => c.IsFavourite);
                Assert.True(Tools.IsFavouritesLimitReached());
                Assert.True(_service.ContactDelete(row));
                Assert.False(Tools.IsFavouritesLimitReached());

                Assert.Equal(ContactEventTypes.CONTACT_ADDED, _corporate.First().Type);
                Assert.Equal(ContactEventTypes.CONTACT_DELETED, _corporate.Last().Type);
                Assert.Empty(_personal);
            }
            finally
            {
                Constants.FavoritesLimit = limit;
            }
        }

        [Fact]
        public void ExchangeMailboxesFromTheDataFolderFileSyncIncrementallyEachOnItsOwn()
        {
            string mail = Guid.NewGuid().ToString("N") + "@mail.example", other = Guid.NewGuid().ToString("N") + "@mail.example";
            string bob = "Bob " + Guid.NewGuid(), eve = "Eve " + Guid.NewGuid(), zoe = "Zoe " + Guid.NewGuid();
            // Written by hand, as README.md describes: no change numbers and no ids yet.
            File.WriteAllText(Path.Combine(TestEnvironment.DataFolder, ExchangeServer.FileName),
                "<Mailboxes><Mailbox Mail=\"" + mail + "\" Password=\"secret\">" +
                "<Item><Contact><DisplayName>" + bob + "</DisplayName><MobilePhone>0911</MobilePhone></Contact></Item>" +
                "<Item><Contact><DisplayName>" + eve + "</DisplayName></Contact></Item></Mailbox>" +
                "<Mailbox Mail=\"" + other + "\" Password=\"pw\"><Item><Contact><DisplayName>" + zoe + "</DisplayName></Contact></Item></Mailbox></Mailboxes>");
            var synced = new List<string>();
            _service.onExchangeSyncEvent += (s, e) => synced.Add($"{e.ProcessedContacts}/{e.AllContacts}");

            // PersonalContactsViewModel.SyncExchangeContacts: the full fetch first; the state it leaves is what the screen
            // stores on unload and hands back for the next, incremental sync.
            _service.GetExchangeContacts(mail, mail, "secret");
            Assert.Equal("0911", _service.Contacts.Single(c => c.DisplayName == bob).MobilePhone);
            string stored = ExchangeWebService.Instance.SyncState;
            _service.SyncExchangeContacts(mail, mail, "secret");
            // Edited by hand, as README.md describes: the edited entry loses its change number.
            string path = Path.Combine(TestEnvironment.DataFolder, ExchangeServer.FileName), renamed = "Renamed " + Guid.NewGuid();
            XDocument file = XDocument.Load(path);
            XElement edited = file.Descendants("Item").Single(i => i.Element("Contact").Element("DisplayName").Value == eve);
            edited.Attribute("Change").Remove();
            edited.Element("Contact").Element("DisplayName").Value = renamed;
            file.Save(path);
            ExchangeWebService.Instance.SyncState = stored;
            _service.SyncExchangeContacts(mail, mail, "secret");
            // Another mailbox's state is no state for this one.
            ExchangeWebService.Instance.SyncState = stored;
            _service.SyncExchangeContacts(other, other, "pw");

            Assert.Equal(new[] { "1/2", "2/2", "1/1", "1/1" }, synced);
            Assert.Single(_service.Contacts, c => c.DisplayName == renamed);
            Assert.DoesNotContain(_service.Contacts, c => c.DisplayName == eve);
            Assert.Single(_service.Contacts, c => c.DisplayName == zoe);
        }

        /// <summary>Records navigation requests.</summary>
        private sealed class RecordingRegionManager : IRegionManager
        {
            private readonly List<Tuple<string, string, NavigationParameters>> _requests;

            public RecordingRegionManager(List<Tuple<string, string, NavigationParameters>> requests) => _requests = requests;

            public IRegionCollection Regions => throw new NotSupportedException();

            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;

            public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
                => _requests.Add(Tuple.Create(regionName, source, navigationParameters));
        }
    }
}
