/*
 * Carries the new filter string for a filter-changed event; the value is fixed once the event is
 * raised.
 */
using System;

namespace EldeTec
{
    public class FilterChangedEventArgs : EventArgs
    {
        private String filter;
        public String Filter
        {
            get { return filter; }
        }

        public FilterChangedEventArgs(String newFilter)
            : base() { this.filter = newFilter; }
    }
}
