// Stand-in for the outside library ImporterClassLibrary: the map of the target database's
// columns that an imported file's column names are matched against. It reads the columns of the
// tables asked for from the database, with nothing held open.
using System;
using System.Collections.Generic;
using System.Linq;
using CompoundDatabaseClassLibrary;

namespace ImporterClassLibrary
{
    /// <summary>
    /// The columns of the target database's tables, by column name in capitals.
    /// </summary>
    public class ImportMap : IDisposable
    {
        private CompoundDatabase db;
        private Dictionary<string, string> columns = new Dictionary<string, string>();

        /// <summary>
        /// Creates the map of db, in the mode given.
        /// </summary>
        public ImportMap(CompoundDatabase db, CompoundDatabase.TransMode mode)
        {
            this.db = db;
        }

        /// <summary>
        /// Adds the columns of the analyses.
        /// </summary>
        public void MapAnalysisTable()
        {
            Map("Analyses");
        }

        /// <summary>
        /// Adds the columns of the methods.
        /// </summary>
        public void MapMethodsTable()
        {
            Map("Methods");
        }

        /// <summary>
        /// Empties the map.
        /// </summary>
        public void Dispose()
        {
            columns.Clear();
        }

        private void Map(string table)
        {
            foreach (string column in db.ColumnsOf(table).Where(column => !columns.ContainsKey(column.ToUpperInvariant())))
            {
                columns[column.ToUpperInvariant()] = table + "." + column;
            }
        }
    }
}
