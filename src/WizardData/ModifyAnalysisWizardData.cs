using System.Collections.Generic;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary.MSDefinitions;

namespace WizardData
{
    /// <summary>
    /// The analysis that the analysis wizard creates, derives or edits: its method, column,
    /// compounds and their retention times.
    /// </summary>
    public class ModifyAnalysisWizardData : WizardData
    {
        /// <summary>
        /// What the wizard does. The pages name the same choice as they see it: editing one
        /// analysis (MODIFY) keeps its method's name, reuses the method and analysis in place,
        /// starts from the analysis's own compounds and ion export mode; deriving (DERIVE) starts
        /// from the compounds, method and ion export modes of the analyses chosen, and copies.
        /// </summary>
        public enum ModifyType
        {
            ADD,
            DERIVE,
            MODIFY,
            Import5PartMethod,
            Modify = MODIFY,
            Reuse = MODIFY,
            AddCompounds = MODIFY,
            singleAnalysis = MODIFY,
            AllAnalyses = MODIFY,
            RemoveCompounds = DERIVE,
            sampleSet = DERIVE,
            UserChoice = DERIVE
        }

        private ModifyType modificationType;
        private int analysisID = 0;
        private string analysisName = "";
        private string analysisInfo = "";
        private string analysisSummary = "";
        private IonExportMode analysisIonExportMode = IonExportMode.AllIons;
        private bool analysisNameChanged = false;
        private bool analysisInfoChanged = false;
        private bool analysisSummaryChanged = false;
        private bool analysisIonExportModeChanged = false;
        private MethodsDataRow methodDetails = new MethodsDataRow();
        private bool methodDetailsChanged = false;
        private ColumnDataset columnDS = null;
        private ColumnDataRow columnDetails = new ColumnDataRow();
        private bool columnDetailsChanged = false;
        private bool newColumn = false;
        private string chemistryName = "";
        private string particleName = "";
        private string lengthName = "";
        private string diameterName = "";
        private string blobPath = "";
        private bool blobChanged = false;
        private MethodBlobsDataset blobsDS = null;
        private List<int> selectedAnalyses = new List<int>();
        private AnalysesDataset selectedAnalysesDS = null;
        private CompoundsInAnalysesDataSet compoundsInAnalysesDS = null;
        private List<int> ionDetailsIDs = new List<int>();
        private List<UpdateRTWizard.CompoundRTContext> compoundRTs = new List<UpdateRTWizard.CompoundRTContext>();
        private Dictionary<int, UpdateRTWizard.CompoundRTContext> quanDetailRTUpdateLookup = new Dictionary<int, UpdateRTWizard.CompoundRTContext>();
        private Dictionary<string, UpdateRTWizard.CompoundRTContext> compoundNameRTUpdateLookup = new Dictionary<string, UpdateRTWizard.CompoundRTContext>();
        private bool retentionTimesUpdated = false;
        private string summary = "";
        private WizardData parent = null;

        /// <summary>
        /// Creates the data for what the wizard is to do.
        /// </summary>
        public ModifyAnalysisWizardData(ModifyType modificationType)
        {
            this.modificationType = modificationType;
        }

        /// <summary>
        /// What the wizard does: create, derive or edit an analysis.
        /// </summary>
        public ModifyType ModificationType
        {
            get
            {
                return modificationType;
            }
        }

        /// <summary>
        /// The analysis being edited, or the single one derived from; 0 for none.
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
        /// The analysis's name.
        /// </summary>
        public string AnalysisName
        {
            get
            {
                return analysisName;
            }
            set
            {
                analysisName = value;
            }
        }

        /// <summary>
        /// The analysis's information.
        /// </summary>
        public string AnalysisInfo
        {
            get
            {
                return analysisInfo;
            }
            set
            {
                analysisInfo = value;
            }
        }

        /// <summary>
        /// The analysis's summary.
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
        /// Which ions of each compound the analysis's instrument methods acquire.
        /// </summary>
        public IonExportMode AnalysisIonExportMode
        {
            get
            {
                return analysisIonExportMode;
            }
            set
            {
                analysisIonExportMode = value;
            }
        }

        /// <summary>
        /// Whether the name was changed.
        /// </summary>
        public bool AnalysisNameChanged
        {
            get
            {
                return analysisNameChanged;
            }
            set
            {
                analysisNameChanged = value;
            }
        }

        /// <summary>
        /// Whether the information was changed.
        /// </summary>
        public bool AnalysisInfoChanged
        {
            get
            {
                return analysisInfoChanged;
            }
            set
            {
                analysisInfoChanged = value;
            }
        }

        /// <summary>
        /// Whether the summary was changed.
        /// </summary>
        public bool AnalysisSummaryChanged
        {
            get
            {
                return analysisSummaryChanged;
            }
            set
            {
                analysisSummaryChanged = value;
            }
        }

        /// <summary>
        /// Whether the ion export mode was changed.
        /// </summary>
        public bool AnalysisIonExportModeChanged
        {
            get
            {
                return analysisIonExportModeChanged;
            }
            set
            {
                analysisIonExportModeChanged = value;
            }
        }

