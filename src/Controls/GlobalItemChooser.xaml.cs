using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Markup;
using System.ComponentModel;
using ResourceClassLibrary;
using UtilityClassLibrary;
namespace CMDB.Controls
{
    /// <summary>
    /// A Control to handle managing selection between two lists.
    /// This control treats one list as the master (What's available) and the other list as the slave (what's selected). This control
    /// will handle adding and removing items from the master list, but will not handle reordering the list.
    /// </summary>
    public partial class GlobalItemChooser : UserControl
    {
        public enum ListViewStyleMode
        {
            DEFAULT,
            INCOMPATIBLE,
            MAX_SELECTIONS
        };

        #region Delegates declaration
        public delegate void ChangeItemStateDelegate(int index, ListViewItem lvi, ListViewStyleMode mode);
        public delegate void ItemChooserEventHandler(GlobalItemChooser chooser);
        public delegate bool CanAddDelegate(IList items, out string message);
        public delegate bool MaxSelectedItemsDelegate(IList items);
        /// <summary>
        /// Each view is pushed onto its list whenever the property changes, however it is set.
        /// </summary>
        public static readonly DependencyProperty AvailableViewProperty = DependencyProperty.Register("AvailableView", typeof(GridView), typeof(GlobalItemChooser), new PropertyMetadata(null, (d, e) => (d as GlobalItemChooser).availableListView.View = e.NewValue as GridView));
        public static readonly DependencyProperty SelectedViewProperty = DependencyProperty.Register("SelectedView", typeof(GridView), typeof(GlobalItemChooser), new PropertyMetadata(null, (d, e) => (d as GlobalItemChooser).selectedListView.View = e.NewValue as GridView));
        #endregion Delegates declaration

        private ItemChooserEventHandler itemChooserHandler;
        private CanAddDelegate CanAddItems;
        private MaxSelectedItemsDelegate maxSelectedItems;

        #region Public Properties
        public GridView AvailableView
        {
            get
            {
                return (GridView)this.GetValue(AvailableViewProperty);
            }
            set
            {
                // Besides storing the value, the setter pushes the view straight onto the list, as
                // the property's change callback also does when it is set through SetValue.
                this.SetValue(AvailableViewProperty, value);
                availableListView.View = value;
            }
        }

        public GridView SelectedView
        {
            get
            {
                return (GridView)this.GetValue(SelectedViewProperty);
            }
            set
            {
                this.SetValue(SelectedViewProperty, value);
                selectedListView.View = value;
            }
        }
        #endregion Public Properties

        #region BaseClass Event Declaration
        public event ItemChooserEventHandler ItemChooserDelegate
        {
            add
            {
                itemChooserHandler += value;
            }
            remove
            {
                itemChooserHandler -= value;
            }
        }

        public CanAddDelegate CanAdd
        {
            set 
            {
                CanAddItems = value;
            }
        }

        public MaxSelectedItemsDelegate MaxSelectedItems
        {
            set
            {
                maxSelectedItems = value;
            }
        }

        /// <summary>
        /// This returns the bound collection behind the selected list, not the list view's
        /// highlighted items.
        /// </summary>
        public IList SelectedItems
        {
            get
            {
                return selectedListView.DataContext as IList;
            }
        }

        public IList AvailableItems
        {
            get
            {
                return availableListView.DataContext as IList;
            }
        }
        #endregion BaseClass Event Declaration

        #region Attached Property Declarations
        public static readonly DependencyProperty AllowOrderingProperty;
        public static readonly DependencyProperty AvailableListCaptionProperty;
        public static readonly DependencyProperty SelectedListCaptionProperty;

        #endregion Attached Property Declarations

        #region Routed Event declarations

