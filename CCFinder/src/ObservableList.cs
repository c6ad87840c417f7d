using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CCFinder
{
    /// <summary>
    /// An observable collection that also reports every change through ListChangedEvent.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        public event Action<object, EventArgs> ListChangedEvent;

        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<T> items) : base(items)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            Action<object, EventArgs> handler = ListChangedEvent;
            if (handler != null) handler(this, e);
        }
    }
}
