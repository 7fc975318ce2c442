// Stand-in for the outside library UserInterfaceLibrary: asks, through the caller's own message
// windows, before files are overwritten.
using System;
using System.IO;
using System.Linq;

namespace UserInterfaceLibrary
{
    /// <summary>
    /// Checks the files a job is about to write.
    /// </summary>
    public static class OverwriteChecker
    {
        /// <summary>
        /// Asks the user a question; true for yes.
        /// </summary>
        public delegate bool UserConfirmation(string title, string message);

        /// <summary>
        /// Shows the user an error.
        /// </summary>
        public delegate void ShowError(string title, string message);

        /// <summary>
        /// True when none of files exists, or the user agrees to overwrite those that do; false,
        /// with an error shown, when one of them is read-only.
        /// </summary>
        public static bool CheckFiles(string[] files, UserConfirmation confirm, ShowError showError)
        {
            string[] existing = files.Where(File.Exists).ToArray();
            string readOnly = existing.FirstOrDefault(file => (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0);
            if (readOnly != null)
            {
                showError("Cannot Overwrite File", "The file " + readOnly + " is read-only.");
                return false;
            }
            return existing.Length == 0 || confirm("Overwrite Files", "These files already exist and will be overwritten:" + Environment.NewLine + string.Join(Environment.NewLine, existing));
        }
    }
}
