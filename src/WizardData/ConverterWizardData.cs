using System.Collections.Generic;
using ConeVoltageConversionClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The cone voltages the converter writes.
    /// </summary>
    public class ConverterWizardData : WizardData
    {
        private List<ConeVoltageConversionItem> conversionItems = new List<ConeVoltageConversionItem>();
        private string summaryHeader = "";

        /// <summary>
        /// The acquisition rows whose cone voltages change.
        /// </summary>
        public List<ConeVoltageConversionItem> ConversionItems
        {
            get
            {
                return conversionItems;
            }
            set
            {
                conversionItems = value;
            }
        }

        /// <summary>
        /// The line that heads the summary and the log.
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
