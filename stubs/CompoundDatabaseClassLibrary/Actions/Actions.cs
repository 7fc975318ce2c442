// Stand-in for the outside library CompoundDatabaseClassLibrary: an action class a table.
namespace CompoundDatabaseClassLibrary.Actions
{
    /// <summary>
    /// Inserts, updates or deletes a compound.
    /// </summary>
    public class CompoundAction : DBAction
    {
        internal CompoundAction(Kind kind)
            : base("Compound", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a group.
    /// </summary>
    public class GroupAction : DBAction
    {
        internal GroupAction(Kind kind)
            : base("Groups", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a compound's place in a group.
    /// </summary>
    public class CompoundsInGroupsAction : DBAction
    {
        internal CompoundsInGroupsAction(Kind kind)
            : base("CompoundsInGroup", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a spectrum.
    /// </summary>
    public class SpectrumAction : DBAction
    {
        internal SpectrumAction(Kind kind)
            : base("Spectrum", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes an ion of a compound.
    /// </summary>
    public class IonDetailsAction : DBAction
    {
        internal IonDetailsAction(Kind kind)
            : base("IonDetails", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes how a compound ion of a method is quantified.
    /// </summary>
    public class QuantitationDetailsAction : DBAction
    {
        internal QuantitationDetailsAction(Kind kind)
            : base("QuantitationDetails", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes an ion used in quantitation.
    /// </summary>
    public class QuanIonDetailsAction : DBAction
    {
        internal QuanIonDetailsAction(Kind kind)
            : base("QuanIonDetails", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a compound ion in an analysis.
    /// </summary>
    public class CompoundsInAnalysisAction : DBAction
    {
        internal CompoundsInAnalysisAction(Kind kind)
            : base("CompoundsInAnalysis", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a compound type.
    /// </summary>
    public class CompoundTypeAction : DBAction
    {
        internal CompoundTypeAction(Kind kind)
            : base("CompoundType", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes an analysis.
    /// </summary>
    public class AnalysisAction : DBAction
    {
        internal AnalysisAction(Kind kind)
            : base("Analyses", kind, new AnalysisData())
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a method.
    /// </summary>
    public class MethodAction : DBAction
    {
        internal MethodAction(Kind kind)
            : base("Methods", kind, new MethodData())
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a file of a method.
    /// </summary>
    public class MethodBlobAction : DBAction
    {
        internal MethodBlobAction(Kind kind)
            : base("MethodBlob", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a column.
    /// </summary>
    public class ColumnAction : DBAction
    {
        internal ColumnAction(Kind kind)
            : base("Columns", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a column chemistry.
    /// </summary>
    public class ColumnChemistryAction : DBAction
    {
        internal ColumnChemistryAction(Kind kind)
            : base("ColumnChemistry", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a column particle size.
    /// </summary>
    public class ColumnParticleAction : DBAction
    {
        internal ColumnParticleAction(Kind kind)
            : base("ColumnParticle", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a column length.
    /// </summary>
    public class ColumnLengthAction : DBAction
    {
        internal ColumnLengthAction(Kind kind)
            : base("ColumnLength", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes a column diameter.
    /// </summary>
    public class ColumnDiameterAction : DBAction
    {
        internal ColumnDiameterAction(Kind kind)
            : base("ColumnDiameter", kind)
        {
        }
    }

    /// <summary>
    /// Base of the actions on the SIR and MRM acquisition rows.
    /// </summary>
    public abstract class AcquisitionDetailsAction : DBAction
    {
        internal AcquisitionDetailsAction(string table, Kind kind)
            : base(table, kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes how a SIR ion is acquired.
    /// </summary>
    public class SIRAcquisitionDetailsAction : AcquisitionDetailsAction
    {
        internal SIRAcquisitionDetailsAction(Kind kind)
            : base("SIRAcquisitionDetails", kind)
        {
        }
    }

    /// <summary>
    /// Inserts, updates or deletes how an MRM transition is acquired.
    /// </summary>
    public class MRMAcquisitionDetailsAction : AcquisitionDetailsAction
    {
        internal MRMAcquisitionDetailsAction(Kind kind)
            : base("MRMAcquisitionDetails", kind)
        {
        }
    }
}
