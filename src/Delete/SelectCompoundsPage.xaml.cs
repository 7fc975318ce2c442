using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using WizardData;
using CMDB.WizardFramework;
using CMDB.Controls;
using CMDB.Resources;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using ResourceClassLibrary;
using UtilityClassLibrary;

namespace CMDB.Delete
{
	/// <summary>
    /// Interaction logic for SelectCompoundsPage.xaml
	/// </summary>
    public partial class SelectCompoundsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageGoForwardProcess, IWizardPreNavigate, INotifyPropertyChanged
	{
        /// <summary>
        /// Registry key
        /// </summary>
        private const string PageRegistryKey = "SOFTWARE\\Velrevel\\CompoundDatabase\\DeleteCompoundsSelectCompoundsPage";
        #region Constructor
        /// <summary>
        /// Stores summary page information
        /// </summary>
        private DeleteSummaryPage summaryPage = new DeleteSummaryPage();
        /// <summary>
        /// Selected compounds to be deleted
        /// </summary>
        private ObservableCollection<CompoundAggregateDataRow> selectedCompounds = new ObservableCollection<CompoundAggregateDataRow>();
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectCompoundsPage()
        {
            // The named elements from the XAML, including compoundsChooser, exist only after this
            // call.
            InitializeComponent();

            //create available/selected lists access
            ListViewResources.Type = ListViewResources.ListType.LT_COMPOUND;
            
            //set binding for the lists
            compoundsChooser.availableListView.DataContext = GlobalDatabase.AggregateCompound;
            // The selected list binds to this page's collection. The available list shows the
            // shared global compound dataset.
            compoundsChooser.selectedListView.DataContext = selectedCompounds;

            //show appropriate filters
            compoundsChooser.FilterControl.Visibility = Visibility.Visible;
            // The filters act on the shared compound dataset, which PreNavigate resets when the
            // page is left.
            compoundsChooser.FilterControl.SetDataset(GlobalDatabase.AggregateCompound);
            compoundsChooser.FilterControl.basicLabel.Content = "Compound:";

            //drag & drop
            DragDropHelper compoundDragDropHelper = new DragDropHelper(compoundsChooser.availableListView, compoundsChooser.selectedListView, DropUpdate, DragDropHelper.MODE.DYNAMIC_SOURCE_ITEMS);

            //manage list state
            availableListManager = new ListStateManager("AvailableList", PageRegistryKey, compoundsChooser.availableListView);
            // These are only defaults: Mass, CAS and Info start hidden unless a saved layout under
            // the key says otherwise.
            availableListManager.SetDefaultColumnVisibility("Mass", false);
            availableListManager.SetDefaultColumnVisibility("CAS", false);
            availableListManager.SetDefaultColumnVisibility("Info", false);
            // The context menu is created after the defaults are set, so it reflects them.
            availableListManager.CreateContextMenu<SelectCompoundsPage>(this);
            // The selected list gets the same hidden defaults, under its own name in the shared
            // key.
            selectedListManager = new ListStateManager("SelectedList", PageRegistryKey, compoundsChooser.selectedListView);
            selectedListManager.SetDefaultColumnVisibility("Mass", false);
            selectedListManager.SetDefaultColumnVisibility("CAS", false);
            selectedListManager.SetDefaultColumnVisibility("Info", false);
            selectedListManager.CreateContextMenu<SelectCompoundsPage>(this);
        }
        #region Events
        /// <summary>
        /// Loaded event handler
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">Event arguments</param>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            //setup for drag/drop
            GlobalDatabase.AggregateCompound.SetExceptionsList(selectedCompounds);

            //load compound data
            GlobalDatabase.AggregateCompound.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AggregateCompound_CollectionChanged);

            //load selected list
            selectedCompounds.CollectionChanged += new NotifyCollectionChangedEventHandler(selectedCompound_CollectionChanged);