        public static readonly RoutedEvent ItemsMovedEvent = EventManager.RegisterRoutedEvent
           ("ItemsMoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlobalItemChooser));


        #endregion

        /// <summary>
        /// This orders items by their recorded position in the available list. Every compared item
        /// must be in the dictionary, or the indexer throws KeyNotFoundException.
        /// </summary>
        private class ListItemComparer : IComparer
        {
            private Dictionary<Object, Int32> indices;

            public ListItemComparer(Dictionary<Object, Int32> idxes)
            {
                indices = idxes;
            }

            Int32 IComparer.Compare(Object a, Object b)
            {
                Int32 A = indices[a];
                Int32 B = indices[b];
                if (A > B)
                    return 1;
                if (A < B)
                    return -1;
                return 0;
            }
        }

        #region constructors
        // makes all the property definitions before instantiating 
        // since the constructor will need the values for initial setup


        static GlobalItemChooser()
        {


            // AllowOrderingProperty
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = true;
            metadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // AllowOrderingChanged runs only when the value actually changes, so the default of
            // true never reaches EnableOrderingButtons.
            metadata.PropertyChangedCallback += AllowOrderingChanged;


            AllowOrderingProperty = DependencyProperty.Register(
                "AllowOrdering",
                typeof(bool),
                typeof(GlobalItemChooser),
                metadata);


            //MasterListCaption
            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = string.Empty;

            metadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            AvailableListCaptionProperty = DependencyProperty.Register(
                "AvailableListCaption",
                typeof(string),
                typeof(GlobalItemChooser),
                metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = string.Empty;

            metadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            SelectedListCaptionProperty = DependencyProperty.Register(
                "SelectedListCaption",
                typeof(string),
                typeof(GlobalItemChooser),
                metadata);

        }
        #endregion constructors

        #region properties
        public bool AllowOrdering
        {
            get
            {
                return (bool)GetValue(AllowOrderingProperty);
            }
            set
            {
                SetValue(AllowOrderingProperty, value);
            }
        }

        public string AvailableListCaption
        {
            get
            {
                return (string)GetValue(AvailableListCaptionProperty);
            }
            set
            {
                SetValue(AvailableListCaptionProperty, value);
            }
        }

        public string SelectedListCaption
        {
            get
            {
                return (string)GetValue(SelectedListCaptionProperty);
            }
            set
            {
                SetValue(SelectedListCaptionProperty, value);
            }
        }
        #endregion properties

        #region Routed events

        public event RoutedEventHandler ItemsMoved
        {
            add { AddHandler(ItemsMovedEvent, value); }
            remove { RemoveHandler(ItemsMovedEvent, value); }
        }
        /// <summary>
        /// Called to raise the ItemsMoved event - forms the event args 
        /// </summary>
        private void RaiseItemsMovedEvent()
        {
            // Button states are refreshed before the event is raised, so handlers see up-to-date
            // enabled flags.
            EnableDisableButtons();
            RoutedEventArgs newEventArgs = new RoutedEventArgs(GlobalItemChooser.ItemsMovedEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion Routed events

        #region swapping visibility of the two buttons
        /// <summary>
        /// This Method is called when there has been a change in the AllowOrderingProperty.
        /// If the sender object is a GlobalItemChooser, passes the new value
        /// to EnableOrderingButtons.
        /// </summary>
        /// <param name="sender">should be a GlobalItemChooser</param>
        /// <param name="args">contains the old and new value of the property</param>
        private static void AllowOrderingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            bool beOrdered = (bool)args.NewValue;
            GlobalItemChooser base1 = sender as GlobalItemChooser;
            if (base1 != null)
            {
                base1.EnableOrderingButtons(beOrdered);
            }
        }

        /// <summary>
        /// Enables or disables the ordering buttons; currently does nothing.
        /// </summary>
        /// <param name="allowOrdering"></param>
        public void EnableOrderingButtons(bool allowOrdering)
        {
        }

        #endregion swapping visibility of the buttons

        /// <summary>
        /// This maps each available item to its original position. The sort after a move uses it to
        /// restore the original order, so it must be filled before items first move.
        /// </summary>
        private Dictionary<Object, Int32> availableListIndices =
            new Dictionary<Object, Int32>();

        /// <summary>
        /// This collects items that were deselected since the last refresh, so their highlight can
        /// be reset to DEFAULT. It is cleared on each non-batched refresh.
        /// </summary>
        private ArrayList removedSelection = new ArrayList();

        public GlobalItemChooser()
        {
            InitializeComponent();

            // Both lists start as empty observable collections. Callers can fill them, or replace
            // the DataContext, which triggers StoreIndices again.
            ObservableCollection<Object> chosen = new ObservableCollection<Object>();
            ObservableCollection<Object> master = new ObservableCollection<Object>();

            chosen.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(selected_CollectionChanged);
            master.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(available_CollectionChanged);

            selectedListView.DataContext = chosen;
            availableListView.DataContext = master;

            // This is subscribed after the initial DataContext is set, so the starting collection
            // is not indexed here. OnLoaded covers that case.
            availableListView.DataContextChanged += new DependencyPropertyChangedEventHandler(availableListView_DataContextChanged);
        }

        void availableListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StoreIndices();
        }

        // This method is used to store the master orders in case we need information on column ordering
        public void StoreIndices()
        {
            // Store the original object order for later sorting
            // DataContext is set even if the data is set manually
            availableListIndices.Clear();
            // This throws if the DataContext is not an IList. Duplicate items keep the index of
            // their last occurrence.
            IList availableList = availableListView.DataContext as IList;
            for (int i = 0; i < availableList.Count; ++i)
            {
                availableListIndices[availableList[i]] = i;
            }
        }

        // sets up stuff that isn't available at construction time
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
			this.FilterControl.View = availableListView;

      // Indices are recorded only if none exist yet, so positions captured from an earlier
      // DataContext change are kept.
      if ( availableListIndices.Count == 0 )
      {
        StoreIndices();
      }

      SetButtonStates();
        }
        
        // Need to reset the ItemContainerStyleSelector here or we won't see changed list items
        private void available_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Clearing and then restoring the selector forces containers to be restyled. Assigning
            // the same instance again would not trigger that.
            StyleSelector selector = availableListView.ItemContainerStyleSelector;
            availableListView.ItemContainerStyleSelector = null;
            availableListView.ItemContainerStyleSelector = selector;
        }

