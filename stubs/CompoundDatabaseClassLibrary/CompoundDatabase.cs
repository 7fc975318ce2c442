// Stand-in for the outside library CompoundDatabaseClassLibrary. The real library keeps the
// compound database in its own file format; this stand-in keeps every table in one
// System.Data.DataSet, read from and saved to the database file as XML with its schema. Keys are
// integers given on insert.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// An open compound database file.
    /// </summary>
    public class CompoundDatabase : IDisposable
    {
        /// <summary>
        /// The database's mode and the ion types, used as flags: the value 1 marks SIR and the
        /// value 2 marks MRM.
        /// </summary>
        public enum TransMode
        {
            TARGET_ION = 0x0001,
            QUALIFIER_ION = 0x0002,
            RECONSTRUCTED = 0x0004,
            REJECT_ION = 0x0008,
            TM_SIR = 0x0011,
            TM_MRM = 0x0012,
            TM_HMDB_SIR = 0x0021,
            TM_HMDB_MRM = 0x0022,
            TM_LIPIDMAPS_SIR = 0x0041,
            TM_LIPIDMAPS_MRM = 0x0042,
            TM_ALL_SIR = 0x0081,
            TM_ALL_MRM = 0x0082,
            TM_COLUMN = 0x0100,
            ADVANCED = 0x0202
        }

        /// <summary>
        /// Told when the database has changed and the datasets should be read again.
        /// </summary>
        public delegate void DatabaseUpdateEventHandler();

        /// <summary>
        /// Each table: its name, its key column, then its other columns. A column is text unless
        /// its name ends in :i (integer), :b (true or false) or :f (number).
        /// </summary>
        private static readonly string[] Schema =
        {
            "Compound CompoundID CAS Formula Mass Name Structure Info",
            "Groups GroupsID Name",
            "CompoundsInGroup CompoundsInGroupID GroupID:i CompoundID:i",
            "Analyses AnalysisID Name Info Summary MethodID:i IonExportMode:i",
            "CompoundsInAnalysis CompoundsInAnalysisID AnalysisID:i IonDetailsID:i",
            "Methods MethodID Name GUID GC:b InletType AutosamplerType DetectorType1 DetectorType2 ColumnID:i Summary Advice StatusMode",
            "MethodBlob MethodBlobID MethodID:i Blob Extension",
            "Columns ColumnsID Name ChemistryID:i ParticleID:i DiameterID:i LengthID:i PartNo Info GC:b",
            "ColumnChemistry ColumnChemistryID Name GC:b",
            "ColumnParticle ColumnParticleID Name GC:b",
            "ColumnLength ColumnLengthID Name GC:b",
            "ColumnDiameter ColumnDiameterID Name GC:b",
            "IonDetails IonDetailsID CompoundID:i IonModeID:i SpectrumID:i AcquisitionDetails1:i AcquisitionDetails2:i AcquisitionDetails3:i AcquisitionDetails4:i AcquisitionDetails5:i Type:i",
            "Spectrum SpectrumID Spectrum",
            "SIRAcquisitionDetails AcquisitionDetailsID Mass:f CV:f",
            "MRMAcquisitionDetails AcquisitionDetailsID ParentMass:f ProductMass:f CV:f CE:f",
            "QuanIonDetails QuanIonDetailsID AcquisitionDetailsID:i Main:b UseInResponse:b Ratio:f",
            "QuantitationDetails QuantitationDetailsID MethodID:i IonDetailsID:i CompoundTypeID:i UseRRT:b RT:f RRT:f RRTRefID:i IS1ID:i IS2ID:i IS3ID:i IS4ID:i IS5ID:i IS6ID:i CalRefID:i QuanIonDetails1ID:i QuanIonDetails2ID:i QuanIonDetails3ID:i QuanIonDetails4ID:i QuanIonDetails5ID:i UsePPM:b MassWindow:f",
            "CompoundType CompoundTypeID Name",
            "IonMode IonModeID Name"
        };

        private string fileName;
        private DataSet data = new DataSet("CompoundDatabase");

        /// <summary>
        /// Opens the database file, creating it, with its ion modes, when it is missing.
        /// </summary>
        public CompoundDatabase(string fileName)
        {
            this.fileName = fileName;
            foreach (string table in Schema)
            {
                string[] columns = table.Split(' ');
                DataTable dataTable = data.Tables.Add(columns[0]);
                dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns.Add(columns[1], typeof(int)) };
                foreach (string column in columns.Skip(2))
                {
                    string[] nameAndType = column.Split(':');
                    Type type = nameAndType.Length == 1 ? typeof(string) : nameAndType[1] == "i" ? typeof(int) : nameAndType[1] == "b" ? typeof(bool) : typeof(float);
                    dataTable.Columns.Add(nameAndType[0], type).DefaultValue = type == typeof(string) ? (object)"" : Activator.CreateInstance(type);
                }
            }

            if (File.Exists(fileName))
            {
                data.ReadXml(fileName, XmlReadMode.IgnoreSchema);
                data.AcceptChanges();
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                foreach (string ionMode in new string[] { "ES+", "ES-", "APCI+", "APCI-" })
                {
                    Insert("IonMode", new Dictionary<string, object> { { "Name", ionMode } });
                }
                Save();
            }
        }

        /// <summary>
        /// True when the mode or ion type is a SIR one.
        /// </summary>
        public static bool IsSIR(TransMode mode)
        {
            return ((int)mode & (int)TransMode.TARGET_ION) != 0;
        }

        /// <summary>
        /// True when the mode or ion type is an MRM one.
        /// </summary>
        public static bool IsMRM(TransMode mode)
        {
            return ((int)mode & (int)TransMode.QUALIFIER_ION) != 0;
        }

        /// <summary>
        /// True when an ion of the given type belongs to mode; a mode that is neither SIR nor MRM
        /// takes every ion.
        /// </summary>
        internal static bool IsIonOfMode(int type, TransMode mode)
        {
            return (!IsSIR(mode) && !IsMRM(mode)) || (IsSIR(mode) && IsSIR((TransMode)type)) || (IsMRM(mode) && IsMRM((TransMode)type));
        }

        /// <summary>
        /// The rows of a table, in the order of their keys.
        /// </summary>
        internal IEnumerable<System.Data.DataRow> Rows(string table)
        {
            return data.Tables[table].Select("", data.Tables[table].PrimaryKey[0].ColumnName);
        }

        /// <summary>
        /// The name of the key column of table.
        /// </summary>
        internal string KeyOf(string table)
        {
            return data.Tables[table].PrimaryKey[0].ColumnName;
        }

        /// <summary>
        /// The names of the columns of table.
        /// </summary>
        internal IEnumerable<string> ColumnsOf(string table)
        {
            return data.Tables[table].Columns.Cast<DataColumn>().Select(column => column.ColumnName);
        }

        /// <summary>
        /// The row of table with the key id, or null.
        /// </summary>
        internal System.Data.DataRow Find(string table, int id)
        {
            return data.Tables[table].Rows.Find(id);
        }

        /// <summary>
        /// Adds a row to table under the next free key, which it returns; keys among values are
        /// ignored.
        /// </summary>
        internal int Insert(string table, IDictionary<string, object> values)
        {
            DataTable dataTable = data.Tables[table];
            System.Data.DataRow row = dataTable.NewRow();
            int key = 1;
            foreach (System.Data.DataRow existing in dataTable.Select())
            {
                key = Math.Max(key, (int)existing[0] + 1);
            }
            Write(row, values);
            row[0] = key;
            dataTable.Rows.Add(row);
            return key;
        }

        /// <summary>
        /// Writes values into the columns of row that they name.
        /// </summary>
        internal static void Write(System.Data.DataRow row, IDictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> value in values)
            {
                DataColumn column = row.Table.Columns[value.Key];
                if (column != null)
                {
                    row[column] = value.Value == null ? column.DefaultValue : Convert.ChangeType(value.Value, column.DataType);
                }
            }
        }

        /// <summary>
        /// Writes the file, then keeps the changes made since the last save; when the write fails
        /// they stay to be discarded.
        /// </summary>
        internal void Save()
        {
            data.WriteXml(fileName, XmlWriteMode.WriteSchema);
            data.AcceptChanges();
        }

        /// <summary>
        /// Drops the changes made since the last save.
        /// </summary>
        internal void Discard()
        {
            data.RejectChanges();
        }

        /// <summary>
        /// Adds count test compounds, each in the group "Test Compounds" with one ion of each mode,
        /// and saves the file.
        /// </summary>
        public void CreateTestDatabase(int count)
        {
            int group = Insert("Groups", new Dictionary<string, object> { { "Name", "Test Compounds" } });
            for (int i = 1; i <= count; i++)
            {
                float mass = 12.0f * i + 1.008f * (2 * i + 2);
                int compound = Insert("Compound", new Dictionary<string, object> { { "Name", "Test Compound " + i }, { "Formula", "C" + i + "H" + (2 * i + 2) }, { "Mass", mass.ToString("F4") } });
                Insert("CompoundsInGroup", new Dictionary<string, object> { { "GroupID", group }, { "CompoundID", compound } });
                int sir = Insert("SIRAcquisitionDetails", new Dictionary<string, object> { { "Mass", mass + 1.007f }, { "CV", 20 } });
                int mrm = Insert("MRMAcquisitionDetails", new Dictionary<string, object> { { "ParentMass", mass + 1.007f }, { "ProductMass", mass / 2 }, { "CV", 20 }, { "CE", 15 } });
                Insert("IonDetails", new Dictionary<string, object> { { "CompoundID", compound }, { "IonModeID", 1 }, { "AcquisitionDetails1", sir }, { "Type", (int)TransMode.TARGET_ION } });
                Insert("IonDetails", new Dictionary<string, object> { { "CompoundID", compound }, { "IonModeID", 1 }, { "AcquisitionDetails1", mrm }, { "Type", (int)TransMode.QUALIFIER_ION } });
            }
            Save();
        }

        /// <summary>
        /// Sets up the database for ASMS work with its compound types, then saves the file and
        /// calls refresh.
        /// </summary>
        public void CreateASMSDatabase(DatabaseUpdateEventHandler refresh)
        {
            foreach (string compoundType in new string[] { "Analyte", "Internal Standard" })
            {
                Insert("CompoundType", new Dictionary<string, object> { { "Name", compoundType } });
            }
            Save();
            if (refresh != null)
            {
                refresh();
            }
        }

        /// <summary>
        /// Nothing is held open between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The SIR and MRM tests as extension methods of TransMode.
    /// </summary>
    public static class TransModeExtensions
    {
        /// <summary>
        /// True when the mode or ion type is a SIR one.
        /// </summary>
        public static bool IsSIR(this CompoundDatabase.TransMode mode)
        {
            return CompoundDatabase.IsSIR(mode);
        }

        /// <summary>
        /// True when the mode or ion type is an MRM one.
        /// </summary>
        public static bool IsMRM(this CompoundDatabase.TransMode mode)
        {
            return CompoundDatabase.IsMRM(mode);
        }
    }
}
