/*
 * Lists each instrument mapping from the shared configuration as a command button and, when one is
 * clicked, analyses the cone voltages for that mapping and moves the wizard on to a page that
 * shows the result. On load, ShowInstrumentMappings rebuilds the button panel and tags each button
 * with its mapping; the click handler reads the tag back and passes it to
 * GeneratePreConversionSummary. That method builds fresh PreConversionWizardData from this page's
 * configuration, runs ConeVoltageConversionAnalyzer, and copies its results in. It then raises
 * GoForwardDelegate with a new PreConversionSummaryPage. The page's own forward button stays
 * disabled, so a mapping click is the only way forward.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace CMDB.ConvertConeVoltages
{
    /// <summary>
    /// Interaction logic for ConvertStylePage.xaml
    /// </summary>
    public partial class ConvertStylePage : Page, WizardFramework.IWizardPage, WizardFramework.IWizardPageGoForward
    {
        #region Class data

        /// <summary>
        /// Must hold ConversionStyleWizardData, because GeneratePreConversionSummary casts it to
        /// that type to read the configuration.
        /// </summary>
        private WizardData.WizardData data;

        /// <summary>
        /// Replaced on every mapping click and handed to GoForwardDelegate.
        /// </summary>
        private PreConversionSummaryPage reportPage = null;

        #endregion

        #region Constructors

        public ConvertStylePage(WizardData.ConversionStyleWizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
        }

        #endregion

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage80_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage80_Instructions"); }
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
            get { return "Next"; }
        }

        /// <summary>
        /// The wizard leaves this page only through GoForwardDelegate, so the forward button is off
        /// and ForwardPage has no page to give.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return false; }
        }

        public WizardFramework.IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public UIElement PageUI
        {
            get 
            {
                // Detaches the root element from this page's logical tree so the wizard host can
                // place it in its own.
                this.RemoveLogicalChild(convertStylePage);
                return convertStylePage;
            }
        }

        #endregion

        #region IWizardPageGoForward Members

        public event WizardFramework.GoForwardEventHandler GoForwardDelegate;

        #endregion

        #region Event Handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowInstrumentMappings();
        }

        #endregion

        #region Private Methods

        private void ShowInstrumentMappings()
        {
            // Loaded can fire again when the page is shown again, so earlier buttons are cleared
            // first to avoid duplicates.
            stackPanel.Children.Clear();
            
            List<ConeVoltageConversionClassLibrary.InstrumentMapping> mappings = ConeVoltageConversionClassLibrary.ConfigurationProvider.Configuration.InstrumentMappings;
            int count = 0;
            foreach (ConeVoltageConversionClassLibrary.InstrumentMapping mapping in mappings)
            {
                CMDB.Controls.CommandButtonControl buttonLink = new CMDB.Controls.CommandButtonControl();
                // Gives the buttons the names button_0, button_1 and so on, in list order.
                buttonLink.Name = "button_" + count++;
                buttonLink.Image = "pack://application:,,,/Resources/CommandLink.ico";
                buttonLink.TitleFromID = mapping.ToString();
                buttonLink.Click += new RoutedEventHandler(buttonInstrumentMapping_Click);
                // The mapping travels on the button itself, so the click handler needs no index
                // lookup.
                buttonLink.Tag = mapping;
                stackPanel.Children.Add(buttonLink);
            }
            // Hides the busy indicator once the panel is built, even when there are no mappings.
            CMDB.Controls.BusyControl.HideBusy();
        }

        private void buttonInstrumentMapping_Click(object sender, RoutedEventArgs e)
        {
            CMDB.Controls.CommandButtonControl button = sender as CMDB.Controls.CommandButtonControl;
            GeneratePreConversionSummary(button.Tag as ConeVoltageConversionClassLibrary.InstrumentMapping);
        }

        private void GeneratePreConversionSummary(ConeVoltageConversionClassLibrary.InstrumentMapping mapping)
        {
            WizardData.PreConversionWizardData wizardData = new WizardData.PreConversionWizardData();
            wizardData.Configuration = (data as WizardData.ConversionStyleWizardData).Configuration;
            // A new provider for each click keeps a mapping chosen earlier from carrying over.
            wizardData.ConversionProvider = new ConeVoltageConversionClassLibrary.ConversionProvider<ConeVoltageConversionClassLibrary.ConeVoltageConversionItem>();
            wizardData.ConversionProvider.InstrumentMapping = mapping;
            ConeVoltageConversionAnalyzer analyzer = new ConeVoltageConversionAnalyzer(wizardData);
            // The analyzer's results are read as soon as StartProcess returns.
            analyzer.StartProcess();
            wizardData.IsConversionRequired = analyzer.IsConversionRequired;
            wizardData.AnalysisSummary = analyzer.Summary;
            wizardData.ConversionAnalysisData = analyzer.ConversionAnalysisData;

            reportPage = new PreConversionSummaryPage(wizardData);
            // With no handler subscribed the analysis still runs, but the wizard stays on this
            // page.
            if (GoForwardDelegate != null && reportPage != null)
            {
                GoForwardDelegate(reportPage);
            }
        }

        #endregion
    }
}