        // Need to reset the ItemContainerStyleSelector here or we won't see changed list items
        private void selected_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            StyleSelector selector = selectedListView.ItemContainerStyleSelector;
            selectedListView.ItemContainerStyleSelector = null;
            selectedListView.ItemContainerStyleSelector = selector;
        }

        // static helper to return the GridViewColumn associated with the specified header
        public static GridViewColumn GetListColumn(ListView view, string header)
        {
            GridViewColumn column = null;
            GridView gridView = view.View as GridView;
            if (gridView != null)
            {
                foreach (GridViewColumn c in gridView.Columns)
                {
                    if (header.Equals(c.Header))
                    {	// found it
                        column = c;
                        break;
                    }
                }
            }
            return column;
        }


        public ChangeItemStateDelegate ChangeState
        {
            set
            {
                StateChange = value;
            }
        }

        private ChangeItemStateDelegate StateChange;

        private bool batchSelectionChanged = false;

        /// <summary>
        /// While this is true, selection changes only accumulate deselected items. Setting it back
        /// to false runs one refresh covering all of them.
        /// </summary>
        public bool BatchSelectionChanged
        {
            get
            {
                return batchSelectionChanged;
            }
            set
            {
                batchSelectionChanged = value;
                if (!batchSelectionChanged)
                    SelectionChanged();
            }
        }

