// Stand-in for the outside library FileUtilitiesClassLibrary: only the file checks that CMDB calls,
// answered from the file system through System.IO.
using System.IO;

namespace FileUtilitiesClassLibrary
{
    /// <summary>
    /// File helpers used by CMDB.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Returns true when the file exists and carries the read-only attribute.
        /// </summary>
        public static bool IsReadOnly(string fileName)
        {
            return File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0;
        }
    }
}
