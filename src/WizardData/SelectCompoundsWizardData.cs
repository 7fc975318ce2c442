using System.Collections.Generic;
using System.Globalization;
using CompoundDatabaseClassLibrary;
using MSMethodClassLibrary;
using UtilityClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The choices made in the wizard that writes an acquisition method and a sample list from
    /// stored compounds. The analysis name, project and acquisition time last used are kept in
    /// the registry.
    /// </summary>
    public class SelectCompoundsWizardData : SelectWizardData
    {
        /// <summary>
        /// The registry key of the choices kept.
        /// </summary>
        private const string RegistryKey = @"Software\Velrevel\CompoundDatabase\UsePredefinedCompounds";

        private List<int> ionDetailsIDs = new List<int>();
        private string msFileName = "";
        private string sampleListName = "";
        private float runLength = 0.0f;
        private CompositeCompoundDataset compositeCompoundDataset = null;
        private bool createMethodMSSuccess = false;
        private MSMethodGenerator msMethodGenerator = null;
        private SummaryBuilder summaryBuilder = new SummaryBuilder();

        /// <summary>
        /// Creates the data with the choices last kept in the registry.
        /// </summary>
        public SelectCompoundsWizardData()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    BaseName = (string)key.GetValue("BaseName", BaseName);
                    ProjectName = (string)key.GetValue("ProjectName", ProjectName);
                    runLength = float.Parse((string)key.GetValue("RunLength", "0"), CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Keeps the analysis name, project and acquisition time for the next time the wizard runs.
        /// </summary>
        public void WriteToRegistry()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                key.SetValue("BaseName", BaseName);
                key.SetValue("ProjectName", ProjectName);
                key.SetValue("RunLength", runLength.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The compound ions chosen.
        /// </summary>
        public List<int> IonDetailsIDs
        {
            get
            {
                return ionDetailsIDs;
            }
        }

        /// <summary>
        /// The MS method file written.
        /// </summary>
        public string MsFileName
        {
            get
            {
                return msFileName;
            }
            set
            {
                msFileName = value;
            }
        }

        /// <summary>
        /// The sample list file written.
        /// </summary>
        public string SampleListName
        {
            get
            {
                return sampleListName;
            }
            set
            {
                sampleListName = value;
            }
        }

        /// <summary>
        /// The acquisition time of the method, in minutes.
        /// </summary>
        public float RunLength
        {
            get
            {
                return runLength;
            }
            set
            {
                runLength = value;
            }
        }

        /// <summary>
        /// The acquisition rows of the chosen ions.
        /// </summary>
        public CompositeCompoundDataset CompositeCompoundDataset
        {
            get
            {
                return compositeCompoundDataset;
            }
            set
            {
                compositeCompoundDataset = value;
            }
        }

        /// <summary>
        /// Whether the MS method file was written.
        /// </summary>
        public bool CreateMethodMSSuccess
        {
            get
            {
                return createMethodMSSuccess;
            }
            set
            {
                createMethodMSSuccess = value;
            }
        }

        /// <summary>
        /// The generator that made the MS method.
        /// </summary>
        public MSMethodGenerator MSMethodGenerator
        {
            get
            {
                return msMethodGenerator;
            }
            set
            {
                msMethodGenerator = value;
            }
        }

        /// <summary>
        /// The summary of what the wizard wrote.
        /// </summary>
        public SummaryBuilder SummaryBuilder
        {
            get
            {
                return summaryBuilder;
            }
        }
    }
}
