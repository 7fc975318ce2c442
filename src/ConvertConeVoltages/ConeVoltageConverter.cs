using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ImporterClassLibrary;

namespace CMDB.ConvertConeVoltages
{
	/// <summary>
	/// Writes converted cone voltages to the database and logs the changes made.
	/// </summary>
	public class ConeVoltageConverter: System.IDisposable
	{
		/// <summary>
		/// Built up only while UpdateConeVoltages runs and set to null once the log file is
		/// written, so the Add...Action helpers must be called from inside that method.
		/// </summary>
		private System.Text.StringBuilder logDetailsStringBuilder;
		private WizardData.WizardData data;
		private CompoundDatabaseClassLibrary.DBUpdater updater;
		private string summary = string.Empty;
		#region Constructor

		/// <summary>
		/// The wizard data must be a ConverterWizardData, because UpdateConeVoltages casts Data to
		/// that type and reads ConversionItems and SummaryHeader from it.
		/// </summary>
		public ConeVoltageConverter(WizardData.ConverterWizardData wizardData)
		{
			updater = new CompoundDatabaseClassLibrary.DBUpdater(
				CMDB.GlobalDatabase.DB,
				CMDB.GlobalDatabase.RefreshDatasets);
			data = wizardData;
			Reporter.ProgressUpdater = UpdateProgress;
		}
		
		#endregion

		#region Public Properties

		public WizardData.WizardData Data
		{
			get { return data; }
			set { data = value; }
		}

		/// <summary>
		/// Set when the background update finishes, which StartProcess waits for behind the busy
		/// indicator; it stays empty when the update fails.
		/// </summary>
		public string Summary
		{
			get { return summary; }
		}

		#endregion

		#region IDisposable interface

		public void Dispose()
		{
            // A second Dispose call would throw a NullReferenceException, because updater is null
            // after the first call.
            updater.Dispose();
            updater = null;
		}
		#endregion

        #region Public methods
        public void StartProcess()
        {
            // The update runs on its own thread; StartProcess returns when the worker hides the
            // busy indicator, after the database write and the log file.
            System.Threading.Thread t = new System.Threading.Thread(UpdateConeVoltages);
            t.Start();
            // The worker's finally block hides the busy indicator, so it is shown only after the
            // thread has started.
            CMDB.Controls.BusyControl.ShowBusy();
        }

        #endregion

        #region Event Handlers

