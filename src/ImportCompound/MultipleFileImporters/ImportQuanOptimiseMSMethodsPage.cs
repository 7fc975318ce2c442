using System.IO;
using System.Windows;
using System.Windows.Controls;
using MassLynxClassLibrary;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ImportCompound.MultipleFileImporters
{
    /// <summary>
    /// The folder of MS method files to import: its files whose names match the wizard data's
    /// filter.
    /// </summary>
    public class ImportQuanOptimiseMSMethodsPage : ImportMSMethodsStylePage
    {
        /// <summary>
        /// Creates the page for wizardData, an ImportQuanOptimiseDirectoryWizardData.
        /// </summary>
        public ImportQuanOptimiseMSMethodsPage(WizardData.WizardData wizardData)
            : base(wizardData)
        {
            directoryName.Visibility = Visibility.Visible;
            directoryName.Text = (Data as ImportQuanOptimiseDirectoryWizardData).DirectoryName;
        }

        /// <summary>
        /// The page's title.
        /// </summary>
        public override string PageTitle
        {
            get { return ResourceMgr.GetString("ImportQuanOptimiseMSMethods_WhereAreWe"); }
        }

        /// <summary>
        /// What the user is asked to do.
        /// </summary>
        public override string PageInstruction
        {
            get { return ResourceMgr.GetString("ImportQuanOptimiseMSMethods_Instructions"); }
        }

        /// <summary>
        /// Asks for the folder, starting at the one typed or the current project.
        /// </summary>
        protected override void BrowseClick(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = directoryName.Text.Length > 0 ? directoryName.Text : ProjectAccess.CurrentProject;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    directoryName.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Takes the files of the folder typed; none while it does not exist.
        /// </summary>
        protected override void DirectoryChanged(object sender, TextChangedEventArgs e)
        {
            (Data as ImportQuanOptimiseDirectoryWizardData).DirectoryName = directoryName.Text.Trim();
            SetFiles(Directory.Exists(directoryName.Text.Trim()) ? Directory.GetFiles(directoryName.Text.Trim()) : new string[0]);
        }
    }
}
