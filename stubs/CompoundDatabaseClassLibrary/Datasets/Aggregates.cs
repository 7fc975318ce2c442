// Stand-in for the outside library CompoundDatabaseClassLibrary: the four aggregate datasets of
// compounds, compound ions, methods and analyses, and their rows.
using System.Collections.Generic;
using System.Linq;
using MassSpectrometerClassLibrary.MSDefinitions;

namespace CompoundDatabaseClassLibrary.Datasets
{
    /// <summary>
    /// A compound with its groups.
    /// </summary>
    public class CompoundAggregateDataRow : AggregateDataRow
    {
        internal CompoundAggregateDataRow(CompoundDataRow compound)
            : base("Compound", compound)
        {
        }

        private CompoundDataRow Compound
        {
            get
            {
                return (CompoundDataRow)MasterRow;
            }
        }

        /// <summary>
        /// The compound's name.
        /// </summary>
        public string Name
        {
            get
            {
                return Compound.Name;
            }
        }

        /// <summary>
        /// The compound's CAS number.
        /// </summary>
        public string CAS
        {
            get
            {
                return Compound.CAS;
            }
        }

        /// <summary>
        /// The compound's formula.
        /// </summary>
        public string Formula
        {
            get
            {
                return Compound.Formula;
            }
        }

        /// <summary>
        /// The compound's mass.
        /// </summary>
        public string Mass
        {
            get
            {
                return Compound.Mass;
            }
        }

        /// <summary>
        /// The compound's information.
        /// </summary>
        public string Info
        {
            get
            {
                return Compound.Info;
            }
        }

        /// <summary>
        /// The names of the compound's groups.
        /// </summary>
        public string Groups
        {
            get
            {
                return Names("Groups");
            }
        }
    }

    /// <summary>
    /// The compounds, each with its groups, keyed by CompoundID.
    /// </summary>
    public class CompoundAggregateDataset : AggregateDataset
    {
        private CompoundDataset compounds;
        private CompoundsInGroupDataset compoundsInGroups;
        private GroupDataset groups;

        /// <summary>
        /// Creates the aggregate of the given datasets, read from db by Fill.
        /// </summary>
        public CompoundAggregateDataset(CompoundDatabase db, CompoundDataset compounds, CompoundsInGroupDataset compoundsInGroups, GroupDataset groups)
            : base(db, new Filter(true, "Compound", "Compound", "Name"), new Filter(false, "CAS", "Compound", "CAS"), new Filter(false, "Formula", "Compound", "Formula"),
                  new Filter(false, "Mass", "Compound", "Mass"), new Filter(false, "Information", "Compound", "Info"), new Filter(false, "Group", "Groups", "Name"))
        {
            this.compounds = compounds;
            this.compoundsInGroups = compoundsInGroups;
            this.groups = groups;
        }

        internal override IEnumerable<KeyValuePair<int, AggregateDataRow>> BuildRows(CompoundDatabase db)
        {
            compounds.FillFromDB(db);
            compoundsInGroups.FillFromDB(db);
            groups.FillFromDB(db);
            foreach (CompoundDataRow compound in compounds.Dic.Values)
            {
                CompoundAggregateDataRow row = new CompoundAggregateDataRow(compound);
                foreach (CompoundsInGroupDataRow link in compoundsInGroups.Dic.Values.Cast<CompoundsInGroupDataRow>().Where(l => l.CompoundID == compound.CompoundID))
                {
                    row.Add("Groups", groups[link.GroupID]);
                }
                yield return new KeyValuePair<int, AggregateDataRow>(compound.CompoundID, row);
            }
        }
    }

    /// <summary>
    /// A compound ion with its groups and analyses.
    /// </summary>
    public class CompoundsAggregateDataRow : CompoundAggregateDataRow
    {
        internal CompoundsAggregateDataRow(CompoundsRow compound)
            : base(compound)
        {
        }

        /// <summary>
        /// The key of the ion.
        /// </summary>
        public int IonDetailsID
        {
            get
            {
                return ((CompoundsRow)MasterRow).IonDetailsID;
            }
        }

        /// <summary>
        /// The name of the ion's ion mode.
        /// </summary>
        public string IonMode
        {
            get
            {
                return ((CompoundsRow)MasterRow).IonMode;
            }
        }

        /// <summary>
        /// The names of the analyses that hold the ion.
        /// </summary>
        public string Analyses
        {
            get
            {
                return Names("Analyses");
            }
        }
    }

