using System.IO;
using CompoundDatabaseClassLibrary;
using Xunit;

// The tests share the program's open database, GlobalDatabase.DB, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CMDB.Tests
{
    /// <summary>
    /// A new database file for a test, set up as the program's open database.
    /// </summary>
    internal static class TestDatabase
    {
        private static string file;

        internal static CompoundDatabase Create()
        {
            file = Path.Combine(Path.GetTempPath(), "CMDB.Tests", Path.GetRandomFileName() + ".qdb");
            GlobalDatabase.DB = new CompoundDatabase(file);
            return GlobalDatabase.DB;
        }

        /// <summary>
        /// The database file as saved, read again.
        /// </summary>
        internal static CompoundDatabase Saved()
        {
            return new CompoundDatabase(file);
        }

        internal static T Filled<T>(T dataset, CompoundDatabase db) where T : Dataset
        {
            dataset.FillFromDB(db);
            return dataset;
        }
    }
}
