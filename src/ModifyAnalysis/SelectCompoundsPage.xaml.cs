/*
 * Wizard page where the user moves compounds from the global aggregate compound list into a
 * separate selected list, and on moving forward copies their ion-details IDs into the shared
 * wizard data. OnLoaded makes the selected rows the dataset's exceptions list so they drop out of
 * the available list, hooks the collection and selection handlers, and, for Add or Remove
 * compounds modifications, preselects the compounds already in the analysis. Additions through
 * buttons or drag-drop must pass an ion-mode compatibility check and stay within the instrument's
 * maximum allowed functions, and rows that break these rules get an error style. PreNavigate
 * undoes the exceptions list, filters and handlers that OnLoaded set, so the two run as a pair
 * each time the page is shown and left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using CMDB.WizardFramework;
using CMDB.Resources;
using CMDB.Controls;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using System.Collections.ObjectModel;

namespace CMDB.ModifyAnalysis
{    
    /// <summary>
    /// Interaction logic for SelectCompoundsPage.xaml
    /// </summary>
    public partial class SelectCompoundsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageGoForwardProcess, INotifyPropertyChanged, IWizardPreNavigate
    {
        // Registry key for storing column state
        private const string PageRegistryKey = "SOFTWARE\\Velrevel\\CompoundDatabase\\SelectCompoundsPage";

        /// <summary>
        /// Backing field for Data. Several methods cast it with 'as' to ModifyAnalysisWizardData
        /// and use the result without a null check, so the wizard must supply that type.
        /// </summary>
        private WizardData.WizardData data;

        /// <summary>
        /// Rebuilds IonDetailsIDs from scratch, so leaving, returning and changing the selection
        /// leaves no stale IDs; the IDs follow the order of selectedCompounds. It always returns
        /// true, because whether forward is allowed is decided by EnableForwardButton.
        /// </summary>
        public bool CanGoForward()
        {
            (Data as WizardData.ModifyAnalysisWizardData).IonDetailsIDs.Clear();

            foreach (CompoundsAggregateDataRow row in this.selectedCompounds)
            {
                (Data as WizardData.ModifyAnalysisWizardData).IonDetailsIDs.Add(row.IonDetailsID);
            }

            return true;
        }

        /// <summary>
        /// The one collection for the chosen rows: it is bound to the selected list view, used as
        /// the available list's exceptions list, read by CanGoForward and counted by OKToGoForward.
        /// </summary>
        private ObservableCollection<CompoundsAggregateDataRow> selectedCompounds = new ObservableCollection<CompoundsAggregateDataRow>();

        /// <summary>
        /// Built once from GlobalDatabase.IonModes. It maps a compound's ion mode to an ID and
        /// checks whether sets of IDs may be combined.
        /// </summary>
        private IonModeHelper imHelper = new IonModeHelper(GlobalDatabase.IonModes);

        /// <summary>
        /// bu holds UpdateButtonsDelegate subscribers and bv holds PropertyChanged subscribers.
        /// NotifyPropertyChanged raises both; DropUpdate raises only bu.
        /// </summary>
        private UpdateButtonsEventHandler bu;
        private PropertyChangedEventHandler bv;
        /// <summary>
        /// Cleared while InitialiseAvailableCompounds preselects rows, so the three handlers skip
        /// style refreshes and expander toggling during that batch.
        /// </summary>
        private bool handleSelectionChanged = true;
        private CMDB.Controls.ListStateManager availableListManager;
        private CMDB.Controls.ListStateManager selectedListManager;

        private Style errorStateListStyle;

        /// <summary>
        /// Data is assigned before InitializeComponent. The chooser and the drag helper get the
        /// same CanAddItems and MaxSelectedItems delegates, so a drop follows the same rules as the
        /// add button.
        /// </summary>
        public SelectCompoundsPage(WizardData.WizardData wizardData)
        {
            this.Data = wizardData;

            InitializeComponent();

            // Fetched once. SetItemStateStyle uses Equals on this instance to tell whether an item
            // is currently in the error state.
            errorStateListStyle = (Style)Application.Current.Resources["ErrorCompoundListViewItemStyleBase"];

            ListViewResources.Type = ListViewResources.ListType.LT_COMPOUND;

            compoundsChooser.availableListView.DataContext = GlobalDatabase.AggregateCompounds;
            compoundsChooser.selectedListView.DataContext = selectedCompounds;

            compoundsChooser.FilterControl.Visibility = System.Windows.Visibility.Visible;
            compoundsChooser.FilterControl.SetDataset(GlobalDatabase.AggregateCompounds);
            compoundsChooser.FilterControl.basicLabel.Content = "Compound:";

            compoundsChooser.CanAdd = new GlobalItemChooser.CanAddDelegate(CanAddItems);
            compoundsChooser.MaxSelectedItems = new GlobalItemChooser.MaxSelectedItemsDelegate(MaxSelectedItems);
            compoundsChooser.ChangeState = new GlobalItemChooser.ChangeItemStateDelegate(ChangeItemStateDelegate);

            // change drag and drop to copy only allowed items
            CMDB.Controls.DragDropHelper dragHelper = new CMDB.Controls.DragDropHelper(this.compoundsChooser.availableListView, this.compoundsChooser.selectedListView, new CMDB.Controls.DropEventHandler(DropUpdate), CMDB.Controls.DragDropHelper.MODE.DYNAMIC_SOURCE_ITEMS);
            // DropUpdate runs after a drop and raises bu, so the wizard buttons are reevaluated.
            dragHelper.CanAdd = new GlobalItemChooser.CanAddDelegate(CanAddItems);
            dragHelper.MaxSelectedItems = new GlobalItemChooser.MaxSelectedItemsDelegate(MaxSelectedItems);

            // create list managers for storing column state
            availableListManager = new ListStateManager("AvailableList", PageRegistryKey, compoundsChooser.availableListView);
            // Mass, CAS and Formula start hidden in both lists. Column state for both lists is
            // stored under PageRegistryKey, and the names AvailableList and SelectedList keep each
            // list's state separate.
            availableListManager.SetDefaultColumnVisibility("Mass", false);
            availableListManager.SetDefaultColumnVisibility("CAS", false);
            availableListManager.SetDefaultColumnVisibility("Formula", false);
            availableListManager.CreateContextMenu<SelectCompoundsPage>(this);
            selectedListManager = new ListStateManager("SelectedList", SelectCompoundsPage.PageRegistryKey, compoundsChooser.selectedListView);
            selectedListManager.SetDefaultColumnVisibility("Mass", false);
            selectedListManager.SetDefaultColumnVisibility("CAS", false);
            selectedListManager.SetDefaultColumnVisibility("Formula", false);
            selectedListManager.CreateContextMenu<SelectCompoundsPage>(this);
        }

        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Selected compounds become the exception list, so they are hidden from the available
            // list. PreNavigate passes null to lift this, and removes the handlers below, when
            // leaving the page.
            GlobalDatabase.AggregateCompounds.SetExceptionsList<CompoundsAggregateDataRow>(selectedCompounds);

            // These handlers are added on every load and removed in PreNavigate. Without that
            // removal, each visit would add one more subscription.
            GlobalDatabase.AggregateCompounds.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AggregateCompounds_CollectionChanged);
            selectedCompounds.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(selectedCompounds_CollectionChanged);
           
            // need to know when avail items are selected so that can default Expanders
            compoundsChooser.availableListView.SelectionChanged += new SelectionChangedEventHandler(availableListView_SelectionChanged);

            // Runs after the handlers are attached. It clears handleSelectionChanged during its
            // batch, so they do not react to the preselection.
            InitialiseAvailableCompounds();

            // reset the filters the user may have set on other pages, once they have visited this page (otherwise could
            // return to a previous page and the filter be active but still shown by the values in the filters)
            compoundsChooser.FilterControl.FilterText.Clear();
            compoundsChooser.FilterControl.advFilterText.Clear();
            // Clears the dataset filters as well as the text boxes, so the filter text shown and
            // the filtering actually applied agree.
            GlobalDatabase.AggregateCompounds.ClearFilters();

            ListViewResources.Type = ListViewResources.ListType.LT_COMPOUND;
        }

        public void ChangeItemStateDelegate(int index, ListViewItem lvi, GlobalItemChooser.ListViewStyleMode mode)
        {
            SetItemStateStyle(index, lvi, mode);
        }

        /// <summary>
        /// Items with no style are left alone. DEFAULT restores a normal style only if the item
        /// currently has the error style, choosing by row parity: index 4 gets
        /// CompoundListViewItemStyle1 and index 5 gets CompoundListViewItemStyle2. INCOMPATIBLE
        /// applies the error style only if it is not already set. MAX_SELECTIONS always applies it
        /// with the maximum tooltip, replacing an incompatible tooltip.
        /// </summary>
        private void SetItemStateStyle(int index, ListViewItem lvi, GlobalItemChooser.ListViewStyleMode mode)
        {
            if (lvi.Style == null)
            {
                return;
            }

            GlobalItemChooser.ListViewStyleMode styleMode = mode;

            switch (styleMode)
            {
                case GlobalItemChooser.ListViewStyleMode.DEFAULT:

                    // set to wizard default
                    if (lvi.Style.Equals(errorStateListStyle))
                    {
                        // replace style
                        if (index % 2 == 0)
                        {
                            lvi.Style = (Style)Application.Current.Resources["CompoundListViewItemStyle1"];
                        }
                        else
                        {
                            lvi.Style = (Style)Application.Current.Resources["CompoundListViewItemStyle2"];
                        }

                        lvi.ToolTip = Application.Current.Resources["CommonToolTip"];
                    }
                    break;
                case GlobalItemChooser.ListViewStyleMode.INCOMPATIBLE:

                    // replace with incompatible style
                    if (!lvi.Style.Equals(errorStateListStyle))
                    {
                        lvi.Style = errorStateListStyle;
                        lvi.ToolTip = Application.Current.Resources["InvalidCommonToolTip"];
                    }
                    break;
                case GlobalItemChooser.ListViewStyleMode.MAX_SELECTIONS:
                    lvi.Style = errorStateListStyle;
                    lvi.ToolTip = Application.Current.Resources["MaximumSelectionsExceeded"];
                    break;
                
            }


        }


        /// <summary>
        /// Get the ion mode id's for the items specified
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        List<int> GetIonModeIds(System.Collections.IList items)
        {
            // Collects distinct positive ion-mode IDs. Entries that are not
            // CompoundsAggregateDataRow are skipped, and IDs of zero or less are ignored. For
            // example, three rows whose modes map to 2, 2 and 3 give [2, 3].
            List<int> ids = new List<int>();

            foreach(object obj in items)
            {
                CompoundsAggregateDataRow aggRow = obj as CompoundsAggregateDataRow;

                if (aggRow != null)
                {
                    CompoundsRow ourCompoundRow = aggRow.MasterRow as CompoundsRow;
                    int iod = imHelper.GetIonModeID(ourCompoundRow.IonMode);

                    if (iod > 0 && !ids.Contains(iod))
                    {
                        ids.Add(iod);
                    }
                }
            }

            return ids;
        }

        private bool CanAddItems(System.Collections.IList items, out string message)
        {
            // Computes the ion modes of the candidate items and of the items already chosen, so
            // the helper can compare the two sets.
            List<int> idsToCheck = GetIonModeIds(items);

            List<int> currentItems = GetIonModeIds(compoundsChooser.SelectedItems);

           // When the maximum is reached the message is empty. The chooser's MAX_SELECTIONS
           // styling supplies the explanation instead of this text.
           if (HasMaxSelectionsBeenReached())
            {
                message = "";
                return false;
            }

            List<int> conflicting = new List<int>();
            // Only the result and message are used; the conflicting IDs list is discarded.
            return imHelper.CheckIonModeCompatibility(idsToCheck, currentItems, out message, out conflicting);
        }

        private bool MaxSelectedItems(System.Collections.IList items)
        {
            return HasMaxSelectionsBeenReached();
        }

        private bool HasMaxSelectionsBeenReached()
        {
            // Compares the instrument's MaximumAllowedFunctions with
            // compoundsChooser.SelectedItems plus the rows highlighted in the available list. With
            // a maximum of 32, 30 already chosen and 3 highlighted, diff is -1 and the result is
            // true. With 2 highlighted, diff is 0 and the result is false. So 'reached' means the
            // limit would be exceeded.
            int numFunctions = MassSpectrometerClassLibrary.MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions;

            int diff = numFunctions - (compoundsChooser.SelectedItems.Count + compoundsChooser.availableListView.SelectedItems.Count);

            if (diff < 0)
            {
                // cannot add any more
                return true;
            }

            return false;
        }

        private bool RemoveButtonState(System.Collections.IList items)
        {
            return true;
        }

        // force a reevaluation of the binding on the list item style
        private void selectedCompounds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (handleSelectionChanged)
            {
                // Setting the selector to null and back makes WPF run the StyleSelector again for
                // every container, so alternating and error styles match the rows' new positions
                // after the collection changes.
                StyleSelector selector = compoundsChooser.selectedListView.ItemContainerStyleSelector;
                compoundsChooser.selectedListView.ItemContainerStyleSelector = null;
                compoundsChooser.selectedListView.ItemContainerStyleSelector = selector;
            }
        }

        // force a reevaluation of the binding on the list item style
        private void AggregateCompounds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (handleSelectionChanged)
            {
                // Same selector reset as for the selected list, applied to the available list when
                // the aggregate dataset changes.
                StyleSelector selector = compoundsChooser.availableListView.ItemContainerStyleSelector;
                compoundsChooser.availableListView.ItemContainerStyleSelector = null;
                compoundsChooser.availableListView.ItemContainerStyleSelector = selector;
            }
        }

        // selection changed - update Expander status
        private void availableListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Collapses the expanders of deselected rows, then expands the row's expander when
            // exactly one row is highlighted. With several rows highlighted, none are expanded.
            if (handleSelectionChanged)
            {
                // go through removed items and set the expander to false
                foreach (object obj in e.RemovedItems)
                {
                    // IndexOf returns -1 when the removed item is no longer in the view, and such
                    // items are skipped.
                    int index = compoundsChooser.availableListView.Items.IndexOf(obj);

                    if (index >= 0)
                    {
                        // ContainerFromIndex returns null for a row whose container has not been
                        // generated, so those rows are skipped.
                        ListViewItem lvi = this.compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;

                        if (lvi != null)
                        {
                            // search the children for the Expander
                            List<DependencyObject> list = FindAllInVisualTree<Expander>(lvi);

                            foreach (DependencyObject dObj in list)
                            {
                                Expander ex = dObj as Expander;

                                if (ex != null)
                                {
                                    if (ex.IsExpanded)
                                    {
                                        ex.IsExpanded = false;
                                    }
                                }
                            }

                        }
                    }
                }
                                                
                if (this.compoundsChooser.availableListView.SelectedItems.Count == 1)
                {
                    // if a single item is selected then default the expander of the associated list item
                    ListViewItem lvi = this.compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(this.compoundsChooser.availableListView.SelectedIndex) as ListViewItem;

                    if (lvi != null)
                    {
                        // search the children for the Expander
                        List<DependencyObject> list = FindAllInVisualTree<Expander>(lvi);

                        foreach (DependencyObject obj in list)
                        {
                            Expander ex = obj as Expander;

                            if (ex != null)
                            {
                                if (!ex.IsExpanded)
                                {
                                    ex.IsExpanded = true;
                                }
                            }
                        }

                    }

                }
            }
        }


        /// <summary>
        /// Find all objects in the visual tree of the generic type specified
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            // Depth-first search over visual children. When a child matches, the search does not
            // descend into it, so matches nested inside a matched element are not returned.
            List<DependencyObject> retVal = new List<DependencyObject>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(item, i);

                if (obj != null && obj is T)
                {
                    retVal.Add(obj);
                    continue;
                }

                List<DependencyObject> list = FindAllInVisualTree<T>(obj);

                if (list.Count > 0)
                {
                    retVal.AddRange(list);
                }
            }

            return retVal;
        }

        // Init the lists with the current analyses data
        private void InitialiseAvailableCompounds()
        {
            // Clears any highlighted rows and calls StoreIndices before preselecting.
            compoundsChooser.availableListView.SelectedItems.Clear();

            // store the current grouping/selections
            compoundsChooser.StoreIndices();

            // we only want to preselect compounds if modifying an analysis (not new analysis)
            WizardData.ModifyAnalysisWizardData theData = Data as WizardData.ModifyAnalysisWizardData;
            if (theData.ModificationType == WizardData.ModifyAnalysisWizardData.ModifyType.RemoveCompounds ||
                theData.ModificationType == WizardData.ModifyAnalysisWizardData.ModifyType.AddCompounds)
            {
                // AddCompounds reads the compounds of the single analysis by AnalysisID.
                // RemoveCompounds reads them from all SelectedAnalyses.
                if (theData.ModificationType == WizardData.ModifyAnalysisWizardData.ModifyType.AddCompounds)
                {
                    // modifying existing analysis so just get the current compounds in the analysis from the DB
                    theData.CompoundsInAnalysesDS = new CompoundsInAnalysesDataSet(theData.AnalysisID);
                }
                else
                {
                    // otherwise get the current compounds in the analysis from those that are selected
                    theData.CompoundsInAnalysesDS = new CompoundsInAnalysesDataSet(theData.SelectedAnalyses);
                }
                theData.CompoundsInAnalysesDS.FillFromDB(GlobalDatabase.DB);

                // no need to cascade changes until we are finished
                GlobalDatabase.AggregateCompounds.NotificationsDisabled = true;

                compoundsChooser.BatchSelectionChanged = true;

                // we need to preselect, but don't want to disturb the lists we are setting up, so
                // add records to a SelectedItems list and use that to update when done
                handleSelectionChanged = false;

                foreach (CompoundsInAnalysesDataRow ourCompoundInAnalysesRow in theData.CompoundsInAnalysesDS.Dic.Values)
                {
                    // Compounds in the analysis that have no matching aggregate row, keyed by
                    // IonDetailsID, are skipped without any message.
                    if (GlobalDatabase.AggregateCompounds.Rows.ContainsKey(ourCompoundInAnalysesRow.IonDetailsID))
                    {
                        CompoundsAggregateDataRow ourCompoundRow = GlobalDatabase.AggregateCompounds.Rows[ourCompoundInAnalysesRow.IonDetailsID] as CompoundsAggregateDataRow;

                        if (ourCompoundRow != null)
                        {
                            compoundsChooser.availableListView.SelectedItems.Add(ourCompoundRow);

                        }
                    }

                }

                compoundsChooser.BatchSelectionChanged = false;
                // AddSelected moves every highlighted row into the selected list in one step,
                // after batch mode is switched off.
                compoundsChooser.AddSelected();

                handleSelectionChanged = true;

                // restore the database updates
                GlobalDatabase.AggregateCompounds.NotificationsDisabled = false;
                // Runs only after notifications are turned back on, so the list reflects the rows
                // removed through the exceptions list.
                GlobalDatabase.AggregateCompounds.UpdateList();
            }
        }

        // this method gets called from the GlobalItemChooser control when an item has been moved
        // so that the NextButtonState can be updated
        public void ItemsMoved(object sender, RoutedEventArgs args)
        {
            // Raises both button-update and PropertyChanged so the wizard reads
            // EnableForwardButton again after items move.
            this.NotifyPropertyChanged("ItemsMoved");
        }

        private void DropUpdate()
        {
            if (bu != null)
            {
                bu(this);
            }
        }

        public void PreNavigate()
        {
            // clear any exceptions and filters applied to the aggregate dataset, and the handlers
            // OnLoaded adds again when the page is shown again
            GlobalDatabase.AggregateCompounds.ClearFilters();
            GlobalDatabase.AggregateCompounds.SetExceptionsList<CompoundsAggregateDataRow>(null);
            // Removing with the same method group removes the delegates that OnLoaded added.
            GlobalDatabase.AggregateCompounds.CollectionChanged -= AggregateCompounds_CollectionChanged;
            selectedCompounds.CollectionChanged -= selectedCompounds_CollectionChanged;
            compoundsChooser.availableListView.SelectionChanged -= availableListView_SelectionChanged;
        }

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage35_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return "Choose one or more compounds:"; }
        }

        public string PageHelpTopic
        {
            get { return @"Selecting_compounds.htm"; }
        }

        public UIElement PageUI
        {
            get
            {
                // Detaches the named root element from this page's logical tree before returning
                // it, so the wizard can parent it in its own UI.
                this.RemoveLogicalChild(selectCompoundsPage);

                return selectCompoundsPage;
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get { return OKToGoForward(); }
        }

        private bool OKToGoForward()
        {
            // Needs at least one compound and no more than MaximumAllowedFunctions. With a maximum
            // of 32, a count of 0 gives false, 32 gives true and 33 gives false.
            return (this.selectedCompounds.Count > 0 && !(this.selectedCompounds.Count > MassSpectrometerClassLibrary.MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions));
        }

        public IWizardPage ForwardPage()
        {
            // Builds a new AdjustRTsPage on each call, sharing the same wizard data, which by then
            // holds the IonDetailsIDs set in CanGoForward.
            return new AdjustRTsPage(this.Data);
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        #endregion

    

        #region IWizardPageUpdateButtons Members

        public event UpdateButtonsEventHandler UpdateButtonsDelegate
        {
            add { bu += value; }
            remove { bu -= value; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { bv += value; }
            remove { bv -= value; }
        }

        /// <summary>
        /// Raises bu first and then bv with the property name. Either may have no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (bu != null)
            {
                bu(this);
            }

            if (bv != null)
            {
                bv(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

      
    }
}
