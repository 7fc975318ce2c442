// Stand-in for the outside library CompoundDatabaseClassLibrary: the rows its datasets hold, one
// class a table, each with a property a column.
using System;
using System.Reflection;
using MassSpectrometerClassLibrary.MSDefinitions;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// Base of the rows that the datasets hold.
    /// </summary>
    public class DataRow
    {
        /// <summary>
        /// How a row added to a dataset stands to the database.
        /// </summary>
        public enum MODE
        {
            NOTDIRTY
        }

        /// <summary>
        /// The property that holds column; by default the property of the same name.
        /// </summary>
        internal virtual string PropertyFor(string column)
        {
            return column;
        }

        /// <summary>
        /// Copies the columns of source into the properties that hold them.
        /// </summary>
        internal void Read(System.Data.DataRow source)
        {
            foreach (System.Data.DataColumn column in source.Table.Columns)
            {
                PropertyInfo property = GetType().GetProperty(PropertyFor(column.ColumnName));
                if (property != null)
                {
                    property.SetValue(this, property.PropertyType.IsEnum ? Enum.ToObject(property.PropertyType, source[column]) : Convert.ChangeType(source[column], property.PropertyType));
                }
            }
        }
    }


    /// <summary>
    /// A compound.
    /// </summary>
    public class CompoundDataRow : DataRow
    {
        /// <summary>
        /// The CompoundID column.
        /// </summary>
        public int CompoundID { get; set; }

        /// <summary>
        /// The CAS column.
        /// </summary>
        public string CAS { get; set; } = "";

        /// <summary>
        /// The Formula column.
        /// </summary>
        public string Formula { get; set; } = "";

        /// <summary>
        /// The Mass column.
        /// </summary>
        public string Mass { get; set; } = "";

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The Structure column.
        /// </summary>
        public string Structure { get; set; } = "";

        /// <summary>
        /// The Info column.
        /// </summary>
        public string Info { get; set; } = "";
    }

    /// <summary>
    /// A group of compounds.
    /// </summary>
    public class GroupDataRow : DataRow
    {
        /// <summary>
        /// The GroupID column.
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The key column GroupsID is held in GroupID.
        /// </summary>
        internal override string PropertyFor(string column)
        {
            return column == "GroupsID" ? "GroupID" : column;
        }
    }

    /// <summary>
    /// A compound's place in a group.
    /// </summary>
    public class CompoundsInGroupDataRow : DataRow
    {
        /// <summary>
        /// The CompoundsInGroupID column.
        /// </summary>
        public int CompoundsInGroupID { get; set; }

        /// <summary>
        /// The GroupID column.
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// The CompoundID column.
        /// </summary>
        public int CompoundID { get; set; }
    }

    /// <summary>
    /// An analysis: a method and the compound ions it acquires.
    /// </summary>
    public class AnalysesDataRow : DataRow
    {
        /// <summary>
        /// The AnalysisID column.
        /// </summary>
        public int AnalysisID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The Info column.
        /// </summary>
        public string Info { get; set; } = "";

        /// <summary>
        /// The Summary column.
        /// </summary>
        public string Summary { get; set; } = "";

        /// <summary>
        /// The MethodID column.
        /// </summary>
        public int MethodID { get; set; }

        /// <summary>
        /// The IonExportMode column.
        /// </summary>
        public IonExportMode IonExportMode { get; set; }
    }

    /// <summary>
    /// An analysis that holds an ion of a compound.
    /// </summary>
    public class AnalysesForCompoundDataRow : AnalysesDataRow
    {
    }

    /// <summary>
    /// A compound ion in an analysis.
    /// </summary>
    public class CompoundsInAnalysesDataRow : DataRow
    {
        /// <summary>
        /// The CompoundsInAnalysisID column.
        /// </summary>
        public int CompoundsInAnalysisID { get; set; }

        /// <summary>
        /// The AnalysisID column.
        /// </summary>
        public int AnalysisID { get; set; }

        /// <summary>
        /// The IonDetailsID column.
        /// </summary>
        public int IonDetailsID { get; set; }
    }

    /// <summary>
    /// An instrument method.
    /// </summary>
    public class MethodsDataRow : DataRow
    {
        /// <summary>
        /// The MethodID column.
        /// </summary>
        public int MethodID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The GUID column.
        /// </summary>
        public string GUID { get; set; } = "";

        /// <summary>
        /// The GC column.
        /// </summary>
        public bool GC { get; set; }

        /// <summary>
        /// The InletType column.
        /// </summary>
        public string InletType { get; set; } = "";

        /// <summary>
        /// The AutosamplerType column.
        /// </summary>
        public string AutosamplerType { get; set; } = "";

        /// <summary>
        /// The DetectorType1 column.
        /// </summary>
        public string DetectorType1 { get; set; } = "";

        /// <summary>
        /// The DetectorType2 column.
        /// </summary>
        public string DetectorType2 { get; set; } = "";

        /// <summary>
        /// The ColumnID column.
        /// </summary>
        public int ColumnID { get; set; }

        /// <summary>
        /// The Summary column.
        /// </summary>
        public string Summary { get; set; } = "";

        /// <summary>
        /// The Advice column.
        /// </summary>
        public string Advice { get; set; } = "";

        /// <summary>
        /// The StatusMode column.
        /// </summary>
        public string StatusMode { get; set; } = "";
    }

    /// <summary>
    /// A file of a method, held as hexadecimal text.
    /// </summary>
    public class MethodBlobsDataRow : DataRow
    {
        /// <summary>
        /// The MethodBlobID column.
        /// </summary>
        public int MethodBlobID { get; set; }

        /// <summary>
        /// The MethodID column.
        /// </summary>
        public int MethodID { get; set; }

        /// <summary>
        /// The Blob column.
        /// </summary>
        public string Blob { get; set; } = "";

        /// <summary>
        /// The Extension column.
        /// </summary>
        public string Extension { get; set; } = "";
    }

    /// <summary>
    /// A chromatography column.
    /// </summary>
    public class ColumnDataRow : DataRow
    {
        /// <summary>
        /// The ColumnID column.
        /// </summary>
        public int ColumnID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The ChemistryID column.
        /// </summary>
        public int ChemistryID { get; set; }

        /// <summary>
        /// The ParticleID column.
        /// </summary>
        public int ParticleID { get; set; }

        /// <summary>
        /// The DiameterID column.
        /// </summary>
        public int DiameterID { get; set; }

        /// <summary>
        /// The LengthID column.
        /// </summary>
        public int LengthID { get; set; }

        /// <summary>
        /// The PartNo column.
        /// </summary>
        public string PartNo { get; set; } = "";

        /// <summary>
        /// The Info column.
        /// </summary>
        public string Info { get; set; } = "";

        /// <summary>
        /// The GC column.
        /// </summary>
        public bool GC { get; set; }

        /// <summary>
        /// The key column ColumnsID is held in ColumnID.
        /// </summary>
        internal override string PropertyFor(string column)
        {
            return column == "ColumnsID" ? "ColumnID" : column;
        }
    }

    /// <summary>
    /// A column with the names of its parts.
    /// </summary>
    public class CompositeColumnDataRow : ColumnDataRow
    {
        /// <summary>
        /// The name of the column's chemistry.
        /// </summary>
        public string Chemistry { get; set; } = "";

        /// <summary>
        /// The name of the column's particle size.
        /// </summary>
        public string Particle { get; set; } = "";

        /// <summary>
        /// The name of the column's diameter.
        /// </summary>
        public string Diameter { get; set; } = "";

        /// <summary>
        /// The name of the column's length.
        /// </summary>
        public string Length { get; set; } = "";
    }

    /// <summary>
    /// A column chemistry, particle size, diameter or length.
    /// </summary>
    public class ColumnBaseDataRow : DataRow
    {
        /// <summary>
        /// The ID column.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The GC column.
        /// </summary>
        public bool GC { get; set; }

        /// <summary>
        /// The key column, whatever the part, is held in ID.
        /// </summary>
        internal override string PropertyFor(string column)
        {
            return column.EndsWith("ID") ? "ID" : column;
        }
    }

    /// <summary>
    /// An ion of a compound, with up to five acquisition rows.
    /// </summary>
    public class IonDetailsDataRow : DataRow
    {
        /// <summary>
        /// The IonDetailsID column.
        /// </summary>
        public int IonDetailsID { get; set; }

        /// <summary>
        /// The CompoundID column.
        /// </summary>
        public int CompoundID { get; set; }

        /// <summary>
        /// The IonModeID column.
        /// </summary>
        public int IonModeID { get; set; }

        /// <summary>
        /// The SpectrumID column.
        /// </summary>
        public int SpectrumID { get; set; }

        /// <summary>
        /// The AcquisitionDetails1 column.
        /// </summary>
        public int AcquisitionDetails1 { get; set; }

        /// <summary>
        /// The AcquisitionDetails2 column.
        /// </summary>
        public int AcquisitionDetails2 { get; set; }

        /// <summary>
        /// The AcquisitionDetails3 column.
        /// </summary>
        public int AcquisitionDetails3 { get; set; }

        /// <summary>
        /// The AcquisitionDetails4 column.
        /// </summary>
        public int AcquisitionDetails4 { get; set; }

        /// <summary>
        /// The AcquisitionDetails5 column.
        /// </summary>
        public int AcquisitionDetails5 { get; set; }

        /// <summary>
        /// The Type column.
        /// </summary>
        public int Type { get; set; }
    }

    /// <summary>
    /// A spectrum of an ion.
    /// </summary>
    public class SpectrumDataRow : DataRow
    {
        /// <summary>
        /// The SpectrumID column.
        /// </summary>
        public int SpectrumID { get; set; }

        /// <summary>
        /// The Spectrum column.
        /// </summary>
        public string Spectrum { get; set; } = "";
    }

    /// <summary>
    /// How a SIR ion is acquired.
    /// </summary>
    public class SIRAcquisitionDetailsDataRow : DataRow
    {
        /// <summary>
        /// The AcquisitionDetailsID column.
        /// </summary>
        public int AcquisitionDetailsID { get; set; }

        /// <summary>
        /// The Mass column.
        /// </summary>
        public float Mass { get; set; }

        /// <summary>
        /// The CV column.
        /// </summary>
        public float CV { get; set; }
    }

    /// <summary>
    /// How an MRM transition is acquired.
    /// </summary>
    public class MRMAcquisitionDetailsDataRow : DataRow
    {
        /// <summary>
        /// The AcquisitionDetailsID column.
        /// </summary>
        public int AcquisitionDetailsID { get; set; }

        /// <summary>
        /// The ParentMass column.
        /// </summary>
        public float ParentMass { get; set; }

        /// <summary>
        /// The ProductMass column.
        /// </summary>
        public float ProductMass { get; set; }

        /// <summary>
        /// The CV column.
        /// </summary>
        public float CV { get; set; }

        /// <summary>
        /// The CE column.
        /// </summary>
        public float CE { get; set; }
    }

    /// <summary>
    /// An ion used in quantitation.
    /// </summary>
    public class QuanIonDetailsDataRow : DataRow
    {
        /// <summary>
        /// The QuanIonDetailsID column.
        /// </summary>
        public int QuanIonDetailsID { get; set; }

        /// <summary>
        /// The AcquisitionDetailsID column.
        /// </summary>
        public int AcquisitionDetailsID { get; set; }

        /// <summary>
        /// The Main column.
        /// </summary>
        public bool Main { get; set; }

        /// <summary>
        /// The UseInResponse column.
        /// </summary>
        public bool UseInResponse { get; set; }

        /// <summary>
        /// The Ratio column.
        /// </summary>
        public float Ratio { get; set; }
    }

    /// <summary>
    /// How a compound ion of a method is quantified.
    /// </summary>
    public class QuantitationDetailsDataRow : DataRow
    {
        /// <summary>
        /// The QuantitationDetails_ID column.
        /// </summary>
        public int QuantitationDetails_ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_MethodID column.
        /// </summary>
        public int QuantitationDetails_MethodID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IonDetailsID column.
        /// </summary>
        public int QuantitationDetails_IonDetailsID { get; set; }

        /// <summary>
        /// The QuantitationDetails_CompoundTypeID column.
        /// </summary>
        public int QuantitationDetails_CompoundTypeID { get; set; }

        /// <summary>
        /// The QuantitationDetails_UseRRT column.
        /// </summary>
        public bool QuantitationDetails_UseRRT { get; set; }

        /// <summary>
        /// The QuantitationDetails_RT column.
        /// </summary>
        public float QuantitationDetails_RT { get; set; }

        /// <summary>
        /// The QuantitationDetails_RRT column.
        /// </summary>
        public float QuantitationDetails_RRT { get; set; }

        /// <summary>
        /// The QuantitationDetails_RRTRefID column.
        /// </summary>
        public int QuantitationDetails_RRTRefID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS1ID column.
        /// </summary>
        public int QuantitationDetails_IS1ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS2ID column.
        /// </summary>
        public int QuantitationDetails_IS2ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS3ID column.
        /// </summary>
        public int QuantitationDetails_IS3ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS4ID column.
        /// </summary>
        public int QuantitationDetails_IS4ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS5ID column.
        /// </summary>
        public int QuantitationDetails_IS5ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_IS6ID column.
        /// </summary>
        public int QuantitationDetails_IS6ID { get; set; }

        /// <summary>
        /// The QuantitationDetails_CalRefID column.
        /// </summary>
        public int QuantitationDetails_CalRefID { get; set; }

        /// <summary>
        /// The QuanIonDetails_ID1 column.
        /// </summary>
        public int QuanIonDetails_ID1 { get; set; }

        /// <summary>
        /// The QuanIonDetails_ID2 column.
        /// </summary>
        public int QuanIonDetails_ID2 { get; set; }

        /// <summary>
        /// The QuanIonDetails_ID3 column.
        /// </summary>
        public int QuanIonDetails_ID3 { get; set; }

        /// <summary>
        /// The QuanIonDetails_ID4 column.
        /// </summary>
        public int QuanIonDetails_ID4 { get; set; }

        /// <summary>
        /// The QuanIonDetails_ID5 column.
        /// </summary>
        public int QuanIonDetails_ID5 { get; set; }

        /// <summary>
        /// The QuantitationDetails_UsePPM column.
        /// </summary>
        public bool QuantitationDetails_UsePPM { get; set; }

        /// <summary>
        /// The QuantitationDetails_MassWindow column.
        /// </summary>
        public float QuantitationDetails_MassWindow { get; set; }

        /// <summary>
        /// QuantitationDetailsID is held in QuantitationDetails_ID, QuanIonDetailsnID in
        /// QuanIonDetails_IDn, and each other column in QuantitationDetails_ and its name.
        /// </summary>
        internal override string PropertyFor(string column)
        {
            if (column.StartsWith("QuanIonDetails"))
            {
                return "QuanIonDetails_ID" + column.Substring(14, 1);
            }
            return column == "QuantitationDetailsID" ? "QuantitationDetails_ID" : "QuantitationDetails_" + column;
        }
    }

    /// <summary>
    /// A type of compound, such as an internal standard.
    /// </summary>
    public class CompoundTypeDataRow : DataRow
    {
        /// <summary>
        /// The CompoundTypeID column.
        /// </summary>
        public int CompoundTypeID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// An ionisation mode.
    /// </summary>
    public class IonModeDataRow : DataRow
    {
        /// <summary>
        /// The IonModeID column.
        /// </summary>
        public int IonModeID { get; set; }

        /// <summary>
        /// The Name column.
        /// </summary>
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// A compound ion: a compound joined with one of its ions and the name of its ion mode.
    /// </summary>
    public class CompoundsRow : CompoundDataRow
    {
        /// <summary>
        /// The IonDetailsID column of the ion.
        /// </summary>
        public int IonDetailsID { get; set; }

        /// <summary>
        /// The IonModeID column of the ion.
        /// </summary>
        public int IonModeID { get; set; }

        /// <summary>
        /// The name of the ion's ion mode.
        /// </summary>
        public string IonMode { get; set; } = "";

        /// <summary>
        /// The Type column of the ion.
        /// </summary>
        public int Type { get; set; }
    }
}
