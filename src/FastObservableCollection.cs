using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TeltaTro.Tools
{
    /// <summary>
    /// An ObservableCollection whose collection-changed events can be held back during a bulk fill.
    /// NotifyChanges ends the suspension and raises one Reset, so a bound view refreshes once.
    /// </summary>
    public class FastObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suspendCollectionChangeNotification;

        public void SuspendCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = true;
        }

        public void NotifyChanges()
        {
            _suspendCollectionChangeNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suspendCollectionChangeNotification)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
