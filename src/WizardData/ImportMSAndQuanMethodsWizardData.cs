namespace WizardData
{
    /// <summary>
    /// The files chosen in the import wizard that imports compounds from an MS method file and a
    /// quantify method file.
    /// </summary>
    public class ImportMSAndQuanMethodsWizardData : WizardData
    {
        private string msMethodFileName = "";

        /// <summary>
        /// The MS method file.
        /// </summary>
        public string MSMethodFileName
        {
            get
            {
                return msMethodFileName;
            }
            set
            {
                msMethodFileName = value;
            }
        }
    }
}