    /// <summary>
    /// The compound ions of a mode, each with its groups and analyses, keyed by IonDetailsID.
    /// </summary>
    public class CompoundsAggregateDataset : AggregateDataset
    {
        private CompoundsDataset compounds;
        private CompoundsInGroupDataset compoundsInGroups;
        private GroupDataset groups;
        private AnalysesDataset analyses;
        private CompoundsInAnalysesDataSet compoundsInAnalyses;
        private IonModeDataset ionModes;

        /// <summary>
        /// Creates the aggregate of the given datasets, read from db by Fill.
        /// </summary>
        public CompoundsAggregateDataset(CompoundDatabase db, CompoundsDataset compounds, CompoundsInGroupDataset compoundsInGroups, GroupDataset groups, AnalysesDataset analyses, CompoundsInAnalysesDataSet compoundsInAnalyses, IonModeDataset ionModes)
            : base(db, new Filter(true, "Compound", "Compound", "Name"), new Filter(false, "CAS", "Compound", "CAS"), new Filter(false, "Formula", "Compound", "Formula"),
                  new Filter(false, "Ion Mode", "Compound", "IonMode"), new Filter(false, "Group", "Groups", "Name"), new Filter(false, "Analysis", "Analyses", "Name"))
        {
            this.compounds = compounds;
            this.compoundsInGroups = compoundsInGroups;
            this.groups = groups;
            this.analyses = analyses;
            this.compoundsInAnalyses = compoundsInAnalyses;
            this.ionModes = ionModes;
        }

        internal override IEnumerable<KeyValuePair<int, AggregateDataRow>> BuildRows(CompoundDatabase db)
        {
            compounds.FillFromDB(db);
            compoundsInGroups.FillFromDB(db);
            groups.FillFromDB(db);
            analyses.FillFromDB(db);
            compoundsInAnalyses.FillFromDB(db);
            ionModes.FillFromDB(db);
            foreach (CompoundsRow compound in compounds.Dic.Values)
            {
                CompoundsAggregateDataRow row = new CompoundsAggregateDataRow(compound);
                foreach (CompoundsInGroupDataRow link in compoundsInGroups.Dic.Values.Cast<CompoundsInGroupDataRow>().Where(l => l.CompoundID == compound.CompoundID))
                {
                    row.Add("Groups", groups[link.GroupID]);
                }
                foreach (CompoundsInAnalysesDataRow link in compoundsInAnalyses.Dic.Values.Cast<CompoundsInAnalysesDataRow>().Where(l => l.IonDetailsID == compound.IonDetailsID))
                {
                    row.Add("Analyses", analyses[link.AnalysisID]);
                }
                yield return new KeyValuePair<int, AggregateDataRow>(compound.IonDetailsID, row);
            }
        }
    }

    /// <summary>
    /// A method with its column and files.
    /// </summary>
    public class MethodAggregateDataRow : AggregateDataRow
    {
        internal MethodAggregateDataRow(MethodsDataRow method)
            : base("Methods", method)
        {
        }

        private MethodsDataRow Method
        {
            get
            {
                return (MethodsDataRow)MasterRow;
            }
        }

        /// <summary>
        /// The method's name.
        /// </summary>
        public string MethodName
        {
            get
            {
                return Method.Name;
            }
        }

        /// <summary>
        /// The method's summary.
        /// </summary>
        public string Summary
        {
            get
            {
                return Method.Summary;
            }
        }

        /// <summary>
        /// The method's advice.
        /// </summary>
        public string Advice
        {
            get
            {
                return Method.Advice;
            }
        }

        /// <summary>
        /// The name of the method's column.
        /// </summary>
        public string Column
        {
            get
            {
                return Names("Columns");
            }
        }
    }

    /// <summary>
    /// The methods, each with its column and files, keyed by MethodID.
    /// </summary>
    public class MethodAggregateDataset : AggregateDataset
    {
        private MethodsDataset methods;
        private MethodBlobsDataset methodBlobs;
        private CompositeColumnDataset columns;

        /// <summary>
        /// Creates the aggregate of the given datasets, read from db by Fill.
        /// </summary>
        public MethodAggregateDataset(CompoundDatabase db, MethodsDataset methods, MethodBlobsDataset methodBlobs, CompositeColumnDataset columns)
            : base(db, new Filter(true, "Method", "Methods", "Name"), new Filter(false, "Summary", "Methods", "Summary"), new Filter(false, "Column", "Columns", "Name"))
        {
            this.methods = methods;
            this.methodBlobs = methodBlobs;
            this.columns = columns;
        }

