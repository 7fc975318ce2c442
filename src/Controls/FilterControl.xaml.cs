/*
 * Text filter bar for an AggregateDataset. A main text box feeds the primary filter field, and an
 * advanced panel lets a combo choose one secondary field whose value comes from a second box. Each
 * edit stores its text on the matching FilterFields and raises FiltersChanged, which restarts a
 * 250 ms timer. When typing pauses, the tick builds LIKE filter args from the values cleaned by
 * PreProcessFilterString, scrolls View to its first item and calls ApplyFilters. SetDataset must
 * run before the primary text changes, since primaryFilter is only created there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;


using UtilityClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;

namespace CMDB.Controls
{
    /// <summary>
    /// Cleans the text first, so leading, trailing and comma-adjacent spaces do not count as an
    /// 'and'. "a, b" becomes "a,b" and passes; "a b,c" fails.
    /// </summary>
    public class SearchRule : ValidationRule
    {
        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            String s = value as String;

            s = FilterControl.PreProcessFilterString(s);

            if(StringUtils.ContainsUnquoted(s," ") && StringUtils.ContainsUnquoted(s,","))
            {
                return new ValidationResult(false, "Cannot have 'and' (space) and 'or' (comma) in the same search");
            }
            else
            {
                return ValidationResult.ValidResult;
            }
        }
     }

    public partial class FilterControl : UserControl
    {
        /// <summary>
        /// One filterable column. The display name, dataset and field are given at construction and
        /// Field cannot be changed. Value holds the current filter text.
        /// </summary>
        public class FilterFields
        {
            private String visibleName;
            private String dataset;
            private String field;
            private Object fieldValue;
            
            public Object Value { get { return this.fieldValue; } set { this.fieldValue = value; } }
            public String Dataset { get { return this.dataset; } set { this.dataset = value; } }
            public String VisibleName { get { return this.visibleName; } set { this.visibleName = value; } }
            public String Field { get { return this.field; } }

            public FilterFields(String visible, String ds, String f)
            {
                this.dataset = ds;
                this.field = f;
                this.visibleName = visible;
            }
        }

        /// <summary>
        /// Applied to the panel layout only in OnLoaded; Adv_Click also reads it to choose the
        /// arrow angle.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(FilterControl),
            new PropertyMetadata(Orientation.Horizontal));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        

        
        private ObservableCollection<FilterFields> filterFields = new ObservableCollection<FilterFields>();
        private List<AggregateDataset.FilterArgs> filterArgs = new List<AggregateDataset.FilterArgs>();
        /// <summary>
        /// Null until SetDataset meets a filter marked primary.
        /// </summary>
        private FilterFields primaryFilter;
        private AggregateDataset aggDataset;

        private ListView view;
        public ListView View { get { return this.view; } set { this.view = value; } }
        
        /// <summary>
        /// Debounces typing so filters are applied once per pause, not on every keystroke.
        /// </summary>
        private DispatcherTimer filterTimer = new DispatcherTimer();

        private bool advanced = false;

        public ObservableCollection<FilterFields> Filters { get { return this.filterFields; } }

        public event EventHandler FiltersChanged;

        private String filterString = "";
        public String FilterString
        {
            get { return filterString; }
            set { filterString = value; }
        }

        private String advFilterString = "";
        public String AdvFilterString
        {
            get { return advFilterString; }
            set { advFilterString = value; }
        }


        /// <summary>
        /// Subscribing to its own event keeps FiltersChanged non-null, so Clear_Click can raise it
        /// without a check.
        /// </summary>
        public FilterControl()
        {
            this.InitializeComponent();
            filterFieldCombo.DataContext = filterFields;
            this.FiltersChanged += new EventHandler(CompoundFilter_FiltersChanged);
            filterTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            filterTimer.Tick += new EventHandler(filterTimer_Tick);
        }

        /// <summary>
        /// If several filters are primary, the last one wins. Every other filter is appended to the
        /// combo and the selection is reset to the first. A second call appends the fields again.
        /// </summary>
        public void SetDataset(AggregateDataset aggDS)
        {
            this.aggDataset = aggDS;

            foreach(AggregateDataset.Filter f in aggDS.Filters)
            {
                if(f.IsPrimary)
                {
                    this.primaryFilter = new FilterFields(f.VisibleName, f.Dataset, f.Field);
                    this.primaryFilter.Value = "";
                }
                else
                {
                    this.AddFilter(f.VisibleName, f.Dataset, f.Field);
                    filterFieldCombo.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Horizontal layouts expand right with the arrow at 0 degrees; vertical layouts expand
        /// down with it at 90.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            this.filterPanel.Orientation = this.Orientation;
            if (this.Orientation == Orientation.Horizontal)
            {
                this.advPanel.ExpandDirection = ExpandDirection.Right;
                this.advPanel.Style = (Style)this.Resources["HorizontalFilterExpanderStyle"];
                this.rotater.Angle = 0;
            }
            else if (this.Orientation == Orientation.Vertical)
            {
                this.advPanel.ExpandDirection = ExpandDirection.Down;
                this.advPanel.Style = (Style)this.Resources["FilterExpanderStyle"];
                this.rotater.Angle = 90;
            }

            this.filterPanel.UpdateLayout();
        }

        private void CompoundFilter_FiltersChanged(object sender, EventArgs e)
        {
            this.StartFilterTimer();
        }

        /// <summary>
        /// Switching the timer off and on restarts its countdown. Changes at 0, 100 and 200 ms
        /// therefore produce one filter run at 450 ms.
        /// </summary>
        private void StartFilterTimer()
        {
            this.filterTimer.IsEnabled = false;
            this.filterTimer.IsEnabled = true;
        }

        private void filterTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each pause triggers only one run.
            this.filterTimer.IsEnabled = false;
            this.SetFilters();
        }

        /// <summary>
        /// Trims unquoted commas and spaces at both ends and removes spaces next to unquoted
        /// commas. For example, " a , b ," becomes "a,b" and "  " becomes "".
        /// </summary>
        public static String PreProcessFilterString(String filter)
        {
            bool first = true;
            String s = filter;

            int i;
            // A string of separators alone is left for the leading-separator pass.
            for (i = s.Length - 1; i >= 0; i--)
            {
                char c = s[i];

                if ((c != ',' && c != ' ') || StringUtils.IsInQuotePair(s, i))
                {
                    // keep this character and drop the trailing
                    // separators that follow it.
                    s = s.Remove(i + 1, s.Length - i - 1);
                    break;
                }
            }


            bool done = true;
            do
            {

                // Each pass rescans from the start and stops after its first removal. The outer
                // loop repeats until a pass reaches the last character unchanged.
                for (int x = 0; x < s.Length; x++)
                {
                    done = false;

                    char c = s[x];

                    // first carries across passes, so one leading separator is removed per pass
                    // until a character is kept; a quoted separator counts as kept.
                    if (first)
                    {
                        // remove any initial ','s or ' 's
                        if (c == ',' || c == ' ')
                        {
                            if (!StringUtils.IsInQuotePair(s, x))
                            {
                                s = s.Remove(x, 1);
                                break;
                            }
                        }

                        // once a character is kept, 
                        // we're not looking for them anymore.
                        first = false;
                    }
                    else
                    {
                        if (c == ',')
                        {
                            bool match = false;

                            if (x > 0)
                            {
                                if (s[x - 1] == ' ' && !StringUtils.IsInQuotePair(s, x))
                                {
                                    s = s.Remove(x - 1, 1);
                                    match = true;
                                }
                            }

                            // A space before the comma is removed first and ends the pass, as the
                            // comma has moved; the space after it goes in a later pass.
                            if (!match && x < s.Length - 2)
                            {
                                if (s[x + 1] == ' ' && !StringUtils.IsInQuotePair(s, x))
                                {
                                    s = s.Remove(x + 1, 1);
                                    match = true;
                                }
                            }

                            if (match)
                            {
                                break;
                            }
                        }
                    }

                    // Reaching the last character with no removal ends the loop.
                    if (x == s.Length - 1)
                    {
                        done = true;
                    }
                }

                // An all-separator input shrinks to empty here, where the for loop no longer runs
                // to set done.
                if (s.Length <= 0)
                {
                    done = true;
                }

            } while (!done);

            return s;
        }

        /// <summary>
        /// The primary filter is always added, even with empty text. A secondary field is added
        /// only when its text is non-empty. Each cleaned value is written back to its FilterFields
        /// but not to the text box.
        /// </summary>
        private void SetFilters()
        {
            this.filterArgs.Clear();

            AggregateDataset.FilterArgs args = new AggregateDataset.FilterArgs();
            args.dataset = this.primaryFilter.Dataset;
            args.field = this.primaryFilter.Field;
            this.primaryFilter.Value = PreProcessFilterString(this.primaryFilter.Value as String);
            args.value = this.primaryFilter.Value;
            args.operation = AggregateDataset.FilterArgs.Operation.LIKE;
            this.filterArgs.Add(args);

            foreach (FilterFields ff in this.Filters)
            {
                if (ff.Value != null && ff.Value.ToString().Length > 0)
                {
                    args = new AggregateDataset.FilterArgs();
                    args.dataset = ff.Dataset;
                    args.field = ff.Field;
                    ff.Value = PreProcessFilterString(ff.Value.ToString());
                    args.value = ff.Value;
                    args.operation = AggregateDataset.FilterArgs.Operation.LIKE;
                    this.filterArgs.Add(args);

                }

            }

            // The view is scrolled to its first item before the new filters are applied.
            if (this.View != null)
            {
                if (this.View.Items.Count > 0)
                {
                    if (this.View.Items[0] != null)
                    {
                        this.View.ScrollIntoView(View.Items[0]);
                    }
                }
            }

            this.aggDataset.ApplyFilters(this.filterArgs);
        }

        /// <summary>
        /// Empties both boxes and every secondary value, then raises FiltersChanged so filters are
        /// rebuilt after the timer.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            this.FilterText.Clear();
            this.advFilterText.Clear();
            foreach (FilterFields ff in this.filterFields)
            {
                ff.Value = "";
            }
            
            this.FiltersChanged(this, new EventArgs());
        }

        private void Adv_Click(object sender, RoutedEventArgs e)
        {
            this.advanced = !this.advanced;
            this.advPanel.IsExpanded = this.advanced;
            bool horizontal = (this.Orientation == Orientation.Horizontal);
            // Expanding adds 180 degrees to the resting angle, so horizontal goes from 0 to 180
            // and vertical from 90 to 270.
            this.rotater.Angle = this.advanced ? (horizontal ? 180 : 270) : (horizontal ? 0 : 90);
        }

        /// <summary>
        /// Shows the stored value of the newly chosen field in the advanced box.
        /// </summary>
        private void FilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterFields ff = this.filterFieldCombo.SelectedItem as FilterFields;
            if (ff != null)
            {
                this.advFilterText.Text = ff.Value != null ? ff.Value.ToString() : "";
            }
        }

        /// <summary>
        /// Blocks a space when the text already ends in one. It checks the last character whatever
        /// the caret position.
        /// </summary>
        private void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            TextBox textbox = sender as TextBox;

            if (textbox.Text.Length > 0)
            {
                if (e.Key == Key.Space && textbox.Text[textbox.Text.Length - 1] == ' ')
                {
                    e.Handled = true;
                }
            }
        }


        private void FilterChanged(object sender, TextChangedEventArgs e)
        {
            // The raw text is stored; cleaning happens only when the timer fires.
            this.primaryFilter.Value = this.FilterText.Text;
            if (this.FiltersChanged != null)
            {
                this.FiltersChanged(this, new EventArgs());
            }
        }

        private void AdvFilterChanged(object sender, TextChangedEventArgs e)
        {
            // The text belongs to whichever secondary field the combo currently shows.
            FilterFields ff = this.filterFieldCombo.SelectedItem as FilterFields;
            if (ff != null)
            {
                ff.Value = this.advFilterText.Text;
            }

            if (this.FiltersChanged != null)
            {
                this.FiltersChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Appends to the collection bound to the combo, so the field becomes selectable at once.
        /// </summary>
        public void AddFilter(String visibleName, String dataset, String field)
        {
            this.filterFields.Add(new FilterFields(visibleName, dataset, field));
        }

    }
}
