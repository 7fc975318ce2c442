using System;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace CMDB
{
    /// <summary>
    /// The program: reads the settings, locks and loads the database, then shows the main window.
    /// </summary>
    public partial class App : Application
    {
        private static CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private static CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
        private MonitorThread monitor = null;

        /// <summary>
        /// Gives a worker thread the cultures of the user interface thread.
        /// </summary>
        public static void SetThreadCultureInfo(Thread thread)
        {
            thread.CurrentCulture = culture;
            thread.CurrentUICulture = uiCulture;
        }

        /// <summary>
        /// Loads the settings and the database, starts the monitor and shows the main window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Shuts the program down, with no monitor or main window, when the user cancels the
            // choice of a database.
            if (!GlobalObjects.ReadOptionsFromRegistry())
            {
                return;
            }

            GlobalObjects.AdvancedMode = GlobalObjects.StartInAdvancedMode;
            if (!LibraryManager.Initialise())
            {
                MessageWindow.ShowWarning(MessageWindow.MWType.MT_OK, "Compound Database", LibraryManager.LastError);
            }
            monitor = new MonitorThread();
            monitor.StartMonitoring(MonitorSignalled);

            MainWindow = new MainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }

        /// <summary>
        /// Stops the monitor and releases the database, once the start has got that far.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (monitor != null)
            {
                monitor.StopMonitoring();
                GlobalDatabase.lockFile.UnLockThisFileFromMe(GlobalDatabase.DBName);
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Asked to close by a stop event: shuts the program down and ends the monitor.
        /// </summary>
        private bool MonitorSignalled()
        {
            Dispatcher.BeginInvoke(new Action(Shutdown));
            return true;
        }
    }
}
