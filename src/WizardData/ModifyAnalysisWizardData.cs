using System.Collections.Generic;
using CompoundDatabaseClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The analysis that the analysis wizard creates, derives or edits: its method, its compounds
    /// and their retention times.
    /// </summary>
    public class ModifyAnalysisWizardData : WizardData
    {
        private int analysisID = 0;
        private List<int> selectedAnalyses = new List<int>();
        private List<int> ionDetailsIDs = new List<int>();
        private MethodsDataRow methodDetails = new MethodsDataRow();
        private List<UpdateRTWizard.CompoundRTContext> compoundRTs = new List<UpdateRTWizard.CompoundRTContext>();
        private Dictionary<int, UpdateRTWizard.CompoundRTContext> quanDetailRTUpdateLookup = new Dictionary<int, UpdateRTWizard.CompoundRTContext>();
        private Dictionary<string, UpdateRTWizard.CompoundRTContext> compoundNameRTUpdateLookup = new Dictionary<string, UpdateRTWizard.CompoundRTContext>();

        /// <summary>
        /// The analysis being edited; 0 for a new one.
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
        /// The analyses chosen to derive from or edit.
        /// </summary>
        public List<int> SelectedAnalyses
        {
            get
            {
                return selectedAnalyses;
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
        /// The analysis's method.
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
    }
}
