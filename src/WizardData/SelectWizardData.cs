namespace WizardData
{
    /// <summary>
    /// Base of the data of the wizards that write files from what is selected in the database,
    /// with the summary of what they wrote.
    /// </summary>
    public class SelectWizardData : WizardData
    {
        private string summary = "";

        /// <summary>
        /// What the wizard wrote, for its summary page.
        /// </summary>
        public string Summary
        {
            get
            {
                return summary;
            }
            set
            {
                summary = value;
            }
        }
    }
}
