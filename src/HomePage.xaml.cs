/*
 * Holds the home page's setup and its click handlers. The constructor registers the page as
 * GlobalObjects.HomeForm, names the open database in the header and shows the viewer button only
 * when GlobalObjects.EnableDatabaseViewer is set. The database commands hand straight on to
 * GlobalDatabase. Each wizard command navigates to a new WizardPage that wraps the wizard's first
 * page.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CMDB.Delete;
using CMDB.WizardFramework;

namespace CMDB
{
    /// <summary>
    /// The home page: the database commands and the start of each wizard.
    /// </summary>
    public partial class HomePage : Page
    {
        /// <summary>
        /// Creates the page and makes it the home form whose header shows the database's name.
        /// </summary>
        public HomePage()
        {
            InitializeComponent();
            // Each new HomePage replaces the one held here.
            GlobalObjects.HomeForm = this;
            // Only the file name, without its folder or extension, is shown; for example
            // "C:\Data\Lib.cdb" shows as "Lib".
            header.LibraryName = Path.GetFileNameWithoutExtension(GlobalDatabase.DBName);
            // Collapsed rather than Hidden, so the missing button leaves no gap in the layout.
            viewerButton.Visibility = GlobalObjects.EnableDatabaseViewer ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OpenDatabaseClick(object sender, RoutedEventArgs e)
        {
            GlobalDatabase.OpenDatabase();
        }

        private void NewDatabaseClick(object sender, RoutedEventArgs e)
        {
            GlobalDatabase.NewDatabase();
        }

        private void BackupDatabaseClick(object sender, RoutedEventArgs e)
        {
            GlobalDatabase.BackupDatabase();
        }

        private void CreateTestDatabaseClick(object sender, RoutedEventArgs e)
        {
            GlobalDatabase.CreateTestDatabase();
        }

        private void CreateASMSDatabaseClick(object sender, RoutedEventArgs e)
        {
            GlobalDatabase.CreateASMSDatabase();
        }

        private void ModifyCompoundClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new ModifyCompound.SelectOperationPage()));
        }

        private void ModifyAnalysisClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new ModifyAnalysis.SelectActionPage()));
        }

        private void ImportClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new ImportCompound.ImportStylePage()));
        }

        private void ImportDatabaseClick(object sender, RoutedEventArgs e)
        {
            // Each click builds a new wizard data object, so no choices carry over from an earlier
            // run of the wizard.
            NavigationService.Navigate(new WizardPage(new ImportCompound.ImportDBStylePage(new WizardData.ImportWizardData(true))));
        }

        private void UsePredefinedCompoundsClick(object sender, RoutedEventArgs e)
        {
            // This button and the next open the same page; only the flag passed to it differs.
            NavigationService.Navigate(new WizardPage(new SelectTemplatesPage(false)));
        }

        private void UsePredefinedAnalysisClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new SelectTemplatesPage(true)));
        }

        private void UpdateRTClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new UpdateRT.SelectAnalysisPage(new WizardData.UpdateRTWizard())));
        }

        private void ConvertConeVoltagesClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new ConvertConeVoltages.ConvertStylePage(new WizardData.ConversionStyleWizardData())));
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WizardPage(new DeleteStylePage()));
        }

        private void DatabaseViewerClick(object sender, RoutedEventArgs e)
        {
            // The viewer opens without blocking and reads whatever database is open at the time of
            // the click.
            DatabaseViewer viewer = new DatabaseViewer(GlobalDatabase.DB);
            // Owned by the main window, so the viewer stays in front of it and closes with it.
            viewer.Owner = GlobalObjects.ParentForm;
            viewer.Show();
        }
    }
}
