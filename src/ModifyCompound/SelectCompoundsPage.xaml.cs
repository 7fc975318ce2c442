/*
 * Lets the user pick one existing compound from the aggregate compound list and copies the fields
 * of its master row into the wizard's ModifyCompoundWizardData, which ForwardPage then hands to
 * CompoundInformationPage. The constructor binds the list and the filter control to
 * GlobalDatabase.AggregateCompound and gives a ListStateManager this page's registry path and the
 * list. OnLoaded gives the wizard data a fresh CompoundDataRow and, if a row is still selected,
 * reselects it so SelectionChanged fills that new row. SelectionChanged raises
 * UpdateButtonsDelegate, collapses the expanders of deselected rows, expands those of a single
 * selected row, and copies the fields. PreNavigate clears the dataset's filters when the wizard
 * leaves the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using CMDB.WizardFramework;
using CMDB.Controls;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using WizardData;
using ResourceClassLibrary;
using System.Windows.Media;
using System.Collections.Generic;


namespace CMDB.ModifyCompound
{
    /// <summary>
    /// Interaction logic for SelectCompoundsPage.xaml
    /// </summary>
    public partial class SelectCompoundsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate
    {
        /// <summary>
        /// Wizard state given to the constructor; the handlers read it through an as-cast to
        /// ModifyCompoundWizardData, so with any other WizardData type those casts give null.
        /// </summary>
        private WizardData.WizardData data;
        /// <summary>
        /// Registry path that the constructor hands to the ListStateManager together with the
        /// compound list.
        /// </summary>
        private const string PageRegistryKey = @"SOFTWARE\Velrevel\CompoundDatabase\ModifyCompoundsSelectCompoundsPage";
        private CMDB.Controls.ListStateManager listManager;

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("StringPage41_WhereAreWe");
            }
        }
        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("StringPage41_Instructions");
            }
        }

        public string PageHelpTopic
        {
            get
            {
                return "Selecting_compounds.htm";

            }
        }

        /// <summary>
        /// Detaches the content element from this Page's logical tree before returning it, because
        /// a WPF element may have only one logical parent and the caller places it somewhere else.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(selectCompoundsPage);
                return this.selectCompoundsPage;
            }
        }

        public bool EnableBackButton
        {
            get
            {
                return true;
            }

        }

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get
            {
                // Next is enabled only while a row is selected; SelectionChanged raises
                // UpdateButtonsDelegate so that this is read again.
                return CompoundList.SelectedIndex != -1;
            }
        }

        public IWizardPage ForwardPage()
        {
            
            // The next page receives the same Data object, carrying the CompoundDetails filled in
            // by SelectionChanged.
            return new ModifyCompound.CompoundInformationPage(Data);
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        #region IWizardPageMenu Members

        public object MenuItems
        {
            get
            {
                return null;
            }
        }

        #endregion


        public SelectCompoundsPage(WizardData.WizardData wizardData)
        {
            this.Data = wizardData; 
            InitializeComponent();
            // Created after InitializeComponent, because CompoundList exists only once the XAML
            // has been loaded.
            listManager = new Controls.ListStateManager("CompoundsList", PageRegistryKey, CompoundList);

            // Mass, CAS and Formula columns start hidden by default; the context menu built next
            // is given this page.
            listManager.SetDefaultColumnVisibility("Mass", false);
            listManager.SetDefaultColumnVisibility("CAS", false);
            listManager.SetDefaultColumnVisibility("Formula", false);


            listManager.CreateContextMenu<SelectCompoundsPage>(this);

            // Type is static and decides which alternating row styles ListViewItemStyleSelector
            // gets, so rows styled after this use the compound styles until some other code
            // changes it.
            CMDB.Resources.ListViewResources.Type = CMDB.Resources.ListViewResources.ListType.LT_COMPOUND;

            // The list and the filter control get the same aggregate dataset, whose filters
            // PreNavigate clears on leaving.
            CompoundList.DataContext = GlobalDatabase.AggregateCompound;
            CompoundFilter.SetDataset(GlobalDatabase.AggregateCompound);
            CompoundFilter.basicLabel.Content = "Compound:";
        }


        /// <summary>
        /// Each run replaces CompoundDetails with an empty row. Setting SelectedIndex to -1 and
        /// then back to the old index raises SelectionChanged again, which copies the
        /// still-selected compound into the new row. Assigning the same index directly would raise
        /// no change and leave the row empty. CompoundDetailsChanged is reset after that copy.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (Data as ModifyCompoundWizardData).CompoundDetails = new CompoundDataRow();
            if (CompoundList.SelectedIndex >= 0 && CompoundList.SelectedItem != null)
            {
                int index = CompoundList.SelectedIndex;
                CompoundList.SelectedIndex = -1;
                CompoundList.SelectedIndex = index;
                (Data as ModifyCompoundWizardData).CompoundDetailsChanged = false;
            }
            // Both the basic and the advanced filter texts are emptied each time the page loads.
            CompoundFilter.FilterText.Clear();
            CompoundFilter.advFilterText.Clear();
                
        }

        /// <summary>
        /// Order matters: the button refresh comes first, then the expander changes, then the copy
        /// into CompoundDetails, which needs the row created by OnLoaded.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //notify wizard of changes
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            // Rows that lost selection have their expanders collapsed; an item that IndexOf no
            // longer finds in Items gives -1 and is skipped.
            foreach (object item in e.RemovedItems)
            {
                int index = CompoundList.Items.IndexOf(item);
                if (index >= 0)
                {
                    //find the listviewitem to work with
                    //Note that the ListView must be virtualized before this will work
                    ListViewItem container = CompoundList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;

                    // ContainerFromIndex gives null for a row that has no generated container, and
                    // such rows are left alone.
                    if (container != null)
                    {
                        List<DependencyObject> expanders = FindAllInVisualTree<Expander>(container);
                        foreach (DependencyObject obj in expanders)
                        {
                            Expander expander = obj as Expander;
                            if (expander != null && expander.IsExpanded)
                            {
                                expander.IsExpanded = false;
                                
                            }
                        }

                    }
                }
            }

            //Find the expanders and see if any of them are expanded
            if (CompoundList.SelectedItems.Count == 1)
            {
                // This runs only when exactly one item is selected; with several selected, no
                // expanders are opened.
                ListViewItem container = CompoundList.ItemContainerGenerator.ContainerFromIndex(CompoundList.SelectedIndex) as ListViewItem;

                if (container != null)
                {
                    List<DependencyObject> expanders = FindAllInVisualTree<Expander>(container);
                    foreach (DependencyObject obj in expanders)
                    {
                        Expander expander = obj as Expander;
                        if (expander != null && !expander.IsExpanded)
                        {
                            expander.IsExpanded = true;
                        }
                    }
                }
            }

            // Copies seven fields one by one into the CompoundDetails row that OnLoaded created,
            // so later pages work on that row and not on the dataset's row.
            if (CompoundList.SelectedIndex >= 0 && CompoundList.SelectedItem != null)
            {
                // Selected items are CompoundAggregateDataRow objects; the compound's own fields
                // come from their MasterRow.
                CompoundDataRow compoundRow = (CompoundList.SelectedItem as CompoundDatabaseClassLibrary.Datasets.CompoundAggregateDataRow).MasterRow as CompoundDataRow;

                (Data as ModifyCompoundWizardData).CompoundDetails.CAS = compoundRow.CAS;
                (Data as ModifyCompoundWizardData).CompoundDetails.CompoundID = compoundRow.CompoundID;
                (Data as ModifyCompoundWizardData).CompoundDetails.Info = compoundRow.Info;
                (Data as ModifyCompoundWizardData).CompoundDetails.Name = compoundRow.Name;
                (Data as ModifyCompoundWizardData).CompoundDetails.Mass = compoundRow.Mass;
                (Data as ModifyCompoundWizardData).CompoundDetails.Structure = compoundRow.Structure;
                (Data as ModifyCompoundWizardData).CompoundDetails.Formula = compoundRow.Formula;
            }

        }


        //Searches the visual tree for all of the dependency objects of a certain type
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
        {
            // Depth-first walk. A child of type T is collected and its children are not searched;
            // any other child is searched recursively. For container > Border > Expander > Grid >
            // Expander, only the outer Expander is returned.
            List<DependencyObject> dependencies = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(item, i);

                if (child != null && child is T)
                {
                    dependencies.Add(child);
                }
                else
                {
                    List<DependencyObject> result = FindAllInVisualTree<T>(child);
                    if (result.Count > 0)
                    {
                        dependencies.AddRange(result);
                    }
                }
            }
            return dependencies;
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
        }

        #region IWizardPreNavigate Members

        /// <summary>
        /// Clears the filters on the shared aggregate dataset when the wizard navigates away from
        /// this page.
        /// </summary>
        public void PreNavigate()
        {
            GlobalDatabase.AggregateCompound.ClearFilters();
        }

        #endregion
    }
}
