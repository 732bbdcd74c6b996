using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
    /// <summary>The contacts module's jobs: sorting, search relay, personal and corporate contacts, groups, Exchange.</summary>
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
        public void PersonalContactsAddFavouriteAndDeleteRaiseThePersonalEvents()
        {
            var contact = new Contact { DisplayName = "Personal " + Guid.NewGuid(), Work1Phone = "2105" };
            // ContactEdit: update a known contact, else add it.
            Assert.False(_service.ContactUpdate(contact));
            Assert.True(_service.ContactAdd(contact));
            Assert.Contains(contact, _service.Contacts);

            // ItemContact's star.
            contact.IsFavourite = true;
            contact.GroupSortingIndex = -1;
            Assert.True(_service.ContactUpdate(contact));
            Assert.True(_service.ContactDelete(contact));
            Assert.DoesNotContain(contact, _service.Contacts);

            Assert.Equal(new[] { ContactEventTypes.Created, ContactEventTypes.Modified, ContactEventTypes.Deleted }, _personal.Select(e => e.Type).ToArray());
            Assert.Empty(_corporate);
        }

        [Fact]
        public void CorporateFavouritesMakeTheLocalListAndCountTowardsTheLimit()
        {
            var host = Constants.RegistrarHost;
            var limit = Constants.FavoritesLimit;
            try
            {
                // ItemCorporateContact's star on a directory row.
                Constants.RegistrarHost = "old.example";
                var name = "Corporate " + Guid.NewGuid();
                var row = new Contact { DisplayName = name, Work1Phone = "3001", IsCorporate = true, IsFavourite = true };
                row.UriStringWork = $"sip:{row.Work1Phone}@{Constants.RegistrarHost}";
                Assert.True(_service.ContactAdd(row));
                Assert.Same(row, _service.ContactFindFromFullName(name));

                // CorporateContactsViewModel.LoadLocalContacts(false) after the registrar changed.
                Constants.RegistrarHost = "new.example";
                foreach (var c in _service.CorporateContacts.ToList())
                {
                    c.UriStringWork = Global.ChangeRemoteUriHost(c.UriStringWork);
                    _service.ContactUpdate(c);
                }
                var stored = Assert.Single(_service.CorporateContacts, c => c.DisplayName == name);
                Assert.Equal("sip:3001@new.example", stored.UriStringWork);

                Constants.FavoritesLimit = _service.CorporateContacts.Count(c => c.IsFavourite) + _service.Contacts.Count(c => c.IsFavourite);
                Assert.True(Tools.IsFavouritesLimitReached());
                Assert.True(_service.ContactDelete(stored));
                Assert.False(Tools.IsFavouritesLimitReached());

                Assert.Equal(ContactEventTypes.CONTACT_ADDED, _corporate.First().Type);
                Assert.Equal(ContactEventTypes.CONTACT_DELETED, _corporate.Last().Type);
                Assert.Empty(_personal);
            }
            finally
            {
                Constants.RegistrarHost = host;
                Constants.FavoritesLimit = limit;
            }
        }

        [Fact]
        public void GroupsAreNamedRenamedAndDeletedByIndex()
        {
            foreach (var g in _service.Groups.ToList()) _service.GroupDelete(g);
            _service.GroupAdd(new Group("Default", "Default"));
            _service.GroupAdd(new Group("g1", "Team"));
            _service.GroupAdd(new Group("g2", "Other"));
            var inTeam = new Contact { DisplayName = "In team " + Guid.NewGuid(), GroupIndex = 1, GroupSortingIndex = 1 };
            var inOther = new Contact { DisplayName = "In other " + Guid.NewGuid(), GroupIndex = 2, GroupSortingIndex = 2 };
            _service.ContactAdd(inTeam);
            _service.ContactAdd(inOther);

            // ItemGroup shows GroupFindByIndex; GroupManagementPopup renames what GroupFind gives.
            Assert.Equal("Team", _service.GroupFindByIndex(1).DisplayName);
            var edited = _service.GroupFind("g1");
            edited.DisplayName = "Crew";
            Assert.True(_service.GroupUpdate(edited));
            Assert.Equal("Crew", _service.GroupFindByIndex(1).DisplayName);

            // ItemGroup's delete: its contacts go to the default group, later groups move up.
            Assert.True(_service.GroupDelete(_service.GroupFindByIndex(1)));
            Assert.Equal("g2", _service.GroupFindByIndex(1).Name);
            Assert.Equal(0, inTeam.GroupSortingIndex);
            Assert.Equal(1, inOther.GroupSortingIndex);
            _service.ContactDelete(inTeam);
            _service.ContactDelete(inOther);
        }

        [Fact]
        public void ExchangeSyncStoresMailboxContactsWithProgress()
        {
            var mail = Guid.NewGuid().ToString("N") + "@mail.example";
            var first = new Contact { DisplayName = "Ex one " + Guid.NewGuid() };
            ExchangeServer.PutContact(mail, "secret", first);
            ExchangeServer.PutContact(mail, "secret", new Contact { DisplayName = "Ex two " + Guid.NewGuid() });
            var progress = new List<string>();
            _service.onExchangeSyncEvent += (s, e) => progress.Add($"{e.ProcessedContacts}/{e.AllContacts}/{e.Finished}");
            var before = _service.Contacts.Count;

            // PersonalContactsViewModel.SyncExchangeContacts: full fetch first, incremental from the stored state after.
            _service.GetExchangeContacts(mail, mail, "secret");
            Assert.Equal(before + 2, _service.Contacts.Count);
            ExchangeWebService.Instance.SyncState = "";
            _service.SyncExchangeContacts(mail, mail, "secret");
            first.DisplayName = "Renamed " + Guid.NewGuid();
            ExchangeServer.PutContact(mail, "secret", first);
            _service.SyncExchangeContacts(mail, mail, "secret");

            Assert.Equal(before + 2, _service.Contacts.Count);
            Assert.Single(_service.Contacts, c => c.DisplayName == first.DisplayName);
            Assert.Equal(new[] { "1/2/False", "2/2/True", "1/2/False", "2/2/True", "1/1/True" }, progress);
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
            var renamed = new Contact { UniqueId = _service.Contacts.Single(c => c.DisplayName == eve).UniqueId, DisplayName = "Renamed " + Guid.NewGuid() };
            ExchangeServer.PutContact(mail, "secret", renamed);
            ExchangeWebService.Instance.SyncState = stored;
            _service.SyncExchangeContacts(mail, mail, "secret");
            // Another mailbox's state is no state for this one.
            ExchangeWebService.Instance.SyncState = stored;
            _service.SyncExchangeContacts(other, other, "pw");

            Assert.Equal(new[] { "1/2", "2/2", "1/1", "1/1" }, synced);
            Assert.Single(_service.Contacts, c => c.DisplayName == renamed.DisplayName);
            Assert.DoesNotContain(_service.Contacts, c => c.DisplayName == eve);
            Assert.Single(_service.Contacts, c => c.DisplayName == zoe);
        }

        [Fact]
        public void ErrorPathsLeaveListsAndStateAsTheyWere()
        {
            var mail = Guid.NewGuid().ToString("N") + "@mail.example";
            ExchangeServer.PutContact(mail, "secret", new Contact { DisplayName = "Ex " + Guid.NewGuid() });
            ExchangeWebService.Instance.SyncState = "";
            var before = _service.Contacts.Count;
            var synced = 0;
            _service.onExchangeSyncEvent += (s, e) => synced++;
            _service.GetExchangeContacts(mail, mail, "wrong");
            _service.SyncExchangeContacts("nobody@mail.example", "nobody@mail.example", "secret");
            Assert.Equal(before, _service.Contacts.Count);
            Assert.Equal(0, synced);
            Assert.Equal("", ExchangeWebService.Instance.SyncState);

            // A removed favourite, an unknown group index, a row that is no contact.
            Assert.False(_service.ContactDelete(new Contact { DisplayName = "never stored" }));
            Assert.Null(_service.ContactFindFromFullName("never stored " + Guid.NewGuid()));
            Assert.Null(_service.GroupFindByIndex(_service.Groups.Count));
            Assert.Equal(0, new ContactsSorter(1).Compare("not a contact", new Contact()));
            Assert.Empty(_personal.Concat(_corporate));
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
