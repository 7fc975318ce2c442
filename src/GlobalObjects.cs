/*
 * Holds application-wide static state: the main and home windows, user options, wizard data and
 * the Advanced Mode flag that HeaderControl toggles. Options live under one LocalMachine registry
 * subkey. ReadOptionsFromRegistry loads them with defaults and then settles on a database file
 * this process can lock. SaveOptionsToRegistry and the per-option save methods write them back.
 * The open registry keys are kept in the shared registryRead and registryWrite fields between
 * calls, while ReleaseVersion and IsVista read their source once and cache it for the mode
 * availability checks.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FileUtilitiesClassLibrary;
using UserInterfaceLibrary;
using ResourceClassLibrary;
using MassLynxClassLibrary;
using CMDB.Controls;

namespace CMDB
{
    // Define main window as a global object.
    /// <summary>
    /// Defines the Main Window item to be global
    /// </summary>
    public static class GlobalObjects
    {
        /// <summary>
        /// Holds the Main Window form object.  
        /// </summary> 
        private static MainWindow parentForm = null;
        private static HomePage homeForm = null;
        public static string pathExtension = "\\*";

        /// <summary>
        /// Value names under regHomeKey; the read and save methods must use the same names for a
        /// stored option to be found again.
        /// </summary>
        public static string REGISTRY_KEY_MODE = "Mode";
        public static string REGISTRY_KEY_ENABLEDATABASEVIEWER = "EnableDatabaseViewer";
        public static string REGISTRY_KEY_DBNAME = "DBName";
        public static string REGISTRY_KEY_TEMPLATEMSMETHOD = "TemplateMSMethod";
        public static string REGISTRY_KEY_TEMPLATEQUANMETHOD = "TemplateQuanMethod";
        public static string REGISTRY_KEY_SHOWLASTFILESELECTION = "ShowLastFileSelection";
        public static string REGISTRY_KEY_START_IN_ADVANCED_MODE = "StartInAdvancedMode";
        public static string REGISTRY_KEY_ENHANCED_BUTTON_MODE = "EnhancedButtonMode";

        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE where all options are read and written; versionKey holds
        /// the same path for the release number.
        /// </summary>
        private static string regHomeKey = @"Software\Velrevel\CompoundDatabase";
        /// <summary>
        /// Key opened for reading; ReadOptionsFromRegistry closes it and sets it back to null when
        /// the key existed.
        /// </summary>
        private static Microsoft.Win32.RegistryKey registryRead = null;
        /// <summary>
        /// Key opened for writing; each save method replaces it with a fresh CreateSubKey result,
        /// and only SaveOptionsToRegistry sets it to null at the end.
        /// </summary>
        private static Microsoft.Win32.RegistryKey registryWrite = null;
        /// <summary>
        /// Culture-aware, case-insensitive comparer, so "abc" and "ABC" compare equal; exposed
        /// through CompareString.
        /// </summary>
        private static StringComparer compareString = StringComparer.CurrentCultureIgnoreCase;
        private static string templateMSMethod;
        private static string templateQuanMethod;
        /// <summary>
        /// Cache flags for IsVista, so the OS version is examined only on the first read.
        /// </summary>
        private static bool osVersionChecked = false;
        private static bool isVista = false;
        private static bool enableDatabaseViewer;
        private static bool showLastFileSelection;
        /// <summary>
        /// Cached release number; stays 0 when the version key or value is missing, and
        /// releaseVersionRead stops further registry reads either way.
        /// </summary>
        private static int releaseVersion = 0;
        private static bool releaseVersionRead = false;
        public static string versionKey = @"Software\Velrevel\CompoundDatabase";
        public static string versionValue = "ReleaseVersion";
        private static bool startInAdvancedMode;
        private static bool enhancedButtonMode;

        /// <summary>
        /// Gets and sets the MainWindow Form
        /// </summary>                
        public static MainWindow ParentForm
        {
            get
            {
                return parentForm;
            }
            set
            {
                parentForm = value;
            }
        }
        /// <summary>
        /// Gets and sets the HomePage Form
        /// </summary>                
        public static HomePage HomeForm
        {
            get
            {
                return homeForm;
            }
            set
            {
                homeForm = value;
            }
        }

        /// <summary>
        /// Gets whether a registry key is currently held for reading or writing
        /// </summary>
        private static bool IsAccessingRegistry
        {
            get
            {
                // True while either key field is non-null; the single-option save methods leave
                // registryWrite set, so this stays true after they return on their own.
                return registryRead != null || registryWrite != null;
            }
        }

        /// <summary>
        /// Saves the current program configuration to the registry
        /// </summary>
        public static void SaveOptionsToRegistry()
        {
            // CreateSubKey opens the key or creates it if absent; each helper below reopens it, so
            // the later SetValue calls use the key left by
            // SaveOptionToRegistry_TemplateQuanMethod.
            registryWrite = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regHomeKey);
            SaveOptionToRegistry_Mode();
            SaveOptionToRegistry_TemplateMSMethod();
            SaveOptionToRegistry_TemplateQuanMethod();

            // DBName is skipped when null, since RegistryKey.SetValue rejects a null value; the
            // stored name then keeps its earlier value.
            if (GlobalDatabase.DBName != null)
                registryWrite.SetValue(REGISTRY_KEY_DBNAME, GlobalDatabase.DBName);

            // Booleans go through SetValue as strings such as "True", which
            // ReadOptionsFromRegistry parses back with Convert.ToBoolean.
            registryWrite.SetValue(REGISTRY_KEY_ENABLEDATABASEVIEWER, EnableDatabaseViewer);
            registryWrite.SetValue(REGISTRY_KEY_SHOWLASTFILESELECTION, ShowLastFileSelection);
            registryWrite.SetValue(REGISTRY_KEY_START_IN_ADVANCED_MODE, StartInAdvancedMode);
            registryWrite.SetValue(REGISTRY_KEY_ENHANCED_BUTTON_MODE, EnhancedButtonMode);

            // Clearing the field lets IsAccessingRegistry report false after a full save.
            registryWrite = null;
        }

        // Saves the current Mode setting
        public static void SaveOptionToRegistry_Mode()
        {
            registryWrite = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regHomeKey);
            // The enum is stored as its int value and read back by casting Convert.ToInt32 of it
            // to TransMode.
            registryWrite.SetValue(REGISTRY_KEY_MODE, (int)OptionsMode);
        }

        // Saves the current TemplateMSMethod setting
        public static void SaveOptionToRegistry_TemplateMSMethod()
        {
            registryWrite = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regHomeKey);
            // TemplateMSMethod must be non-null here because SetValue rejects null; after
            // ReadOptionsFromRegistry it is at least an empty string.
            registryWrite.SetValue(REGISTRY_KEY_TEMPLATEMSMETHOD, TemplateMSMethod);
        }

        // Saves the current TemplateQuanMethod setting
        public static void SaveOptionToRegistry_TemplateQuanMethod()
        {
            registryWrite = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regHomeKey);
            // Same non-null requirement as the MS method value.
            registryWrite.SetValue(REGISTRY_KEY_TEMPLATEQUANMETHOD, TemplateQuanMethod);
        }

        /// <summary>
        /// Reads the stored program configuration from the registry
        /// </summary>
        public static bool ReadOptionsFromRegistry()
        {
            // Reads every option, using defaults when the key is missing. It then loops until a
            // database file both exists and is locked to this process, and returns true. It returns
            // false early only after the application has been told to shut down.
            registryRead = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regHomeKey);
            // Fallback path, used both when the registry holds no stored name and whenever the
            // chosen file does not exist.
            string wksDBName = @"c:\MassLynx\CompoundDatabase.qdb";
            string dbName = wksDBName;

            // A missing key means nothing was saved yet, so every option takes its default and
            // dbName stays the fallback path.
            if (registryRead == null)
            {
                OptionsMode = CompoundDatabaseClassLibrary.CompoundDatabase.TransMode.ADVANCED;
                TemplateMSMethod = "";
                TemplateQuanMethod = "";
                EnableDatabaseViewer = false;
                ShowLastFileSelection = false;
                StartInAdvancedMode = false;
                EnhancedButtonMode = false;
            }
            else
            {
                // Each GetValue supplies a default for a missing value: mode falls back to
                // ADVANCED, text options to "" and flags to "false", which Convert.ToBoolean reads
                // as false.
                OptionsMode = (CompoundDatabaseClassLibrary.CompoundDatabase.TransMode)Convert.ToInt32(registryRead.GetValue(REGISTRY_KEY_MODE, (int)CompoundDatabaseClassLibrary.CompoundDatabase.TransMode.ADVANCED));

                dbName = Convert.ToString(registryRead.GetValue(REGISTRY_KEY_DBNAME, wksDBName));

                TemplateMSMethod = Convert.ToString(registryRead.GetValue(REGISTRY_KEY_TEMPLATEMSMETHOD, ""));
                TemplateQuanMethod = Convert.ToString(registryRead.GetValue(REGISTRY_KEY_TEMPLATEQUANMETHOD, ""));
                EnableDatabaseViewer = Convert.ToBoolean(registryRead.GetValue(REGISTRY_KEY_ENABLEDATABASEVIEWER, "false"));
                ShowLastFileSelection = Convert.ToBoolean(registryRead.GetValue(REGISTRY_KEY_SHOWLASTFILESELECTION, "false"));
                StartInAdvancedMode = Convert.ToBoolean(registryRead.GetValue(REGISTRY_KEY_START_IN_ADVANCED_MODE, "false"));
                EnhancedButtonMode = Convert.ToBoolean(registryRead.GetValue(REGISTRY_KEY_ENHANCED_BUTTON_MODE, "false"));
                // The key is closed and cleared only after every value has been copied into its
                // field.
                registryRead.Close();
                registryRead = null;
            }

            bool registryDBFound = false;

            // Each pass either swaps a missing file for the fallback path or tries to lock an
            // existing file; the loop ends only once CanILockDatabase succeeds.
            while (registryDBFound == false)
            {
                // Example: a stored name pointing at a deleted file resets DBName to the fallback
                // path, loads from it, and the next pass checks that path instead.
                if (File.Exists(dbName) == false)
                {
                    GlobalDatabase.DBName = wksDBName;
                    GlobalDatabase.FillFromDatabase(GlobalDatabase.DBName);
                    dbName = GlobalDatabase.DBName;
                }
                else
                {
                    // A failed lock has already shown an error, so the browse dialog offers
                    // another file, starting from the current DBName.
                    registryDBFound = CanILockDatabase(dbName);
                    if (registryDBFound == false)
                    {
                        // We need to pick another database
                        dbName = MassLynxBrowse.BrowseOpenFileDialog(GlobalDatabase.DBName, ResourceMgr.GetString("StringMainForm_OpenDatabase_Title"), ResourceMgr.GetString("StringMainForm_CompoundDatabaseFilter"));

                        // A null result means the dialog was cancelled; the application is asked
                        // to shut down and the caller receives false.
                        if (dbName == null)
                        {
                            System.Windows.Application.Current.Shutdown();
                            return false;
                        }
                    }

                    // Runs in both cases: after a successful lock it loads the locked file and the
                    // loop exits; after a new pick it loads that file, which the next pass must
                    // still lock.
                    GlobalDatabase.DBName = dbName;
                    GlobalDatabase.FillFromDatabase(GlobalDatabase.DBName);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when GlobalDatabase.lockFile takes the lock; an empty name, a missing
        /// file, a read-only file or a lock held elsewhere each show one error and return false.
        /// </summary>
        private static bool CanILockDatabase(string fileName)
        {
            bool fileLocked = false;

            if (string.IsNullOrEmpty(fileName))
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", "No database selected");
            }
            else if (File.Exists(fileName) == false)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format("Database {0} does not exist", Path.GetFileName(fileName)));
            }
            else if (FileUtils.IsReadOnly(fileName) == false)
            {
                // Lock the DB.
                fileLocked = GlobalDatabase.lockFile.LockThisFileToMe(fileName);
                // On failure, lockFile.FileContents is shown as the current holder of the
                // database.
                if (fileLocked == false)
                {
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format("Database {0} is in use by {1}", Path.GetFileName(fileName), GlobalDatabase.lockFile.FileContents));
                }
            }
            else
            {
                // Read-only files are never locked, so they always reach this error and a false
                // result.
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format("Cannot open read-only database {0}", Path.GetFileName(fileName)));
            }

            return fileLocked;
        }

        /// <summary>
        /// Template MS method path, set from the registry or through SelectTemplateMSMethod; empty
        /// when none is stored.
        /// </summary>
        public static string TemplateMSMethod
        {
            get
            {
                return templateMSMethod;
            }
            set
            {
                templateMSMethod = value;
            }
        }

        public static string TemplateQuanMethod
        {
            get
            {
                return templateQuanMethod;
            }
            set
            {
                templateQuanMethod = value;
            }
        }

        /// <summary>
        /// These flags are plain fields filled by ReadOptionsFromRegistry and written back only by
        /// SaveOptionsToRegistry.
        /// </summary>
        public static bool EnableDatabaseViewer
        {
            get
            {
                return enableDatabaseViewer;
            }

            set
            {
                enableDatabaseViewer = value;
            }
        }

        public static bool ShowLastFileSelection
        {
            get
            {
                return showLastFileSelection;
            }

            set
            {
                showLastFileSelection = value;
            }
        }

        public static bool StartInAdvancedMode
        {
            get
            {
                return startInAdvancedMode;
            }

            set
            {
                startInAdvancedMode = value;
            }
        }

        public static bool EnhancedButtonMode
        {
            get
            {
                return enhancedButtonMode;
            }

            set
            {
                enhancedButtonMode = value;
            }
        }

        /// <summary>
        /// Selects the TemplateMSMethod
        /// </summary>
        public static void SelectTemplateMSMethod()
        {
            // Reloads every option first, which also repeats the database lock loop, so the browse
            // dialog starts from the stored method.
            ReadOptionsFromRegistry();

            string project = ProjectAccess.CurrentProject;
            string newTemplateMSMethod = MassLynxBrowse.BrowseForMSMethod(project, TemplateMSMethod);

            // A null result means no method was chosen, and both the field and the registry entry
            // stay unchanged.
            if (newTemplateMSMethod != null)
            {
                TemplateMSMethod = newTemplateMSMethod;
                SaveOptionToRegistry_TemplateMSMethod();
            }
        }

        /// <summary>
        /// Selects the TemplateQuanMethod
        /// </summary>
        public static void SelectTemplateQuanMethod()
        {
            // As with the MS method, options and the database are reloaded before browsing, and
            // only a non-null choice is saved.
            ReadOptionsFromRegistry();

            string project = ProjectAccess.CurrentProject;
            string newTemplateQuanMethod = MassLynxBrowse.BrowseForQuanMethod(project, TemplateQuanMethod);
            if (newTemplateQuanMethod != null)
            {
                TemplateQuanMethod = newTemplateQuanMethod;
                SaveOptionToRegistry_TemplateQuanMethod();
            }
        }

        /// <summary>
        /// Read only, comparestring
        /// </summary>
        public static StringComparer CompareString
        {
            get
            {
                return compareString;
            }
        }

        /// <summary>
        /// OS identification
        /// </summary>
        public static bool IsVista
        {
            get
            {
                // Don't check if we're already checked once
                if (!osVersionChecked)
                {
                    // Major version 6 and above counts, so later Windows releases also give true.
                    if (Environment.OSVersion.Version.Major >= 6)
                        isVista = true;

                    // Set after the first check whichever way it went, so later reads return the
                    // cached result.
                    osVersionChecked = true;
                }

                return isVista;
            }
        }

        public static bool IsGCModeAvailable()
        {
            // Thresholds: SIR needs a release above 1, GC above 2 and pseudo above 3, so release 3
            // enables SIR and GC but not pseudo; a missing value reads as 0 and enables none.
            if (ReleaseVersion > 2)
                return true;

            return false;
        }

        public static bool IsSIRModeAvailable()
        {
            if (ReleaseVersion > 1)
                return true;

            return false;
        }

        public static bool IsPseudoModeAvailable()
        {
            if (ReleaseVersion > 3)
                return true;

            return false;
        }

        /// <summary>
        /// Current release version
        /// </summary>
        private static int ReleaseVersion
        {
            get
            {
                if (!releaseVersionRead)
                {
                    Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(versionKey);
                    // The flag is set before reading, so a missing key is not retried and
                    // releaseVersion stays 0.
                    releaseVersionRead = true;

                    if (reg != null)
                        releaseVersion = Convert.ToInt32(reg.GetValue(versionValue, 0));
                }

                return releaseVersion;
            }
        }

        /// <summary>
        /// This is the mode maintained by the Database, the Settings display it, but cannot set it.
        /// </summary>
        private static CompoundDatabaseClassLibrary.CompoundDatabase.TransMode optionsMode = CompoundDatabaseClassLibrary.CompoundDatabase.TransMode.ADVANCED;
        /// <summary>
        /// Transfer mode read from and saved to the Mode value; assigning the current value returns
        /// without change.
        /// </summary>
        public static CompoundDatabaseClassLibrary.CompoundDatabase.TransMode OptionsMode
        {
            get
            {
                return optionsMode;
            }
            set
            {
                if (value == optionsMode)
                {
                    return;
                }
                else
                {
                    optionsMode = value;
                }  
            }
        }

        /// <summary>
        /// Gets and Sets the Advanced Mode status.
        /// </summary>        
        private static bool advancedMode = false;
        /// <summary>
        /// Flipped by HeaderControl's mode button and read there to pick its tooltip; it is
        /// separate from OptionsMode and StartInAdvancedMode.
        /// </summary>
        public static bool AdvancedMode
        {
            get
            {
                return advancedMode;
            }
            set
            {
                advancedMode = value;
            }
        }


        /// <summary>
        /// Directory of the running executable
        /// </summary>
        public static string WorkingDirectory
        {
            get
            {
                // Application here resolves to the Windows Forms class, since only
                // System.Windows.Forms is imported, and ExecutablePath gives the running program's
                // file path.
                return Path.GetDirectoryName(Application.ExecutablePath);
            }
        }

        /// <summary>
        /// Wizard data shared through static properties; each stays null until a caller assigns it.
        /// </summary>
        private static WizardData.SelectAnalysisWizardData createAnalysisWizardData = null;
        public static WizardData.SelectAnalysisWizardData CreateAnalysisWizardData
        {
            get { return createAnalysisWizardData; }
            set { createAnalysisWizardData = value; }
        }

        private static WizardData.SelectCompoundsWizardData selectCompoundWizardData = null;
        public static WizardData.SelectCompoundsWizardData SelectCompoundWizardData
        {
            get { return selectCompoundWizardData; }
            set { selectCompoundWizardData = value; }
        }

    }
}
