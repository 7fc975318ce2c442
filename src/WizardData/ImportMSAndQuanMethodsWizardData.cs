using MassSpectrometerClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The files chosen in the import wizard that creates an analysis from an MS method file and a
    /// quantify method file. The files chosen last are kept in the registry.
    /// </summary>
    public class ImportMSAndQuanMethodsWizardData : ImportWizardData
    {
        private string msMethodFileName;
        private string quanMethodFileName;
        private MSInstrument sourceInstrument = MSGlobals.CurrentInstrument;

        /// <summary>
        /// Creates the data, with the files chosen last.
        /// </summary>
        public ImportMSAndQuanMethodsWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
            msMethodFileName = ReadFileName("MSMethodFileName");
            quanMethodFileName = ReadFileName("QuanMethodFileName");
        }

        /// <summary>
        /// Keeps the files for the next time an import runs.
        /// </summary>
        public override void WriteFileNamesToRegistry()
        {
            WriteFileName("MSMethodFileName", msMethodFileName);
            WriteFileName("QuanMethodFileName", quanMethodFileName);
        }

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

        /// <summary>
        /// The quantify method file.
        /// </summary>
        public string QuanMethodFileName
        {
            get
            {
                return quanMethodFileName;
            }
            set
            {
                quanMethodFileName = value;
            }
        }

        /// <summary>
        /// The instrument the MS method was made for.
        /// </summary>
        public MSInstrument SourceInstrument
        {
            get
            {
                return sourceInstrument;
            }
            set
            {
                sourceInstrument = value;
            }
        }
    }
}
