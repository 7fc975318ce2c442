using ConeVoltageConversionClassLibrary;

namespace WizardData
{
    /// <summary>
    /// What a cone voltage conversion with the chosen mapping would change.
    /// </summary>
    public class PreConversionWizardData : WizardData
    {
        private Configuration configuration;
        private ConversionProvider<ConeVoltageConversionItem> conversionProvider;
        private bool isConversionRequired = false;
        private string analysisSummary = "";
        private ConversionAnalysisData<ConeVoltageConversionItem> conversionAnalysisData;
        private string summaryHeader = "";

        /// <summary>
        /// The cone voltage conversion configuration.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;
            }
        }

        /// <summary>
        /// Works out the conversion with the chosen mapping.
        /// </summary>
        public ConversionProvider<ConeVoltageConversionItem> ConversionProvider
        {
            get
            {
                return conversionProvider;
            }
            set
            {
                conversionProvider = value;
            }
        }

        /// <summary>
        /// Whether any stored cone voltage would change.
        /// </summary>
        public bool IsConversionRequired
        {
            get
            {
                return isConversionRequired;
            }
            set
            {
                isConversionRequired = value;
            }
        }

        /// <summary>
        /// What would change, for the page that asks whether to convert.
        /// </summary>
        public string AnalysisSummary
        {
            get
            {
                return analysisSummary;
            }
            set
            {
                analysisSummary = value;
            }
        }

        /// <summary>
        /// The stored cone voltages and those they convert to.
        /// </summary>
        public ConversionAnalysisData<ConeVoltageConversionItem> ConversionAnalysisData
        {
            get
            {
                return conversionAnalysisData;
            }
            set
            {
                conversionAnalysisData = value;
            }
        }

        /// <summary>
        /// The line that heads the summary and the log: the mapping and the database.
        /// </summary>
        public string SummaryHeader
        {
            get
            {
                return summaryHeader;
            }
            set
            {
                summaryHeader = value;
            }
        }
    }
}
