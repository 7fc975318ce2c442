/*
 * Shows the retention time updates from the wizard's shared CompoundRTs list in a list view and
 * applies them when Update is pressed. The rows are sorted by largest absolute DeltaT. Rows whose
 * absolute DeltaT exceeds the wizard's RTThreshold are drawn in red with an error tooltip. The
 * constructor sorts CompoundRTs in place, copies the entries into an observable collection bound
 * to the list, and restores the matching-chromatography menu check from the wizard data. Threshold
 * colouring is reapplied on load, after each layout pass and after the threshold dialog changes
 * the value. CanGoForward runs RTUpdater.DoRTUpdates and blocks navigation with an error message
 * if it reports failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CompoundDatabaseClassLibrary.Datasets;
using CMDB.WizardFramework;
using CMDB.Controls;
using CMDB.Resources;
using WizardData;
using System.Collections.ObjectModel;
using CMDB.Properties;
using System.ComponentModel;

using MessageWindow = CMDB.MessageWindow;

namespace CMDB.UpdateRT
{
    /// <summary>
    /// Interaction logic for RTUpdateDetailsPage.xaml
    /// </summary>
    public partial class RTUpdateDetailsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate, INotifyPropertyChanged, IWizardPageMenu, IWizardPageGoForwardProcess, IWizardPageShortcutKeys
    {
        private const string PageRegistryKey = @"SOFTWARE\Velrevel\CompoundDatabase\RTUpdateDetailsPage";

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler NotifyPropertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { lock (this) { NotifyPropertyChangedHandler += value; } }
            remove { lock (this) { NotifyPropertyChangedHandler -= value; } }
        }
        /// <summary>
        /// Refreshes the wizard's buttons before raising PropertyChanged, so the button states are
        /// current when listeners react.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            // Notify the wizard that page-specific settings have changed
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);

            // Notify the interested rules that textbox values have changed
            if (NotifyPropertyChangedHandler != null)
                NotifyPropertyChangedHandler(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region IWizardPage Members

        private WizardData.WizardData data;

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("RTUpdateDetails_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("RTUpdateDetails_Instructions"); }
        }

        public string PageHelpTopic
        {
            // The help file to be displayed when the help button is clicked on this page
            //  the string should be a file relative to the Help directory
            get { return "Updating_retention_times_using_a_manual_edit.htm"; }
        }

        /// <summary>
        /// Used to provide the "content" of the page - Just the UI which is
        ///  supplied for display by the Wizard
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                // Detaches the grid from this page's logical tree so the wizard can host it under
                // its own parent, since a WPF element can have only one logical parent.
                RemoveLogicalChild(RTUpdateDetailsGrid);
                return RTUpdateDetailsGrid;
            }
        }
        public bool EnableBackButton
        { get { return true; } }
        public string ForwardButtonText
        {
            get { return "Update"; }
        }

        /// <summary>
        /// Always enabled; a failed update is handled in CanGoForward instead.
        /// </summary>
        public bool EnableForwardButton
        { get { return true; } }

        public IWizardPage ForwardPage()
        {
            return new UpdateRTSummaryPage(this.Data);
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        #endregion

        /// <summary>
        /// Provide the MenuItems resource for display by the wizard
        /// </summary>
        object IWizardPageMenu.MenuItems
        {
            get { return Resources["MenuItems"]; }
        }

        #region Threshold Command stuff

        /// <summary>
        /// The Ctrl+T gesture belongs to the command itself, so it works wherever a CommandBinding
        /// for ThresholdCommand can be reached.
        /// </summary>
        private static readonly RoutedUICommand thresholdCommand = new RoutedUICommand("Threshold", "Threshold", typeof(RTUpdateDetailsPage), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.T, ModifierKeys.Control) }));
        private static readonly RoutedUICommand updateOptionCommand = new RoutedUICommand("UpdateOption", "UpdateOption", typeof(RTUpdateDetailsPage));

        public  static RoutedUICommand ThresholdCommand { get { return RTUpdateDetailsPage.thresholdCommand; } }
        public  static RoutedUICommand UpdateOptionCommand { get { return RTUpdateDetailsPage.updateOptionCommand; } }


        /// <summary>
        /// Builds a new collection on every read. Only ThresholdCommand is bound here, so Ctrl+T is
        /// the only shortcut this page supplies.
        /// </summary>
        public CommandBindingCollection KeyBindings
        {
            get
            {

                CommandBindingCollection commandBindings = new CommandBindingCollection();

                commandBindings.Add(new CommandBinding(ThresholdCommand, MenuCommandExecuted, MenuCommandCanExecute));

                return commandBindings;
            }
        }


        public void MenuCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
                e.CanExecute = true;
        }

        public void MenuCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The command's Text picks the branch in SetMenuState. The texts "Threshold" and
            // "UpdateOption" must match the literals compared there, or the command silently does
            // nothing.
            this.SetMenuState(false, ((RoutedUICommand)e.Command).Text);
        }

        /// <summary>
        /// With initialiseFromDataObject true, only the checkbox is synced from
        /// MatchingChromatography and command is ignored. Otherwise command text is matched, and
        /// unknown text has no effect.
        /// </summary>
        private void SetMenuState(bool initialiseFromDataObject, string command)
        {

            // When the menu values are being restored, only the matching chromatography option is
            // set from the wizard data
            if (initialiseFromDataObject)
            {
                updateOption.IsChecked = ((WizardData.UpdateRTWizard)Data).MatchingChromatography;
                return;
            }

            if (command == @"Threshold")
            {
                // The dialog is seeded with the current threshold. Only a TDR_OK result stores
                // ThresholdVal and recolours the rows; any other result leaves the threshold
                // unchanged.
                ThresholdDialog thresholdDlg = new ThresholdDialog(((WizardData.UpdateRTWizard)Data).RTThreshold);
                thresholdDlg.Owner = (Window)GlobalObjects.ParentForm;
                thresholdDlg.ShowDialog();
                if (thresholdDlg.Result == ThresholdDialog.ThresholdDialogResult.TDR_OK)
                {
                    ((WizardData.UpdateRTWizard)Data).RTThreshold = thresholdDlg.ThresholdVal;
                    SetListThresholdStates();
                }
            }
            else if (command == @"UpdateOption")
            {
                ((WizardData.UpdateRTWizard)Data).MatchingChromatography = updateOption.IsChecked;
            }

        }
        #endregion

		#region Constructors

		// Constructor
		public RTUpdateDetailsPage(WizardData.WizardData wizardData)
		{
            this.Data = wizardData;

            CMDB.Resources.ListViewResources.Type = CMDB.Resources.ListViewResources.ListType.LT_RETENTION_TIMES;

            InitializeComponent();

            errorStateListStyle = (Style)Application.Current.Resources["ErrorCompoundListViewItemStyleBase"];

            // Adjust the path of the CommandTarget since this isn't an "official" menu
            foreach (Control c in (Control[])this.Resources["MenuItems"])
            {
                // Command targets are set on top-level menu items and one level of sub-items only;
                // deeper nested items keep their default target.
                if (c is MenuItem)
                {
                    ((MenuItem)c).CommandTarget = this;
                    foreach (Control cs in ((MenuItem)c).Items)
                    {
                        if (cs is MenuItem)
                        {
                            ((MenuItem)cs).CommandTarget = this;
                        }
                    }
                }
            }

            // Sort the list of updaes by DeltaT - both to display it in the proper order
            //  and so that we start clearing up problems at the top of the list
            ((WizardData.UpdateRTWizard)Data).CompoundRTs.Sort(new DeltaTComparer());

            // We set up a separate, temporary collection, because we want
            // to modify the bound collection still. This is because we want
            // to report the changes back to the underlying collection, but
            // that cannot be done if the bound collection is already change.
            // Whew!
            foreach (WizardData.UpdateRTWizard.CompoundRTContext compound in ((WizardData.UpdateRTWizard)Data).CompoundRTs)
            {
                // The list shows this copy, but it holds the same objects as CompoundRTs, so
                // SetListThresholdStates can find each row by the item from CompoundRTs. Later
                // additions to or removals from CompoundRTs do not reach the list.
                rtUpdates.Add(compound);
            }

            listManager = new ListStateManager(@"RTUpdateDetails", PageRegistryKey, compoundsList);

            compoundsList.DataContext = rtUpdates;
            // LayoutUpdated fires after every layout pass, which keeps colours in place whenever
            // row containers are regenerated. The handler therefore runs often and must stay
            // cheap.
            compoundsList.LayoutUpdated += new EventHandler(this.compoundsList_LayoutUpdated);

            // Syncs the update-option checkbox from the wizard data.
            SetMenuState(true, null);

		}

        void compoundsList_LayoutUpdated(object sender, EventArgs e)
        {
            SetListThresholdStates();
        }

        private void SetListThresholdStates()
        {
            // Clears any selection so the red and black foregrounds are not masked by selection
            // highlighting.
            compoundsList.SelectedItems.Clear();
            foreach (WizardData.UpdateRTWizard.CompoundRTContext crtx in ((WizardData.UpdateRTWizard)Data).CompoundRTs)
            {
                try
                {
                    // DeltaT is stored as text. A value that does not parse throws
                    // FormatException, and that compound is skipped with its colour unchanged.
                    // Example: with threshold 0.5, DeltaT "-0.6" gives 0.6 > 0.5 and turns red,
                    // while "0.5" is not greater and stays black.
                    float deltaT = Single.Parse(crtx.DeltaT);
                    bool overThreshold = (Math.Abs(deltaT) > ((WizardData.UpdateRTWizard)Data).RTThreshold);

                    // IndexOf returns -1 for items not in the list. ContainerFromIndex returns
                    // null for rows whose container has not been generated yet; those rows are
                    // coloured on a later layout pass.
                    int lei = compoundsList.Items.IndexOf(crtx);
                    if (lei >= 0)
                    {
                        ListViewItem lvi = compoundsList.ItemContainerGenerator.ContainerFromIndex(lei) as ListViewItem;
                        if (lvi != null)
                        {
                            lvi.Foreground = overThreshold ? Brushes.Red : Brushes.Black;
                            lvi.ToolTip = overThreshold ? Application.Current.Resources["RetentionTimeErrorToolTip"] : null;
                        }
                    }
                }
                catch (FormatException)
                {
                }
            }
        }


        #endregion

        #region Event Handlers and Methods

        protected void OnLoaded(System.Object sender, RoutedEventArgs args)
        {
            SetListThresholdStates();
        }
        #endregion

        #region IWizardPageUpdateButtons Members

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        #region IWizardPreNavigate Members

        /// <summary>
        /// Clears the filters on the aggregate compound dataset before the wizard navigates away
        /// from this page.
        /// </summary>
        public void PreNavigate()
        {
            ((AggregateDataset)GlobalDatabase.AggregateCompounds).ClearFilters();
        }

        #endregion

        #region IWizardPageGoForwardProcess Members

        public bool CanGoForward()
        {
			// Commits the updates held in the wizard data. A false result shows an error and keeps
			// the user on this page.
			bool retVal = RTUpdater.DoRTUpdates((WizardData.UpdateRTWizard)data);
            
            if (retVal == false)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Error",
                    "There was a problem performing the retention time updates");
            }

            return retVal;
        }

        #endregion

        #region Local Methods

        /// <summary>
        /// Asks the wizard to re-query its button states.
        /// </summary>
        private void DropUpdate()
        {
            // Notify the wizard that page-specific settings have changed
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }
        #endregion

        #region Local Data
        private Style errorStateListStyle;
        private ListStateManager listManager;
        /// <summary>
        /// Bound to compoundsList in the constructor and filled with the already-sorted entries.
        /// </summary>
        ObservableCollection<WizardData.UpdateRTWizard.CompoundRTContext> rtUpdates = new ObservableCollection<WizardData.UpdateRTWizard.CompoundRTContext>();
        #endregion

        #region Comparers

        // Orders the updates by the size of DeltaT, largest first
        private class DeltaTComparer : System.Collections.Generic.IComparer<WizardData.UpdateRTWizard.CompoundRTContext>
        {
            /// <summary>
            /// Sorts by descending absolute DeltaT. Example: DeltaT "-2.0" against "1.5" compares
            /// 2.0 with 1.5 and returns -1, so -2.0 comes first. Entries with null or empty NewRT
            /// count as 0 whatever their DeltaT. A null context, or a DeltaT that does not parse,
            /// makes the pair compare equal.
            /// </summary>
            public int Compare(WizardData.UpdateRTWizard.CompoundRTContext actx, WizardData.UpdateRTWizard.CompoundRTContext bctx)
            {
                if (actx != null && bctx != null)
                {
                    try
                    {
                        float aVal = 0.0f;
                        float bVal = 0.0f;

                        if (actx.NewRT != null && actx.NewRT.Length > 0)
                            aVal = Math.Abs(Single.Parse(actx.DeltaT));
                        if (bctx.NewRT != null && bctx.NewRT.Length > 0)
                            bVal = Math.Abs(Single.Parse(bctx.DeltaT));

                        if (aVal > bVal)
                            return -1;
                        else if (aVal < bVal)
                            return 1;
                    }
                    catch (FormatException)
                    {
                    }
                }

                // Equal magnitudes, null contexts and parse failures all end here as a tie.
                return 0;
            }
        }
        #endregion
    }
}
