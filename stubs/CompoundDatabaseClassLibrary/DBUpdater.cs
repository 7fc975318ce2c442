// Stand-in for the outside library CompoundDatabaseClassLibrary: runs the queued actions against
// the database and saves the file.
using System;
using System.Collections.Generic;
using CompoundDatabaseClassLibrary.Actions;
using UtilityClassLibrary;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// Queues actions through its ActionsFactory and runs them.
    /// </summary>
    public class DBUpdater : IDisposable
    {
        private CompoundDatabase db;
        private CompoundDatabase.DatabaseUpdateEventHandler refresh;
        private ActionsFactory actionsFactory = new ActionsFactory();

        /// <summary>
        /// Creates an updater of db that calls refresh, when it is not null, after each run.
        /// </summary>
        public DBUpdater(CompoundDatabase db, CompoundDatabase.DatabaseUpdateEventHandler refresh)
        {
            this.db = db;
            this.refresh = refresh;
        }

        /// <summary>
        /// Makes the actions and queues them.
        /// </summary>
        public ActionsFactory ActionsFactory
        {
            get
            {
                return actionsFactory;
            }
        }

        /// <summary>
        /// Runs the queued actions as one transaction: the file is saved only when all succeed.
        /// </summary>
        public bool RunActions()
        {
            return RunActions(false);
        }

        /// <summary>
        /// Runs the queued actions, in order, and empties the queue. With separateTransactions
        /// each action is saved as it succeeds; otherwise the file is saved only when all
        /// succeed. A failure drops what is not saved and returns false; success calls refresh.
        /// </summary>
        public bool RunActions(bool separateTransactions)
        {
            List<DBAction> actions = actionsFactory.TakeQueue();
            try
            {
                foreach (DBAction action in actions)
                {
                    action.Run(db);
                    if (separateTransactions)
                    {
                        db.Save();
                    }
                }
                db.Save();
            }
            catch (Exception exception)
            {
                db.Discard();
                Logger.LOGGER.HandleException(exception);
                return false;
            }
            if (refresh != null)
            {
                refresh();
            }
            return true;
        }

        /// <summary>
        /// Drops the actions that were queued and not run.
        /// </summary>
        public void Dispose()
        {
            actionsFactory.TakeQueue();
        }
    }
}
