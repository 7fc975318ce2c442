using System;
using System.Windows;
using System.Windows.Controls;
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
using System.Windows.Media;

namespace CMDB.Delete
{
	/// <summary>
    /// Interaction logic for SelectAnalysesPage.xaml
	/// </summary>
    public partial class SelectAnalysesPage : System.Windows.Controls.Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageGoForwardProcess, IWizardPreNavigate, INotifyPropertyChanged
	{
        /// <summary>
        /// Base registry key for list managers
        /// </summary>
        private const string Key = "SOFTWARE\\Velrevel\\CompoundDatabase\\DeleteAnalysesSelectAnalysisPage";

        #region Constructor
        /// <summary>
        /// Stores summary page information
        /// </summary>
        private DeleteSummaryPage summaryPage = new DeleteSummaryPage();

        /// <summary>
        /// Selected analyses to be deleted
        /// </summary>
        private ObservableCollection<AnalysisAggregateDataRow> selectedAnalyses = new ObservableCollection<AnalysisAggregateDataRow>();

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectAnalysesPage()
        {
            // The named elements from the XAML, including analysesChooser, exist only after this
            // call, so every later step in the constructor depends on it.
            InitializeComponent();

            //create available/seleted lists access
            ListViewResources.Type = ListViewResources.ListType.LT_ANALYSIS;
            // The helper is kept alive by the handlers it attaches to the two lists, so the local
            // reference going out of scope does not end drag and drop. DropUpdate runs after each
            // drop so the forward button can be refreshed.
            DragDropHelper analysisDragDropHelper = new DragDropHelper(analysesChooser.availableListView, analysesChooser.selectedListView, DropUpdate, DragDropHelper.MODE.DYNAMIC_SOURCE_ITEMS);
            // The chooser calls back here when its lists change, which re-evaluates
            // EnableForwardButton.
            analysesChooser.ItemChooserDelegate += new GlobalItemChooser.ItemChooserEventHandler(ItemChooserUpdate);

            //set binding for the lists
            analysesChooser.availableListView.DataContext = GlobalDatabase.AggregateAnalysis;
            // The selected list binds to this page's own collection. The available list binds to
            // the shared global dataset, so both delete pages see the same rows.
            analysesChooser.selectedListView.DataContext = selectedAnalyses;

            //show appropriate filters
            analysesChooser.FilterControl.Visibility = Visibility.Visible;
            // The filter control works on the same shared dataset that PreNavigate clears later.
            analysesChooser.FilterControl.SetDataset(GlobalDatabase.AggregateAnalysis);
            analysesChooser.FilterControl.basicLabel.Content = "Analysis:";

            //manage list state
            availableListManager = new ListStateManager("AvailableList", Key, analysesChooser.availableListView);
            // Both managers share one registry key but use different names, so the two lists keep
            // separate column layouts.
            selectedListManager = new ListStateManager("SelectedList", Key, analysesChooser.selectedListView);
            // The context menu is built after the managers exist, because it acts on the layout
            // state they hold.
            availableListManager.CreateContextMenu<SelectAnalysesPage>(this);
            selectedListManager.CreateContextMenu<SelectAnalysesPage>(this);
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
            GlobalDatabase.AggregateAnalysis.SetExceptionsList(selectedAnalyses);

            //load analysis data
            GlobalDatabase.AggregateAnalysis.CollectionChanged += new NotifyCollectionChangedEventHandler(AggregateAnalysis_CollectionChanged);
            // Loaded can fire more than once for the same page, and each time it adds these
            // handlers again; PreNavigate removes them when the page is left.
            selectedAnalyses.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(selectedAnalyses_CollectionChanged);

            //load selected list            
            analysesChooser.availableListView.SelectionChanged += new SelectionChangedEventHandler(availableListView_SelectionChanged);
            //clear filter in filter controls
            analysesChooser.FilterControl.FilterText.Clear();
            // The text boxes are cleared first and the dataset filters after, so the page never
            // shows filter text that is not being applied.
            analysesChooser.FilterControl.advFilterText.Clear();

            //clear the filters
            GlobalDatabase.AggregateAnalysis.ClearFilters();
        }

        /// <summary>
        /// This is raised by the chooser, not by drag and drop, and it only asks the wizard to
        /// refresh its buttons.
        /// </summary>
        private void ItemChooserUpdate(GlobalItemChooser chooser)
        {
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }

        /// <summary>
        /// Force style update if source changed
        /// </summary>
        private void selectedAnalyses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //force update search, as searching uses the background color which changes with this.
            StyleSelector ss = analysesChooser.selectedListView.ItemContainerStyleSelector;
            // Setting the selector to null and then restoring it makes WPF choose the item styles
            // again. Assigning the same selector on its own would not count as a change.
            analysesChooser.selectedListView.ItemContainerStyleSelector = null;
            analysesChooser.selectedListView.ItemContainerStyleSelector = ss;
        }

