using System;
using System.IO;
using System.Windows.Navigation;
using ResourceClassLibrary;

namespace CMDB
{
    /// <summary>
    /// The main window: shows the home page and, through its journal, the wizards' pages.
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        /// <summary>
        /// Creates the window, titled with the open database's name.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Title = ResourceMgr.GetString("StringMainForm_Title") + " - " + Path.GetFileNameWithoutExtension(GlobalDatabase.DBName);
        }

        /// <summary>
        /// Once shown, the window becomes the owner of the program's other windows.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            GlobalObjects.ParentForm = this;
        }
    }
}