            // Like the other handlers, this one is added again each time Loaded fires, once
            // PreNavigate has removed them on leaving the page.
            compoundsChooser.availableListView.SelectionChanged += new SelectionChangedEventHandler(availableListView_SelectionChanged);

            //clear filter in filter controls
            compoundsChooser.FilterControl.FilterText.Clear();
            // The text boxes are cleared and then the dataset filters, so the text shown matches
            // the active filter.
            compoundsChooser.FilterControl.advFilterText.Clear();

            //clear the filters
            GlobalDatabase.AggregateCompound.ClearFilters();
        }

        /// <summary>
        /// Force style update if source changed
        /// </summary>
        private void selectedCompound_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //force update search, as searching uses the background color which changes with this.
            StyleSelector ss = compoundsChooser.selectedListView.ItemContainerStyleSelector;
            // Nulling and then restoring the selector forces styles to be reselected; reassigning
            // the same value would do nothing.
            compoundsChooser.selectedListView.ItemContainerStyleSelector = null;
            compoundsChooser.selectedListView.ItemContainerStyleSelector = ss;
        }
        
        /// <summary>
        /// Handler for when the collection of available compounds changes
        /// </summary>
        /// <param name="sender">The sender of the event </param>
        /// <param name="e">collection changed event arguments</param>
        private void AggregateCompound_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //force update search, as searching uses the background color which changes with this.
            StyleSelector ss = compoundsChooser.availableListView.ItemContainerStyleSelector;
            // Item styles are refreshed after the shared dataset changes, so the search background
            // stays correct.
            compoundsChooser.availableListView.ItemContainerStyleSelector = null;
            compoundsChooser.availableListView.ItemContainerStyleSelector = ss;
        }

        /// <summary>
        /// Handler for the selection change event
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Selection change event arguments</param>
        private void availableListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {    
            //collapse any expanders that are no longer selected
            foreach (object removedItem in e.RemovedItems)
            {
                // An item that has already left Items gives -1 and is skipped.
                int removedItemIndex = compoundsChooser.availableListView.Items.IndexOf(removedItem);
                if (removedItemIndex >= 0)
                {
                    // Containers are null for rows that are not realised, so those rows are
                    // skipped.
                    ListViewItem removedItemEntry = compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(removedItemIndex) as ListViewItem;
                    if (removedItemEntry != null)
                    {
                        List<DependencyObject> expanders = FindAllInVisualTree<System.Windows.Controls.Expander>(removedItemEntry);
                        foreach (DependencyObject depObj in expanders)
                        {
                            Expander currExpander = depObj as Expander;
                            if (currExpander != null && currExpander.IsExpanded)
                            {
                                currExpander.IsExpanded = false;
                            }
                        }
                    }
                }
            }

            //expand the selected analysis if only one item is selecte
            if (compoundsChooser.availableListView.SelectedItems.Count == 1)
            {
                // SelectedIndex identifies the row only because exactly one item is selected.
                ListViewItem currItemEntry = compoundsChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(compoundsChooser.availableListView.SelectedIndex) as ListViewItem;
                if (currItemEntry != null)
                {
                    List<DependencyObject> expanders = FindAllInVisualTree<System.Windows.Controls.Expander>(currItemEntry);
                    foreach (DependencyObject depObj in expanders)
                    {
                        Expander currExpander = depObj as Expander;
                        if (currExpander != null && !currExpander.IsExpanded)
                        {
                            currExpander.IsExpanded = true;
                        }
                    }
                }
            }
            //alert may have changed
            NotifyPropertyChanged("SelectionChanged");
        }

        /// <summary>
        /// Find all instances of object within any visual tree
        /// </summary>
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            // Matches are not searched further, so nested expanders below a match are not found.
            List<DependencyObject> returnVal = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(item, i);
                if (child != null && child is T)
                {
                    returnVal.Add(child);
                }
                else
                {
                    List<DependencyObject> addres = FindAllInVisualTree<T>(child);
                    if (addres.Count > 0)
                    {
                        returnVal.AddRange(addres);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Items moved between the lists
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">Event arguments</param>
        public void ItemsMoved(object sender, RoutedEventArgs args)
        {
            // This is public so it can be attached to the chooser's routed event.
            NotifyPropertyChanged("ItemsMoved");
        }
        #endregion
        #endregion

        #region METHODS

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// For data binding
        /// </summary>
        /// <param name="info">The details of the new entry</param>
        void NotifyPropertyChanged(String info)
        {
            // Every notification also refreshes the wizard buttons.
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }



        /// <summary>
        /// Process to determine whether it is correct to progress to the forwards page - we execute the delete here
        /// </summary>
        /// <returns>Is it OK to go to the next page?</returns>
        public bool CanGoForward()
        {
            bool result = false;
            // The count is formatted into the confirmation text, so the resource string must
            // contain a {0} placeholder or Format throws.
            string question = string.Format(ResourceMgr.GetString("DeleteCompoundsConfirm"), selectedCompounds.Count);
            if (MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO, ResourceMgr.GetString("Caption_DeleteConfirm"), question) == MessageWindow.MWResult.MW_YES)
            {
                using (CompoundAnalysisDeleter deleter = new CompoundAnalysisDeleter())
                {
                    List<CompoundDataRow> compounds = new List<CompoundDataRow>();
                    foreach (CompoundAggregateDataRow aggRow in selectedCompounds)
                        compounds.Add(aggRow.MasterRow as CompoundDataRow);
                    // The summary is taken only on success and before the deleter is disposed.
                    result = deleter.DeleteCompounds(compounds);
                    if (result)
                        SummaryPage.Summary = deleter.Summary;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Find the delete summary page - we assign the summary string to the delete page
        /// </summary>
        public DeleteSummaryPage SummaryPage
        {
            get { return summaryPage; }
            set { summaryPage = value; }
        }

        /// <summary>
        /// Clear the filters and the exceptions list before leaving the page
        /// </summary>
        public void PreNavigate()
        {
            // The shared compound dataset is reset so other pages see it unfiltered and without
            // exclusions.
            GlobalDatabase.AggregateCompound.ClearFilters();
            GlobalDatabase.AggregateCompound.SetExceptionsList<CompoundAggregateDataRow>(null);
            GlobalDatabase.AggregateCompound.CollectionChanged -= AggregateCompound_CollectionChanged;
            selectedCompounds.CollectionChanged -= selectedCompound_CollectionChanged;
            compoundsChooser.availableListView.SelectionChanged -= availableListView_SelectionChanged;
        }


        #endregion

        #region IWizardPage Members

        /// <summary>
        /// Wizard data
        /// </summary>
        private WizardData.WizardData data;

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

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage72_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage72_Instructions"); }

        }

        public string PageHelpTopic
        {
            get { return "Deleting_compounds.htm"; }
        }


        public UIElement PageUI
        {
            get
            {
                // The grid is detached from the page's logical tree so that the wizard host can
                // become its parent.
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
            get { return ResourceMgr.GetString("StringCMDBPage_DeleteText"); }
        }

        public bool EnableForwardButton
        {
            // Delete is enabled only while at least one compound is selected.
            get { return selectedCompounds.Count > 0; }
        }

        public IWizardPage ForwardPage()
        {
            // The same summary page is always returned; it holds the result set in CanGoForward.
            return summaryPage;
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;
        #endregion


        /// <summary>
        /// Drop event helper
        /// </summary>
        void DropUpdate()
        {
            // This is run by DragDropHelper after a drop so the forward button follows the
            // selection.
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }

        #region Chooser_state
        /// <summary>
        /// Manager for the available list
        /// </summary>
        private ListStateManager availableListManager;

        /// <summary>
        /// Manager for the repository list
        /// </summary>
        private ListStateManager selectedListManager;
        #endregion
    }
}
