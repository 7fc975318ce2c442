// Stand-in for the outside library CompoundDatabaseClassLibrary: the aggregate datasets, which join
// a master dataset with its related ones into one row a master row, and show the rows that pass
// the filters and are not in the exceptions list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using UtilityClassLibrary;

namespace CompoundDatabaseClassLibrary.Datasets
{
    /// <summary>
    /// A master row with the rows of the other datasets that belong to it.
    /// </summary>
    public class AggregateDataRow
    {
        private DataRow masterRow;
        private Dictionary<string, List<DataRow>> parts = new Dictionary<string, List<DataRow>>();

        internal AggregateDataRow(string dataset, DataRow masterRow)
        {
            this.masterRow = masterRow;
            Add(dataset, masterRow);
        }

        /// <summary>
        /// The row of the master dataset.
        /// </summary>
        public DataRow MasterRow
        {
            get
            {
                return masterRow;
            }
        }

        internal void Add(string dataset, DataRow row)
        {
            if (row != null)
            {
                if (!parts.ContainsKey(dataset))
                {
                    parts[dataset] = new List<DataRow>();
                }
                parts[dataset].Add(row);
            }
        }

        /// <summary>
        /// The rows of dataset that belong to this row.
        /// </summary>
        internal IEnumerable<T> Part<T>(string dataset) where T : DataRow
        {
            return parts.ContainsKey(dataset) ? parts[dataset].Cast<T>() : Enumerable.Empty<T>();
        }

        /// <summary>
        /// The values of field in the rows of dataset that belong to this row, as text.
        /// </summary>
        internal IEnumerable<string> Values(string dataset, string field)
        {
            return Part<DataRow>(dataset).Select(row => Convert.ToString(row.GetType().GetProperty(field).GetValue(row)));
        }

        /// <summary>
        /// The Name of each row of dataset, joined with commas.
        /// </summary>
        internal string Names(string dataset)
        {
            return string.Join(", ", Values(dataset, "Name"));
        }
    }

    /// <summary>
    /// The rows of an aggregate, keyed by the key of their master row.
    /// </summary>
    public class AggregateRows : Dictionary<int, AggregateDataRow>
    {
        /// <summary>
        /// The row with the key id, or null when there is none.
        /// </summary>
        public new AggregateDataRow this[int id]
        {
            get
            {
                AggregateDataRow row;
                TryGetValue(id, out row);
                return row;
            }
        }
    }

    /// <summary>
    /// Base of the aggregate datasets. As a list it holds the rows that pass the filters and are
    /// not in the exceptions list, in the order of their keys; adding and removing go through the
    /// exceptions list, so the list's own Add, Remove and Clear change nothing.
    /// </summary>
    public abstract class AggregateDataset : IList, INotifyCollectionChanged
    {
        /// <summary>
        /// A field of the aggregate that can be filtered on.
        /// </summary>
        public class Filter
        {
            internal Filter(bool isPrimary, string visibleName, string dataset, string field)
            {
                IsPrimary = isPrimary;
                VisibleName = visibleName;
                Dataset = dataset;
                Field = field;
            }

            /// <summary>
            /// True for the one filter of the main search box.
            /// </summary>
            public bool IsPrimary { get; private set; }

            /// <summary>
            /// The name shown to the user.
            /// </summary>
            public string VisibleName { get; private set; }

            /// <summary>
            /// The dataset whose field is filtered.
            /// </summary>
            public string Dataset { get; private set; }

            /// <summary>
            /// The field filtered.
            /// </summary>
            public string Field { get; private set; }
        }

        /// <summary>
        /// One filter to apply: the rows whose field of dataset matches value.
        /// </summary>
        public class FilterArgs
        {
            /// <summary>
            /// How value is matched.
            /// </summary>
            public enum Operation
            {
                LIKE
            }

            public string dataset;
            public string field;
            public object value;
            public Operation operation;
        }

        private CompoundDatabase db;
        private List<Filter> filters;
        private List<FilterArgs> filterArgs = new List<FilterArgs>();
        private AggregateRows rows = new AggregateRows();
        private List<AggregateDataRow> visible = new List<AggregateDataRow>();
        private IEnumerable exceptions = null;
        private bool notificationsDisabled = false;

        internal AggregateDataset(CompoundDatabase db, params Filter[] filters)
        {
            this.db = db;
            this.filters = filters.ToList();
        }

        /// <summary>
        /// Raised with Reset whenever the rows shown change.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// The fields that can be filtered on; the first is the primary one.
        /// </summary>
        public IEnumerable<Filter> Filters
        {
            get
            {
                return filters;
            }
        }

        /// <summary>
        /// Every row, shown or not, keyed by the key of its master row.
        /// </summary>
        public AggregateRows Rows
        {
            get
            {
                return rows;
            }
        }

