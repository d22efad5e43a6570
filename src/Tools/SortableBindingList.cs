/*
 * Sorts the list in place by a property descriptor. ApplySortCore orders a copy of the items,
 * refills the list with list-change events switched off, and records the property and direction.
 * It then raises a single Reset, so a bound grid redraws once instead of once per item.
 * RemoveSortCore only clears the sorted flag and the property, and it leaves the items in their
 * last sorted order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Garrovel.Xmltv.KissCon.Tools
{
    /// <summary>
    /// A BindingList that a grid can sort by a property, ascending or descending, through a click on
    /// a column header.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _isSorted;
        private ListSortDirection _sortDirection;
        private PropertyDescriptor _sortProperty;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IEnumerable<T> items) : base(items.ToList())
        {
        }

        protected override bool SupportsSortingCore => true;

        protected override bool IsSortedCore => _isSorted;

        protected override ListSortDirection SortDirectionCore => _sortDirection;

        protected override PropertyDescriptor SortPropertyCore => _sortProperty;

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            var sorted = direction == ListSortDirection.Ascending
                ? Items.OrderBy(item => prop.GetValue(item)).ToList()
                : Items.OrderByDescending(item => prop.GetValue(item)).ToList();
            var raiseEvents = RaiseListChangedEvents;
            // Events stay off while the list is emptied and refilled, so the grid never sees the
            // half-filled list. Afterwards the earlier setting is put back rather than forced to
            // true.
            RaiseListChangedEvents = false;
            Items.Clear();
            foreach (var item in sorted) Items.Add(item);
            RaiseListChangedEvents = raiseEvents;
            _sortProperty = prop;
            _sortDirection = direction;
            _isSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            _isSorted = false;
            _sortProperty = null;
        }
    }
}
