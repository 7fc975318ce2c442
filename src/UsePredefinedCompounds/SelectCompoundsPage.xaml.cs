/*
 * Lets the user move compounds from the global aggregate compound list into a page-owned
 * selection. Ion-mode compatibility and the instrument's maximum function count are enforced
 * through delegates handed both to the chooser control and to a drag-and-drop helper. While the
 * page is shown, the selection is passed to the aggregate dataset's SetExceptionsList. OnLoaded
 * installs this and the change handlers, and PreNavigate removes them and saves list state, so the
 * two must run in pairs. The wizard host rereads EnableForwardButton whenever the page fires its
 * update-buttons callback. ForwardPage copies the selection's ion detail ids into the shared
 * wizard data before building the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using CMDB.Resources;
using CMDB.Controls;
using CMDB.WizardFramework;
using WizardData;

using MassSpectrometerClassLibrary;
using ResourceClassLibrary;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;

using SelectCompoundsWizardData = WizardData.SelectCompoundsWizardData;

namespace CMDB.UsePredefinedCompounds
{
    /// <summary>
    /// Interaction logic for SelectCompoundsPage.xaml
    /// </summary>
    public partial class SelectCompoundsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate, INotifyPropertyChanged
    {
        #region Private Data

        /// <summary>
        /// Registry location shared by both ListStateManagers. The two lists keep separate state
        /// because each manager is given its own list name.
        /// </summary>
        const string PageRegistryKey = "SOFTWARE\\Velrevel\\CompoundDatabase\\SelectCompoundsPage";

        public event PropertyChangedEventHandler PropertyChanged;

        private WizardData.WizardData data;

        /// <summary>
        /// Bound as the selected list's DataContext and handed to the aggregate dataset as its
        /// exceptions list. OKToGoForward and ForwardPage read its count and contents.
        /// </summary>
        private ObservableCollection<CompoundsAggregateDataRow> selectedCompounds = new ObservableCollection<CompoundsAggregateDataRow>();
        /// <summary>
        /// Built from the global ion modes. It maps each compound's ion mode to an id and judges
        /// whether two sets of ids are compatible.
        /// </summary>
        private IonModeHelper imHelper = new IonModeHelper(GlobalDatabase.IonModes);

        /// <summary>
        /// Backing field for the UpdateButtonsDelegate event; the wizard host subscribes its
        /// UpdateButtons here. It is invoked by NotifyPropertyChanged and DropUpdate so the host
        /// re-reads EnableForwardButton after the selection changes.
        /// </summary>
        private UpdateButtonsEventHandler updateButtonsDelegate;

        private ListStateManager availableListManager;
        private ListStateManager selectedListManager;

        /// <summary>
        /// Kept as a reference so ChangeItemStateDelegate can tell, with Equals, whether an item
        /// currently shows the error state.
        /// </summary>
        private Style errorStateListStyle;

        #endregion

        #region Constructor

        public SelectCompoundsPage(WizardData.WizardData wizardData)
        {
            // Data is assigned before InitializeComponent, so it is already available while the
            // XAML is loaded.
            Data = wizardData;

            InitializeComponent();

            // Get the error state list item style
            errorStateListStyle = (Style) Application.Current.Resources["ErrorCompoundListViewItemStyleBase"];

            // set the types of items used in the control
            ListViewResources.Type = ListViewResources.ListType.LT_COMPOUND;

            // Set the data
            compoundsChooser.availableListView.DataContext = GlobalDatabase.AggregateCompounds;
            // The selected list binds to the page's own collection, not to a global dataset, so
            // each page instance starts with an empty selection.
            compoundsChooser.selectedListView.DataContext = selectedCompounds;

            // Set up the filter options
            compoundsChooser.FilterControl.Visibility = Visibility.Visible;
            // The filter control works on the same aggregate dataset shown in the available list,
            // so filtering changes what that list displays.
            compoundsChooser.FilterControl.SetDataset(GlobalDatabase.AggregateCompounds);
            compoundsChooser.FilterControl.basicLabel.Content = "Compound:";

            // Set up the control delegates
            compoundsChooser.CanAdd = new GlobalItemChooser.CanAddDelegate(CanAddItems);
            // The chooser calls back into this page to restyle items by mode (default,
            // incompatible, maximum reached).
            compoundsChooser.ChangeState = new GlobalItemChooser.ChangeItemStateDelegate(ChangeItemStateDelegate);
            // The same two checks are given to the drag-and-drop helper below, so a click-to-add
            // and a drop are limited by identical rules.
            compoundsChooser.MaxSelectedItems = new GlobalItemChooser.MaxSelectedItemsDelegate(MaxSelectedItems);

            // setup the drag and drop
            DragDropHelper dragDropHelper = new DragDropHelper(compoundsChooser.availableListView,
                compoundsChooser.selectedListView, new CMDB.Controls.DropEventHandler(DropUpdate), DragDropHelper.MODE.DYNAMIC_SOURCE_ITEMS);

            // Set up the drag and drop control delegates
            dragDropHelper.CanAdd = new GlobalItemChooser.CanAddDelegate(CanAddItems);
            // Without these, drops into the selected list would skip the ion-mode and
            // maximum-count checks that the chooser applies.
            dragDropHelper.MaxSelectedItems = new GlobalItemChooser.MaxSelectedItemsDelegate(MaxSelectedItems);

            // Setup the list manager for the available list
            availableListManager = new ListStateManager(
                "AvailableList",
                PageRegistryKey,
                compoundsChooser.availableListView);

            // Mass, CAS and Formula columns start hidden in the available list; the same defaults
            // are set for the selected list below.
            availableListManager.SetDefaultColumnVisibility("Mass", false);
            availableListManager.SetDefaultColumnVisibility("CAS", false);
            availableListManager.SetDefaultColumnVisibility("Formula", false);

            // The context menu is created for this page, after the column defaults are registered.
            availableListManager.CreateContextMenu<SelectCompoundsPage>(this);

            // Setup the list manager for the selected list
            selectedListManager = new ListStateManager(
                "SelectedList",
                PageRegistryKey,
                compoundsChooser.selectedListView);

            selectedListManager.SetDefaultColumnVisibility("Mass", false);
            selectedListManager.SetDefaultColumnVisibility("CAS", false);
            selectedListManager.SetDefaultColumnVisibility("Formula", false);

            selectedListManager.CreateContextMenu<SelectCompoundsPage>(this);
        }

        #endregion

        /// <summary>
        /// Page loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Reinstate the exceptions of the aggregate dataset
            GlobalDatabase.AggregateCompounds.SetExceptionsList<CompoundsAggregateDataRow>(selectedCompounds);

            // force column refresh
            GlobalDatabase.AggregateCompounds.CollectionChanged += new NotifyCollectionChangedEventHandler(AggregateCompounds_CollectionChanged);

            // These subscriptions run on every Loaded event; PreNavigate removes them when the
            // page is left, so returning to the page adds them once again.
            selectedCompounds.CollectionChanged += new NotifyCollectionChangedEventHandler(selectedCompounds_CollectionChanged);

            // Event handlers for expander changed
            compoundsChooser.availableListView.SelectionChanged += new SelectionChangedEventHandler(availableListView_SelectionChanged);

            // Clear filters when return to page
            compoundsChooser.FilterControl.FilterText.Clear();
            compoundsChooser.FilterControl.advFilterText.Clear();
            // Clearing the filter text and the dataset filters on every load means returning to
            // the page always shows the unfiltered list. PreNavigate also clears the dataset
            // filters on the way out.
            GlobalDatabase.AggregateCompounds.ClearFilters();
        }

        /// <summary>
        /// Applies an item style for the chooser's state mode. The index selects one of the two
        /// alternating normal styles when an item leaves the error state.
        /// </summary>
        public void ChangeItemStateDelegate(int index, ListViewItem lvi, GlobalItemChooser.ListViewStyleMode mode)
        {
            // Items that have no style yet are left untouched in every mode.
            if (lvi.Style == null)
                return;

            switch (mode)
            {
                case GlobalItemChooser.ListViewStyleMode.DEFAULT:
                    // DEFAULT only acts on items currently in the error style, restoring the
                    // alternating style by index parity: index 4 gets CompoundListViewItemStyle1
                    // and index 5 gets CompoundListViewItemStyle2.
                    if (lvi.Style.Equals(errorStateListStyle))
                    {
                        if (index%2 == 0)
                            lvi.Style = (Style) Application.Current.Resources["CompoundListViewItemStyle1"];
                        else
                            lvi.Style = (Style) Application.Current.Resources["CompoundListViewItemStyle2"];
                        lvi.ToolTip = Application.Current.Resources["CommonToolTip"];
                    }
                    break;
                // INCOMPATIBLE changes the style and tooltip only if the item is not already in
                // the error style, so repeated calls do nothing.
                case GlobalItemChooser.ListViewStyleMode.INCOMPATIBLE:
                    if (!lvi.Style.Equals(errorStateListStyle))
                    {
                        lvi.Style = errorStateListStyle;
                        lvi.ToolTip = Application.Current.Resources["InvalidCommonToolTip"];
                    }
                    break;
                // MAX_SELECTIONS applies the same error style unconditionally but with a different
                // tooltip, replacing an incompatibility tooltip if one was showing.
                case GlobalItemChooser.ListViewStyleMode.MAX_SELECTIONS:
                    lvi.Style = errorStateListStyle;
                    lvi.ToolTip = Application.Current.Resources["MaximumSelectionsExceeded"];
                    break;
                // Any other mode leaves the item as it is.
                default:
                    break;
            }
        }

        /// <summary>
        /// Collects the distinct, positive ion mode ids of the given items. Entries that are not
        /// CompoundsAggregateDataRow are skipped.
        /// </summary>
        private List<int> GetIonModeIds(System.Collections.IList items)
        {
            List<int> lst = new List<int>();

            foreach (object item in items)
            {
                CompoundsAggregateDataRow agg = item as CompoundsAggregateDataRow;
                if (agg != null)
                {
                    // Get ionmode Id
                    CompoundsRow compoundRow = agg.MasterRow as CompoundsRow;
                    // The ion mode is read from the aggregate row's master row, and the helper
                    // converts it to a numeric id.
                    int imId = imHelper.GetIonModeID(compoundRow.IonMode);
                    // Ids of zero or below are dropped, and duplicates are added once. For
                    // example, items with ids 2, 2 and 0 yield [2].
                    if (imId > 0 && !lst.Contains(imId))
                        lst.Add(imId);
                }
            }

            return lst;
        }

        /// <summary>
        /// Determine if user can add an item to the selected list
        /// </summary>
        /// <param name="?"></param>
        /// <returns></returns>
        private bool CanAddItems(System.Collections.IList items, out string message)
        {
            // Compares the ion modes of the items being added with those already in the selected
            // list. The helper decides compatibility and supplies the message returned to the
            // caller.
            List<int> imids = GetIonModeIds(items);

            List<int> conflicts = new List<int>();


            // Get the current selected items
            List<int> valids = GetIonModeIds(compoundsChooser.SelectedItems);

            // check compatable
            return imHelper.CheckIonModeCompatibility(imids,
                valids,
                out message,
                out conflicts);
        }

        /// <summary>
        /// Determine if the selected items count is maximum
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private bool MaxSelectedItems(System.Collections.IList items)
        {
            // The items argument is ignored; the answer depends only on the current counts in the
            // two lists.
            return HasMaxSelectionsBeenReached();
        }

        /// <summary>
        /// Test if max selections has been met
        /// </summary>
        /// <returns></returns>
        private bool HasMaxSelectionsBeenReached()
        {
            // The limit comes from the current instrument's configuration, the same limit
            // OKToGoForward uses.
            int maxItems = MassSpectrometerClassLibrary.MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions;

            // Counts both the already-selected items and the items highlighted in the available
            // list, and reports true only when their sum exceeds the limit. With a limit of 10 and
            // 8 selected: 3 highlighted gives 10 - 11 = -1, so true; 2 highlighted gives 0, so
            // false.
            if ((maxItems - (compoundsChooser.SelectedItems.Count + compoundsChooser.availableListView.SelectedItems.Count)) < 0)
                return true;

            return false;
        }

        /// <summary>
        /// Expand and select only a single isomer per selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void availableListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // First collapses every Expander inside items that were just deselected.
            foreach (object item in e.RemovedItems)
            {
                // Find index of item
                int index = compoundsChooser.availableListView.Items.IndexOf(item);
                // IndexOf returns -1 when the item is no longer in the list's Items, for example
                // after filtering, and such items are skipped.
                if (index >= 0)
                {
                    // ContainerFromIndex returns null when no container has been generated for
                    // that item, so those items are skipped.
                    ListViewItem lvi = compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                    if (lvi != null)
                    {
                        // Get the expanders that are in the visual tree
                        List<DependencyObject> objs = FindAllInVisualTree<Expander>(lvi);

                        foreach (DependencyObject obj in objs)
                        {
                            Expander ex = obj as Expander;
                            if (ex != null && ex.IsExpanded)
                            {
                                ex.IsExpanded = false;
                            }
                        }
                    }
                }
            }

            // If only a single selection in the available list
            if (compoundsChooser.availableListView.SelectedItems.Count == 1)
            {
                // Expanders are opened only when exactly one item is selected. With a
                // multi-selection, the loop above collapses those leaving the selection and no
                // item is expanded.
                ListViewItem lvi = compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(
                    compoundsChooser.availableListView.SelectedIndex) as ListViewItem;
                if (lvi != null)
                {
                    // Get the expanders that are in the visual tree
                    List<DependencyObject> objs = FindAllInVisualTree<Expander>(lvi);

                    foreach (DependencyObject obj in objs)
                    {
                        Expander ex = obj as Expander;
                        if (ex != null && !ex.IsExpanded)
                        {
                            ex.IsExpanded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find all dependencies in the visual tree that are of the specified type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            // Depth-first search of visual children. It does not descend into a match, so an
            // Expander nested inside a matched Expander is not returned.
            List<DependencyObject> lst = new List<DependencyObject>();

            for(int i=0; i<VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(item, i);
                // A matching child is collected; any other child is searched recursively in its
                // place.
                if (obj != null && obj is T)
                    lst.Add(obj);
                else
                {
                    // Results from deeper levels are appended in visit order, after any matches
                    // already found at this level.
                    List<DependencyObject> objs = FindAllInVisualTree<T>(obj);
                    if (objs.Count > 0)
                        lst.AddRange(objs);
                }
            }

            return lst;
        }

        /// <summary>
        /// Setting the style selector to null and back makes WPF reapply container styles. The
        /// alternating row styles then follow items' new positions after adds or removals.
        /// </summary>
        private void selectedCompounds_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear the ItemsStyleSelector
            StyleSelector selector = compoundsChooser.selectedListView.ItemContainerStyleSelector;
            compoundsChooser.selectedListView.ItemContainerStyleSelector = null;
            compoundsChooser.selectedListView.ItemContainerStyleSelector = selector;
        }

        /// <summary>
        /// The same selector reset for the available list, run when the aggregate dataset reports a
        /// collection change.
        /// </summary>
        private void AggregateCompounds_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear the ItemsStyleSelector
            StyleSelector selector = compoundsChooser.availableListView.ItemContainerStyleSelector;
            compoundsChooser.availableListView.ItemContainerStyleSelector = null;
            compoundsChooser.availableListView.ItemContainerStyleSelector = selector;
        }

        #region Event Handlers

        /// <summary>
        /// Public handler with a routed-event signature. It funnels into NotifyPropertyChanged, so
        /// a move also refreshes the wizard buttons.
        /// </summary>
        public void ItemsMoved(object sender, RoutedEventArgs args)
        {
            NotifyPropertyChanged("ItemsMoved");
        }

        #endregion

        #region NotifyPropertyChanged

        /// <summary>
        /// Invokes the host's button update first and then PropertyChanged, so the forward button
        /// state is refreshed even when no property listeners exist.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (updateButtonsDelegate != null)
            {
                updateButtonsDelegate(this);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region IWizardPage Implementation

        public WizardData.WizardData Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// Title and instruction text are looked up through ResourceMgr on each read.
        /// </summary>
        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("StringPage20_WhereAreWe");
            }
        }

        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("StringPage20_Instructions");
            }
        }

        /// <summary>
        /// Topic name the host passes to the help viewer when the header's help button is clicked.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Setting_up_acquisition_methods_for_a_set_of_compounds.htm"; }
        }

        /// <summary>
        /// The element is removed from this page's logical tree before being returned, because the
        /// host adds it to its own details panel and a WPF element can have only one logical
        /// parent.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(selectCompoundsPage);
                return selectCompoundsPage;
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        /// <summary>
        /// Recomputed on every read; the host reads it in UpdateButtons after each update-buttons
        /// callback.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return OKToGoForward(); }
        }

        /// <summary>
        /// Check to determine if the user can go forward
        /// </summary>
        /// <returns></returns>
        private bool OKToGoForward()
        {
            // Check to see if the user has met the selection criteria
            if ((selectedCompounds.Count > 0) && (selectedCompounds.Count <= MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions))
            {
                // Forward is allowed for 1 to the instrument maximum selections. With a maximum of
                // 10, 0 or 11 selections give false and 10 gives true.
                return true;
            }

            return false;
        }

        /// <summary>
        /// The id list is cleared and rebuilt in selection order, so coming back to this page and
        /// going forward again replaces the previous ids instead of adding to them.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            // go to the next page
            (Data as SelectCompoundsWizardData).IonDetailsIDs.Clear();
            foreach (CompoundsAggregateDataRow cmpd in selectedCompounds)
                (Data as SelectCompoundsWizardData).IonDetailsIDs.Add(cmpd.IonDetailsID);

            // The next page receives the same Data instance, so it sees the ion detail ids just
            // stored.
            return new ConfigureCompoundsPage(Data);
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Custom accessors store handlers in the private field so this page can invoke them
        /// directly from NotifyPropertyChanged and DropUpdate.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate
        {
            add { updateButtonsDelegate += value; }
            remove { updateButtonsDelegate -= value; }
        }

        #endregion

        /// <summary>
        /// Undoes what OnLoaded set up and saves both lists' state. The host calls it before back,
        /// forward and cancel navigation.
        /// </summary>
        public void PreNavigate()
        {
            // clear any filters
            GlobalDatabase.AggregateCompounds.ClearFilters();

            // remove the item from the exceptions filter
            GlobalDatabase.AggregateCompounds.SetExceptionsList<CompoundsAggregateDataRow>(null);

            // remove the handlers OnLoaded adds
            GlobalDatabase.AggregateCompounds.CollectionChanged -= AggregateCompounds_CollectionChanged;
            // These removals balance the subscriptions made in OnLoaded, so re-entering the page
            // does not attach the handlers twice.
            selectedCompounds.CollectionChanged -= selectedCompounds_CollectionChanged;
            compoundsChooser.availableListView.SelectionChanged -= availableListView_SelectionChanged;

            // Save the current page state
            availableListManager.SaveState();
            // Both managers save under the same key, in the sections they were created with.
            selectedListManager.SaveState();
        }

        #region Override Functions

        /// <summary>
        /// Passed to DragDropHelper as its drop callback. It refreshes only the wizard buttons and
        /// does not raise PropertyChanged.
        /// </summary>
        void DropUpdate()
        {
            if (updateButtonsDelegate != null)
            {
                updateButtonsDelegate(this);
            }
        }

        #endregion
    }
}
