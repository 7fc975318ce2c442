// Stand-in for the outside library UserInterfaceLibrary: the acquisition host's browse calls, shown
// with the Windows Forms file and folder dialogs. Each returns the chosen path, or null when cancelled.
using System.IO;
using System.Windows.Forms;

namespace UserInterfaceLibrary
{
    /// <summary>
    /// File browsing for CMDB.
    /// </summary>
    public static class MassLynxBrowse
    {
        /// <summary>
        /// Asks for an existing file, starting at initialFile.
        /// </summary>
        public static string BrowseOpenFileDialog(string initialFile, string title, string filter)
        {
            return Browse(new OpenFileDialog(), initialFile, title, filter);
        }

        /// <summary>
        /// Asks for an existing file, starting in the folder initialDir with the name of fileName.
        /// </summary>
        public static string BrowseOpenFileDialogSpecifyBoth(string initialDir, string fileName, string title, string filter)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = Path.GetFileName(fileName);
            dialog.InitialDirectory = initialDir;
            return Browse(dialog, null, title, filter);
        }

        /// <summary>
        /// Asks for a file to write, starting at initialFile.
        /// </summary>
        public static string BrowseSaveFileDialog(string initialFile, string title, string filter)
        {
            return Browse(new SaveFileDialog(), initialFile, title, filter);
        }

        /// <summary>
        /// Asks for an MS method file, starting at the current one or in the project folder.
        /// </summary>
        public static string BrowseForMSMethod(string project, string currentMethod)
        {
            return BrowseInProject(project, currentMethod, "MS Method");
        }

        /// <summary>
        /// Asks for a quantify method file, starting at the current one or in the project folder.
        /// </summary>
        public static string BrowseForQuanMethod(string project, string currentMethod)
        {
            return BrowseInProject(project, currentMethod, "Quan Method");
        }

        /// <summary>
        /// Asks for an inlet method file, starting at defaultPath or in the project folder.
        /// </summary>
        public static string BrowseForLCMethod(string project, string defaultPath)
        {
            return BrowseInProject(project, defaultPath, "Inlet Method");
        }

        /// <summary>
        /// Asks for a data file, a folder, starting at initialPath or in the project folder.
        /// </summary>
        public static string BrowseForRawFile(string project, string initialPath)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = string.IsNullOrEmpty(initialPath) ? project : initialPath;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Asks for a project folder, starting at project; false when cancelled.
        /// </summary>
        public static bool BrowseForProject(ref string project)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = project;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                project = dialog.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// True when path names an existing folder.
        /// </summary>
        public static bool IsPathOK(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        private static string BrowseInProject(string project, string currentFile, string title)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (string.IsNullOrEmpty(currentFile) && !string.IsNullOrEmpty(project))
            {
                dialog.InitialDirectory = project;
            }
            return Browse(dialog, currentFile, title, "All files (*.*)|*.*");
        }

        private static string Browse(FileDialog dialog, string initialFile, string title, string filter)
        {
            using (dialog)
            {
                dialog.Title = title;
                dialog.Filter = filter;
                if (!string.IsNullOrEmpty(initialFile))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(initialFile);
                    dialog.FileName = Path.GetFileName(initialFile);
                }
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
