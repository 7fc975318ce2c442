/*
 * Lets the user pick one predefined analysis from the shared GlobalDatabase.AggregateAnalysis list
 * as a wizard step. It blocks moving on when the chosen analysis has more compounds than the
 * current instrument's MaximumAllowedFunctions. The constructor binds the list and filter to that
 * dataset, restores the previously chosen AnalysisID from the wizard data, and then hooks the
 * collection and selection events. On a selection change, the row that lost selection has its
 * expanders collapsed and its style reset. The newly selected row is expanded and, if it is over
 * the limit, given the error style and tooltip. Before the page is left, PreNavigate clears the
 * shared dataset's filters and saves the list state.
 */
using CMDB.Controls;
using CMDB.Resources;
using CMDB.WizardFramework;
using CompoundDatabaseClassLibrary.Datasets;
using MassSpectrometerClassLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CMDB.UsePredefinedAnalysis
{
    /// <summary>
    /// Interaction logic for SelectAnalysisPage.xaml
    /// </summary>
    public partial class SelectAnalysisPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate
    {
        #region IWizardPage Members
        /// <summary>
        /// Storage key handed to ListStateManager along with the list; the state kept under it is
        /// written back by SaveState in PreNavigate.
        /// </summary>
        private const string Key = "SOFTWARE\\Velrevel\\CompoundDatabase\\SelectAnalysisPage";

        private WizardData.WizardData data;
        public WizardData.WizardData Data 
        { 
            get { return data; } 
            set { data = value; } 
        }
        
        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage10_WhereAreWe"); }
        }
      
        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage10_Instructions"); }
        }

        public string PageHelpTopic
        {
            get 
            { 
                return "Setting_up_a_set_of_analytical_methods_for_an_analysis.htm"; 
            }
        }

        public System.Windows.UIElement PageUI
        {
            get 
            {
                // A WPF element can have only one logical parent, so the content is detached from
                // this Page before the wizard host places it in its own tree.
                RemoveLogicalChild(selectAnalysisPage);
                return selectAnalysisPage; 
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText");
            }
        }

        public bool EnableForwardButton
        {
            get 
            {
                // Computed fresh on every read; SelectionChanged raises UpdateButtonsDelegate so
                // the host can read it again.
                return OKToGoForward();
            }
        }

        private bool OKToGoForward()
        {
            // Fails only when a row is selected and its CompoundIDs count is strictly greater than
            // the limit: with a limit of 10, a row of 12 compounds returns false, while a row of
            // 10 goes on to the else branch.
            if (AnalysisList.SelectedIndex >= 0
               && AnalysisList.SelectedItem != null
               //Does the selected analysis exceed the max allowed compounds
               && ((AnalysisList.SelectedItem as AnalysisAggregateDataRow).CompoundIDs.Count) >
                       MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions)
            {
                return false;
            }
            else
            {
                // Otherwise forward is allowed exactly when something is selected, so a
                // SelectedIndex of -1 gives false.
                return !(AnalysisList.SelectedIndex.Equals(-1));
            }
        }

        public IWizardPage ForwardPage()
        {
            // The same wizard data, now holding the selected AnalysisID, is handed to the next
            // page.
            return new ConfigureAnalysisPage(Data);
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        public SelectAnalysisPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
            // Fetched once here; SetItemStateStyle compares a container's current style with this
            // instance to tell whether the row is in the error state.
            errorStateListStyle = (Style)Application.Current.Resources["ErrorAnalysisListViewItemStyleBase"];

            //Switch the list view resources to be analysis representations
            ListViewResources.Type = ListViewResources.ListType.LT_ANALYSIS;
            //Show the analysiss
            AnalysisList.DataContext = GlobalDatabase.AggregateAnalysis;
            //Set the filter
            AnalysisFilter.SetDataset(GlobalDatabase.AggregateAnalysis);
            //Set the list state manager
            listManager = new ListStateManager("AnalysisList",Key,AnalysisList);
            listManager.SetDefaultColumnVisibility("Summary", false);
            listManager.CreateContextMenu<SelectAnalysisPage>(this);
            //Set the filter label
            AnalysisFilter.basicLabel.Content = "Analysis:";
            //Set the selected analysis. Do this before subscribing to the Selection Changed event.
            if (Data != null)
            {
                // Assumes the wizard data is a SelectAnalysisWizardData; SelectionChanged writes
                // the chosen AnalysisID into this same field.
                int selectedAnalysis = (Data as WizardData.SelectAnalysisWizardData).AnalysisID;
                // An ID of 0 or less, such as an unset int's default of 0, leaves the list with no
                // selection, so the forward button starts disabled.
                if (selectedAnalysis > 0)
                {
                    // Rows is keyed by analysis ID, so the stored AnalysisID finds its own row
                    // wherever it is listed.
                    AnalysisList.SelectedItem = GlobalDatabase.AggregateAnalysis.Rows[selectedAnalysis];
                }
            }

            //Subscribe to Collection Changed Handler
            (GlobalDatabase.AggregateAnalysis).CollectionChanged +=
               new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AggregateAnalysis_CollectionChanged);

            //Subscribe to selection changed event
            AnalysisList.SelectionChanged +=new SelectionChangedEventHandler(AnalysisList_SelectionChanged);
        }

        /// <summary>
        /// Empties both the basic and the advanced filter boxes each time the page loads.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            //Clear the filter text data
            AnalysisFilter.FilterText.Clear();
            AnalysisFilter.advFilterText.Clear();
        }

        /// <summary>
        /// Holds only the enum that picks how SetItemStateStyle treats a row.
        /// </summary>
        public class GlobalListViewControl
        {
            public enum ListViewStyleMode
            {
                /// <summary>
                /// Restores the normal alternating row look, but only for a row that is currently
                /// in the error style.
                /// </summary>
                DEFAULT,
                /// <summary>
                /// Marks a row whose analysis has more compounds than the instrument allows.
                /// </summary>
                MAX_COMPOUNDS_EXCEEDED
            };
        }

        /// <summary>
        /// index is used only for its parity when choosing the alternating style; a null container,
        /// or one with no style, is left alone.
        /// </summary>
        private void SetItemStateStyle(int index, ListViewItem lvi, GlobalListViewControl.ListViewStyleMode mode)
        {
            if (lvi == null || lvi.Style == null)
            {
                return;
            }
          
            switch (mode)
            {
                case GlobalListViewControl.ListViewStyleMode.DEFAULT:
                    // Rows that are not in the error state keep whatever style they have, so
                    // DEFAULT never overwrites a normal style.
                    if (lvi.Style.Equals(errorStateListStyle))
                    {
                        // Even indexes get style 1 and odd ones style 2: index 4 gets
                        // AnalysisListViewItemStyle1, index 3 gets AnalysisListViewItemStyle2.
                        if (index % 2 == 0)
                        {                              
                            lvi.Style = (Style)Application.Current.Resources["AnalysisListViewItemStyle1"];
                        }
                        else
                        {                              
                            lvi.Style = (Style)Application.Current.Resources["AnalysisListViewItemStyle2"];
                        }
                        // Replaces the too-many-compounds tooltip set by the other branch.
                        lvi.ToolTip = Application.Current.Resources["CommonToolTip"];
                    }
                    break;
                
                case GlobalListViewControl.ListViewStyleMode.MAX_COMPOUNDS_EXCEEDED:
                    lvi.Style = errorStateListStyle;
                    lvi.ToolTip = Application.Current.Resources["AnalysisHasTooManyCompounds"];
                    break;          
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the list's selection event subscribed in the constructor and changes only
        /// visuals; storing the selection and refreshing the buttons happen in SelectionChanged.
        /// </summary>
        private void AnalysisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (object o in e.RemovedItems)
            {
                // IndexOf returns -1 when the removed item is no longer among the list's items,
                // and such an item is skipped.
                int index = AnalysisList.Items.IndexOf(o);
                if (index >= 0)
                {
                    // ContainerFromIndex returns null for items whose container has not been
                    // generated, such as rows scrolled out of a virtualized list, so lvi may be
                    // null.
                    ListViewItem lvi = (ListViewItem)AnalysisList.ItemContainerGenerator.ContainerFromIndex(index);
                    if (lvi != null)
                    {
                        // Collapses every Expander in the deselected row's visual tree, so only
                        // the current selection shows its details.
                        List<DependencyObject> expanders = FindAllInVisualTree<Expander>(lvi);
                        foreach (DependencyObject expander in expanders)
                        {
                            Expander exp = expander as Expander;
                            if (exp != null && exp.IsExpanded)
                            {
                                exp.IsExpanded = false;
                            }
                        }
                    }

                    // Called even when lvi is null; SetItemStateStyle then returns early.
                    SetItemStateStyle(index, lvi, GlobalListViewControl.ListViewStyleMode.DEFAULT);
                }
            }

            // With zero or several selected items, nothing is expanded or restyled.
            if (AnalysisList.SelectedItems.Count == 1)
            {
                ListViewItem lvi = (ListViewItem)AnalysisList.ItemContainerGenerator.ContainerFromIndex(AnalysisList.SelectedIndex);
                int index = AnalysisList.SelectedIndex;
                if (lvi != null)
                {
                    List<DependencyObject> expanders = FindAllInVisualTree<Expander>(lvi);
                    foreach (DependencyObject expander in expanders)
                    {
                        Expander exp = expander as Expander;
                        if (exp != null && !exp.IsExpanded)
                        {
                            exp.IsExpanded = true;
                        }
                    }

                    // An over-limit selection is flagged at once, using the same limit with which
                    // OKToGoForward disables the forward button.
                    if (!ListViewItemIsOK(lvi, index))
                    {
                        SetItemStateStyle(index, lvi, GlobalListViewControl.ListViewStyleMode.MAX_COMPOUNDS_EXCEEDED);
                    }
                    else
                    {
                        SetItemStateStyle(index, lvi, GlobalListViewControl.ListViewStyleMode.DEFAULT);
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when the container exists and the row at idx has no more compounds
        /// than MaximumAllowedFunctions: with a limit of 10, 10 compounds pass and 11 fail.
        /// </summary>
        private bool ListViewItemIsOK(ListViewItem lvi, int idx)
        {
            if (lvi != null)
            {
                // The data row is read by index from Items rather than from the container.
                AnalysisAggregateDataRow analysisAdr = (AnalysisAggregateDataRow)AnalysisList.Items[idx];
                if (analysisAdr.CompoundIDs.Count <= MSGlobals.CurrentInstrument.Config.MaximumAllowedFunctions)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Depth-first walk of the visual tree under item; a matching child is added and not
        /// searched further, so a T nested inside another T is not returned. A leaf gives an empty
        /// list.
        /// </summary>
        private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item)
            where T : DependencyObject
        {
            List<DependencyObject> retVal = new List<DependencyObject>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(item, i);
                if (child != null
                    && child is T)
                {
                    retVal.Add(child);
                }
                else
                {
                    List<DependencyObject> rv = FindAllInVisualTree<T>(child);
                    if (rv.Count > 0)
                    {
                        retVal.AddRange(rv);
                    }
                }
            }


            return retVal;
        }


        /// <summary>
        /// Setting the selector to null and back makes the list apply the style selector to its
        /// containers again; assigning the same value alone would not register as a change.
        /// </summary>
        private void AggregateAnalysis_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            //Reset the style selector so that the correct items are highlighted
            StyleSelector ss = AnalysisList.ItemContainerStyleSelector;
            AnalysisList.ItemContainerStyleSelector = null;
            AnalysisList.ItemContainerStyleSelector = ss;
        }

        /// <summary>
        /// Created in the constructor; PreNavigate uses it to save the list state.
        /// </summary>
        private ListStateManager listManager;
        /// <summary>
        /// Loaded in the constructor from the application resources.
        /// </summary>
        private Style errorStateListStyle = null;

        /// <summary>
        /// Raises UpdateButtonsDelegate so the wizard can query EnableForwardButton again, then
        /// records the chosen row's AnalysisID in the wizard data, which the constructor reads to
        /// restore the selection.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Revalidate the "Next" button
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
            //Store the selected analysis
            if (AnalysisList.SelectedIndex >= 0 && AnalysisList.SelectedItem != null && (Data != null))
            {
                (Data as WizardData.SelectAnalysisWizardData).AnalysisID = ((AnalysisList.SelectedItem as AnalysisAggregateDataRow).AnalysisID);
            }
        }

        #region IWizardPreNavigate Members

        void IWizardPreNavigate.PreNavigate()
        {
            //Clear the filter before leaving the page b/c this is being shared and we don't want weird collisions
           (GlobalDatabase.AggregateAnalysis).ClearFilters();
            // Saves the list state under Key before the page is left.
            listManager.SaveState();
        }

        #endregion
    }
}
