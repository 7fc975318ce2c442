using System;
using CompoundDatabaseClassLibrary;
using MSMethodClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The choices made in the wizard that writes instrument methods and a sample list from a
    /// stored analysis. The analysis, name, project and files chosen last are kept in the
    /// registry.
    /// </summary>
    public class SelectAnalysisWizardData : SelectWizardData
    {
        /// <summary>
        /// The registry key of the choices kept.
        /// </summary>
        private const string RegistryKey = @"Software\Velrevel\CompoundDatabase\UsePredefinedAnalysis";

        private int analysisID = 0;
        private bool createMethodLC = false;
        private bool createMethodMS = true;
        private bool createMethodQuan = true;
        private bool createMethodSample = true;
        private string msFileName = "";
        private string quanFileName = "";
        private string sampleListName = "";
        private string[] lcMethodNames = null;
        private CompositeCompoundDataset compositeCompoundDataset = null;
        private MethodsDataRow methodRow = null;
        private MethodBlobsDataset methodBlobs = null;
        private bool createMethodMSSuccess = false;
        private bool createQuanMethodSuccess = false;
        private bool createSampleListSuccess = false;
        private MSMethodGenerator msMethodGenerator = null;

        /// <summary>
        /// Creates the data with the choices last kept in the registry.
        /// </summary>
        public SelectAnalysisWizardData()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    analysisID = Convert.ToInt32(key.GetValue("AnalysisID", analysisID));
                    BaseName = Convert.ToString(key.GetValue("BaseName", BaseName));
                    ProjectName = Convert.ToString(key.GetValue("ProjectName", ProjectName));
                    createMethodLC = Convert.ToBoolean(key.GetValue("CreateMethodLC", createMethodLC));
                    createMethodMS = Convert.ToBoolean(key.GetValue("CreateMethodMS", createMethodMS));
                    createMethodQuan = Convert.ToBoolean(key.GetValue("CreateMethodQuan", createMethodQuan));
                    createMethodSample = Convert.ToBoolean(key.GetValue("CreateMethodSample", createMethodSample));
                }
            }
        }

        /// <summary>
        /// Keeps the analysis, name, project and files chosen for the next time the wizard runs.
        /// </summary>
        public void WriteToRegistry()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                key.SetValue("AnalysisID", analysisID);
                key.SetValue("BaseName", BaseName);
                key.SetValue("ProjectName", ProjectName);
                key.SetValue("CreateMethodLC", createMethodLC);
                key.SetValue("CreateMethodMS", createMethodMS);
                key.SetValue("CreateMethodQuan", createMethodQuan);
                key.SetValue("CreateMethodSample", createMethodSample);
            }
        }

        /// <summary>
        /// The analysis chosen.
        /// </summary>
        public int AnalysisID
        {
            get
            {
                return analysisID;
            }
            set
            {
                analysisID = value;
            }
        }

        /// <summary>
        /// Whether the inlet method is written.
        /// </summary>
        public bool CreateMethodLC
        {
            get
            {
                return createMethodLC;
            }
            set
            {
                createMethodLC = value;
            }
        }

        /// <summary>
        /// Whether the MS method is written.
        /// </summary>
        public bool CreateMethodMS
        {
            get
            {
                return createMethodMS;
            }
            set
            {
                createMethodMS = value;
            }
        }

        /// <summary>
        /// Whether the quantify method is written.
        /// </summary>
        public bool CreateMethodQuan
        {
            get
            {
                return createMethodQuan;
            }
            set
            {
                createMethodQuan = value;
            }
        }

        /// <summary>
        /// Whether the sample list is written.
        /// </summary>
        public bool CreateMethodSample
        {
            get
            {
                return createMethodSample;
            }
            set
            {
                createMethodSample = value;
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
        /// The quantify method file written.
        /// </summary>
        public string QuanFileName
        {
            get
            {
                return quanFileName;
            }
            set
            {
                quanFileName = value;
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
        /// The inlet method files written.
        /// </summary>
        public string[] LcMethodNames
        {
            get
            {
                return lcMethodNames;
            }
            set
            {
                lcMethodNames = value;
            }
        }

        /// <summary>
        /// The acquisition rows of the analysis's ions.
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
        /// The inlet method of the analysis.
        /// </summary>
        public MethodsDataRow MethodRow
        {
            get
            {
                return methodRow;
            }
            set
            {
                methodRow = value;
            }
        }

        /// <summary>
        /// The files of the inlet method.
        /// </summary>
        public MethodBlobsDataset MethodBlobs
        {
            get
            {
                return methodBlobs;
            }
            set
            {
                methodBlobs = value;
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
        /// Whether the quantify method file was written.
        /// </summary>
        public bool CreateQuanMethodSuccess
        {
            get
            {
                return createQuanMethodSuccess;
            }
            set
            {
                createQuanMethodSuccess = value;
            }
        }

        /// <summary>
        /// Whether the sample list file was written.
        /// </summary>
        public bool CreateSampleListSuccess
        {
            get
            {
                return createSampleListSuccess;
            }
            set
            {
                createSampleListSuccess = value;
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
    }
}