        /// <summary>
        /// The analysis's method; its MethodID is 0 for a new one.
        /// </summary>
        public MethodsDataRow MethodDetails
        {
            get
            {
                return methodDetails;
            }
            set
            {
                methodDetails = value;
            }
        }

        /// <summary>
        /// Whether the method's details were changed.
        /// </summary>
        public bool MethodDetailsChanged
        {
            get
            {
                return methodDetailsChanged;
            }
            set
            {
                methodDetailsChanged = value;
            }
        }

        /// <summary>
        /// The columns the method may use.
        /// </summary>
        public ColumnDataset ColumnDS
        {
            get
            {
                return columnDS;
            }
            set
            {
                columnDS = value;
            }
        }

        /// <summary>
        /// The method's column.
        /// </summary>
        public ColumnDataRow ColumnDetails
        {
            get
            {
                return columnDetails;
            }
            set
            {
                columnDetails = value;
            }
        }

        /// <summary>
        /// Whether the column is new or its details were changed.
        /// </summary>
        public bool ColumnDetailsChanged
        {
            get
            {
                return columnDetailsChanged;
            }
            set
            {
                columnDetailsChanged = value;
            }
        }

        /// <summary>
        /// Whether the column is a new one, typed by name.
        /// </summary>
        public bool NewColumn
        {
            get
            {
                return newColumn;
            }
            set
            {
                newColumn = value;
            }
        }

        /// <summary>
        /// The name of a new chemistry for the column; empty when an existing one is used.
        /// </summary>
        public string ChemistryName
        {
            get
            {
                return chemistryName;
            }
            set
            {
                chemistryName = value;
            }
        }

        /// <summary>
        /// The name of a new particle size for the column; empty when an existing one is used.
        /// </summary>
        public string ParticleName
        {
            get
            {
                return particleName;
            }
            set
            {
                particleName = value;
            }
        }

        /// <summary>
        /// The name of a new length for the column; empty when an existing one is used.
        /// </summary>
        public string LengthName
        {
            get
            {
                return lengthName;
            }
            set
            {
                lengthName = value;
            }
        }

        /// <summary>
        /// The name of a new diameter for the column; empty when an existing one is used.
        /// </summary>
        public string DiameterName
        {
            get
            {
                return diameterName;
            }
            set
            {
                diameterName = value;
            }
        }

        /// <summary>
        /// The inlet method file to store with the method.
        /// </summary>
        public string BlobPath
        {
            get
            {
                return blobPath;
            }
            set
            {
                blobPath = value;
            }
        }

        /// <summary>
        /// Whether a new inlet method file was chosen.
        /// </summary>
        public bool BlobChanged
        {
            get
            {
                return blobChanged;
            }
            set
            {
                blobChanged = value;
            }
        }

        /// <summary>
        /// The stored files of the method.
        /// </summary>
        public MethodBlobsDataset BlobsDS
        {
            get
            {
                return blobsDS;
            }
            set
            {
                blobsDS = value;
            }
        }

        /// <summary>
        /// The analyses chosen to derive from.
        /// </summary>
        public List<int> SelectedAnalyses
        {
            get
            {
                return selectedAnalyses;
            }
        }

        /// <summary>
        /// The rows of the analyses chosen to derive from.
        /// </summary>
        public AnalysesDataset SelectedAnalysesDS
        {
            get
            {
                return selectedAnalysesDS;
            }
            set
            {
                selectedAnalysesDS = value;
            }
        }

        /// <summary>
        /// The compound ions the analysis, or those derived from, held.
        /// </summary>
        public CompoundsInAnalysesDataSet CompoundsInAnalysesDS
        {
            get
            {
                return compoundsInAnalysesDS;
            }
            set
            {
                compoundsInAnalysesDS = value;
            }
        }

        /// <summary>
        /// The compound ions of the analysis.
        /// </summary>
        public List<int> IonDetailsIDs
        {
            get
            {
                return ionDetailsIDs;
            }
            set
            {
                ionDetailsIDs = value;
            }
        }

        /// <summary>
        /// The retention times of the analysis's compounds.
        /// </summary>
        public List<UpdateRTWizard.CompoundRTContext> CompoundRTs
        {
            get
            {
                return compoundRTs;
            }
            set
            {
                compoundRTs = value;
            }
        }

        /// <summary>
        /// The retention times that have a quantitation row, by its key.
        /// </summary>
        public Dictionary<int, UpdateRTWizard.CompoundRTContext> QuanDetailRTUpdateLookup
        {
            get
            {
                return quanDetailRTUpdateLookup;
            }
        }

        /// <summary>
        /// The retention times that have no quantitation row yet, by compound name.
        /// </summary>
        public Dictionary<string, UpdateRTWizard.CompoundRTContext> CompoundNameRTUpdateLookup
        {
            get
            {
                return compoundNameRTUpdateLookup;
            }
        }

        /// <summary>
        /// Whether retention times were changed.
        /// </summary>
        public bool RetentionTimesUpdated
        {
            get
            {
                return retentionTimesUpdated;
            }
            set
            {
                retentionTimesUpdated = value;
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

        /// <summary>
        /// The data of the wizard this one runs inside, if any.
        /// </summary>
        public WizardData Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
    }
}
