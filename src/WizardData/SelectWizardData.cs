namespace WizardData
{
    /// <summary>
    /// Base of the data of the wizards that write files from what is selected in the database:
    /// the name the files are given, the project they are written to, and the summary of what
    /// they wrote.
    /// </summary>
    public class SelectWizardData : WizardData
    {
        private string baseName = "";
        private string projectName = "";
        private string summary = "";

        /// <summary>
        /// The name of the files written.
        /// </summary>
        public string BaseName
        {
            get
            {
                return baseName;
            }
            set
            {
                baseName = value;
            }
        }

        /// <summary>
        /// The project folder the files are written to.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return projectName;
            }
            set
            {
                projectName = value;
            }
        }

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
