using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using WizardData;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using CMDB.WizardFramework;
using CMDB.Controls;

namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// Interaction logic for SelectMethodPage.xaml
    /// </summary>
    public partial class SelectMethodPage : Page, IWizardPage, INotifyPropertyChanged, IWizardPageUpdateButtons, IWizardPreNavigate
    {
        private const string Key = "SOFTWARE\\Velrevel\\CompoundDatabase\\SelectMethodPage";

        private void NotifyPropertyChanged(String info)
        {
            // Notify that the button state needs updating
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;

        #region IWizardPage Members
        private WizardData.WizardData data;
        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage32_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage32_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Choosing_a_method.htm"; }
        }

        public UIElement PageUI
        {
            get
            {
                // The grid is detached from this Page before being returned, so the wizard host
                // can use it as its own child; an element can have only one logical parent.
                this.RemoveLogicalChild(selectMethodPage);
                return selectMethodPage; 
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
            // Next is enabled only while a method is selected, which is what lets SelectionChanged
            // fill MethodDetails before ForwardPage runs.
            get { return MethodList.SelectedIndex != -1; }
        }

        public CMDB.WizardFramework.IWizardPage ForwardPage()
        {
            return new CreateNewMethodPage (Data);
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        // Declare the event
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;
        #endregion

        private bool initialised = false;
        private ListStateManager listManager;

        public SelectMethodPage(WizardData.WizardData wizardData)
        {
            // Store the data that the user is modifying
            Data = wizardData;

            // Build the UI
            InitializeComponent();

            // Setup the new list manager
            CMDB.Resources.ListViewResources.Type = CMDB.Resources.ListViewResources.ListType.LT_METHOD;
            // The state manager stores list state under Key.
            listManager = new ListStateManager("MethodList", Key, MethodList);
            listManager.CreateContextMenu<SelectMethodPage>(this);

            // Bind the list to the aggregate methods
            MethodList.DataContext = GlobalDatabase.AggregateMethod;
            
            // This handler is added in addition to the SelectionChanged set in XAML; the XAML one
            // updates buttons and data, this one only opens or closes the expanders.
            MethodList.SelectionChanged += MethodList_SelectionChanged;

            // Setup list
            MethodList.IsEnabled = true;

            // Set up the filter
            MethodFilter.SetDataset(GlobalDatabase.AggregateMethod);
            MethodFilter.basicLabel.Content = "Method:";

            if (Data != null)
            {
                // Get the list of selected analyses only if they've been selected. The selected analyses will make it much faster to create the method summary
                ((ModifyAnalysisWizardData)Data).MethodDetails = new MethodsDataRow();
                // With no selected analyses SelectedAnalysesDS is not filled here, while the
                // sample-set branch of OnLoaded reads it.
                if (((ModifyAnalysisWizardData)Data).SelectedAnalyses.Count > 0)
                {
                    ((ModifyAnalysisWizardData)Data).SelectedAnalysesDS = new AnalysesDataset(((ModifyAnalysisWizardData)Data).SelectedAnalyses);
                    ((ModifyAnalysisWizardData)Data).SelectedAnalysesDS.FillFromDB(GlobalDatabase.DB);
                }
            }
        }

        private void MethodList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Make any removed items hide the summary and processing details
            foreach (var o in e.RemovedItems)
            {
                // Items removed by filtering are no longer in Items, so IndexOf gives -1 and their
                // expanders are left as they are.
                int index = MethodList.Items.IndexOf(o);
                if (index >= 0)
                {
                    // A container can be null when virtualisation has not generated the row, in
                    // which case no expander is changed.
                    ListViewItem lvi = MethodList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                    if (lvi != null)
                    {
                        List<DependencyObject> l = FindAllInVisualTree<Expander>(lvi);
                        foreach (DependencyObject d in l)
                        {
                            Expander e2 = d as Expander;
                            if (e2 != null)
                            {
                                if (e2.IsExpanded == true)
                                {
                                    e2.IsExpanded = false;
                                }
                            }
                        }
                    }
                }
            }

            // Make any selected items show the summary and processing details
            if (MethodList.SelectedItems.Count == 1)
            {
                // Only a single selection expands; with several items selected none are opened.
                ListViewItem lvi = MethodList.ItemContainerGenerator.ContainerFromIndex(MethodList.SelectedIndex) as ListViewItem;
                if (lvi != null)
                {
                    List<DependencyObject> l = FindAllInVisualTree<Expander>(lvi);
                    foreach (DependencyObject d in l)
                    {
                        Expander e2 = d as Expander;
                        if (e2 != null)
                        {
                            if (e2.IsExpanded == false)
                            {
                                e2.IsExpanded = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The search stops at the first match on each branch, so an Expander nested inside another
        /// Expander is not returned.
        /// </summary>
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            List<DependencyObject> l = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject vit = VisualTreeHelper.GetChild(item, i);
                if ((vit != null) && (vit is T))
                {
                    l.Add(vit);
                }
                else
                {
                    List<DependencyObject> l2 = FindAllInVisualTree<T>(vit);
                    if (l2.Count > 0)
                    {
                        l.AddRange(l2);
                    }
                }
            }
            return l;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ModifyAnalysisWizardData data = Data as ModifyAnalysisWizardData;
            //1154 and 1167: when "Create new method" page is opened from this page, when user clicks on Back button, 
            //the method name is not displayed correctly, and in combination with the 1154 issue, when user clicks Next, 
            //it fails on the uniqueness check for method. 
            //Therefore, we are only setting the initial selected value
            //when it is called first time. 

            bool autoSelect = false;
            Int32 methodID = 0;

            //Get the analysis for batch if it is for analysis. 
            if (data.AnalysisID > 0)
            {
                AnalysesDataRow b = GlobalDatabase.Analyses[data.AnalysisID];
                if (b != null)
                {
                    methodID = b.MethodID;
                }
            }

            //Auto selction should happen only when single analysis is modified 
            //in case of sample set we don't know which one to autoselect
            if (data.ModificationType == ModifyAnalysisWizardData.ModifyType.sampleSet)
            {
                // For a sample set, autoSelect ends true only when every selected analysis has the
                // same MethodID. One differing value clears it and stops the loop, and an empty
                // set leaves it false.
                foreach (AnalysesDataRow analysis in data.SelectedAnalysesDS.Dic.Values)
                {
                    // A MethodID of 0 is treated as "not yet taken", so an analysis whose MethodID
                    // is 0 lets the next one set the value instead.
                    if (methodID == 0)
                    {
                        //take the first one
                        methodID = analysis.MethodID;
                        autoSelect = true;
                    }
                    else
                    {
                        //check if all values are same, only then used methodID
                        if (methodID != analysis.MethodID)
                        {
                            autoSelect = false;
                            break;
                        }
                    }
                }
            }

            // Preselection runs only on the first load; on a return via Back the user's own choice
            // stays and is not overwritten by the analysis's method.
            if (!initialised)
            {
                // For a single analysis the method of that analysis is used without the agreement
                // check; methodID stays 0 when AnalysisID is not positive or the row is missing,
                // and then the lookup gives no row and nothing is selected.
                if (autoSelect || data.ModificationType == ModifyAnalysisWizardData.ModifyType.singleAnalysis)
                {
                    // The aggregate rows are indexed here by methodID, so this relies on that
                    // indexer taking a method ID.
                    MethodAggregateDataRow v = GlobalDatabase.AggregateMethod.Rows[methodID] as MethodAggregateDataRow;
                    if (v != null)
                    {
                        MethodList.SelectedItem = v;
                    }
                }
            }

            // Notify that the button state needs updating
            // Previous PageUI was setting focus do it here now
            int selectedIndex = MethodList.SelectedIndex;
            // Toggling the selection to -1 and back raises SelectionChanged twice, so buttons are
            // refreshed and the chosen method's details are copied into MethodDetails even when
            // the selection was restored rather than newly made.
            MethodList.SelectedIndex = -1;
            MethodList.SelectedIndex = selectedIndex;
            MethodFilter.FilterText.Clear();
            MethodFilter.advFilterText.Clear();

            //Set these flags back to false.
            data.MethodDetailsChanged = false;
            data.NewColumn = false;

            initialised = true;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Notify that the button state needs updating
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            if (MethodList.SelectedIndex >= 0 && MethodList.SelectedItem != null)
            {
                // The selected item is expected to be a MethodAggregateDataRow whose MasterRow is
                // a MethodsDataRow; any other item makes this throw.
                MethodsDataRow newRow = (MethodList.SelectedItem as MethodAggregateDataRow).MasterRow as MethodsDataRow;

                //Copy row selected to createMethodWizardData.MethodDetails
                ((ModifyAnalysisWizardData)Data).MethodDetails.MethodID = newRow.MethodID;
                ((ModifyAnalysisWizardData)Data).MethodDetails.Name = newRow.Name;
                ((ModifyAnalysisWizardData)Data).MethodDetails.Advice = newRow.Advice;
                ((ModifyAnalysisWizardData)Data).MethodDetails.AutosamplerType = newRow.AutosamplerType;
                ((ModifyAnalysisWizardData)Data).MethodDetails.ColumnID = newRow.ColumnID;
                ((ModifyAnalysisWizardData)Data).MethodDetails.DetectorType1 = newRow.DetectorType1;
                ((ModifyAnalysisWizardData)Data).MethodDetails.DetectorType2 = newRow.DetectorType2;
                ((ModifyAnalysisWizardData)Data).MethodDetails.GC = newRow.GC;
                ((ModifyAnalysisWizardData)Data).MethodDetails.InletType = newRow.InletType;
                ((ModifyAnalysisWizardData)Data).MethodDetails.StatusMode = newRow.StatusMode;
                ((ModifyAnalysisWizardData)Data).MethodDetails.Summary = newRow.Summary;
                ((ModifyAnalysisWizardData)Data).MethodDetails.GUID = newRow.GUID;
            }
        }

        public void PreNavigate()
        {
            //When Select method page gets displayed, it tries to retain previous filter. 
            //262632: When search is happening over two different tables with actual "ID" being stored 
            //for Record A in Table A and only duplicate matching record with same ID being stored for Record A in another table, 
            //first ListView Item (Record A with actual ID) will  be erased silently and only second ListView Item (Record A with duplicate ID) will  be displayed on next screen. 
            //Since, this is happening only on Select method page, we clear the filter and hence retaining of previous filter is not happening. 
            GlobalDatabase.AggregateMethod.ClearFilters();
        }
    }
}
