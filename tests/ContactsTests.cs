/*
 * Tests ContactsSorter's orderings and how ContactsMainViewModel turns search text, sort selection
 * and the add command into aggregator events and navigation requests. Every test first initializes
 * the shared test environment and clears the service manager's UiContext, so events run
 * synchronously. RecordingRegionManager appends each navigation to a list the test also holds, so
 * the test can inspect what the view model asked to open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BogheCore.Model;
using ContactsModule.Events;
using ContactsModule.Model;
using ContactsModule.ViewModels;
using Infrastructure.Events;
using Infrastructure.Services.Impl;
using Prism.Events;
using Prism.Regions;
using Xunit;

namespace W10v2.Tests
{
    /// <summary>
    /// The contacts module's jobs: sorting, and the contacts screen's search, sort and add relays.
    /// </summary>
    public class ContactsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every one.
        /// </summary>
        public ContactsTests()
        {
            TestEnvironment.Init();
            // No UI thread here: service events are raised on the calling thread.
            Win32ServiceManager.SharedManager.UiContext = null;
        }

        /// <summary>
        /// Sets only the fields the sort cases vary: name, group index, title, company and
        /// department.
        /// </summary>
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
            // Each contact differs in every key, so each index gives its own order: 1 by name, 2
            // by title (Clerk, Director, Engineer, Manager), 3 by company (Acme to Delta), 4 by
            // department (Accounts to Support).
            var list = new ArrayList
            {
                Person("Ann", 1, "Manager", "Beta", "Sales"), Person("Zed", 0, "Clerk", "Acme", "Support"),
                Person("Bob", -1, "Director", "Cargo", "Accounts"), Person("Amy", 1, "Engineer", "Delta", "R&D"),
            };
            // ArrayList.Sort takes a non-generic IComparer; the constructor's index chooses the
            // key.
            list.Sort(new ContactsSorter(index));
            // Joining the names lets a whole order be checked as one string.
            Assert.Equal(expected, string.Join(",", list.Cast<Contact>().Select(c => c.DisplayName)));
        }

        [Fact]
        public void ContactsScreenRelaysSearchSortAndAdd()
        {
            SynchronizationContext.SetSynchronizationContext(null); // UIThread subscribers are called directly
            var events = new EventAggregator();
            var navigations = new List<Tuple<string, string, NavigationParameters>>();
            // The recording manager adds to this same list, so navigations made by the view model
            // show up here.
            var vm = new ContactsMainViewModel(new RecordingRegionManager(navigations), events);
            int relayed = 0, sortIndex = -1, details = 0;
            // keepSubscriberReferenceAlive is true so the lambdas are held strongly, and
            // PublisherThread runs them inside Publish, so counters are set before each assert.
            events.GetEvent<TextChangedEvent>().Subscribe(() => relayed++, ThreadOption.PublisherThread, true);
            events.GetEvent<SelectionIndexChangedEvent>().Subscribe(i => sortIndex = i, ThreadOption.PublisherThread, true);
            events.GetEvent<ContactsDetailsOpenCloseEvent>().Subscribe(i => details = i, ThreadOption.PublisherThread, true);

            // Two characters relay nothing; three characters and then clearing to empty each relay
            // once, taking the count from 0 to 2.
            vm.SearchCriteriaText = "ab";
            Assert.Equal(0, relayed);
            vm.SearchCriteriaText = "abc";
            vm.SearchCriteriaText = "";
            Assert.Equal(2, relayed);

            // After the personal-contacts source is published, the combo holds five entries, one
            // for each sorter index tested above.
            events.GetEvent<ComboBoxChangedEvent>().Publish(ComboBoxChangedEvent.FromPersonalContacts);
            Assert.Equal(5, vm.SortingComboBoxDataSource.Count);
            // Running the command publishes the selected index, which the subscriber records as 3.
            vm.SortingComboBoxSelectedIndex = 3;
            vm.ComboBoxSortingSelectionChangedCommand.Execute();
            Assert.Equal(3, sortIndex);

            // Adding makes exactly one request: the ContactEdit view in the details region with
            // type AddMode, and the details event is published with 1.
            vm.AddContactCommand.Execute();
            var request = Assert.Single(navigations);
            Assert.Equal("ContactsDetailsRegion", request.Item1);
            Assert.Equal("ContactEdit", request.Item2);
            Assert.Equal("AddMode", request.Item3["type"]);
            Assert.Equal(1, details);
        }

        /// <summary>
        /// Records navigation requests.
        /// </summary>
        private sealed class RecordingRegionManager : IRegionManager
        {
            private readonly List<Tuple<string, string, NavigationParameters>> _requests;

            public RecordingRegionManager(List<Tuple<string, string, NavigationParameters>> requests) => _requests = requests;

            /// <summary>
            /// Throws rather than returning a collection, so any read of Regions fails the test.
            /// </summary>
            public IRegionCollection Regions => throw new NotSupportedException();

            /// <summary>
            /// Registers nothing and returns itself.
            /// </summary>
            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;

            /// <summary>
            /// The two-argument form records null parameters through the overload below.
            /// </summary>
            public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
                => _requests.Add(Tuple.Create(regionName, source, navigationParameters));
        }
    }
}