        internal override IEnumerable<KeyValuePair<int, AggregateDataRow>> BuildRows(CompoundDatabase db)
        {
            methods.FillFromDB(db);
            methodBlobs.FillFromDB(db);
            columns.FillFromDB(db);
            foreach (MethodsDataRow method in methods.Dic.Values)
            {
                MethodAggregateDataRow row = new MethodAggregateDataRow(method);
                row.Add("Columns", columns[method.ColumnID]);
                foreach (MethodBlobsDataRow blob in methodBlobs.Dic.Values.Cast<MethodBlobsDataRow>().Where(b => b.MethodID == method.MethodID))
                {
                    row.Add("MethodBlob", blob);
                }
                yield return new KeyValuePair<int, AggregateDataRow>(method.MethodID, row);
            }
        }
    }

    /// <summary>
    /// An analysis with its method and compound ions.
    /// </summary>
    public class AnalysisAggregateDataRow : AggregateDataRow
    {
        internal AnalysisAggregateDataRow(AnalysesDataRow analysis)
            : base("Analyses", analysis)
        {
        }

        private AnalysesDataRow Analysis
        {
            get
            {
                return (AnalysesDataRow)MasterRow;
            }
        }

        /// <summary>
        /// The key of the analysis.
        /// </summary>
        public int AnalysisID
        {
            get
            {
                return Analysis.AnalysisID;
            }
        }

        /// <summary>
        /// The analysis's name.
        /// </summary>
        public string AnalysisName
        {
            get
            {
                return Analysis.Name;
            }
        }

        /// <summary>
        /// The analysis's information.
        /// </summary>
        public string AnalysisInfo
        {
            get
            {
                return Analysis.Info;
            }
        }

        /// <summary>
        /// The analysis's summary.
        /// </summary>
        public string AnalysisSummary
        {
            get
            {
                return Analysis.Summary;
            }
        }

        /// <summary>
        /// The name of the analysis's method.
        /// </summary>
        public string MethodName
        {
            get
            {
                return Names("Methods");
            }
        }

        /// <summary>
        /// How the analysis's ions are written to an instrument method.
        /// </summary>
        public IonExportMode AnalysisIonExportMode
        {
            get
            {
                return Analysis.IonExportMode;
            }
        }

        /// <summary>
        /// The compound of each ion in the analysis.
        /// </summary>
        public List<int> CompoundIDs
        {
            get
            {
                return Part<IonDetailsDataRow>("IonDetails").Select(ion => ion.CompoundID).ToList();
            }
        }
    }

    /// <summary>
    /// The analyses, each with its method and compound ions, keyed by AnalysisID.
    /// </summary>
    public class AnalysisAggregateDataset : AggregateDataset
    {
        private AnalysesDataset analyses;
        private MethodsDataset methods;
        private IonDetailsDataSet ionDetails;
        private CompoundsInAnalysesDataSet compoundsInAnalyses;

        /// <summary>
        /// Creates the aggregate of the given datasets, read from db by Fill.
        /// </summary>
        public AnalysisAggregateDataset(CompoundDatabase db, AnalysesDataset analyses, MethodsDataset methods, IonDetailsDataSet ionDetails, CompoundsInAnalysesDataSet compoundsInAnalyses)
            : base(db, new Filter(true, "Analysis", "Analyses", "Name"), new Filter(false, "Information", "Analyses", "Info"), new Filter(false, "Summary", "Analyses", "Summary"),
                  new Filter(false, "Method", "Methods", "Name"))
        {
            this.analyses = analyses;
            this.methods = methods;
            this.ionDetails = ionDetails;
            this.compoundsInAnalyses = compoundsInAnalyses;
        }

        internal override IEnumerable<KeyValuePair<int, AggregateDataRow>> BuildRows(CompoundDatabase db)
        {
            analyses.FillFromDB(db);
            methods.FillFromDB(db);
            ionDetails.FillFromDB(db);
            compoundsInAnalyses.FillFromDB(db);
            foreach (AnalysesDataRow analysis in analyses.Dic.Values)
            {
                AnalysisAggregateDataRow row = new AnalysisAggregateDataRow(analysis);
                row.Add("Methods", methods[analysis.MethodID]);
                foreach (CompoundsInAnalysesDataRow link in compoundsInAnalyses.Dic.Values.Cast<CompoundsInAnalysesDataRow>().Where(l => l.AnalysisID == analysis.AnalysisID))
                {
                    row.Add("IonDetails", ionDetails[link.IonDetailsID]);
                }
                yield return new KeyValuePair<int, AggregateDataRow>(analysis.AnalysisID, row);
            }
        }
    }
}
