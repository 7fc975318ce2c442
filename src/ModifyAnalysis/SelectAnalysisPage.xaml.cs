/*
 * Lets the user pick one or more analyses from GlobalDatabase.AggregateAnalysis as the step of the
 * wizard for deriving or editing an analysis. The constructor binds the list and its filter to
 * that dataset, sets up columns and the context menu through ListStateManager under Key, and
 * allows multi-select only for DERIVE. Each selection change asks the wizard to refresh its
 * buttons and copies the chosen rows into the shared ModifyAnalysisWizardData. ForwardPage then
 * reads that data; for MODIFY it also loads the analysis's method into MethodDetails. Data must be
 * a ModifyAnalysisWizardData, because most members cast it with "as" and use the result directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CMDB.Controls;
using CMDB.Resources;
using CMDB.WizardFramework;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using ResourceClassLibrary;
using WizardData;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Page = System.Windows.Controls.Page;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using WMessageBox = System.Windows.MessageBox;

namespace CMDB.ModifyAnalysis
{
    public partial class SelectAnalysisPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate
    {
        /// <summary>
        /// Storage path handed to ListStateManager for this list's state. Because it is static,
        /// every instance of the page uses the same path.
        /// </summary>
        private static readonly string Key = @"SOFTWARE\Velrevel\CompoundDatabase\SelectAnalysisPage";
        private WizardData.WizardData data;
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        /// <summary>
        /// Created in the constructor after the list type is set; it handles the default columns
        /// and the context menu of AnalysisList.
        /// </summary>
        private ListStateManager listManager;

        #region IWizardPage Interface

        // Wizard Data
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

        // Page Title that appears at the top right of the wizard dialog
        public string PageTitle
        {
            get
            {
                string title = "";
                // DERIVE has its own title. MODIFY and any other type, such as ADD, fall through
                // to the edit title.
                switch ((Data as ModifyAnalysisWizardData).ModificationType)
                {
                    case ModifyAnalysisWizardData.ModifyType.DERIVE:
                        title = ResourceMgr.GetString("DeriveAnalysisSelectAnalysis_WhereWeAre");
                        break;
                    case ModifyAnalysisWizardData.ModifyType.MODIFY:
                    default:
                        title = ResourceMgr.GetString("EditAnalysisSelectAnalysis_WhereWeAre");
                        break;
                }
                return title;
            }
        }

        // Page Instruction that appears below page title
        public string PageInstruction
        {
            get
            {
                string instruction = "";
                switch ((Data as ModifyAnalysisWizardData).ModificationType)
                {
                    case ModifyAnalysisWizardData.ModifyType.DERIVE:
                        instruction = ResourceMgr.GetString("DeriveAnalysisSelectAnalysis_Instructions");
                        break;
                    case ModifyAnalysisWizardData.ModifyType.MODIFY:
                    default:
                        instruction = ResourceMgr.GetString("EditAnalysisSelectAnalysis_Instructions");
                        break;
                }
                return instruction;
            }
        }

        // Help topic filename
        public string PageHelpTopic
        {
            get
            {
                return @"Choosing_an_analysis.htm";
            }
        }

        // WPF wizard page content
        public UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(selectAnalysisPage);
                return selectAnalysisPage;
            }
        }

        //Wizard Back Button
        public bool EnableBackButton
        {
            get
            {
                return true;
            }
        }

        // Forward Button
        public string ForwardButtonText
        {
            get
            {
                return ResourceMgr.GetString("StringCMDBPage_NextText");
            }
        }

        public bool EnableForwardButton
        {
            get
            {
                // SelectedIndex is -1 when nothing is selected, so forward is enabled once at
                // least one analysis is chosen. It also stays enabled with several rows selected
                // in DERIVE.
                return (AnalysisList.SelectedIndex == -1) ? false : true;
            }
        }

        /// <summary>
        /// Relies on SelectionChanged having stored AnalysisID. For MODIFY it looks up the analysis
        /// row by that ID and then the method row by its MethodID. It copies the method fields
        /// below into MethodDetails and opens CreateNewMethodPage on the same Data. Any other mode
        /// continues to SelectExistingMethodPage.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            // When modifying an analysis, load the details of its method
            if ((Data as ModifyAnalysisWizardData).ModificationType == ModifyAnalysisWizardData.ModifyType.MODIFY)
            {
                // get the Sel method name and load the method data for this page
                int id = (Data as ModifyAnalysisWizardData).AnalysisID;
                AnalysesDataRow analysis = GlobalDatabase.Analyses[id];
                MethodsDataRow methodDetails = GlobalDatabase.Methods[analysis.MethodID];
                (Data as ModifyAnalysisWizardData).MethodDetails.MethodID = methodDetails.MethodID;
                (Data as ModifyAnalysisWizardData).MethodDetails.Name = methodDetails.Name;
                (Data as ModifyAnalysisWizardData).MethodDetails.Advice = methodDetails.Advice;
                (Data as ModifyAnalysisWizardData).MethodDetails.AutosamplerType = methodDetails.AutosamplerType;
                (Data as ModifyAnalysisWizardData).MethodDetails.ColumnID = methodDetails.ColumnID;
                (Data as ModifyAnalysisWizardData).MethodDetails.DetectorType1 = methodDetails.DetectorType1;
                (Data as ModifyAnalysisWizardData).MethodDetails.DetectorType2 = methodDetails.DetectorType2;
                (Data as ModifyAnalysisWizardData).MethodDetails.GC = methodDetails.GC;
                (Data as ModifyAnalysisWizardData).MethodDetails.InletType = methodDetails.InletType;
                (Data as ModifyAnalysisWizardData).MethodDetails.StatusMode = methodDetails.StatusMode;
                (Data as ModifyAnalysisWizardData).MethodDetails.Summary = methodDetails.Summary;
                (Data as ModifyAnalysisWizardData).MethodDetails.GUID = methodDetails.GUID;

                return new CreateNewMethodPage(Data);
            }
            else
            {
                return new SelectExistingMethodPage(Data);
            }
        }

        public string CancelButtonText
        {
            get
            {
                return ResourceMgr.GetString("StringCMDBPage_CancelText");
            }
        }

        #endregion

        /// <summary>
        /// Data is assigned before InitializeComponent; the selection-mode choice at the end of the
        /// constructor reads it through the data field.
        /// </summary>
        public SelectAnalysisPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();

            // Type is set on the ListViewResources class itself, so it is shared state. It is set
            // before ListStateManager is created, and again in OnLoaded.
            ListViewResources.Type = ListViewResources.ListType.LT_ANALYSIS; 
            listManager = new ListStateManager("AnalysisList", Key, AnalysisList);

            
            // set the default columns to show
            listManager.SetDefaultColumnVisibility("Summary", false);

            //create context menu
            listManager.CreateContextMenu<SelectAnalysisPage>(this);

            //databind the list to the aggregate analysis - show all
            AnalysisList.DataContext = GlobalDatabase.AggregateAnalysis;

            

            AnalysisFilter.SetDataset(GlobalDatabase.AggregateAnalysis);

            // keep the selections synched with the dataset
            GlobalDatabase.AggregateAnalysis.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AggregateAnalysis_CollectionChanged);
            // This handler only opens and closes row expanders. Button refresh and the wizard data
            // update happen in SelectionChanged.
            AnalysisList.SelectionChanged += new SelectionChangedEventHandler(AnalysisList_SelectionChanged);

            AnalysisFilter.basicLabel.Content = "Analysis:";

            // Without data, the list keeps the selection mode from its markup. For example, DERIVE
            // gives Extended, so Ctrl and Shift clicks pick several analyses, while MODIFY gives
            // Single.
            if (data != null)
            {
                bool multiSelect = (((Data as ModifyAnalysisWizardData).ModificationType == ModifyAnalysisWizardData.ModifyType.DERIVE) ? true : false);
                AnalysisList.SelectionMode =  multiSelect ? System.Windows.Controls.SelectionMode.Extended : System.Windows.Controls.SelectionMode.Single;
            }

        }

        /// <summary>
        /// Clears both filter text boxes so no text from an earlier visit remains. It then resets
        /// the list type and refreshes the default view of ItemsSource so its items are
        /// re-evaluated.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            AnalysisFilter.FilterText.Clear();
            AnalysisFilter.advFilterText.Clear();
            ListViewResources.Type = ListViewResources.ListType.LT_ANALYSIS;
         
            ICollectionView myView = CollectionViewSource.GetDefaultView(AnalysisList.ItemsSource);
            myView.Refresh();
        }


        /// <summary>
        /// Keeps expanders open only while their row is the single selection. Expanders in
        /// deselected rows are collapsed, and when exactly one row is selected, its expanders are
        /// opened.
        /// </summary>
        private void AnalysisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (object item in e.RemovedItems)
            {
                int firstElementIndex = AnalysisList.Items.IndexOf(item);

                // IndexOf gives -1 for an item no longer in the list. ContainerFromIndex gives
                // null for a row whose container has not been generated, as with virtualized rows.
                // Both cases are skipped.
                if (firstElementIndex >= 0)
                {
                    ListViewItem lvi = AnalysisList.ItemContainerGenerator.ContainerFromIndex(firstElementIndex) as ListViewItem;
                    if (lvi!=null)
                    {
                        List<DependencyObject> expanderObjects = FindAllInVisualTree<Expander>(lvi);
                        foreach (var child in expanderObjects)
                        {
                            Expander expander = child as Expander;
                            if (expander != null && expander.IsExpanded)
                            {
                                expander.IsExpanded = false;

                            }
                        }
                    }
                }
            }


            // With two or more rows selected, as in DERIVE, no row is expanded.
            if (AnalysisList.SelectedItems.Count == 1) // if you single item is selected, then do expand the description text box
            {
                // SelectedIndex is the first selected row, which here is the only one.
                ListViewItem lvi = AnalysisList.ItemContainerGenerator.ContainerFromIndex(AnalysisList.SelectedIndex) as ListViewItem;
                if (lvi != null)
                {
                    List<DependencyObject> expanderObject = FindAllInVisualTree<Expander>(lvi);
                    foreach (var child in expanderObject)
                    {
                        Expander expander = child as Expander;
                        if (expander != null && !expander.IsExpanded)
                        {
                            expander.IsExpanded = true;

                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks the visual tree depth first and collects elements of type T. When a child matches,
        /// its own descendants are not searched, so an Expander nested inside another Expander is
        /// not returned. An empty list comes back when nothing matches.
        /// </summary>
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            List<DependencyObject> returnList = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(item, i);
                if (child != null && child is T)
                {
                    returnList.Add(child);
                }
                else
                {
                    List<DependencyObject> recursiveList = FindAllInVisualTree<T>(child);
                    if (recursiveList.Count > 0)
                        returnList.AddRange(recursiveList);
                }
            }

            return returnList;
        }
        /// <summary>
        /// Assigning null and then the same selector again makes WPF run style selection again for
        /// the item containers, so rows take styles that match the changed data.
        /// </summary>
        private void AggregateAnalysis_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // this is bizzare but apparently necessary....
            StyleSelector style = AnalysisList.ItemContainerStyleSelector;
            AnalysisList.ItemContainerStyleSelector = null;
            AnalysisList.ItemContainerStyleSelector = style;
        }

        /// <summary>
        /// Runs on each selection change. It first lets the wizard query its buttons again, such as
        /// EnableForwardButton, and then writes the selection into the wizard data.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            // Nothing is recorded when Data is null. In every mode the four Changed flags are
            // reset at the end, since the newly selected analysis has not been edited yet.
            if (Data != null)
            {
                // DERIVE rebuilds the selection from scratch each time. The ID list is cleared and
                // a new dataset created, then each selected row's ID and its analysis row from
                // GlobalDatabase are added with mode NOTDIRTY.
                if ((Data as ModifyAnalysisWizardData).ModificationType == ModifyAnalysisWizardData.ModifyType.DERIVE)
                {
                    ModifyAnalysisWizardData analysisData = (Data as ModifyAnalysisWizardData);
                    analysisData.SelectedAnalyses.Clear();
                    analysisData.SelectedAnalysesDS = new CompoundDatabaseClassLibrary.AnalysesDataset();
                    foreach (AnalysisAggregateDataRow item in AnalysisList.SelectedItems)
                    {
                        analysisData.SelectedAnalyses.Add(item.AnalysisID);
                        AnalysesDataRow row = GlobalDatabase.Analyses[item.AnalysisID];
                        analysisData.SelectedAnalysesDS.AddRow(row, DataRow.MODE.NOTDIRTY);
                    }
                }
                else
                {
                    // Other modes copy only the single selected row's name, info, summary, ID and
                    // ion export mode. When the selection becomes empty, the earlier values stay
                    // in Data.
                    if (AnalysisList.SelectedItem != null)
                    {
                        (Data as ModifyAnalysisWizardData).AnalysisName = (AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisName;
                        (Data as ModifyAnalysisWizardData).AnalysisInfo = (AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisInfo;
                        (Data as ModifyAnalysisWizardData).AnalysisSummary = (AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisSummary;
                        (Data as ModifyAnalysisWizardData).AnalysisID = (AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisID;
                        (Data as ModifyAnalysisWizardData).AnalysisIonExportMode = (AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisIonExportMode;
                    }
                }
                (Data as ModifyAnalysisWizardData).AnalysisInfoChanged = false;
                (Data as ModifyAnalysisWizardData).AnalysisNameChanged = false;
                (Data as ModifyAnalysisWizardData).AnalysisSummaryChanged = false;
                (Data as ModifyAnalysisWizardData).AnalysisIonExportModeChanged = false;
            }

        }

        #region IWizardPreNavigate Interface Members

        /// <summary>
        /// Runs before the wizard leaves the page and removes the filters from the global aggregate
        /// dataset, so this page's filter does not stay on it.
        /// </summary>
        public void PreNavigate()
        {
            GlobalDatabase.AggregateAnalysis.ClearFilters();
        }

        #endregion
    }
}