        private void UpdateProgress(float p)
        {
            CMDB.Controls.BusyControl.UpdateStatus(p);
        }
        /// <summary>
        /// Update the cone voltages in database according to user selected mapping
        /// </summary>
        private void UpdateConeVoltages(object sender)
        {
            // A failure on this thread is not seen by the caller's try/catch, so it is shown
            // here; the finally block still hides the busy indicator.
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                List<ConeVoltageConversionClassLibrary.ConeVoltageConversionItem> selectedItems = (Data as WizardData.ConverterWizardData).ConversionItems;

                // Add action for each conversion item selected in conversion pre-summary page
                logDetailsStringBuilder = new System.Text.StringBuilder();
                logDetailsStringBuilder.AppendLine((data as WizardData.ConverterWizardData).SummaryHeader);
                logDetailsStringBuilder.AppendLine(string.Format(
                    ResourceClassLibrary.ResourceMgr.GetStringFormatted("ConeVoltageConversionSummary_Total"), selectedItems.Count));
                // Only the header and total lines go into the summary; the per-item data added
                // later goes to the log file alone.
                sb.AppendLine(logDetailsStringBuilder.ToString());
                logDetailsStringBuilder.AppendLine();
                logDetailsStringBuilder.AppendLine(ResourceClassLibrary.ResourceMgr.GetStringFormatted("ConeVoltageConversionSummary_DataHeader"));
                
                // Progress runs 10 to 85 while actions are queued, 95 after they run, and 100 at
                // the end.
                Reporter.ProgressUpdater(10);

                // Throws when the options mode is neither SIR nor MRM, so nothing is queued or
                // written in that case.
                if (GetIsSirNotMrm())
                {
                    AddSIRAcquisitionDetailsUpdateActions(selectedItems);
                }
                else
                {
                    AddMRMAcquisitionDetailsUpdateActions(selectedItems);
                }

                // Update cone voltage values for all items
                updater.RunActions();

                Reporter.ProgressUpdater(95);

                // Write log for user info
                string logFile = GetLogFileName();
                LogToFile(logDetailsStringBuilder.ToString(), logFile);
                logDetailsStringBuilder = null;
                sb.AppendLine(string.Format(ResourceClassLibrary.ResourceMgr.GetStringFormatted("StringPage82_Summary"), logFile));                

                // Summary is set only when every step succeeds; if any step fails it stays empty.
                summary = sb.ToString();
                sb = null;
                Reporter.ProgressUpdater(100);
            }
            catch (Exception exp)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK,
                    ResourceClassLibrary.ResourceMgr.GetString("Caption_ConeVoltageConversionError"),
                    ConeVoltageConversionClassLibrary.Common.GetMessage(exp));
            }
            finally
            {
                CMDB.Controls.BusyControl.HideBusy();
            }
        }
		#endregion

        #region Private Methods

        /// <summary>
        /// Get log file name with path
        /// </summary>
        private string GetLogFileName()
        {
            // The folder is created if it is missing, so the first run in a new configuration
            // directory still gets a log.
            string logFolder = System.IO.Path.Combine(
                ConeVoltageConversionClassLibrary.ConfigurationProvider.ConfigDirectory, "Quanpedia Log");
            if (!System.IO.Directory.Exists(logFolder))
            {
                System.IO.Directory.CreateDirectory(logFolder);
            }
            string dbName = System.IO.Path.GetFileNameWithoutExtension(CMDB.GlobalDatabase.DBName);
            // Milliseconds are added after the seconds to keep runs apart; a run at 14:03:07.042
            // on 5 March 2024 for "Lib.cdb" gives "Log Lib(240305-140307.42).csv". Now is read
            // twice, so the two parts can come from slightly different moments.
            return System.IO.Path.Combine(logFolder, 
                string.Format("Log {0}({1}{2}).csv", dbName, DateTime.Now.ToString("yyMMdd-HHmmss."), DateTime.Now.Millisecond));
        }

        /// <summary>
        /// Create an MRM acquisition details update action for each selected item
        /// </summary>
        private void AddMRMAcquisitionDetailsUpdateActions(List<ConeVoltageConversionClassLibrary.ConeVoltageConversionItem> selectedItems)
        {
            int count = selectedItems.Count;
            int i = 0;
            foreach (ConeVoltageConversionClassLibrary.ConeVoltageConversionItem item in selectedItems)
            {
                CompoundDatabaseClassLibrary.Actions.MRMAcquisitionDetailsAction action =
                    updater.ActionsFactory.CreateMRMAcquisitionDetailsUpdateAction();
                AddAcuquisitionDetailsUpdateAction(item, action);

                // With count 4 the steps report 28.75, 47.5, 66.25 and 85. The loop body never
                // runs when the list is empty, so the division by zero never happens.
                Reporter.ProgressUpdater(10 + (++i) * 75f / count);
            }
        }

        /// <summary>
        /// Takes the base action type so that both SIR and MRM actions fill the same two fields and
        /// write the same log line.
        /// </summary>
        private void AddAcuquisitionDetailsUpdateAction(ConeVoltageConversionClassLibrary.ConeVoltageConversionItem item,
            CompoundDatabaseClassLibrary.Actions.AcquisitionDetailsAction action)
        {
            // Update primary key.
            action.Data["AcquisitionDetailsID"] = item.Key;

            // New cone voltage.
            action.Data["CV"] = item.ConvertedValue;

            // Log conversion details
            logDetailsStringBuilder.AppendLine(item.ToString());

        }

        /// <summary>
        /// Create an SIR acquisition details update action for each selected item
        /// </summary>
        private void AddSIRAcquisitionDetailsUpdateActions(List<ConeVoltageConversionClassLibrary.ConeVoltageConversionItem> selectedItems)
        {
            int count = selectedItems.Count;
            int i = 0;
            foreach (ConeVoltageConversionClassLibrary.ConeVoltageConversionItem item in selectedItems)
            {
                CompoundDatabaseClassLibrary.Actions.SIRAcquisitionDetailsAction action =
                    updater.ActionsFactory.CreateSIRAcquisitionDetailsUpdateAction();
                AddAcuquisitionDetailsUpdateAction(item, action);
                Reporter.ProgressUpdater(10 + (++i) * 75f / count);
            }
        }

        /// <summary>
        /// SIR is checked first, so a mode for which both checks are true is handled as SIR.
        /// </summary>
        private bool GetIsSirNotMrm()
        {
            if (CompoundDatabaseClassLibrary.CompoundDatabase.IsSIR(CMDB.GlobalObjects.OptionsMode))
            {
                return true;
            }
            else if (CompoundDatabaseClassLibrary.CompoundDatabase.IsMRM(CMDB.GlobalObjects.OptionsMode))
            {
                return false;
            }
            else
            {
                throw new IndexOutOfRangeException(
                    ResourceClassLibrary.ResourceMgr.GetStringFormatted("ConeVoltageConversion_AcquisitionModeError"));
            }
        }

        /// <summary>
        /// Writes the text given to the file specified.
        /// </summary>
        private void LogToFile(string text, string file)
        {
            // The default StreamWriter overwrites any existing file and writes UTF-8. If Write
            // throws, Dispose is skipped and the file is left open.
            System.IO.StreamWriter StreamWriter = new System.IO.StreamWriter(file);
            StreamWriter.Write(text);
            StreamWriter.Dispose();
            StreamWriter = null;
        }
        #endregion
    }
}
