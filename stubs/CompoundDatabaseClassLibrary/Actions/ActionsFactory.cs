// Stand-in for the outside library CompoundDatabaseClassLibrary: the factory that makes the
// actions of a DBUpdater and queues them to run.
using System.Collections.Generic;

namespace CompoundDatabaseClassLibrary.Actions
{
    /// <summary>
    /// Makes actions, each queued to run with the next RunActions of its DBUpdater.
    /// </summary>
    public class ActionsFactory
    {
        private List<DBAction> queue = new List<DBAction>();

        internal ActionsFactory()
        {
        }

        /// <summary>
        /// Hands over the queued actions and empties the queue.
        /// </summary>
        internal List<DBAction> TakeQueue()
        {
            List<DBAction> actions = queue;
            queue = new List<DBAction>();
            return actions;
        }

        private T Queue<T>(T action) where T : DBAction
        {
            queue.Add(action);
            return action;
        }

        /// <summary>
        /// Queues an action that inserts a compound.
        /// </summary>
        public CompoundAction CreateCompoundInsertAction()
        {
            return Queue(new CompoundAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates a compound.
        /// </summary>
        public CompoundAction CreateCompoundUpdateAction()
        {
            return Queue(new CompoundAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes a compound.
        /// </summary>
        public CompoundAction CreateCompoundDeleteAction()
        {
            return Queue(new CompoundAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a group.
        /// </summary>
        public GroupAction CreateGroupInsertAction()
        {
            return Queue(new GroupAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a group.
        /// </summary>
        public GroupAction CreateGroupDeleteAction()
        {
            return Queue(new GroupAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a compound's place in a group.
        /// </summary>
        public CompoundsInGroupsAction CreateCompoundInGroupsInsertAction()
        {
            return Queue(new CompoundsInGroupsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a compound's place in a group.
        /// </summary>
        public CompoundsInGroupsAction CreateCompoundInGroupsDeleteAction()
        {
            return Queue(new CompoundsInGroupsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts how a SIR ion is acquired.
        /// </summary>
        public SIRAcquisitionDetailsAction CreateSIRAcquisitionDetailsInsertAction()
        {
            return Queue(new SIRAcquisitionDetailsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates how a SIR ion is acquired.
        /// </summary>
        public SIRAcquisitionDetailsAction CreateSIRAcquisitionDetailsUpdateAction()
        {
            return Queue(new SIRAcquisitionDetailsAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes how a SIR ion is acquired.
        /// </summary>
        public AcquisitionDetailsAction CreateSIRAcquisitionDetailsDeleteAction()
        {
            return Queue(new SIRAcquisitionDetailsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts how an MRM transition is acquired.
        /// </summary>
        public MRMAcquisitionDetailsAction CreateMRMAcquisitionDetailsInsertAction()
        {
            return Queue(new MRMAcquisitionDetailsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates how an MRM transition is acquired.
        /// </summary>
        public MRMAcquisitionDetailsAction CreateMRMAcquisitionDetailsUpdateAction()
        {
            return Queue(new MRMAcquisitionDetailsAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes how an MRM transition is acquired.
        /// </summary>
        public AcquisitionDetailsAction CreateMRMAcquisitionDetailsDeleteAction()
        {
            return Queue(new MRMAcquisitionDetailsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts an ion used in quantitation.
        /// </summary>
        public QuanIonDetailsAction CreateQuanIonDetailsInsertAction()
        {
            return Queue(new QuanIonDetailsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes an ion used in quantitation.
        /// </summary>
        public QuanIonDetailsAction CreateQuanIonDetailsDeleteAction()
        {
            return Queue(new QuanIonDetailsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a spectrum.
        /// </summary>
        public SpectrumAction CreateSpectrumInsertAction()
        {
            return Queue(new SpectrumAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates a spectrum.
        /// </summary>
        public SpectrumAction CreateSpectrumUpdateAction()
        {
            return Queue(new SpectrumAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes a spectrum.
        /// </summary>
        public SpectrumAction CreateSpectrumDeleteAction()
        {
            return Queue(new SpectrumAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts an ion of a compound.
        /// </summary>
        public IonDetailsAction CreateIonDetailsInsertAction()
        {
            return Queue(new IonDetailsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates an ion of a compound.
        /// </summary>
        public IonDetailsAction CreateIonDetailsUpdateAction()
        {
            return Queue(new IonDetailsAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes an ion of a compound.
        /// </summary>
        public IonDetailsAction CreateIonDetailsDeleteAction()
        {
            return Queue(new IonDetailsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts how a compound ion of a method is quantified.
        /// </summary>
        public QuantitationDetailsAction CreateQuantitationDetailsInsertAction()
        {
            return Queue(new QuantitationDetailsAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates how a compound ion of a method is quantified.
        /// </summary>
        public QuantitationDetailsAction CreateQuantitationDetailsUpdateAction()
        {
            return Queue(new QuantitationDetailsAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes how a compound ion of a method is quantified.
        /// </summary>
        public QuantitationDetailsAction CreateQuantitationDetailsDeleteAction()
        {
            return Queue(new QuantitationDetailsAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a compound ion in an analysis.
        /// </summary>
        public CompoundsInAnalysisAction CreateCompoundsInAnalysisInsertAction()
        {
            return Queue(new CompoundsInAnalysisAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a compound ion in an analysis.
        /// </summary>
        public CompoundsInAnalysisAction CreateCompoundsInAnalysisDeleteAction()
        {
            return Queue(new CompoundsInAnalysisAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that deletes a compound type.
        /// </summary>
        public CompoundTypeAction CreateCompoundTypeDeleteAction()
        {
            return Queue(new CompoundTypeAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts an analysis.
        /// </summary>
        public AnalysisAction CreateAnalysisInsertAction()
        {
            return Queue(new AnalysisAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates an analysis.
        /// </summary>
        public AnalysisAction CreateAnalysisUpdateAction()
        {
            return Queue(new AnalysisAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes an analysis.
        /// </summary>
        public AnalysisAction CreateAnalysisDeleteAction()
        {
            return Queue(new AnalysisAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a method.
        /// </summary>
        public MethodAction CreateMethodInsertAction()
        {
            return Queue(new MethodAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates a method.
        /// </summary>
        public MethodAction CreateMethodUpdateAction()
        {
            return Queue(new MethodAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes a method.
        /// </summary>
        public MethodAction CreateMethodDeleteAction()
        {
            return Queue(new MethodAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a file of a method.
        /// </summary>
        public MethodBlobAction CreateMethodBlobInsertAction()
        {
            return Queue(new MethodBlobAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a file of a method.
        /// </summary>
        public MethodBlobAction CreateMethodBlobDeleteAction()
        {
            return Queue(new MethodBlobAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a column.
        /// </summary>
        public ColumnAction CreateColumnInsertAction()
        {
            return Queue(new ColumnAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that updates a column.
        /// </summary>
        public ColumnAction CreateColumnUpdateAction()
        {
            return Queue(new ColumnAction(DBAction.Kind.Update));
        }

        /// <summary>
        /// Queues an action that deletes a column.
        /// </summary>
        public ColumnAction CreateColumnDeleteAction()
        {
            return Queue(new ColumnAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a column chemistry.
        /// </summary>
        public ColumnChemistryAction CreateColumnChemistryInsertAction()
        {
            return Queue(new ColumnChemistryAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a column chemistry.
        /// </summary>
        public ColumnChemistryAction CreateColumnChemistryDeleteAction()
        {
            return Queue(new ColumnChemistryAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a column particle size.
        /// </summary>
        public ColumnParticleAction CreateColumnParticleInsertAction()
        {
            return Queue(new ColumnParticleAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a column particle size.
        /// </summary>
        public ColumnParticleAction CreateColumnParticleDeleteAction()
        {
            return Queue(new ColumnParticleAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a column length.
        /// </summary>
        public ColumnLengthAction CreateColumnLengthInsertAction()
        {
            return Queue(new ColumnLengthAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a column length.
        /// </summary>
        public ColumnLengthAction CreateColumnLengthDeleteAction()
        {
            return Queue(new ColumnLengthAction(DBAction.Kind.Delete));
        }

        /// <summary>
        /// Queues an action that inserts a column diameter.
        /// </summary>
        public ColumnDiameterAction CreateColumnDiameterInsertAction()
        {
            return Queue(new ColumnDiameterAction(DBAction.Kind.Insert));
        }

        /// <summary>
        /// Queues an action that deletes a column diameter.
        /// </summary>
        public ColumnDiameterAction CreateColumnDiameterDeleteAction()
        {
            return Queue(new ColumnDiameterAction(DBAction.Kind.Delete));
        }
    }
}
