// Stand-in for the outside library CompoundDatabaseClassLibrary: the datasets, each of which reads
// the rows of one table (joined with others where its name says so) from the database into Dic,
// keyed by the row's key. Filter properties set before FillFromDB narrow what it reads.
using System.Collections.Generic;
using System.Linq;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// Base of the datasets: the rows of one table, keyed by their key.
    /// </summary>
    public abstract class Dataset
    {
        private string table;
        private Dictionary<int, DataRow> dic = new Dictionary<int, DataRow>();

        internal Dataset(string table)
        {
            this.table = table;
        }

        /// <summary>
        /// The rows read by the last FillFromDB, keyed by their key.
        /// </summary>
        public Dictionary<int, DataRow> Dic
        {
            get
            {
                return dic;
            }
        }

        /// <summary>
        /// Reads the table's rows that pass the dataset's filters, in the order of their keys.
        /// </summary>
        public virtual void FillFromDB(CompoundDatabase db)
        {
            dic.Clear();
            foreach (System.Data.DataRow source in db.Rows(table))
            {
                if (Includes(source, db))
                {
                    dic[(int)source[0]] = NewRow(source, db);
                }
            }
        }

        /// <summary>
        /// True when the dataset holds a row with the key id.
        /// </summary>
        public bool Contains(int id)
        {
            return dic.ContainsKey(id);
        }

        internal virtual bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return true;
        }

        internal abstract DataRow NewRow(System.Data.DataRow source, CompoundDatabase db);
    }

    /// <summary>
    /// A dataset whose rows are of type T.
    /// </summary>
    public abstract class Dataset<T> : Dataset where T : DataRow, new()
    {
        internal Dataset(string table)
            : base(table)
        {
        }

        /// <summary>
        /// The row with the key id, or null when there is none.
        /// </summary>
        public T this[int id]
        {
            get
            {
                DataRow row;
                Dic.TryGetValue(id, out row);
                return row as T;
            }
        }

        internal override DataRow NewRow(System.Data.DataRow source, CompoundDatabase db)
        {
            T row = new T();
            row.Read(source);
            return row;
        }
    }

    /// <summary>
    /// The compounds, without their ions.
    /// </summary>
    public class CompoundDataset : Dataset<CompoundDataRow>
    {
        /// <summary>
        /// Creates the dataset for every compound.
        /// </summary>
        public CompoundDataset()
            : base("Compound")
        {
        }
    }

    /// <summary>
    /// The groups of compounds.
    /// </summary>
    public class GroupDataset : Dataset<GroupDataRow>
    {
        /// <summary>
        /// Creates the dataset for every group.
        /// </summary>
        public GroupDataset()
            : base("Groups")
        {
        }
    }

    /// <summary>
    /// The places of compounds in groups.
    /// </summary>
    public class CompoundsInGroupDataset : Dataset<CompoundsInGroupDataRow>
    {
        private int compoundID = -1;

        /// <summary>
        /// Creates the dataset for every compound.
        /// </summary>
        public CompoundsInGroupDataset()
            : base("CompoundsInGroup")
        {
        }

        /// <summary>
        /// The compound whose groups are read; -1, the default, reads those of every compound.
        /// </summary>
        public int CompoundID
        {
            get
            {
                return compoundID;
            }
            set
            {
                compoundID = value;
            }
        }

        /// <summary>
        /// The groups of each compound read, by CompoundID.
        /// </summary>
        public Dictionary<int, List<int>> CompoundsLookup
        {
            get
            {
                Dictionary<int, List<int>> lookup = new Dictionary<int, List<int>>();
                foreach (CompoundsInGroupDataRow row in Dic.Values)
                {
                    if (!lookup.ContainsKey(row.CompoundID))
                    {
                        lookup[row.CompoundID] = new List<int>();
                    }
                    lookup[row.CompoundID].Add(row.GroupID);
                }
                return lookup;
            }
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return compoundID == -1 || (int)source["CompoundID"] == compoundID;
        }
    }

    /// <summary>
    /// The analyses.
    /// </summary>
    public class AnalysesDataset : Dataset<AnalysesDataRow>
    {
        private CompoundDatabase.TransMode? mode = null;
        private List<int> analysisIDs = null;

        /// <summary>
        /// Creates the dataset for every analysis.
        /// </summary>
        public AnalysesDataset()
            : base("Analyses")
        {
        }

        /// <summary>
        /// Creates the dataset for the analyses that hold an ion of mode, or no ion at all.
        /// </summary>
        public AnalysesDataset(CompoundDatabase.TransMode mode)
            : base("Analyses")
        {
            this.mode = mode;
        }

        /// <summary>
        /// Creates the dataset for the analyses of the given keys.
        /// </summary>
        public AnalysesDataset(List<int> analysisIDs)
            : base("Analyses")
        {
            this.analysisIDs = analysisIDs;
        }

        /// <summary>
        /// Adds a row read elsewhere, under its AnalysisID.
        /// </summary>
        public void AddRow(AnalysesDataRow row, DataRow.MODE mode)
        {
            Dic[row.AnalysisID] = row;
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            if (analysisIDs != null)
            {
                return analysisIDs.Contains((int)source[0]);
            }
            if (mode == null)
            {
                return true;
            }
            List<int> types = db.Rows("CompoundsInAnalysis").Where(c => (int)c["AnalysisID"] == (int)source[0])
                .Select(c => db.Find("IonDetails", (int)c["IonDetailsID"])).Where(i => i != null).Select(i => (int)i["Type"]).ToList();
            return types.Count == 0 || types.Any(type => CompoundDatabase.IsIonOfMode(type, mode.Value));
        }
    }

    /// <summary>
    /// The compound ions of analyses.
    /// </summary>
    public class CompoundsInAnalysesDataSet : Dataset<CompoundsInAnalysesDataRow>
    {
        private List<int> analysisIDs = null;

        /// <summary>
        /// Creates the dataset for every analysis.
        /// </summary>
        public CompoundsInAnalysesDataSet()
            : base("CompoundsInAnalysis")
        {
        }

        /// <summary>
        /// Creates the dataset for one analysis.
        /// </summary>
        public CompoundsInAnalysesDataSet(int analysisID)
            : this(new List<int> { analysisID })
        {
        }

        /// <summary>
        /// Creates the dataset for the analyses of the given keys.
        /// </summary>
        public CompoundsInAnalysesDataSet(List<int> analysisIDs)
            : base("CompoundsInAnalysis")
        {
            this.analysisIDs = analysisIDs;
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return analysisIDs == null || analysisIDs.Contains((int)source["AnalysisID"]);
        }
    }

    /// <summary>
    /// The analyses that hold an ion of a compound.
    /// </summary>
    public class AnalysesForCompoundDataset : Dataset<AnalysesForCompoundDataRow>
    {
        private CompoundDatabase.TransMode mode;
        private int compoundID = 0;

        /// <summary>
        /// Creates the dataset for the analyses that hold an ion of mode of the compound.
        /// </summary>
        public AnalysesForCompoundDataset(CompoundDatabase.TransMode mode)
            : base("Analyses")
        {
            this.mode = mode;
        }

        /// <summary>
        /// The compound whose analyses are read.
        /// </summary>
        public int CompoundID
        {
            get
            {
                return compoundID;
            }
            set
            {
                compoundID = value;
            }
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return db.Rows("CompoundsInAnalysis").Where(c => (int)c["AnalysisID"] == (int)source[0])
                .Select(c => db.Find("IonDetails", (int)c["IonDetailsID"]))
                .Any(i => i != null && (int)i["CompoundID"] == compoundID && CompoundDatabase.IsIonOfMode((int)i["Type"], mode));
        }
    }

    /// <summary>
    /// The instrument methods.
    /// </summary>
    public class MethodsDataset : Dataset<MethodsDataRow>
    {
        /// <summary>
        /// Creates the dataset for every method.
        /// </summary>
        public MethodsDataset()
            : base("Methods")
        {
        }
    }

    /// <summary>
    /// The files of methods.
    /// </summary>
    public class MethodBlobsDataset : Dataset<MethodBlobsDataRow>
    {
        private int? methodID = null;

        /// <summary>
        /// Creates the dataset for the files of every method.
        /// </summary>
        public MethodBlobsDataset()
            : base("MethodBlob")
        {
        }

        /// <summary>
        /// Creates the dataset for the files of one method.
        /// </summary>
        public MethodBlobsDataset(int methodID)
            : base("MethodBlob")
        {
            this.methodID = methodID;
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return methodID == null || (int)source["MethodID"] == methodID;
        }
    }

    /// <summary>
    /// Base of the datasets of columns and column parts, which may leave out the GC ones.
    /// </summary>
    public abstract class GCDataset<T> : Dataset<T> where T : DataRow, new()
    {
        private bool includeGC;

        internal GCDataset(string table, bool includeGC)
            : base(table)
        {
            this.includeGC = includeGC;
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return includeGC || !(bool)source["GC"];
        }
    }

    /// <summary>
    /// The columns.
    /// </summary>
    public class ColumnDataset : GCDataset<ColumnDataRow>
    {
        /// <summary>
        /// Creates the dataset for every column.
        /// </summary>
        public ColumnDataset()
            : this(true)
        {
        }

        /// <summary>
        /// Creates the dataset for the columns, leaving out the GC ones unless includeGC is set.
        /// </summary>
        public ColumnDataset(bool includeGC)
            : base("Columns", includeGC)
        {
        }
    }

    /// <summary>
    /// The columns, each with the names of its parts.
    /// </summary>
    public class CompositeColumnDataset : GCDataset<CompositeColumnDataRow>
    {
        /// <summary>
        /// Creates the dataset for the columns, leaving out the GC ones unless includeGC is set.
        /// </summary>
        public CompositeColumnDataset(bool includeGC)
            : base("Columns", includeGC)
        {
        }

        internal override DataRow NewRow(System.Data.DataRow source, CompoundDatabase db)
        {
            CompositeColumnDataRow row = (CompositeColumnDataRow)base.NewRow(source, db);
            row.Chemistry = PartName(db, "ColumnChemistry", row.ChemistryID);
            row.Particle = PartName(db, "ColumnParticle", row.ParticleID);
            row.Diameter = PartName(db, "ColumnDiameter", row.DiameterID);
            row.Length = PartName(db, "ColumnLength", row.LengthID);
            return row;
        }

        private static string PartName(CompoundDatabase db, string table, int id)
        {
            System.Data.DataRow part = db.Find(table, id);
            return part == null ? "" : (string)part["Name"];
        }
    }

    /// <summary>
    /// The column chemistries.
    /// </summary>
    public class ColumnChemistryDataset : GCDataset<ColumnBaseDataRow>
    {
        /// <summary>
        /// Creates the dataset for every chemistry.
        /// </summary>
        public ColumnChemistryDataset()
            : this(true)
        {
        }

        /// <summary>
        /// Creates the dataset, leaving out the GC chemistries unless includeGC is set.
        /// </summary>
        public ColumnChemistryDataset(bool includeGC)
            : base("ColumnChemistry", includeGC)
        {
        }
    }

    /// <summary>
    /// The column lengths.
    /// </summary>
    public class ColumnLengthDataset : GCDataset<ColumnBaseDataRow>
    {
        /// <summary>
        /// Creates the dataset for every length.
        /// </summary>
        public ColumnLengthDataset()
            : this(true)
        {
        }

        /// <summary>
        /// Creates the dataset, leaving out the GC lengths unless includeGC is set.
        /// </summary>
        public ColumnLengthDataset(bool includeGC)
            : base("ColumnLength", includeGC)
        {
        }
    }

    /// <summary>
    /// The column diameters.
    /// </summary>
    public class ColumnDiameterDataset : GCDataset<ColumnBaseDataRow>
    {
        /// <summary>
        /// Creates the dataset for every diameter.
        /// </summary>
        public ColumnDiameterDataset()
            : this(true)
        {
        }

        /// <summary>
        /// Creates the dataset, leaving out the GC diameters unless includeGC is set.
        /// </summary>
        public ColumnDiameterDataset(bool includeGC)
            : base("ColumnDiameter", includeGC)
        {
        }
    }

    /// <summary>
    /// The column particle sizes.
    /// </summary>
    public class ColumnParticleDataset : GCDataset<ColumnBaseDataRow>
    {
        /// <summary>
        /// Creates the dataset for every particle size.
        /// </summary>
        public ColumnParticleDataset()
            : this(true)
        {
        }

        /// <summary>
        /// Creates the dataset, leaving out the GC particle sizes unless includeGC is set.
        /// </summary>
        public ColumnParticleDataset(bool includeGC)
            : base("ColumnParticle", includeGC)
        {
        }
    }

    /// <summary>
    /// The ions of compounds.
    /// </summary>
    public class IonDetailsDataSet : Dataset<IonDetailsDataRow>
    {
        private CompoundDatabase.TransMode? mode = null;
        private int compoundID = -1;

        /// <summary>
        /// Creates the dataset for every ion.
        /// </summary>
        public IonDetailsDataSet()
            : base("IonDetails")
        {
        }

        /// <summary>
        /// Creates the dataset for the ions of mode.
        /// </summary>
        public IonDetailsDataSet(CompoundDatabase.TransMode mode)
            : base("IonDetails")
        {
            this.mode = mode;
        }

        /// <summary>
        /// The compound whose ions are read; -1, the default, reads those of every compound.
        /// </summary>
        public int CompoundID
        {
            get
            {
                return compoundID;
            }
            set
            {
                compoundID = value;
            }
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return (compoundID == -1 || (int)source["CompoundID"] == compoundID) && (mode == null || CompoundDatabase.IsIonOfMode((int)source["Type"], mode.Value));
        }
    }

    /// <summary>
    /// The compound ions of a mode, each joined with its compound and the name of its ion mode,
    /// keyed by IonDetailsID.
    /// </summary>
    public class CompoundsDataset : Dataset<CompoundsRow>
    {
        private CompoundDatabase.TransMode? mode = null;
        private int compoundID = -1;

        /// <summary>
        /// Creates the dataset for the compound ions of mode.
        /// </summary>
        public CompoundsDataset(CompoundDatabase.TransMode mode)
            : base("IonDetails")
        {
            this.mode = mode;
        }

        /// <summary>
        /// Creates the dataset for the ions of one compound.
        /// </summary>
        public CompoundsDataset(int compoundID)
            : base("IonDetails")
        {
            this.compoundID = compoundID;
        }

        /// <summary>
        /// The row of the ion with the key ionDetailsID, or null.
        /// </summary>
        public CompoundsRow FindFromIonDetailsID(int ionDetailsID)
        {
            return this[ionDetailsID];
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return (mode == null || CompoundDatabase.IsIonOfMode((int)source["Type"], mode.Value))
                && (compoundID == -1 || (int)source["CompoundID"] == compoundID)
                && db.Find("Compound", (int)source["CompoundID"]) != null;
        }

        internal override DataRow NewRow(System.Data.DataRow source, CompoundDatabase db)
        {
            CompoundsRow row = (CompoundsRow)base.NewRow(source, db);
            row.Read(db.Find("Compound", row.CompoundID));
            System.Data.DataRow ionMode = db.Find("IonMode", row.IonModeID);
            row.IonMode = ionMode == null ? "" : (string)ionMode["Name"];
            return row;
        }
    }

    /// <summary>
    /// The spectra of ions.
    /// </summary>
    public class SpectrumDataset : Dataset<SpectrumDataRow>
    {
        /// <summary>
        /// Creates the dataset for every spectrum.
        /// </summary>
        public SpectrumDataset()
            : base("Spectrum")
        {
        }
    }

    /// <summary>
    /// The ionisation modes.
    /// </summary>
    public class IonModeDataset : Dataset<IonModeDataRow>
    {
        /// <summary>
        /// Creates the dataset for every ion mode.
        /// </summary>
        public IonModeDataset()
            : base("IonMode")
        {
        }
    }

    /// <summary>
    /// How MRM transitions are acquired.
    /// </summary>
    public class MRMAcquisitionDetailsDataSet : Dataset<MRMAcquisitionDetailsDataRow>
    {
        /// <summary>
        /// Creates the dataset for every MRM transition.
        /// </summary>
        public MRMAcquisitionDetailsDataSet()
            : base("MRMAcquisitionDetails")
        {
        }
    }

    /// <summary>
    /// How SIR ions are acquired.
    /// </summary>
    public class SIRAcquisitionDetailsDataSet : Dataset<SIRAcquisitionDetailsDataRow>
    {
        /// <summary>
        /// Creates the dataset for every SIR ion.
        /// </summary>
        public SIRAcquisitionDetailsDataSet()
            : base("SIRAcquisitionDetails")
        {
        }
    }

    /// <summary>
    /// How the compound ions of methods are quantified.
    /// </summary>
    public class QuantitationDetailsDataSet : Dataset<QuantitationDetailsDataRow>
    {
        private int methodID = 0;
        private List<int> ionDetailIDs = new List<int>();

        /// <summary>
        /// Creates the dataset for every method.
        /// </summary>
        public QuantitationDetailsDataSet()
            : base("QuantitationDetails")
        {
        }

        /// <summary>
        /// The method whose rows are read; 0, the default, reads those of every method.
        /// </summary>
        public int MethodID
        {
            get
            {
                return methodID;
            }
            set
            {
                methodID = value;
            }
        }

        /// <summary>
        /// The ions whose rows are read; when empty, the default, those of every ion.
        /// </summary>
        public List<int> IonDetailIDs
        {
            get
            {
                return ionDetailIDs;
            }
            set
            {
                ionDetailIDs = value;
            }
        }

        internal override bool Includes(System.Data.DataRow source, CompoundDatabase db)
        {
            return (methodID == 0 || (int)source["MethodID"] == methodID) && (ionDetailIDs.Count == 0 || ionDetailIDs.Contains((int)source["IonDetailsID"]));
        }
    }

    /// <summary>
    /// The ions used in quantitation.
    /// </summary>
    public class QuanIonDetailsDataset : Dataset<QuanIonDetailsDataRow>
    {
        /// <summary>
        /// Creates the dataset for every quantitation ion.
        /// </summary>
        public QuanIonDetailsDataset()
            : base("QuanIonDetails")
        {
        }
    }

    /// <summary>
    /// The types of compound.
    /// </summary>
    public class CompoundTypeDataSet : Dataset<CompoundTypeDataRow>
    {
        /// <summary>
        /// Creates the dataset for every compound type.
        /// </summary>
        public CompoundTypeDataSet()
            : base("CompoundType")
        {
        }
    }

    /// <summary>
    /// The datasets of a database check, held together so they can be let go at once.
    /// </summary>
    public class DatasetHolder : System.IDisposable
    {
        /// <summary>
        /// The analyses.
        /// </summary>
        public AnalysesDataset AnalysesDS { get; set; }

        /// <summary>
        /// The quantitation ions.
        /// </summary>
        public QuanIonDetailsDataset QuanIonDetailsDS { get; set; }

        /// <summary>
        /// The MRM acquisition rows.
        /// </summary>
        public MRMAcquisitionDetailsDataSet MrmAcquisitionDetailsDS { get; set; }

        /// <summary>
        /// The SIR acquisition rows.
        /// </summary>
        public SIRAcquisitionDetailsDataSet SirAcquisitionDetailsDS { get; set; }

        /// <summary>
        /// Lets go of the datasets held.
        /// </summary>
        public void Dispose()
        {
            AnalysesDS = null;
            QuanIonDetailsDS = null;
            MrmAcquisitionDetailsDS = null;
            SirAcquisitionDetailsDS = null;
        }
    }
}