        /// <summary>
        /// Handler for when the collection of available analyses changes
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">collection changed event arguments</param>
        private void AggregateAnalysis_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //force update search, as searching uses the background color which changes with this.
            StyleSelector ss = analysesChooser.availableListView.ItemContainerStyleSelector;
            // This uses the same null-then-restore step as for the selected list, so search
            // highlighting matches rows that were added or removed.
            analysesChooser.availableListView.ItemContainerStyleSelector = null;
            analysesChooser.availableListView.ItemContainerStyleSelector = ss;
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
                // A removed item may already be gone from Items, in which case IndexOf returns -1
                // and the item is skipped.
                int removedItemIndex = analysesChooser.availableListView.Items.IndexOf(removedItem);
                if (removedItemIndex >= 0)
                {
                    // ContainerFromIndex returns null for rows that are virtualised or not yet
                    // generated, so those rows have no expanders to collapse.
                    ListViewItem removedItemEntry = analysesChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(removedItemIndex) as ListViewItem;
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
            if (analysesChooser.availableListView.SelectedItems.Count == 1)
            {
                // SelectedIndex matches the single selected item only because the count is exactly
                // 1. With several items selected, no row is expanded.
                ListViewItem currItemEntry = analysesChooser.availableListView.ItemContainerGenerator.ContainerFromIndex(analysesChooser.availableListView.SelectedIndex) as ListViewItem;
                if (currItemEntry != null)
                {
                    List<DependencyObject> expanders = FindAllInVisualTree<System.Windows.Controls.Expander>(currItemEntry);
                    foreach (DependencyObject depObj in expanders)
                    {
                        Expander currExpander = depObj as Expander;
                        if (currExpander != null && !currExpander.IsExpanded)
                        {
                            // Rows whose container has not been generated stay collapsed; no
                            // container is forced to be created.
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
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T: DependencyObject
        {
            // The search does not descend into a match, so an Expander nested inside another
            // Expander is not returned.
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
                    // A null child would reach this branch. GetChildrenCount on it is assumed not
                    // to be called in practice, because visual children are not null.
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
            // This is public so it can be wired to the chooser's routed event. It refreshes the
            // buttons and raises PropertyChanged.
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
            // The buttons are refreshed on every notification, even when nothing listens to
            // PropertyChanged.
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
            // The wizard calls this before it moves forward, so the delete only happens when the
            // user confirms. Answering No returns false and the page stays put.
            if (MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO, ResourceMgr.GetString("Caption_DeleteConfirm"), ResourceMgr.GetString("DeleteAnalysisConfirm")) == MessageWindow.MWResult.MW_YES)
            {
                using (CompoundAnalysisDeleter deleter = new CompoundAnalysisDeleter())
                {
                    // MasterRow is cast with "as", so a row whose master is not an AnalysesDataRow
                    // adds null to the list.
                    List<AnalysesDataRow> analyses = new List<AnalysesDataRow>();
                    foreach (AnalysisAggregateDataRow aggRow in selectedAnalyses)
                        analyses.Add(aggRow.MasterRow as AnalysesDataRow);
                    // The summary is copied only on success and before the deleter is disposed,
                    // because the summary page reads it afterwards.
                    result = deleter.DeleteAnalyses(analyses);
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
            get { return summaryPage;  }
            set { summaryPage = value;  }
        }

        /// <summary>
        /// Clear the filters and the exceptions list before leaving the page
        /// </summary>
        public void PreNavigate()
        {
            // The global dataset is shared with other pages, so its filters and exception list are
            // reset here to keep this page's selection from hiding rows elsewhere.
            GlobalDatabase.AggregateAnalysis.ClearFilters();
            // Passing null removes this page's selection as the exclusion list.
            GlobalDatabase.AggregateAnalysis.SetExceptionsList<AnalysisAggregateDataRow>(null);
            GlobalDatabase.AggregateAnalysis.CollectionChanged -= AggregateAnalysis_CollectionChanged;
            selectedAnalyses.CollectionChanged -= selectedAnalyses_CollectionChanged;
            analysesChooser.availableListView.SelectionChanged -= availableListView_SelectionChanged;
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
            // The title and instruction strings are looked up by resource key on each read.
            get { return ResourceMgr.GetString("StringPage71_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage71_Instructions"); }

        }

        public string PageHelpTopic
        {
            // This is the help file name; it is not localised.
            get { return "Deleting_analyses.htm"; }
        }


        public UIElement PageUI
        {
            get
            {
                // The grid is detached from the page's logical tree so that the wizard host can
                // parent it. Without this, inserting it into another container would fail because
                // it already has a logical parent.
                this.RemoveLogicalChild(selectAnalysesPage);
                return selectAnalysesPage; 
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
            // The forward (Delete) button is enabled only when at least one analysis has been
            // picked.
            get { return selectedAnalyses.Count > 0; }
        }

        public IWizardPage ForwardPage()
        {
            // The same summary page instance is returned every time. It already holds the Summary
            // set in CanGoForward.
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
        private void DropUpdate()
        {
            // This is called by DragDropHelper after a drop, so the button state follows the new
            // selection count.
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }

        #region CHOOSER_STATE
        //Manages the GUI state - such as columns seen, order etc. The concrete
        //object is serialised to the registry on closure, and is read in on
        //first creation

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
