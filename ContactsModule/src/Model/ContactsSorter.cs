/*
 * Two IComparer implementations order Contact objects, each picking its sort key by an integer
 * index given at construction. Strings are compared ordinally and numeric keys by subtraction, so
 * a negative result puts x first. Any pair where either side is not a Contact, and any index
 * without a branch, compares as equal. The personal comparer's indices 0–4 line up with the
 * five-entry personal sorting list the view model builds: group, name, title, company, department.
 */
using System.Collections;
using System.Collections.Generic;
using BogheCore.Model;
using Infrastructure.embedded;

namespace ContactsModule.Model {
    public class ContactsSorter :IComparer
    {
        /// <summary>
        /// Settable after construction, so changing it changes the order produced by every later
        /// comparison.
        /// </summary>
        public int SortingIndex { get; set; }
        

        public ContactsSorter(int sortingIndex) {
            this.SortingIndex = sortingIndex;
        }
        public int Compare(object x, object y) {
            var xValue = x as Contact;
            var yValue = y as Contact;


            if (xValue != null && yValue != null) {
                    if (SortingIndex == 0 || SortingIndex == 1) // group AND username values
                    {
                        // Computed for both indices because index 0 falls back to it when groups
                        // tie.
                        var nameResult = string.CompareOrdinal(xValue.DisplayName, yValue.DisplayName);
                        if (SortingIndex == 0) {
                            // Example: group indices 2 and 5 give -3, so x sorts first; equal
                            // groups fall through to the ordinal name comparison.
                            var result = xValue.GroupSortingIndex - yValue.GroupSortingIndex;
                            if (result == 0) {
                                return nameResult;
                            }
                            return result;
                        }

                        return nameResult;

                    }
                    if (SortingIndex == 2) {
                        return string.CompareOrdinal(xValue.Title, yValue.Title);
                    }
                    if (SortingIndex == 3) {
                        return string.CompareOrdinal(xValue.Company, yValue.Company);
                    }
                    if (SortingIndex == 4) {
                        return string.CompareOrdinal(xValue.Department, yValue.Department);
                    }
            }
            // Null or non-Contact items, or an index outside 0–4, count as equal, leaving their
            // relative order to the sort.
            return 0;
        }
    }


    /// <summary>
    /// Orders corporate contacts; its indices follow the four-entry corporate list that includes
    /// status (the view model shifts the indices of the three-entry list).
    /// </summary>
    internal class ContactsSorterCorporate : IComparer
    {
        /// <summary>
        /// Only set in the constructor, so a different key needs a new comparer.
        /// </summary>
        private int _sortingIndex;

        public ContactsSorterCorporate(int sortingIndex)
        {
            this._sortingIndex = sortingIndex;
        }

        public int Compare(object x, object y)
        {
            var contactX = x as Contact;
            var contactY = y as Contact;

            if (contactX != null && contactY != null)
            {
                if (_sortingIndex == 0) //username
                {
                    return string.CompareOrdinal(
                        contactX.DisplayName, 
                        contactY.DisplayName);
                }
                if (_sortingIndex == 1) //presence status
                {
                    // Orders by the enum's numeric value; statuses 1 and 3 give -2, putting x
                    // first.
                    return (int)contactX.PresenceStatus - (int)contactY.PresenceStatus;
                }
                if (_sortingIndex == 2) //title
                {
                    return string.CompareOrdinal(
                       contactX.Title,
                       contactY.Title);
                }
                if (_sortingIndex == 3) //department
                {
                    return string.CompareOrdinal(
                        contactX.Department,
                        contactY.Department);
                }
            }
            // Null or non-Contact items, or an index outside 0–3, count as equal.
            return 0;
        }
    }
}
