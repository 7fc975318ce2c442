/*
 * Shows the analysis summary for the chosen mapping and, once the user confirms, runs the
 * conversion and builds the final summary page. IsConversionRequired controls both the forward
 * label and whether forward is enabled. CanGoForward asks for confirmation, calls ConvertValues,
 * and stores a ConvertSummaryPage. It returns true only when conversion data came back.
 * ForwardPage hands over that stored page, so it has a page to return only after CanGoForward has
 * returned true.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using ConeVoltageConversionClassLibrary;
using System;

namespace CMDB.ConvertConeVoltages
{
    /// <summary>
    /// Interaction logic for PreConversionSummaryPage.xaml
    /// </summary>
    public partial class PreConversionSummaryPage : Page, WizardFramework.IWizardPage, WizardFramework.IWizardPageGoForward, INotifyPropertyChanged, WizardFramework.IWizardPageGoForwardProcess
    {
        #region Class data

        private WizardData.WizardData data;

        /// <summary>
        /// Stays null until the user confirms the conversion in CanGoForward.
        /// </summary>
        private ConvertSummaryPage summaryPage = null;

        #endregion

        #region Constructors

        public PreConversionSummaryPage(WizardData.PreConversionWizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();

            // The summary text comes straight from the analyzer run on the previous page.
            convertSummary.Summary = wizardData.AnalysisSummary;
        }
        #endregion

        #region INotifyPropertychanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage81_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage81_Instructions"); }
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
            get
            {
                // Label and enabled state both follow IsConversionRequired: true gives an enabled
                // "Convert", false gives a disabled "Done".
                if (((Data as WizardData.PreConversionWizardData).IsConversionRequired))
                {
                    return "Convert";
                }
                else
                {
                    return "Done";
                }
            }
        }

        public bool EnableForwardButton
        {
            get
            {
                return (data as WizardData.PreConversionWizardData).IsConversionRequired;
            }
        }

        public WizardFramework.IWizardPage ForwardPage()
        {
            return summaryPage;
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public UIElement PageUI
        {
            get 
            {
                this.RemoveLogicalChild(preConversionSummaryPage);
                return preConversionSummaryPage;
            }
        }

        #endregion

        #region IWizardPageGoForward Members

        public event WizardFramework.GoForwardEventHandler GoForwardDelegate;

        #endregion
        #region IWizardPageGoForwardProcess Members

        public bool CanGoForward()
        {
            // Answering No leaves this false, so nothing is converted and the page stays.
            bool forward = false;
            if (MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO,
                            ResourceClassLibrary.ResourceMgr.GetString("Caption_ConeVoltageConvertConfirm"),
                            ResourceClassLibrary.ResourceMgr.GetStringFormatted("ConeVoltageConversionConfirm"))
                            == MessageWindow.MWResult.MW_YES)
            {
                // Only the items that the analysis marked as ready for conversion are passed on to
                // the converter.
                ConversionAnalysisData<ConeVoltageConversionItem> analysisData = (data as WizardData.PreConversionWizardData).ConversionAnalysisData;
                WizardData.ConversionSummaryWizardData wizardData = ConvertValues(analysisData);
                // ConvertValues returns null after an error, which it has shown, and the wizard then
                // stays on this page.
                summaryPage = new ConvertSummaryPage(wizardData);
                // Going forward depends only on whether ConvertValues returned data, not on
                // whether the converter's Summary is empty.
                forward = wizardData != null;
            }
            return forward;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Execute the conversion, store conversion summary
        /// </summary>
        private WizardData.ConversionSummaryWizardData ConvertValues(ConversionAnalysisData<ConeVoltageConversionItem> analysisData)
        {
            // The converter reads ConversionItems for its database actions and writes
            // SummaryHeader at the top of its log.
            WizardData.ConverterWizardData converterWizardData = new WizardData.ConverterWizardData();
            converterWizardData.ConversionItems = analysisData.ReadyForConversionItems;
            converterWizardData.SummaryHeader = (data as WizardData.PreConversionWizardData).SummaryHeader;
            try
            {
                ConeVoltageConverter converter = new ConeVoltageConverter(converterWizardData);
                // The worker shows its own failures, so this catch only sees failures in setup.
                // StartProcess waits behind the busy indicator until the worker is done.
                converter.StartProcess();
                // Summary is read after StartProcess has returned, and its text becomes the final
                // page's content.
                WizardData.ConversionSummaryWizardData wizardData = new WizardData.ConversionSummaryWizardData();
                wizardData.ConversionSummary = converter.Summary;
                return wizardData;
            }
            catch (Exception exp)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK,
                    ResourceClassLibrary.ResourceMgr.GetString("Caption_ConeVoltageConversionError"),
                    Common.GetMessage(exp));
            }
            // Reached only through the catch block, after the error has been shown.
            return null;

        }

        #endregion
    }
}
