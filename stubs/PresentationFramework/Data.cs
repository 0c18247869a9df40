// Stand-in for WPF's PresentationFramework (see PresentationFramework.cs): collection views over a
// source collection, sorted by their sort descriptions when enumerated.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Data
{
    /// <summary>
    /// Views that sort their source again on each enumeration by their sort descriptions. Unlike
    /// WPF, changes are never announced, Refresh does nothing, there is never a current item, and
    /// message boxes only write to the console.
    /// </summary>
    public class CollectionViewSource
    {
        private readonly SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();
        private object _source;

        public object Source
        {
            get { return _source; }
            set
            {
                _source = value;
                // Unlike WPF, which takes any IEnumerable, a source that is not an IList throws an
                // InvalidCastException here.
                View = value == null ? null : new ListCollectionView((IList)value, _sortDescriptions);
            }
        }

        public ICollectionView View { get; private set; }

        public SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptions; }
        }
    }

    public class ListCollectionView : CollectionView
    {
        public ListCollectionView(IList list) : this(list, new SortDescriptionCollection())
        {
        }

        internal ListCollectionView(IList list, SortDescriptionCollection sortDescriptions) : base(list, sortDescriptions)
        {
        }
    }

    /// <summary>The source's items in the order of the sort descriptions; no filter, grouping or current item.</summary>
    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable _source;
        private readonly SortDescriptionCollection _sortDescriptions;

        public CollectionView(IEnumerable collection) : this(collection, new SortDescriptionCollection())
        {
        }

        internal CollectionView(IEnumerable collection, SortDescriptionCollection sortDescriptions)
        {
            _source = collection;
            _sortDescriptions = sortDescriptions;
        }

        public IEnumerator GetEnumerator()
        {
            IEnumerable<object> items = _source.Cast<object>();
            IOrderedEnumerable<object> ordered = null;
            foreach (var sort in _sortDescriptions)
            {
                // Keys are read by reflection and compared with Comparer<object>.Default, not the
                // view's culture-aware comparer as in WPF. A missing property gives a null key,
                // and keys that are not IComparable throw when the items are sorted.
                Func<object, object> key = item => item.GetType().GetProperty(sort.PropertyName)?.GetValue(item, null);
                var descending = sort.Direction == ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(key, Comparer<object>.Default) : items.OrderBy(key, Comparer<object>.Default))
                    : (descending ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default));
            }
            return (ordered ?? items).GetEnumerator();
        }

        public SortDescriptionCollection SortDescriptions { get { return _sortDescriptions; } }
        public IEnumerable SourceCollection { get { return _source; } }
        public bool IsEmpty { get { return !_source.Cast<object>().Any(); } }
        public bool Contains(object item) { return _source.Cast<object>().Contains(item); }
        public void Refresh() { }
        public IDisposable DeferRefresh() { return new Deferral(); }

        public bool CanFilter { get { return false; } }
        public bool CanGroup { get { return false; } }
        public bool CanSort { get { return true; } }
        public CultureInfo Culture { get; set; }
        public Predicate<object> Filter { get { return null; } set { throw new NotSupportedException(); } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return null; } }
        public ReadOnlyObservableCollection<object> Groups { get { return null; } }
        public object CurrentItem { get { return null; } }
        public int CurrentPosition { get { return -1; } }
        public bool IsCurrentAfterLast { get { return false; } }
        public bool IsCurrentBeforeFirst { get { return true; } }
        public bool MoveCurrentTo(object item) { return false; }
        public bool MoveCurrentToFirst() { return false; }
        public bool MoveCurrentToLast() { return false; }
        public bool MoveCurrentToNext() { return false; }
        public bool MoveCurrentToPosition(int position) { return false; }
        public bool MoveCurrentToPrevious() { return false; }
        public event EventHandler CurrentChanged { add { } remove { } }
        public event CurrentChangingEventHandler CurrentChanging { add { } remove { } }
        public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }

        private sealed class Deferral : IDisposable
        {
            public void Dispose() { }
        }
    }
}

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }

    /// <summary>With no screen, a message box writes its message to the console and is answered with its first button.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine("[message box] {0}: {1}", caption, messageBoxText);
            return button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None);
        }
    }
}
