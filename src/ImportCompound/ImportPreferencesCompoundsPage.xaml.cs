/*
 * Lets the user choose how an import treats new and existing compounds. The choices are read from
 * the wizard's preferences manager into selectable controls on load. They are written back after
 * every click and again before the next page is chosen. When no ion details page follows,
 * CanGoForward copies those preferences into the shared ImportPreferencesManager instance and
 * starts the import processor. ForwardPage then reads the processor's success flag, so in that
 * case it relies on CanGoForward having run first. A successful import leads to the summary page,
 * and a failed one leads to a report page that receives the processor.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;

using WizardData;
using CMDB.Controls;
using CMDB.WizardFramework;
using ImporterClassLibrary.Preferences;
using ResourceClassLibrary;

namespace CMDB.ImportCompound
{
    /// <summary>
    /// Wizard page for importing compounds.  This is where the user specifies
    /// how new and existing compounds are handled by the import.
    /// </summary>
    public partial class ImportPreferencesCompounds : Page,
        IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess
    {
        #region Member Variable(s)
        /// <summary>
        /// Created the first time CanGoForward starts an import and reused on later calls. It is
        /// disposed in ForwardPage only after a successful import.
        /// </summary>
        ImportWizardProcessor importWizProc = null;
        private WizardData.WizardData data;
        #endregion

        #region IWizardPageGoForwardProcess Members
        public bool CanGoForward()
        {
            // When the ion details page comes next, no import starts here; that is left to the
            // later page.
            if (ShowIonDetailsPage == false)
            {
                // initiate import process here so main wizard progress bar can cycle
                ImportPreferencesManager.Instance.CopyFrom(ImportPrefsMgr);

                if (importWizProc == null)
                {
                    importWizProc = new ImportWizardProcessor(this.data);
                }
                importWizProc.StartProcess();
            }
            // This never blocks navigation; it returns true whether or not an import was started.
            return true; // proceed
        }

        #endregion
        public ImportPreferencesCompounds(WizardData.WizardData wizardData, bool showIonDetailsPage)
        {
            this.Data = wizardData;
            InitializeComponent();
            // The flag is stored in the wizard data rather than on the page, so ForwardButtonText
            // and ForwardPage read the same value.
            ShowIonDetailsPage = showIonDetailsPage;
        }


        #region Layout properties

        public WizardData.WizardData Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage76_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage76_Instructions");  }
        }

        public string PageHelpTopic
        {
            get { return "Choosing_compound_import_options.htm"; }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get 
            { 
                // The button reads "Import" when leaving this page runs the import, and "Next"
                // when the ion details page follows.
                if ( ShowIonDetailsPage == false)
                {
                    return ResourceMgr.GetString("StringCMDBPage_ImportText"); 
                }
                else
                {
                    return ResourceMgr.GetString("StringCMDBPage_NextText"); 
                }
            }
        }

        public bool EnableForwardButton
        {
            get { return true; }
        }

        public IWizardPage ForwardPage()
        {
            // Selections are saved before branching, so the ion details page and the result pages
            // see the final choices.
            this.SaveImportSelections();

            // if next page is Ion preferences page, return that page, else return the import result page
            if (ShowIonDetailsPage)
            {
                return new ImportPreferencesIonDetailsPage(this.Data);
            }

            // After success the processor is disposed and the summary page is built from the
            // wizard data alone. After failure it is passed to the report page without being
            // disposed.
            if (importWizProc.ImportSuccessful)
            {
                importWizProc.Dispose();
            }
            if (false == importWizProc.ImportSuccessful)
            {
                IWizardPage importReportPage = new ImportReportPage(this.Data, importWizProc);
                return importReportPage;
            }
            else
            {
                return new ImportSummaryPage(this.Data);
            }
        }


        public string CancelButtonText
        {
            get 
            { 
                return ResourceMgr.GetString("StringCMDBPage_CancelText"); 
            }
        }

        public UIElement PageUI    // the UI must be stored and returned
        {
            get
            {
                // remove itself from control tree to avoid InvalidOperationException caused by adding itself to multiple pages
                RemoveLogicalChild(this.importPreferencesCompoundsPage);
                return this.importPreferencesCompoundsPage;
            }
        }
        #endregion


        #region Data properties

        /// <summary>
        /// Reads and writes the flag on the wizard data, which must be an ImportWizardData.
        /// </summary>
        public bool ShowIonDetailsPage
        {
            get { return (Data as ImportWizardData).ShowIonDetailsPage; }
            set { (Data as ImportWizardData).ShowIonDetailsPage = value; }
        }

        /// <summary>
        /// Per-wizard preferences. CanGoForward copies these into the shared manager instance
        /// before importing.
        /// </summary>
        public ImportPreferencesManager ImportPrefsMgr
        {
            get { return (Data as ImportWizardData).ImportPrefsMgr; }
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each call raises the button refresh first and then the property change event.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (this.UpdateButtonsDelegate != null)
            {
                this.UpdateButtonsDelegate((IWizardPage)this);
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Custom Page Code
        protected void OnLoaded(Object sender, RoutedEventArgs args)
        {
            LoadImportSelections();

            // Always hide the new compounds import option
            this.addNewCompound.Visibility = Visibility.Hidden;
            this.ignoreNewCompound.Visibility = Visibility.Hidden;
        }



        /// <summary>
        /// Each enum value selects exactly one matching control and clears its siblings. A value
        /// that no case handles leaves the controls as the markup set them.
        /// </summary>
        private void LoadImportSelections()
        {

            // New Compounds...
            switch (ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode)
            {
                case ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_IGNORE:
                    this.addNewCompound.IsSelected = false;
                    this.ignoreNewCompound.IsSelected = true;
                    break;

                case ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD:
                    this.addNewCompound.IsSelected = true;
                    this.ignoreNewCompound.IsSelected = false;
                    break;
            };


            // Existing compounds
            switch (ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode)
            {

                case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_IGNORE:
                    this.ignoreExistingCompound.IsSelected = true;
                    this.overwriteExistingCompound.IsSelected = false;
                    this.updateExistingCompound.IsSelected = false;
                    break;

                case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_OVERWRITE:
                    this.ignoreExistingCompound.IsSelected = false;
                    this.overwriteExistingCompound.IsSelected = true;
                    this.updateExistingCompound.IsSelected = false;
                    break;

                case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_UPDATE:
                    this.ignoreExistingCompound.IsSelected = false;
                    this.overwriteExistingCompound.IsSelected = false;
                    this.updateExistingCompound.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// The first selected control in each group wins, in the order the if-chain checks them.
        /// For example, if both ignore and update are selected for existing compounds, IGNORE is
        /// saved. If none is selected, the stored mode is left unchanged.
        /// </summary>
        private void SaveImportSelections()
        {
            // New Compounds...
            if (ignoreNewCompound.IsSelected)
            {
                ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_IGNORE;
            }
            else if (addNewCompound.IsSelected)
            {
                ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;
            }


            // Just Save import mode
            // Existing compounds
            if (ignoreExistingCompound.IsSelected)
            {
                ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_IGNORE;
            }
            else if (overwriteExistingCompound.IsSelected)
            {
                ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode 
                    = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_OVERWRITE;
            }
            else if (updateExistingCompound.IsSelected)
            {
                ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_UPDATE;
            }

        }
        #endregion

        private void ClickAddNewCompound(Object sender, RoutedEventArgs args)
        {
            // The sibling controls are cleared only if this control already reports itself
            // selected when the click arrives. It is then forced selected and the choices are
            // saved at once.
            if (this.addNewCompound.IsSelected)
            {
                this.ignoreNewCompound.IsSelected = false;
            }
            this.addNewCompound.IsSelected = true;
            SaveImportSelections();
        }

        private void ClickIgnoreNewCompound(Object sender, RoutedEventArgs args)
        {
            if (this.ignoreNewCompound.IsSelected)
            {
                this.addNewCompound.IsSelected = false;
            }
            this.ignoreNewCompound.IsSelected = true;
            SaveImportSelections();
        }

        private void ClickIgnoreExistingCompound(Object sender, RoutedEventArgs args)
        {
            // Same pattern as the other handlers. Overwrite and update are cleared when ignore is
            // already selected, and ignore is then forced selected before saving.
            if (this.ignoreExistingCompound.IsSelected)
            {
                this.overwriteExistingCompound.IsSelected = false;
                this.updateExistingCompound.IsSelected = false;
            }
            this.ignoreExistingCompound.IsSelected = true;
            SaveImportSelections();
        }

        private void ClickOverwriteExistingCompound(Object sender, RoutedEventArgs args)
        {
            // Ignore and update are cleared if overwrite already reports selected. Overwrite is
            // then forced on and saved, so it takes effect only if ignore is no longer selected.
            if (this.overwriteExistingCompound.IsSelected)
            {
                this.ignoreExistingCompound.IsSelected = false;
                this.updateExistingCompound.IsSelected = false;
            }
            this.overwriteExistingCompound.IsSelected = true;
            SaveImportSelections();
        }

        private void ClickUpdateExistingCompound(Object sender, RoutedEventArgs args)
        {
            // Update comes last in the save order, so it is stored only when neither ignore nor
            // overwrite stays selected after this handler runs.
            if (this.updateExistingCompound.IsSelected)
            {
                this.ignoreExistingCompound.IsSelected = false;
                this.overwriteExistingCompound.IsSelected = false;
            }
            this.updateExistingCompound.IsSelected = true;
            SaveImportSelections();
        }
    }
}