        /// <summary>
        /// While true, changes of the exceptions list do not change the rows shown.
        /// </summary>
        public bool NotificationsDisabled
        {
            get
            {
                return notificationsDisabled;
            }
            set
            {
                notificationsDisabled = value;
            }
        }

        /// <summary>
        /// Reads the parts from the database and builds the rows.
        /// </summary>
        public void Fill()
        {
            rows.Clear();
            foreach (KeyValuePair<int, AggregateDataRow> row in BuildRows(db))
            {
                rows.Add(row.Key, row.Value);
            }
            UpdateList();
        }

        internal abstract IEnumerable<KeyValuePair<int, AggregateDataRow>> BuildRows(CompoundDatabase db);

        /// <summary>
        /// Shows only the rows that match every filter: a value's words joined by spaces must all
        /// be found, those joined by commas any one; a quoted part is one word.
        /// </summary>
        public void ApplyFilters(List<FilterArgs> filterArgs)
        {
            this.filterArgs = new List<FilterArgs>(filterArgs);
            UpdateList();
        }

        /// <summary>
        /// Shows every row that is not in the exceptions list.
        /// </summary>
        public void ClearFilters()
        {
            filterArgs.Clear();
            UpdateList();
        }

        /// <summary>
        /// Hides the rows that are in list, following its changes; null hides none.
        /// </summary>
        public void SetExceptionsList<T>(ObservableCollection<T> list)
        {
            if (exceptions is INotifyCollectionChanged)
            {
                (exceptions as INotifyCollectionChanged).CollectionChanged -= ExceptionsChanged;
            }
            exceptions = list;
            if (list != null)
            {
                list.CollectionChanged += ExceptionsChanged;
            }
            UpdateList();
        }

        private void ExceptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!notificationsDisabled)
            {
                UpdateList();
            }
        }

        /// <summary>
        /// Works out again which rows are shown.
        /// </summary>
        public void UpdateList()
        {
            HashSet<object> hidden = new HashSet<object>(exceptions == null ? Enumerable.Empty<object>() : exceptions.Cast<object>());
            visible = rows.Values.Where(row => !hidden.Contains(row) && filterArgs.All(args => Matches(row.Values(args.dataset, args.field), Convert.ToString(args.value)))).ToList();
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// True when values match the filter text: all of its space separated words, or any of its
        /// comma separated words, are found, ignoring case, in one of the values.
        /// </summary>
        internal static bool Matches(IEnumerable<string> values, string filter)
        {
            char separator = StringUtils.ContainsUnquoted(filter, ",") ? ',' : ' ';
            List<string> words = new List<string>();
            int start = 0;
            for (int i = 0; i <= filter.Length; i++)
            {
                if (i == filter.Length || (filter[i] == separator && !StringUtils.IsInQuotePair(filter, i)))
                {
                    string word = filter.Substring(start, i - start).Replace("\"", "");
                    if (word.Length > 0)
                    {
                        words.Add(word);
                    }
                    start = i + 1;
                }
            }
            Func<string, bool> found = word => values.Any(value => value.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
            return words.Count == 0 || (separator == ',' ? words.Any(found) : words.All(found));
        }

        /// <summary>
        /// The number of rows shown.
        /// </summary>
        public int Count
        {
            get
            {
                return visible.Count;
            }
        }

        /// <summary>
        /// The row shown at index; rows cannot be set.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return visible[index];
            }
            set
            {
            }
        }

        /// <summary>
        /// False: the list may be asked to change, though it changes only through the exceptions.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False, as for IsReadOnly.
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False: the list is not thread safe.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The aggregate itself.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// True when the row is shown.
        /// </summary>
        public bool Contains(object value)
        {
            return visible.Contains(value);
        }

        /// <summary>
        /// The place of the row among those shown, or -1.
        /// </summary>
        public int IndexOf(object value)
        {
            return visible.IndexOf(value as AggregateDataRow);
        }

        /// <summary>
        /// Changes nothing: rows are shown again by leaving the exceptions list.
        /// </summary>
        public int Add(object value)
        {
            return IndexOf(value);
        }

        /// <summary>
        /// Changes nothing, as for Add.
        /// </summary>
        public void Insert(int index, object value)
        {
        }

        /// <summary>
        /// Changes nothing: rows are hidden by joining the exceptions list.
        /// </summary>
        public void Remove(object value)
        {
        }

        /// <summary>
        /// Changes nothing, as for Remove.
        /// </summary>
        public void RemoveAt(int index)
        {
        }

        /// <summary>
        /// Changes nothing, as for Remove.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Copies the rows shown into array from index on.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)visible).CopyTo(array, index);
        }

        /// <summary>
        /// Enumerates the rows shown.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return visible.GetEnumerator();
        }
    }
}
