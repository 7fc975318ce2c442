/*
 * Saves and restores the column layout of a ListView whose view is a GridView, under a per-page
 * key in HKEY_LOCAL_MACHINE. The constructor caches each column by its header, reads any saved
 * width, order and visibility, and subscribes to the list's visibility changes and the columns'
 * collection changes. A hidden column is removed from the GridView but stays in the cache, so it
 * can be reinserted at its recorded position. When the list becomes invisible the layout is
 * written back, and when it becomes visible OrderColumns reapplies the cached positions.
 * CreateContextMenu adds a checkable header menu whose command sets visibility for the cached
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CMDB.Controls
{
    public class ListStateManager
    {
        #region Inner Class
        /// <summary>
        /// Keeps a column even while it is removed from the grid, with its last width, its last
        /// position and the names of its three saved values.
        /// </summary>
        private class ColumnContext
        {
            public GridViewColumn column;
            /// <summary>
            /// Set at construction and refreshed from ActualWidth when the column is hidden; it is
            /// reapplied on show only when positive.
            /// </summary>
            public double width;
            public int columnIndex;
            public String widthRegKey;
            public String visibilityRegKey;
            public String orderRegKey;

            public ColumnContext(GridViewColumn col, double w)
            {
                column = col;
                width = w;
                // A negative index means no known position; OrderColumns leaves such a column
                // where it is, and SetColumnVisibility appends it.
                columnIndex = -1;
            }
        }
        #endregion

        #region Member Variables
        private ListView listView;
        private string pageRegistryKey;
        /// <summary>
        /// Keyed by header text, so headers must be distinct non-null strings or Add throws during
        /// construction.
        /// </summary>
        private Dictionary<String, ColumnContext> totalColumns = new Dictionary<string, ColumnContext>();
        private String instanceName = ""; //just in case more than one list per page, avoids key collision
        /// <summary>
        /// Turned off while OrderColumns moves columns, so its own moves do not overwrite cached
        /// indexes partway through the loop.
        /// </summary>
        private bool handleCollectionChanged = true;
        #endregion

        #region Constructor
        public ListStateManager(string instance, string pageRegKey, ListView lv)
        {
            this.pageRegistryKey = pageRegKey;
            this.listView = lv;
            this.instanceName = instance;
            GridView gv = listView.View as GridView;

            //listener only added once!
            listView.IsVisibleChanged += new DependencyPropertyChangedEventHandler(listView_IsVisibleChanged);
            gv.Columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
            // Opened for reading only, which needs no administrative rights.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pageRegistryKey);

            //cache columns
            foreach (GridViewColumn col in gv.Columns)
            {
                ColumnContext ctx = new ColumnContext(col, col.Width);
                String header = col.Header as string;
                totalColumns.Add(header, ctx);

                //create the key names for columns
                string colWidth = instanceName + header + "ColumnWidth";
                // Spaces are stripped from the value names; with instance "Main" and header "Host
                // Name" the width value is "MainHostNameColumnWidth".
                colWidth = colWidth.Replace(" ", string.Empty);
                ctx.widthRegKey = colWidth;
                string colVisible = instanceName + header + "ColumnVisible";
                colVisible = colVisible.Replace(" ", string.Empty);
                ctx.visibilityRegKey = colVisible;
                string colOrder = instanceName + header + "ColumnOrder";
                colOrder = colOrder.Replace(" ", string.Empty);
                ctx.orderRegKey = colOrder;
                if (key != null)
                {
                    object w = key.GetValue(colWidth);
                    if (w != null)
                    {
                        // SaveState writes a double, which the registry stores as a string, so it
                        // is parsed back here rather than cast.
                        ctx.column.Width = Convert.ToDouble(w);
                    }
                    object i = key.GetValue(colOrder);
                    if (i != null)
                    {//this will be the column order                        
                        // The order is written as an int, which is stored as a DWORD and read back
                        // as an int, so the cast holds.
                        ctx.columnIndex = (int)i;
                    }
                    else
                    {//this is a default
                        // Count was just raised by Add, so the default is the declaration
                        // position: the third column gets 2.
                        ctx.columnIndex = totalColumns.Count - 1;
                    }
                }
                else
                {
                    // With no saved state the column auto-sizes and its index stays -1.
                    ctx.column.Width = Double.NaN;
                }


            }

            //set column visibility from the registry
            if (key != null)
            {
                // Visibility runs only after every column is cached and its index read, because
                // reinsertion relies on columnIndex.
                foreach (ColumnContext ctx in totalColumns.Values)
                {
                    string h = ctx.column.Header as string;

                    object s = key.GetValue(ctx.visibilityRegKey);
                    bool vis = true;
                    // The bool was saved as the text "True" or "False"; a missing or unparsable
                    // value leaves the column as it is.
                    if (s != null && bool.TryParse((String)s, out vis))
                    {
                        this.SetColumnVisibility(h, vis);
                    }
                }
                key.Close();
            }



        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Records the new position of every column still in the grid after a user drag; removed
        /// columns keep their last index.
        /// </summary>
        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (handleCollectionChanged && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
            {
                //this event is raised after the move occurs
                GridView gv = listView.View as GridView;
                foreach (String key in totalColumns.Keys)
                {
                    ColumnContext context = totalColumns[key];
                    if (gv.Columns.Contains(context.column))
                    {
                        context.columnIndex = gv.Columns.IndexOf(context.column);
                    }
                }

            }
        }

        private void listView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the list saves the layout; showing it again reapplies the cached order.
            if ((bool)e.NewValue == false)
            {
                SaveState();
            }
            else
            {//update from settings
                this.OrderColumns();
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Adjust the order of columns to match the state cache,
        /// This also will handle columns added and columns removed
        /// </summary>
        public void OrderColumns()
        {
            this.handleCollectionChanged = false;
            GridView gv = listView.View as GridView;
            int currentIndex;
            foreach (ColumnContext context in totalColumns.Values)
            {
                if (gv.Columns.Contains(context.column))
                {//check order
                    currentIndex = gv.Columns.IndexOf(context.column);
                    // Columns with no known position (-1) are left in place.
                    if (context.columnIndex != currentIndex && context.columnIndex >= 0)
                    {
                        if (context.columnIndex < gv.Columns.Count)
                        {
                            // For example, a column cached at 0 but now at 3 is moved with Move(3,
                            // 0).
                            gv.Columns.Move(currentIndex, context.columnIndex);
                        }
                        else
                        {//this is off the list, but still visible, put it at the end
                            // When other columns are hidden the cached index can exceed the count,
                            // so the column goes last and the cache is updated to match.
                            gv.Columns.Move(currentIndex, gv.Columns.Count - 1);
                            context.columnIndex = gv.Columns.Count - 1;
                        }
                    }

                }
            }
            // Re-enabled only after all moves, so later user drags are tracked again.
            this.handleCollectionChanged = true;
        }

        /// <summary>
        /// Context menu for visibility
        /// </summary>
        /// <typeparam name="T">The viewmodel type</typeparam>
        /// <param name="parent">The page</param>
        public void CreateContextMenu<T>(Page parent)
        {
            //can't check all columns were added
            //so can't enumerate column in gridview
            //let's iterate our context
            GridView gv = listView.View as GridView;
            ContextMenu ctxnp = new ContextMenu();            
            // Iterates the cache rather than the grid so that removed columns still get a menu
            // entry.
            foreach (ColumnContext context in totalColumns.Values)
            {
                //special command
                RoutedUICommand rc = new RoutedUICommand("ColumnsView", "ColumnsView", typeof(T));
                MenuItem mi = new MenuItem();
                mi.Header = context.column.Header;
                mi.IsCheckable = true;
                // The check mark starts from whether the column is currently in the grid.
                mi.IsChecked = gv.Columns.Contains(context.column);
                mi.CommandTarget = parent;
                mi.Command = rc;
                CommandBinding binding = new CommandBinding(rc, ColumnsViewCommandExecuted, ColumnsViewCommandCanExecute);
                // Each call adds one binding per column to the page, all routed to the same two
                // handlers.
                parent.CommandBindings.Add(binding); //enable command for the menu item                
                    
                ctxnp.Items.Add(mi);
            }
            gv.ColumnHeaderContextMenu = ctxnp;
        }

        public void ColumnsViewCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Checkable items toggle themselves before the command runs, so the handler applies every
        /// item's checked state, not only the clicked one.
        /// </summary>
        public void ColumnsViewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridView gv = listView.View as GridView;
            if (gv.ColumnHeaderContextMenu != null)
            {
                foreach (MenuItem mi in gv.ColumnHeaderContextMenu.Items)
                {
                    this.SetColumnVisibility((string)mi.Header, (bool)mi.IsChecked);
                }
            }
        }


        #endregion

        private void SetColumnVisibility(String header, Boolean isVisible)
        {
            if (totalColumns.ContainsKey(header))
            {
                ColumnContext context = totalColumns[header];
                if (context != null)
                {
                    GridView gv = listView.View as GridView;
                    bool isInView = gv.Columns.Contains(context.column);
                    if (isVisible && !isInView)
                    {//add back
                        // Reinserts at the cached position only when it is in range; with index 5
                        // and three columns shown, the column is appended at 3 instead.
                        if (context.columnIndex < gv.Columns.Count && context.columnIndex >= 0)
                        {
                            gv.Columns.Insert(context.columnIndex, context.column);
                        }
                        else
                        {//the column bugged out, just add it to the end
                            gv.Columns.Add(context.column);
                            // The cache is updated so later reordering uses the appended position.
                            context.columnIndex = gv.Columns.IndexOf(context.column);
                        }
                        //fix it's size
                        if (context.width > 0.0)
                        {
                            context.column.Width = context.width;
                        }
                        else
                        {//auto size
                            context.column.Width = Double.NaN;
                        }
                    }
                    else if (!isVisible)
                    {//remove
                        if (isInView)
                        {
                            // The rendered width is captured before removal so the column
                            // reappears at the same width.
                            context.width = context.column.ActualWidth;
                            gv.Columns.Remove(context.column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// set defaults, if no state exists in the key
        /// </summary>
        public void SetDefaultColumnVisibility(String header, Boolean isVisible)
        {
            // Defaults apply only when the page key does not exist, so saved state always takes
            // precedence over them.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pageRegistryKey);
            if (key == null)
            {
                this.SetColumnVisibility(header, isVisible);
            }
            else
            {
                key.Close();
            }
        }

        /// <summary>
        /// Saves the column visibility for this page
        /// </summary>
        public void SaveState()
        {
            //save column widths
            Microsoft.Win32.RegistryKey key = null;
            // Writing under HKEY_LOCAL_MACHINE needs administrative rights; the security
            // exceptions are caught so that without them nothing is saved and no error reaches the
            // caller.
            try
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pageRegistryKey, true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(pageRegistryKey);
                }
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            if (key != null)
            {
                GridView gv = listView.View as GridView;
                //save each column width
                foreach (ColumnContext context in totalColumns.Values)
                {
                    // Hidden columns are written too, each with its last cached index, so their
                    // position survives a restart.
                    key.SetValue(context.widthRegKey, context.column.ActualWidth);
                    bool visible = gv.Columns.Contains(context.column);
                    key.SetValue(context.visibilityRegKey, visible);
                    // A column with no known position is written as -1, which the constructor
                    // reads back unchanged.
                    key.SetValue(context.orderRegKey, context.columnIndex);
                }
                // Flush forces the values to be written before the handle is closed.
                key.Flush();
                key.Close();
            }
        }

    }
}
