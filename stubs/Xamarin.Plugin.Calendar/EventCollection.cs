// Stand-in for the Xamarin.Plugin.Calendar NuGet package (not served here): the days that carry events, keyed by date.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Plugin.Calendar.Models
{
    /// <summary>
    /// Events per day. Adding, removing or clearing raises CollectionChanged, so a calendar
    /// bound to one collection redraws its marks.
    /// </summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public event EventHandler CollectionChanged;

        public new void Add(DateTime key, ICollection value)
        {
            base.Add(key.Date, value);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public new bool Remove(DateTime key)
        {
            var removed = base.Remove(key.Date);
            if (removed)
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
