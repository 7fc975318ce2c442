/*
 * Wizard page where the user chooses whether cone voltages are converted during import and, if so,
 * which instrument mapping to use. On load it loads and checks the conversion configuration and
 * builds one radio button per configured mapping, each holding its mapping object in Tag. It then
 * restores the saved choices from the import preferences. Going forward saves the choices back,
 * copies them into the shared ImportPreferencesManager instance, builds the ConversionData and
 * starts an ImportWizardProcessor. ForwardPage then picks the next page by that processor's
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using WizardData;
using ImporterClassLibrary.Preferences;
using ConeVoltageConversionClassLibrary;

namespace CMDB.ImportCompound
{
    public partial class ConeVoltageConversionStylePage : Page, IWizardPage, IWizardPageGoForwardProcess
    {
        /// <summary>
        /// Only assigned in CanGoForward, so ForwardPage needs CanGoForward to have run first or it
        /// reads null.
        /// </summary>
        private ImportWizardProcessor importWizProc;
        private WizardData.WizardData data;

        public ImporterClassLibrary.Preferences.ImportPreferencesManager ImportPrefsMgr
        {
            // Requires Data to be an ImportWizardData; any other wizard data makes the as cast
            // null and this getter throw.
            get { return ((Data as WizardData.ImportWizardData).ImportPrefsMgr); }
        }

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage83_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetStringFormatted("StringPage83_Instructions"); }
        }
        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }


        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_ImportText")); }
        }

        public bool EnableForwardButton
        {
            get { return true; }
        }

        public IWizardPage ForwardPage()
        {
            // Saves the choices a second time so the preferences match the controls even if they
            // changed after CanGoForward.
            SaveImportSelections();
            // A successful import no longer needs its processor, so it is disposed here and only
            // the summary page follows.
            if (importWizProc.ImportSuccessful) importWizProc.Dispose();
            if (!importWizProc.ImportSuccessful) return new ImportReportPage(Data, importWizProc);
            return new ImportSummaryPage(Data);
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public UIElement PageUI
        {
            get
            {
                // A WPF element can have only one logical parent, so the grid is detached from
                // this page before the wizard host takes it.
                RemoveLogicalChild(convertStylePageGrid);
                return convertStylePageGrid;
            }
        }

        public ConeVoltageConversionStylePage(WizardData.WizardData wizardData)
        {
            this.data = wizardData;
            InitializeComponent();
        }

        /// <summary>
        /// Stores the chosen preferences and conversion data, then starts the import process
        /// </summary>
        /// <returns>always true</returns>
        public bool CanGoForward()
        {
            // Order matters: the choices are written into ImportPrefsMgr before the copy, so the
            // shared preferences receive the current selection.
            SaveImportSelections();
            ImportPreferencesManager.Instance.CopyFrom(ImportPrefsMgr);     //Update the Preferences to reflect what the user has chosen.

            // Each pass makes its own processor with the conversion chosen now, as the report
            // page disposes the one it was handed.
            (Data as WizardData.ImportWizardData).ConversionData = GetConversionData();
            importWizProc = new ImportWizardProcessor(data);
            importWizProc.StartProcess();

            return true;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            SetInstrumentMappingEnablity();        
        }

        private void SetInstrumentMappingEnablity()
        {
            instrumentMappingLabel.Content = ResourceClassLibrary.ResourceMgr.GetString("StringPage83_SelectInstrumentMapping_Text");
            // IsChecked is nullable; GetValueOrDefault turns null into false, so the mapping list
            // is enabled only when the box is really checked.
            instrumentMappingStackPanel.IsEnabled = convertConeVoltagesCheckBox.IsChecked.GetValueOrDefault() && convertConeVoltagesCheckBox.IsChecked.HasValue;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs first because it builds the radio buttons and may disable the check box, and
            // both LoadImportSelections and the enabling step depend on that.
            ShowInstrumentMappings();

            LoadImportSelections();
            SetInstrumentMappingEnablity();
        }

        private void LoadImportSelections()
        {
            // A check box that ValidateConversionConfig switched off, for want of mappings,
            // stays off.
            convertConeVoltagesCheckBox.IsChecked = convertConeVoltagesCheckBox.IsEnabled && ImportPrefsMgr.ConeVoltageConversionImportPrefs.ConvertConeVoltages;

            // Trimmed here and compared case-insensitively below, so a saved name " QTof " still
            // matches a mapping key "qtof".
            string instrumentMappingName = ImportPrefsMgr.ConeVoltageConversionImportPrefs.InstrumentMappingName.Trim();

            // With no mapping buttons there is nothing to select, and indexing Children[0] below
            // would fail.
            if (instrumentMappingStackPanel.Children.Count <= 0)
            {
                return;
            }
            
            if (instrumentMappingName.Length > 0)
            {	//try to use the configured "import mapping choice"
                foreach (Controls.GlobalRadioButtonControl buttonControl in instrumentMappingStackPanel.Children)
                {
                    if ((buttonControl.Tag as ConeVoltageConversionClassLibrary.InstrumentMapping).Key.Trim().Equals(instrumentMappingName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        buttonControl.IsChecked = true;
                        return;
                    }
                }
            }

            (instrumentMappingStackPanel.Children[0] as Controls.GlobalRadioButtonControl).IsChecked = true; //by default, select the first instrument mapping
        }

        private void ShowInstrumentMappings()
        {
            // On a bad configuration the panel keeps whatever children it had and the busy
            // indicator is left as it is.
            if (!ValidateConversionConfig()) return;

            instrumentMappingStackPanel.Children.Clear();

            List<ConeVoltageConversionClassLibrary.InstrumentMapping> imList = ConfigurationProvider.Configuration.InstrumentMappings;
            int count = 0;

            foreach (ConeVoltageConversionClassLibrary.InstrumentMapping instrumentMapping in imList)
            {
                Controls.GlobalRadioButtonControl buttonControl = new Controls.GlobalRadioButtonControl();
                // The counter gives each button a distinct name (button_0, button_1, ...), which
                // buttonControl_Click relies on to tell them apart.
                buttonControl.Name = "button_" + count++;
                buttonControl.TextFromID = "   " + instrumentMapping.ToString();
                // The mapping object travels in Tag; loading, saving and
                // GetSelectedInstrumentMapping all read it back from there.
                buttonControl.Tag = instrumentMapping;
                buttonControl.Click += buttonControl_Click;
                instrumentMappingStackPanel.Children.Add(buttonControl);
            }
            Controls.BusyControl.HideBusy();
        }

        private bool ValidateConversionConfig()
        {
            bool valid = true;
            string errMsg = string.Empty;
            try
            {
                // Any exception from loading is turned into the message shown below rather than
                // passed on.
                ConfigurationProvider.Load();
            }
            catch (Exception ex)
            {
                errMsg = Common.GetMessage(ex);
                valid = false;
            }

            // A configuration that loads but lists no mappings is also an error; the message names
            // the configuration file and conversion is switched off and locked.
            if (valid && ConfigurationProvider.Configuration.InstrumentMappings.Count <= 0)
            {
                errMsg = ResourceClassLibrary.ResourceMgr.GetStringFormatted("ConeVoltageConfigurationError");
                errMsg = string.Format(errMsg, ConeVoltageConversionClassLibrary.ConfigurationProvider.ConfigFile);
                valid = false;

                convertConeVoltagesCheckBox.IsChecked = false;
                convertConeVoltagesCheckBox.IsEnabled = false;
            }

            // All failures end in the single error window here, and the caller skips building
            // buttons.
            if (!valid)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, ResourceClassLibrary.ResourceMgr.GetString("Caption_ConeVoltageConfigurationError"), errMsg);
            }

            return valid;
        }

        void buttonControl_Click(object sender, RoutedEventArgs e)
        {
            foreach (Controls.GlobalRadioButtonControl childControl in instrumentMappingStackPanel.Children)
            {
                // Enforces one selection by hand: only the clicked button stays checked, matched
                // by its unique Name.
                childControl.IsChecked = (childControl.Name == (sender as Controls.GlobalRadioButtonControl).Name);
            }
        }

        #region clean up

        private void SaveImportSelections()
        {
            ImporterClassLibrary.Preferences.ConeVoltageConversionImportPreferences prefs = ImportPrefsMgr.ConeVoltageConversionImportPrefs;
            prefs.ConvertConeVoltages = convertConeVoltagesCheckBox.IsChecked.GetValueOrDefault() && convertConeVoltagesCheckBox.IsChecked.HasValue;

            foreach (Controls.GlobalRadioButtonControl buttonControl in instrumentMappingStackPanel.Children)
            {
                // The first checked button wins; if none is checked the previously saved mapping
                // name is kept unchanged.
                if (buttonControl.IsChecked.GetValueOrDefault() && buttonControl.IsChecked.HasValue)
                {
                    ImportPrefsMgr.ConeVoltageConversionImportPrefs.InstrumentMappingName = (buttonControl.Tag as ConeVoltageConversionClassLibrary.InstrumentMapping).Key.Trim();
                    return;
                }
            }
        }

        private ConeVoltageConversionClassLibrary.InstrumentMapping GetSelectedInstrumentMapping()
        {
            foreach (Controls.GlobalRadioButtonControl buttonControl in instrumentMappingStackPanel.Children)
            {
                if (buttonControl.IsChecked.GetValueOrDefault() && buttonControl.IsChecked.HasValue)
                {
                    return buttonControl.Tag as ConeVoltageConversionClassLibrary.InstrumentMapping;
                }
            }
            // Returned when no button is checked, for instance when no mappings were shown.
            return null;
        }

        private ConeVoltageConversionClassLibrary.ConversionData GetConversionData()
        {
            ConeVoltageConversionClassLibrary.ConversionData conversionData = new ConeVoltageConversionClassLibrary.ConversionData();
            if (convertConeVoltagesCheckBox.IsChecked.GetValueOrDefault() && convertConeVoltagesCheckBox.IsChecked.HasValue)
            {
                conversionData.ConvertConeVoltages = true;
                // May still be null when conversion is on but no mapping button is checked.
                conversionData.InstrumentMapping = GetSelectedInstrumentMapping();
            }
            else
            {
                conversionData.ConvertConeVoltages = false;
                conversionData.InstrumentMapping = null;
            }
            return conversionData;
        }

        #endregion clean up

    }
}
