namespace WizardData
{
    /// <summary>
    /// What the cone voltage conversion wrote.
    /// </summary>
    public class ConversionSummaryWizardData : WizardData
    {
        private string conversionSummary = "";

        /// <summary>
        /// The summary of the conversion, with the log file's name.
        /// </summary>
        public string ConversionSummary
        {
            get
            {
                return conversionSummary;
            }
            set
            {
                conversionSummary = value;
            }
        }
    }
}
