using System.Text.RegularExpressions;
using CompoundDatabaseClassLibrary;

namespace CMDB.ImportCompound.MultipleFileImporters
{
    /// <summary>
    /// The MS method files that the optimisation tool writes, one a compound, named
    /// "&lt;compound&gt;_MRM.exp" or "&lt;compound&gt;_SIR.exp" after the kind of their functions.
    /// </summary>
    public static class QuanOptimiseMultipleMSMethodsImporter
    {
        /// <summary>
        /// What the names of the files of the database's mode match: MRM or SIR files, or both in
        /// a database that is neither.
        /// </summary>
        public static Regex GetFileFilter(CompoundDatabase.TransMode mode)
        {
            string kind = CompoundDatabase.IsMRM(mode) ? "MRM" : CompoundDatabase.IsSIR(mode) ? "SIR" : "(MRM|SIR)";
            return new Regex("_" + kind + @"\.exp$", RegexOptions.IgnoreCase);
        }
    }
}