        // Called whenever the selection changes in the available list - based on the selected items
        // we'll set the style for the cells to indicate compatibility and size requirements
        private void SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // save all the removed items so we can clean up the styles
            removedSelection.AddRange(e.RemovedItems);
            if (!batchSelectionChanged)
                SelectionChanged();
        }

        public void SelectionChanged()
        {
            SetButtonStates();

            // Each list scrolls to its own selected item.
            selectedListView.ScrollIntoView(selectedListView.SelectedItem);
            availableListView.ScrollIntoView(availableListView.SelectedItem);
            removedSelection.Clear();
        }

        // Helper for adjusting the styles based on the state of the button controls - when the available
        // items are changed, we need to update the styles and also whether we can use the add command
        public void SetButtonStates()
        {
            bool canAdd = true;
            // this will compute compatible/incompatible stylings
            if (CanAddItems != null && availableListView.SelectedItems != null)
            {
                IList selection = availableListView.SelectedItems;
                String message = "";
                canAdd = CanAddItems(selection, out message);
            }

            // did we exceed the max selected items
            bool atMaxSelection = false;
            if (maxSelectedItems != null && availableListView.SelectedItems != null)
            {
                atMaxSelection = maxSelectedItems(availableListView.SelectedItems);
            }

            // This will set incompatible/max selections
            foreach (Object item in availableListView.SelectedItems)
            {
                Int32 viewIndex = availableListView.Items.IndexOf(item);
                if (viewIndex >= 0)
                {
                    // ContainerFromIndex returns null for items that have not been realized (for
                    // example, virtualized off-screen), so those items get no style change.
                    ListViewItem lvi = availableListView.ItemContainerGenerator.ContainerFromIndex(viewIndex) as ListViewItem;
                    if (lvi != null && StateChange != null)
                    {
                        if (atMaxSelection)
                        {
                            StateChange(viewIndex, lvi, ListViewStyleMode.MAX_SELECTIONS);
                        }
                        else
                        {
                            StateChange(viewIndex, lvi, canAdd ?
                                ListViewStyleMode.DEFAULT : ListViewStyleMode.INCOMPATIBLE);
                        }
                    }
                }
            }

            // Cleanup deselected items
            foreach (Object deselected in removedSelection)
            {
                Int32 viewIndex = availableListView.Items.IndexOf(deselected);
                if (viewIndex >= 0)
                {
                    ListViewItem lvi = availableListView.ItemContainerGenerator.ContainerFromIndex(viewIndex) as ListViewItem;
                    if (lvi != null && StateChange != null)
                    {
                        StateChange(viewIndex, lvi, ListViewStyleMode.DEFAULT);
                    }
                }
            }
            // we allow selecting from the selected list, but don't allow
            // adding the same selection from the available list
            AddButton.IsEnabled = availableListView.SelectedIndex != -1 &&
                canAdd != false && !atMaxSelection;
            // selected list has a selection
            RemoveButton.IsEnabled = !(selectedListView.SelectedIndex == -1);
        }

        public void AddSelected()
        {
            if (availableListView.SelectedIndex >= 0 && availableListView.SelectedItems != null)
            {
                IList selectedItems = availableListView.SelectedItems;
                CompleteMove(selectedItems, availableListView, availableListView.DataContext as IList,
                    selectedListView, selectedListView.DataContext as IList, true);
            }
        }

        public void RemoveSelected()
        {
            if (selectedListView.SelectedIndex >= 0 && selectedListView.SelectedItems != null)
            {
                IList selectedItems = selectedListView.SelectedItems;
                CompleteMove(selectedItems, selectedListView, selectedListView.DataContext as IList,
                    availableListView, availableListView.DataContext as IList, true);
            }
        }

        private void Add_Button_Click(Object sender, RoutedEventArgs e)
        {
            AddSelected();
        }

        private void Remove_Button_Click(Object sender, RoutedEventArgs e)
        {
            RemoveSelected();
        }

        // updates the view of the From list to have a valid selection
        // and then calls the common move method
        private void CompleteMove(IList currSelection, ListView fromView, IList fromItems, ListView toView, IList toItems, Boolean sortDest)
        {
            Int32 fromIndex = fromView.SelectedIndex;
            Int32 toIndex = toView.SelectedIndex;

            // Both indices are captured before the move, because removing items resets the
            // selection.
            CompleteMove(currSelection, fromItems, toItems, sortDest);

            fromView.UpdateLayout();

            // When the first item was selected, setting -1 and then 0 forces a real change, so
            // item 0 is reselected even when the index is already 0.
            if (fromIndex == 0)
            {	// trying to select the same index as we have has no effect
                // this way if there is a first item, we can force a selection
                fromView.SelectedIndex = -1;
                fromView.SelectedIndex = 0;
            }
            else if (fromIndex > 0)
            {	// -1 case indicates it wasn't a selection list 
                // The selection steps back one place. For example, with index 3 selected and 4
                // items left, the new index is 2. This test is almost always true; an empty list
                // yields -1.
                if ((fromView.Items.Count) > fromIndex - 1)
                {	// index is still valid
                    fromView.SelectedIndex = fromIndex - 1;
                }
                else
                {	// index is past the end, so use last item
                    fromView.SelectedIndex = fromView.Items.Count - 1;
                }
            }
            else
            {	// there was no selection
                fromView.SelectedIndex = -1;
            }

            // This restores the destination's prior index, which may now point to a different item
            // after the sort.
            toView.SelectedIndex = toIndex;

            fromView.Focus();
        }

        // common handler for moving items between lists
        private void CompleteMove(IList currSelection, IList fromItems, IList toItems, Boolean sortDest)
        {
            if (currSelection.Count == 0)
                return;

            // Move all the items into the selected items list
            ArrayList selection = new ArrayList(currSelection);
            foreach (Object o in selection)
            {
                // The Contains checks stop an item from being added twice or removed when absent.
                // Each check is a linear scan.
                if (!toItems.Contains(o))
                    toItems.Add(o);
                if (fromItems.Contains(o))
                    fromItems.Remove(o);
            }

            // Need to sort the selected items list to match the order of the available items list
            if (sortDest)
            {
                // Sorting by the original available-list positions keeps both lists in master
                // order, whichever direction the items moved. An item missing from the index map
                // makes the comparer throw; that error is logged and the list is left as it was.
                try
                {
                    ArrayList sortedList = new ArrayList(toItems);
                    sortedList.Sort(new ListItemComparer(availableListIndices));
                    // The list is rebuilt by Clear and re-Add, so the observable collection raises
                    // a reset followed by one add per item.
                    toItems.Clear();
                    foreach (Object o in sortedList)
                        toItems.Add(o);
                }
                catch (Exception ex)
                {
                    Logger.LOGGER.HandleException(ex);
                }
            }

            RaiseItemsMovedEvent();
            if (itemChooserHandler != null)
            {
                itemChooserHandler(this);
            }
        }

        // This function is in the Selected items list. Moves the currently
        // selected item up or down in the list
        // 'up' - 'up' button was pressed if this is true, if false pressed 'down' 
        private void MoveSelectedItem(bool up)
        {
            int currentIndex = selectedListView.SelectedIndex;
            int neighborOffset = 0;
            int neighborLimit = 0;
            object item = selectedListView.SelectedItem;

            //make sure we can move up or down
            if (up)
            {
                neighborLimit = 0;
                neighborOffset = -1;
            }
            else
            {
                neighborLimit = selectedListView.Items.Count - 1;
                neighborOffset = 1;
            }
            // The first item cannot move up, nor the last one down.
            if (currentIndex == neighborLimit || item == null)
            {
                return;
            }

            //select the items that will move
            IList selectedItems = SelectedItems;

            if (selectedItems != null)
            {
                // Perform the move
                selectedItems.Remove(item);
                // Items is bound through ItemsSource, so the bound collection is changed, as the
                // ItemCollection itself cannot be.
                selectedItems.Insert(currentIndex + neighborOffset, item);
                selectedListView.SelectedItem = item;
            }
        }

        private void EnableDisableButtons()
        {
            // Unlike SetButtonStates, this ignores the compatibility and maximum checks, so Add
            // can become enabled until the next selection refresh.
            AddButton.IsEnabled = (availableListView.SelectedItems.Count > 0);
            RemoveButton.IsEnabled = (selectedListView.SelectedItems.Count > 0);
        }
    }

}
