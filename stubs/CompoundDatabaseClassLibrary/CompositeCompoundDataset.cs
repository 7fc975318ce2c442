// Stand-in for the outside library CompoundDatabaseClassLibrary: the datasets that join chosen
// compound ions with their compounds and their SIR or MRM acquisition rows, one row an acquisition
// row, grouped by compound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// An acquisition row of a compound ion, with its compound.
    /// </summary>
    public class CompositeBaseDataRow : DataRow
    {
        /// <summary>
        /// The key of the compound.
        /// </summary>
        public int Compound_ID { get; set; }

        /// <summary>
        /// The name of the compound.
        /// </summary>
        public string Compound_Name { get; set; } = "";

        /// <summary>
        /// The key of the ion.
        /// </summary>
        public int IonDetails_ID { get; set; }

        /// <summary>
        /// The SIR or MRM acquisition row.
        /// </summary>
        public DataRow AcquisitionDetails { get; set; }
    }

    /// <summary>
    /// Base of the composite datasets: the acquisition rows of the chosen ions, keyed by their
    /// place, grouped by compound.
    /// </summary>
    public abstract class CompositeCompoundDataset : Dataset
    {
        private List<int> ionDetailsIDs;
        private string acquisitionTable;
        private Func<DataRow> newAcquisitionRow;

        internal CompositeCompoundDataset(List<int> ionDetailsIDs, string acquisitionTable, Func<DataRow> newAcquisitionRow)
            : base("IonDetails")
        {
            this.ionDetailsIDs = ionDetailsIDs;
            this.acquisitionTable = acquisitionTable;
            this.newAcquisitionRow = newAcquisitionRow;
        }

        /// <summary>
        /// Reads the acquisition rows of the chosen ions, compound by compound.
        /// </summary>
        public override void FillFromDB(CompoundDatabase db)
        {
            Dic.Clear();
            IEnumerable<System.Data.DataRow> ions = ionDetailsIDs.Select(id => db.Find("IonDetails", id)).Where(ion => ion != null)
                .OrderBy(ion => (int)ion["CompoundID"]).ThenBy(ion => (int)ion["IonDetailsID"]);
            foreach (System.Data.DataRow ion in ions)
            {
                System.Data.DataRow compound = db.Find("Compound", (int)ion["CompoundID"]);
                for (int slot = 1; slot <= 5; slot++)
                {
                    System.Data.DataRow acquisition = db.Find(acquisitionTable, (int)ion["AcquisitionDetails" + slot]);
                    if (compound != null && acquisition != null)
                    {
                        CompositeBaseDataRow row = new CompositeBaseDataRow();
                        row.Compound_ID = (int)compound["CompoundID"];
                        row.Compound_Name = (string)compound["Name"];
                        row.IonDetails_ID = (int)ion["IonDetailsID"];
                        row.AcquisitionDetails = NewRow(acquisition, db);
                        Dic[Dic.Count + 1] = row;
                    }
                }
            }
        }

        internal override DataRow NewRow(System.Data.DataRow source, CompoundDatabase db)
        {
            DataRow row = newAcquisitionRow();
            row.Read(source);
            return row;
        }
    }

    /// <summary>
    /// The MRM transitions of the chosen ions.
    /// </summary>
    public class CompositeCompoundDataSetMRM : CompositeCompoundDataset
    {
        /// <summary>
        /// Creates the dataset for the ions of the given keys.
        /// </summary>
        public CompositeCompoundDataSetMRM(List<int> ionDetailsIDs)
            : base(ionDetailsIDs, "MRMAcquisitionDetails", () => new MRMAcquisitionDetailsDataRow())
        {
        }
    }

    /// <summary>
    /// The SIR ions of the chosen ions.
    /// </summary>
    public class CompositeCompoundDataSetSIR : CompositeCompoundDataset
    {
        /// <summary>
        /// Creates the dataset for the ions of the given keys.
        /// </summary>
        public CompositeCompoundDataSetSIR(List<int> ionDetailsIDs)
            : base(ionDetailsIDs, "SIRAcquisitionDetails", () => new SIRAcquisitionDetailsDataRow())
        {
        }
    }
}
