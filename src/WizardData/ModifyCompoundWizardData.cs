using System.Collections.Generic;
using CompoundDatabaseClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The compound that the compound wizard adds or modifies: its details, groups, ions and
    /// retention times, as the pages edit them and CompoundModifier writes them.
    /// </summary>
    public class ModifyCompoundWizardData : WizardData
    {
        /// <summary>
        /// The number of acquisition rows an ion holds.
        /// </summary>
        public const int IonRows = 5;

        /// <summary>
        /// One acquisition row of an ion: in SIR mode only the parent mass and cone voltage count.
        /// </summary>
        public class AcquisitionDetails
        {
            public int AcquisitionDetails_ID;
            public float AcquisitionDetails_ParentMass;
            public float AcquisitionDetails_ProductMass;
            public float AcquisitionDetails_CV;
            public float AcquisitionDetails_CE;
        }

        /// <summary>
        /// The spectrum of an ion; SpectrumID is 0 for one not yet stored.
        /// </summary>
        public class Spectrum
        {
            public int SpectrumID;
            public string SpectrumString = "";
        }

        /// <summary>
        /// The ion of the compound in one ion mode: its acquisition rows, null where a slot is
        /// empty, which of them to delete or update, and its spectrum.
        /// </summary>
        public class IonDetailsData
        {
            public int ionDetailsID;
            public AcquisitionDetails[] row = new AcquisitionDetails[IonRows];
            public bool[] toDelete = new bool[IonRows];
            public bool[] isDirty = new bool[IonRows];
            public Spectrum spectra = new Spectrum();
            public bool dirtySpectrum;
            public bool deleteSpectrum;
        }

        /// <summary>
        /// The compound's retention time in an analysis, and whether it has been changed.
        /// </summary>
        public class AnalysisRT
        {
            public float rt;
            public bool dirty;
        }

        private CompoundDatabase.TransMode mode;
        private CompoundDataRow compoundDetails;
        private bool compoundDetailsChanged = false;
        private List<GroupDataRow> groups = new List<GroupDataRow>();
        private CompoundsInGroupDataset compoundGroups = new CompoundsInGroupDataset();
        private Dictionary<int, IonDetailsData> ionDetails = new Dictionary<int, IonDetailsData>();
        private Dictionary<int, AnalysisRT> retentionTimes = new Dictionary<int, AnalysisRT>();
        private bool useAdditionalGroups = false;
        private bool updateMatchingChromatography = false;
        private string summary = "";

        /// <summary>
        /// Creates the data for a new compound, with empty details, or for one still to be chosen,
        /// in the database mode given.
        /// </summary>
        public ModifyCompoundWizardData(bool isNewCompound, CompoundDatabase.TransMode mode)
        {
            this.mode = mode;
            if (isNewCompound)
            {
                compoundDetails = new CompoundDataRow();
            }
        }

        /// <summary>
        /// The database mode the compound's ions are edited in.
        /// </summary>
        public CompoundDatabase.TransMode Mode
        {
            get
            {
                return mode;
            }
        }

        /// <summary>
        /// The compound's details; its CompoundID is 0 for a new compound.
        /// </summary>
        public CompoundDataRow CompoundDetails
        {
            get
            {
                return compoundDetails;
            }
            set
            {
                compoundDetails = value;
            }
        }

        /// <summary>
        /// The key of the compound: that of its details, 0 for a new compound.
        /// </summary>
        public int CompoundID
        {
            get
            {
                return compoundDetails.CompoundID;
            }
        }

        /// <summary>
        /// Whether the details or groups differ from those stored.
        /// </summary>
        public bool CompoundDetailsChanged
        {
            get
            {
                return compoundDetailsChanged;
            }
            set
            {
                compoundDetailsChanged = value;
            }
        }

        /// <summary>
        /// The groups the compound is to be in; a new group has a GroupID of 0.
        /// </summary>
        public List<GroupDataRow> Groups
        {
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// The compound's places in groups as stored.
        /// </summary>
        public CompoundsInGroupDataset CompoundGroups
        {
            get
            {
                return compoundGroups;
            }
        }

        /// <summary>
        /// The compound's ions, by IonModeID.
        /// </summary>
        public Dictionary<int, IonDetailsData> IonDetails
        {
            get
            {
                return ionDetails;
            }
        }

        /// <summary>
        /// The compound's retention times, by AnalysisID.
        /// </summary>
        public Dictionary<int, AnalysisRT> RetentionTimes
        {
            get
            {
                return retentionTimes;
            }
        }

        /// <summary>
        /// Whether the page shows the box for groups beyond the first three.
        /// </summary>
        public bool UseAdditionalGroups
        {
            get
            {
                return useAdditionalGroups;
            }
            set
            {
                useAdditionalGroups = value;
            }
        }

        /// <summary>
        /// Whether a changed retention time is also written to every method with the same
        /// chromatography.
        /// </summary>
        public bool UpdateMatchingChromatography
        {
            get
            {
                return updateMatchingChromatography;
            }
            set
            {
                updateMatchingChromatography = value;
            }
        }

        /// <summary>
        /// What the wizard changed, for the summary page.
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
        /// Reads the stored ions of the compound in the database mode, with their acquisition rows
        /// and spectra, and its retention time in each analysis that holds one of them.
        /// </summary>
        public void LoadIonDetails(CompoundDatabase db)
        {
            ionDetails.Clear();
            retentionTimes.Clear();
            if (CompoundID <= 0)
            {
                return;
            }

            IonDetailsDataSet ions = new IonDetailsDataSet(mode) { CompoundID = CompoundID };
            ions.FillFromDB(db);
            SIRAcquisitionDetailsDataSet sirRows = new SIRAcquisitionDetailsDataSet();
            sirRows.FillFromDB(db);
            MRMAcquisitionDetailsDataSet mrmRows = new MRMAcquisitionDetailsDataSet();
            mrmRows.FillFromDB(db);
            SpectrumDataset spectra = new SpectrumDataset();
            spectra.FillFromDB(db);
            foreach (IonDetailsDataRow ion in ions.Dic.Values)
            {
                if (ionDetails.ContainsKey(ion.IonModeID))
                {
                    continue;
                }
                IonDetailsData data = new IonDetailsData();
                data.ionDetailsID = ion.IonDetailsID;
                int[] slots = { ion.AcquisitionDetails1, ion.AcquisitionDetails2, ion.AcquisitionDetails3, ion.AcquisitionDetails4, ion.AcquisitionDetails5 };
                for (int i = 0; i < IonRows; i++)
                {
                    SIRAcquisitionDetailsDataRow sir = CompoundDatabase.IsSIR(mode) ? sirRows[slots[i]] : null;
                    MRMAcquisitionDetailsDataRow mrm = CompoundDatabase.IsSIR(mode) ? null : mrmRows[slots[i]];
                    if (sir != null)
                    {
                        data.row[i] = new AcquisitionDetails() { AcquisitionDetails_ID = sir.AcquisitionDetailsID, AcquisitionDetails_ParentMass = sir.Mass, AcquisitionDetails_CV = sir.CV };
                    }
                    else if (mrm != null)
                    {
                        data.row[i] = new AcquisitionDetails() { AcquisitionDetails_ID = mrm.AcquisitionDetailsID, AcquisitionDetails_ParentMass = mrm.ParentMass, AcquisitionDetails_ProductMass = mrm.ProductMass, AcquisitionDetails_CV = mrm.CV, AcquisitionDetails_CE = mrm.CE };
                    }
                }
                if (spectra.Contains(ion.SpectrumID))
                {
                    data.spectra.SpectrumID = ion.SpectrumID;
                    data.spectra.SpectrumString = spectra[ion.SpectrumID].Spectrum;
                }
                ionDetails[ion.IonModeID] = data;
            }
            if (ions.Dic.Count == 0)
            {
                return;
            }

            AnalysesDataset analyses = new AnalysesDataset();
            analyses.FillFromDB(db);
            CompoundsInAnalysesDataSet compoundsInAnalyses = new CompoundsInAnalysesDataSet();
            compoundsInAnalyses.FillFromDB(db);
            QuantitationDetailsDataSet quantitation = new QuantitationDetailsDataSet();
            quantitation.IonDetailIDs.AddRange(ions.Dic.Keys);
            quantitation.FillFromDB(db);
            foreach (CompoundsInAnalysesDataRow link in compoundsInAnalyses.Dic.Values)
            {
                AnalysesDataRow analysis = analyses[link.AnalysisID];
                if (analysis == null || retentionTimes.ContainsKey(analysis.AnalysisID) || !ions.Contains(link.IonDetailsID))
                {
                    continue;
                }
                foreach (QuantitationDetailsDataRow row in quantitation.Dic.Values)
                {
                    if (row.QuantitationDetails_IonDetailsID == link.IonDetailsID && row.QuantitationDetails_MethodID == analysis.MethodID)
                    {
                        retentionTimes[analysis.AnalysisID] = new AnalysisRT() { rt = row.QuantitationDetails_RT };
                        break;
                    }
                }
            }
        }
    }
}
