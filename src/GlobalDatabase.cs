/*
 * Holds the program's one open compound database and every dataset read from it as shared static
 * state, and drives opening, creating and backing up database files. Opening goes through a file
 * dialog and the lock file, then reads on a worker thread. There FillFromDatabase replaces DB,
 * Initialise builds the long-lived datasets once and hooks FillDatasets onto RefreshDatasets, and
 * raising that event rebuilds the column, compound and aggregate datasets from DB. DBName is
 * assigned only after a load has finished, and its setter pushes the new name into the visible
 * forms. Integrity checks cross-reference quantitation ion details with SIR or MRM acquisition
 * details and write any problems to a log file beside the executable.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

using System.Threading;
using CMDB.Controls;
using CompoundDatabaseClassLibrary.Datasets;
using CompoundDatabaseClassLibrary;
using UtilityClassLibrary;
using FileUtilitiesClassLibrary;
using UserInterfaceLibrary;

using System.Windows.Forms;
using ResourceClassLibrary;

namespace CMDB
{
    static class GlobalDatabase
    {
        #region Constructors

        /// <summary>
        /// Guards Initialise so that its datasets are built once and FillDatasets is subscribed
        /// once per process; without it every load would add another handler, and FillDatasets
        /// would run several times per refresh.
        /// </summary>
        static bool initialised = false;

        /// <summary>
        /// One lock shared by open, new and the worker-thread fallback. After each failed attempt
        /// its FileName is pointed back at the file that should stay locked, and its FileContents
        /// supplies the holder text for error messages.
        /// </summary>
        public static LockFile lockFile = new LockFile();

        /// <summary>
        /// Raised at the end of FillFromDatabase; Initialise subscribes FillDatasets to it just
        /// before, so the first raise already has a handler.
        /// </summary>
        public static CompoundDatabase.DatabaseUpdateEventHandler RefreshDatasets;

        #endregion

        #region Database Access Methods
        /// <summary>
        /// The current database. FillFromDatabase disposes the previous instance before replacing
        /// it, so code should read this property again after a reload rather than keep an old
        /// reference.
        /// </summary>
        public static CompoundDatabase DB
        {
            get
            {
                return db;
            }
            set
            {
                db = value;
            }
        }
        private static CompoundDatabase db = null;

        private static string dbName;
        /// <summary>
        /// Path of the database the program treats as current. Assigning the same value does
        /// nothing; a new value is shown without folder or extension, so "Lib.cdb" in any folder
        /// appears as "Lib" in the home header and after the resource title in the parent window.
        /// </summary>
        public static string DBName
        {
            get
            {
                return dbName;
            }
            set
            {
                if (dbName != value)
                {
                    dbName = value;
                    // Either form may still be null, so each update is skipped on its own.
                    if (GlobalObjects.HomeForm != null)
                    {
                        GlobalObjects.HomeForm.header.LibraryName = Path.GetFileNameWithoutExtension(DBName);
                    }
                    if (GlobalObjects.ParentForm != null)
                    {
                        GlobalObjects.ParentForm.Title = ResourceMgr.GetString("StringMainForm_Title") + " - " + Path.GetFileNameWithoutExtension(DBName);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the given path as a new CompoundDatabase and rebuilds the datasets from it, but
        /// changes neither DBName nor the lock; callers do that. The old DB is disposed first, and
        /// Initialise must run before RefreshDatasets because it both creates the datasets
        /// FillDatasets fills and subscribes FillDatasets. It runs on whichever thread calls it,
        /// including the worker in OpenDBThread.
        /// </summary>
        public static void FillFromDatabase( string name )
        {
            if ( DB != null )
                DB.Dispose();

            DB = new CompoundDatabase( name );

            Initialise();
            RefreshDatasets();
        }

        public static void OpenDatabase()
        {
            // A null result means the dialog was cancelled. Choosing the file already open, by
            // CompareString, also does nothing, and a read-only file is refused with a message.
            string file = MassLynxBrowse.BrowseOpenFileDialog(DBName, ResourceMgr.GetString("StringMainForm_OpenDatabase_Title"), ResourceMgr.GetString("StringMainForm_CompoundDatabaseFilter"));

            if (file != null && GlobalObjects.CompareString.Compare(DBName, file) != 0)
            {
                if (!FileUtils.IsReadOnly(file))
                {
                    // A false result means another holder has the lock; FileName is set back to
                    // DBName so the current database stays the one shown as locked, and nothing is
                    // loaded.
                    if (!lockFile.LockThisFileToMe(file))
                    {
                        lockFile.FileName = DBName;
                        string message = "Database {0} is in use by {1}";
                        MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format(message, Path.GetFileName(file), lockFile.FileContents));
                        return;
                    }

                    // Releases the lock on the previous database only once the new file has been
                    // locked to this user; if that fails, nothing is loaded and the new file is
                    // released again.
                    if (!lockFile.UnLockThisFileFromMe(DBName))
                    {
                        lockFile.UnLockThisFileFromMe(file);
                        lockFile.FileName = DBName;
                        string message = "Cannot Unlock Database {0} is in use by {1}";
                        MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format(message, Path.GetFileName(DBName), lockFile.FileContents));
                        return;
                    }

                    // Only reached when the new file is locked and the old one released; the read
                    // then runs asynchronously, so OpenDatabase returns before the database is
                    // loaded.
                    lockFile.FileName = file;
                    StartDBRead(file);
                }
                else
                    MessageWindow.ShowError( MessageWindow.MWType.MT_OK, "Cannot Load Database", "Cannot open a read-only database" );
            }
        }

        /// <summary>
        /// Starts OpenDBThread with the path as its argument, then shows the busy indicator, which
        /// OpenDBThread's finally block hides. A Thread created this way is a foreground thread, so
        /// the process stays alive until the load ends.
        /// </summary>
        private static void StartDBRead( string fileName )
        {
            Thread thread = new Thread( new ParameterizedThreadStart( OpenDBThread ) );
            
            thread.Start(fileName);

            BusyControl.ShowBusy();
        }

        private static void OpenDBThread(object data)
        {
            // Applies the program's culture setting to this new thread before any database work.
            App.SetThreadCultureInfo(Thread.CurrentThread);
            try
            {
                FillFromDatabase(data as string);
                // The DBName setter updates window elements, so it is run through the application
                // dispatcher. Invoke waits until the delegate finishes, so the name and saved
                // options are in place before HideBusy runs in finally.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new SendOrPostCallback((a) =>
                {
                    DBName = data as string;
                    GlobalObjects.SaveOptionsToRegistry();
                }), null);
            }
            catch( Exception e )
            {
                // Any failure while opening the chosen file, including from RefreshDatasets, lands
                // here and is logged before the fallback below.
                Logger.LOGGER.HandleException(e);
                // The chosen file is released, and the database DBName still names is locked and
                // read again, so the program goes on with it.
                lockFile.UnLockThisFileFromMe(data as string);
                lockFile.LockThisFileToMe(DBName);
                FillFromDatabase(DBName);
            }
            finally
            {
                // Runs on success and after the fallback reload alike.
                BusyControl.HideBusy();
            }
        }

        public static bool NewDatabase()
        {
            // Returns false on a cancelled dialog or when the chosen path equals DBName. Otherwise
            // it releases the current lock, loads the new path on the calling thread, sets DBName,
            // then locks the new file. A failed lock only shows a message; the new database stays
            // loaded and the method still returns true, which CreateTestDatabase and
            // CreateASMSDatabase use as their signal to go on.
            string file = MassLynxBrowse.BrowseSaveFileDialog(DBName, ResourceMgr.GetString("StringMainForm_NewDatabase_Title"), ResourceMgr.GetString("StringMainForm_CompoundDatabaseFilter"));

            if (file != null)
            {
                if (GlobalObjects.CompareString.Compare(DBName, file) == 0)
                {
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, ResourceMgr.GetString("StringMainForm_ErrorMsg_Title"), ResourceMgr.GetString("StringMainForm_NewDatabase_ErrorMsgText"));
                    return(false);
                }

                // The result of releasing the old lock is not checked, unlike in OpenDatabase.
                lockFile.UnLockThisFileFromMe(DBName);

                FillFromDatabase(file);

                // Change DBName after FillFromDatabase to avoid incorrect 
                // LockFileName being displayed whilst the database is being filled
                DBName = file;

                // The lock is taken only after the database is loaded and named.
                if (!lockFile.LockThisFileToMe(file))
                {
                    string message = "Database {0} is in use by {1}";
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Cannot Load Database", String.Format(message, Path.GetFileName(file), lockFile.FileContents));
                }

                // Runs after DBName holds the new path.
                GlobalObjects.SaveOptionsToRegistry();

                return(true);
            }
            return(false);
        }


        /// <summary>
        ///  Create a backup of the database.
        /// </summary>
        public static void BackupDatabase()
        {
            // Copies the database file on disk byte for byte with File.Copy, overwriting any
            // existing target; the DB object is not involved. The current file itself is refused
            // as a target, and exceptions from File.Copy go to the caller.
            string file = MassLynxBrowse.BrowseSaveFileDialog(DBName, ResourceMgr.GetString("StringMainForm_BackupDatabase_Title"), ResourceMgr.GetString("StringMainForm_CompoundDatabaseFilter"));

            if (file != null)
            {
                if (GlobalObjects.CompareString.Compare(DBName, file) == 0)
                {
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, ResourceMgr.GetString("StringMainForm_ErrorMsg_Title"), ResourceMgr.GetString("StringMainForm_BackupDatabase_ErrorMsgText"));
                    return;
                }

                File.Copy(DBName, file, true);
            }
        }
        #endregion

        #region Dataset Access Methods

        /// <summary>
        ///  IonModes Dataset
        /// </summary>
        private static IonModeDataset ionModes;
        /// <summary>
        /// Created once by Initialise and never filled here; each refresh hands it to
        /// CompoundsAggregateDataset.
        /// </summary>
        public static IonModeDataset IonModes
        {
            get
            {
                return ionModes;
            }
        }


        /// <summary>
        ///  Column Chemistry Dataset
        /// </summary>
        private static ColumnChemistryDataset chemistry;
        /// <summary>
        /// Null until the first FillDatasets, then replaced by a new instance built with the column
        /// flag on every refresh, so a reference kept across a reload points at the old object.
        /// </summary>
        public static ColumnChemistryDataset Chemistry
        {
            get
            {
                return chemistry;
            }
        }


        /// <summary>
        ///  Column Length Dataset
        /// </summary>
        private static ColumnLengthDataset length;
        /// <summary>
        /// Like Chemistry, rebuilt and filled from DB on each refresh.
        /// </summary>
        public static ColumnLengthDataset Length
        {
            get
            {
                return length;
            }
        }


        /// <summary>
        ///  Column Diameter Dataset
        /// </summary>
        private static ColumnDiameterDataset diameter;
        public static ColumnDiameterDataset Diameter
        {
            get
            {
                return diameter;
            }
        }


        /// <summary>
        ///  Column Particle Dataset
        /// </summary>
        private static ColumnParticleDataset particle;
        public static ColumnParticleDataset Particle
        {
            get
            {
                return particle;
            }
        }


        /// <summary>
        ///  Compound Type Dataset
        /// </summary>
        private static CompoundTypeDataSet compoundTypes;
        /// <summary>
        /// Created once by Initialise and filled again from DB on every refresh.
        /// </summary>
        public static CompoundTypeDataSet CompoundType
        {
            get
            {
                return compoundTypes;
            }
        }

        /// <summary>
        ///  Columns Dataset
        /// </summary>
        private static CompositeColumnDataset columns;
        /// <summary>
        /// Rebuilt each refresh and filled before MethodAggregateDataset is constructed, so the
        /// method aggregate receives the filled columns.
        /// </summary>
        public static CompositeColumnDataset Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary>
        ///  Analyses Dataset
        /// </summary>
        private static AnalysesDataset analyses;
        /// <summary>
        /// Created once with the OptionsMode in force at the first Initialise; later refreshes
        /// refill the same instance, so a later mode change never reaches its constructor.
        /// </summary>
        public static AnalysesDataset Analyses
        {
            get
            {
                return analyses;
            }
        }

        /// <summary>
        ///  Compound Ion Details Dataset
        /// </summary>
        private static CompoundsDataset compounds;
        /// <summary>
        /// Backed by a CompoundsDataset rebuilt each refresh with the current OptionsMode. It is
        /// not filled by FillFromDB here; it is handed to CompoundsAggregateDataset before that
        /// dataset's Fill.
        /// </summary>
        public static CompoundsDataset CompoundIonDetails
        {
            get
            {
                return compounds;
            }
        }

        /// <summary>
        ///  Compound Dataset - Compound Data table only
        /// </summary>
        private static CompoundDataset compound;
        /// <summary>
        /// Created once; like CompoundIonDetails it is not filled directly and is passed to
        /// CompoundAggregateDataset.
        /// </summary>
        public static CompoundDataset Compound
        {
            get 
            {
                return compound; 
            }
        }


        /// <summary>
        ///  Ion Details Dataset
        /// </summary>
        private static IonDetailsDataSet ionDetails;
        /// <summary>
        /// A replacement set here is the instance the next FillDatasets fills and hands to
        /// AnalysisAggregateDataset.
        /// </summary>
        public static IonDetailsDataSet IonDetails
        {
            get
            {
                return ionDetails;
            }
            set
            {
                ionDetails = value;
            }
        }


        /// <summary>
        ///  MRM Acquisition Details Dataset
        /// </summary>
        private static MRMAcquisitionDetailsDataSet mrmAcqDetails;
        /// <summary>
        /// Filled only when OptionsMode equals one of the four MRM modes in FillDatasets; in other
        /// modes it keeps whatever it last held.
        /// </summary>
        public static MRMAcquisitionDetailsDataSet MrmAcqDetails
        {
            get
            {
                return mrmAcqDetails;
            }
            set
            {
                mrmAcqDetails = value;
            }
        }


        /// <summary>
        ///  SIR Acquisition Details Dataset
        /// </summary>
        private static SIRAcquisitionDetailsDataSet sirAcqDetails;
        /// <summary>
        /// Filled only in the four SIR modes, in the same way as MrmAcqDetails.
        /// </summary>
        public static SIRAcquisitionDetailsDataSet SirAcqDetails
        {
            get
            {
                return sirAcqDetails;
            }
            set
            {
                sirAcqDetails = value;
            }
        }


        /// <summary>
        ///  Groups Dataset
        /// </summary>
        private static GroupDataset groups;
        /// <summary>
        /// One instance shared by both compound aggregates, filled from DB before either is built.
        /// </summary>
        public static GroupDataset Groups
        {
            get
            {
                return groups;
            }
            set
            {
                groups = value;
            }
        }


        /// <summary>
        ///  Methods Dataset
        /// </summary>
        private static MethodsDataset methods;
        /// <summary>
        /// Not filled by FillFromDB here; the same instance goes to both MethodAggregateDataset and
        /// AnalysisAggregateDataset.
        /// </summary>
        public static MethodsDataset Methods
        {
            get
            {
                return methods;
            }
            set
            {
                methods = value;
            }
        }

        /// <summary>
        ///  Quantitation Details Dataset
        /// </summary>
        private static QuantitationDetailsDataSet quanDS;
        public static QuantitationDetailsDataSet QuanDS
        {
            get
            {
                return quanDS;
            }
            set
            {
                quanDS = value;
            }
        }

        /// <summary>
        ///  Compounds Aggregate Dataset
        /// </summary>
        private static CompoundsAggregateDataset aggCompounds;
        /// <summary>
        /// Rebuilt on every refresh from the shared datasets and then filled.
        /// </summary>
        public static CompoundsAggregateDataset AggregateCompounds
        {
            get
            {
                return aggCompounds;
            }
            set
            {
                aggCompounds = value;
            }
        }


        /// <summary>
        ///  Compound Aggregate Dataset
        /// </summary>
        private static CompoundAggregateDataset aggCompound;
        public static CompoundAggregateDataset AggregateCompound
        {
            get
            {
                return aggCompound;
            }
            set
            {
                aggCompound = value;
            }
        }


        /// <summary>
        ///  Analysis Aggregate Dataset
        /// </summary>
        private static AnalysisAggregateDataset aggAnalysis;
        public static AnalysisAggregateDataset AggregateAnalysis
        {
            get
            {
                return aggAnalysis;
            }
            set
            {
                aggAnalysis = value;
            }
        }


        /// <summary>
        ///  Method Aggregate Dataset
        /// </summary>
        public static MethodAggregateDataset aggMethod;
        /// <summary>
        /// Rebuilt on every refresh, then filled after the compound aggregates.
        /// </summary>
        public static MethodAggregateDataset AggregateMethod
        {
            get
            {
                return aggMethod;
            }
            set
            {
                aggMethod = value;
            }
        }


        /// <summary>
        /// Only the first call does anything. It subscribes FillDatasets and creates the datasets
        /// that do not depend on the column flag; every later refresh refills or passes these same
        /// instances.
        /// </summary>
        public static void Initialise()
        {
            if (initialised == false)
            {
                // Incremental initialisation of datasets.
                RefreshDatasets += FillDatasets;
    
                ionModes = new IonModeDataset();

                analyses = new AnalysesDataset( GlobalObjects.OptionsMode );

                compoundTypes = new CompoundTypeDataSet();

                compound = new CompoundDataset();

                groups = new GroupDataset();

                ionDetails = new IonDetailsDataSet();

                methods = new MethodsDataset();

                quanDS = new QuantitationDetailsDataSet();

                sirAcqDetails = new SIRAcquisitionDetailsDataSet();

                mrmAcqDetails = new MRMAcquisitionDetailsDataSet();

                initialised = true;
            }
        }

        private static void FillDatasets()
        {
            // Bitwise test of the TM_COLUMN flag inside OptionsMode: any result above zero means
            // the flag is set, whatever other flags are combined with it.
            bool forColumns = (GlobalObjects.OptionsMode & CompoundDatabase.TransMode.TM_COLUMN) > 0;

            // Update library specific columns
            chemistry = new ColumnChemistryDataset( forColumns );
            length = new ColumnLengthDataset(forColumns);
            diameter = new ColumnDiameterDataset( forColumns );
            particle = new ColumnParticleDataset(forColumns);
            columns = new CompositeColumnDataset( forColumns );
            compounds = new CompoundsDataset( GlobalObjects.OptionsMode );

            // These plain datasets are filled before the aggregates are built, so each aggregate
            // receives populated groups, analyses, columns and ion details.
            Chemistry.FillFromDB(DB);
            Length.FillFromDB( DB );
            Diameter.FillFromDB( DB );
            Particle.FillFromDB( DB );
            Columns.FillFromDB(DB);
            Analyses.FillFromDB(DB);
            Groups.FillFromDB( DB );
            CompoundType.FillFromDB( DB );
            IonDetails.FillFromDB( DB );
            QuanDS.FillFromDB( DB );

            // Each aggregate gets its own new link datasets while sharing the main ones;
            // CompoundsAggregateDataset and AnalysisAggregateDataset each get a separate
            // CompoundsInAnalysesDataSet.
            aggCompounds = new CompoundsAggregateDataset( DB, 
                                                        compounds, 
                                                        new CompoundsInGroupDataset(),
                                                        groups,
                                                        analyses,
                                                        new CompoundsInAnalysesDataSet(),
                                                        ionModes);
            aggCompound = new CompoundAggregateDataset( DB, 
                                                        compound, 
                                                        new CompoundsInGroupDataset(),
                                                        groups );
            aggMethod = new MethodAggregateDataset( DB, 
                                                    methods, 
                                                    new MethodBlobsDataset(),
                                                    columns );
            aggAnalysis = new AnalysisAggregateDataset ( DB,
                                                        analyses,
                                                        methods,
                                                        IonDetails,
                                                        new CompoundsInAnalysesDataSet() );


            // Fill is called only after all four aggregates exist, in this order.
            AggregateCompounds.Fill();
            AggregateCompound.Fill();
            AggregateMethod.Fill();
            AggregateAnalysis.Fill();

            // Fill extra datasets for SIR and MRM
            switch ( GlobalObjects.OptionsMode )
            {
                // Exact equality on the whole mode value. A mode not listed, including any value
                // that adds other flags to these, fills neither acquisition dataset.
                case CompoundDatabase.TransMode.TM_SIR:
                case CompoundDatabase.TransMode.TM_HMDB_SIR:
                case CompoundDatabase.TransMode.TM_LIPIDMAPS_SIR:
                case CompoundDatabase.TransMode.TM_ALL_SIR:
                    SirAcqDetails.FillFromDB( DB );
                    break;

                case CompoundDatabase.TransMode.TM_MRM:
                case CompoundDatabase.TransMode.TM_HMDB_MRM:
                case CompoundDatabase.TransMode.TM_LIPIDMAPS_MRM:
                case CompoundDatabase.TransMode.TM_ALL_MRM:
                    MrmAcqDetails.FillFromDB( DB );
                    break;
            }


        }
        
        #endregion
        
        /// <summary>
        /// NewDatabase has already filled from the new file, so this loads it a second time after
        /// adding test data, for the datasets to show it; the count of 100 is passed straight to
        /// CreateTestDatabase.
        /// </summary>
        public static void CreateTestDatabase()
        {
            if (NewDatabase())
            {
                // NewDatabase returned true, so DB and DBName already refer to the new file.
                DB.CreateTestDatabase( 100 );
                FillFromDatabase( DBName );
            }
        }
        
        #region Create ASMS Database
        public static void CreateASMSDatabase()
        {
            // After NewDatabase has loaded the new file, this reloads it and passes FillDatasets
            // so CreateASMSDatabase can rebuild the datasets itself; unlike CreateTestDatabase, no
            // reload follows.
            if (NewDatabase())
            {
                FillFromDatabase( DBName );
                DB.CreateASMSDatabase( FillDatasets );
                
            }
            
        }
        #endregion

        #region Database Integrety Checks

        private static void PerformDatabaseChecks()
        {
            // Builds its own holder of analyses and quantitation ion details read straight from
            // DB, apart from the shared datasets. Only MRM or SIR modes are checked; any other
            // mode checks nothing, and the holder is disposed either way.
            DatasetHolder datasetHolder = new DatasetHolder();
            datasetHolder.AnalysesDS = new AnalysesDataset();
            datasetHolder.AnalysesDS.FillFromDB(DB);

            datasetHolder.QuanIonDetailsDS = new QuanIonDetailsDataset();
            datasetHolder.QuanIonDetailsDS.FillFromDB(DB);

            if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
                PerformMRMDatabaseChecks(datasetHolder);
            else if (CompoundDatabase.IsSIR(GlobalObjects.OptionsMode))
                PerformSIRDatabaseChecks(datasetHolder);

            datasetHolder.Dispose();
            datasetHolder = null;
        }


        private static bool PerformMRMDatabaseChecks(DatasetHolder datasetHolder)
        {
            // For every analysis, loads the quantitation rows of its method and checks each row's
            // five ion-detail references against the MRM acquisition details. A non-empty report
            // is written to a log beside the executable, replacing any earlier log, and the user
            // is asked whether to view it. Returns true only when nothing was found.
            string logText = "";
            datasetHolder.MrmAcquisitionDetailsDS = new MRMAcquisitionDetailsDataSet();
            datasetHolder.MrmAcquisitionDetailsDS.FillFromDB(DB);
            foreach (AnalysesDataRow analysis in datasetHolder.AnalysesDS.Dic.Values  )
            {
                /// verify that Analysis Quantitation details references are valid

                QuantitationDetailsDataSet quanDS = new QuantitationDetailsDataSet();
                // A fresh dataset per analysis, limited to that analysis's method by setting
                // MethodID before FillFromDB; this local quanDS hides the static field of the same
                // name.
                quanDS.MethodID = analysis.MethodID ;
                quanDS.FillFromDB(DB);
                foreach (DataRow dr in quanDS.Dic.Values  )
                {
                    QuantitationDetailsDataRow  quan = dr as QuantitationDetailsDataRow ;
                    string localLogText = "";
                    localLogText += PerformMRMDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID1, "QuanIonDetails_ID1");
                    localLogText += PerformMRMDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID2, "QuanIonDetails_ID2");
                    localLogText += PerformMRMDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID3, "QuanIonDetails_ID3");
                    localLogText += PerformMRMDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID4, "QuanIonDetails_ID4");
                    localLogText += PerformMRMDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID5, "QuanIonDetails_ID5");

                    // A quantitation row adds its analysis and ID header only when at least one of
                    // its five references failed.
                    if (localLogText.Length > 0)
                    {
                        logText += "Problem in MRM Analysis[" + analysis.Name + "]\nQuantitationDetails ID[" + quan.QuantitationDetails_ID + "]\n" + localLogText;
                        logText += "\n";
                    }
                }
            }
            Boolean error = false;
            if (logText.Length > 0)
            {
                string filename = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath );
                filename += "\\\\DB_MRM.log";
                WriteToFile(filename, logText);

                // Only Yes opens the log; No and Cancel both skip it, and the result is an error
                // either way.
                DialogResult res = System.Windows.Forms.MessageBox.Show("Database Corruption Warning - . \nIt will be logged to the text file " + filename + ". \nDo you want to view the log file ?", "Error", MessageBoxButtons.YesNoCancel);
                if (res == DialogResult.Yes)
                    ShowFileUsingNotepad(filename);
                error = true;
            }

            return !error;
        }


        private static string PerformMRMDatabaseChecks(DatasetHolder datasetHolder, int quanIonDetails_ID, string name)
        {
            // An ID of zero or less, or one missing from QuanIonDetailsDS, returns an empty
            // string, so only a present ion-detail row that points at a missing acquisition is
            // reported. Example: ID 12 whose row names acquisition 40, absent from the MRM set,
            // gives "AcquistionDetailID[40] does not exist @ QuanIonDetails_ID1[12]".
            if (quanIonDetails_ID > 0 && datasetHolder.QuanIonDetailsDS.Contains(quanIonDetails_ID))
            {
                QuanIonDetailsDataRow row = datasetHolder.QuanIonDetailsDS[quanIonDetails_ID];
                if (!datasetHolder.MrmAcquisitionDetailsDS.Contains(row.AcquisitionDetailsID))
                {
                    return "AcquistionDetailID[" + row.AcquisitionDetailsID + "] does not exist @ " + name + "[" + quanIonDetails_ID + "]\n";
                }
            }
            return "";
        }

        private static bool PerformSIRDatabaseChecks(DatasetHolder datasetHolder)
        {
            // Same walk and report as the MRM check, but against the SIR acquisition details and
            // its own log file.
            string logText = "";
            datasetHolder.SirAcquisitionDetailsDS = new SIRAcquisitionDetailsDataSet();
            datasetHolder.SirAcquisitionDetailsDS.FillFromDB(DB);
            foreach (AnalysesDataRow analysis in datasetHolder.AnalysesDS.Dic.Values)
            {
                /// verify that Analysis Quantitation details references are valid

                QuantitationDetailsDataSet quanDS = new QuantitationDetailsDataSet();
                quanDS.MethodID = analysis.MethodID;
                quanDS.FillFromDB(DB);
                foreach (DataRow dr in quanDS.Dic.Values)
                {
                    QuantitationDetailsDataRow quan = dr as QuantitationDetailsDataRow;
                    string localLogText = "";
                    localLogText += PerformSIRDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID1, "QuanIonDetails_ID1");
                    localLogText += PerformSIRDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID2, "QuanIonDetails_ID2");
                    localLogText += PerformSIRDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID3, "QuanIonDetails_ID3");
                    localLogText += PerformSIRDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID4, "QuanIonDetails_ID4");
                    localLogText += PerformSIRDatabaseChecks(datasetHolder, quan.QuanIonDetails_ID5, "QuanIonDetails_ID5");

                    if (localLogText.Length > 0)
                    {
                        logText += "Problem in SIR Analysis[" + analysis.Name + "]\nQuantitationDetails ID[" + quan.QuantitationDetails_ID + "]\n" + localLogText;
                        logText += "\n";
                    }
                }
            }
            Boolean error = false;
            if (logText.Length > 0)
            {
                string filename = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                filename += "\\DB_SIR.log";
                WriteToFile(filename, logText);

                DialogResult res = System.Windows.Forms.MessageBox.Show("Database Corruption Warning - . \nIt will be logged to the text file " + filename + ". \nDo you want to view the log file ?", "Error", MessageBoxButtons.YesNoCancel);
                if (res == DialogResult.Yes)
                    ShowFileUsingNotepad(filename);
                error = true;
            }

            return !error;
        }


        private static string PerformSIRDatabaseChecks(DatasetHolder datasetHolder, int quanIonDetails_ID, string name)
        {
            // Same rule as the MRM helper: only an existing ion-detail row whose acquisition ID is
            // absent from the SIR set produces a line.
            if (quanIonDetails_ID > 0 && datasetHolder.QuanIonDetailsDS.Contains(quanIonDetails_ID))
            {
                QuanIonDetailsDataRow row = datasetHolder.QuanIonDetailsDS[quanIonDetails_ID];
                if (!datasetHolder.SirAcquisitionDetailsDS.Contains(row.AcquisitionDetailsID))
                {
                    return "AcquistionDetailID[" + row.AcquisitionDetailsID + "] does not exist @ " + name + "[" + quanIonDetails_ID + "]\n";
                }
            }
            return "";
        }
        #endregion
        private static void WriteToFile(string filename, string sTotalData)
        {
            FileStream aFileStream = null;
            StreamWriter aStreamWriter = null;
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, and
                // FileShare.None keeps others from opening it while writing. Any failure is logged
                // rather than thrown, so the caller still shows its dialog.
                aFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
                aStreamWriter = new StreamWriter(aFileStream);

                aStreamWriter.WriteLine(sTotalData);

            }
            catch (Exception ex)
            {
                Logger.LOGGER.HandleException(ex);
            }
            finally
            {
                // Closing the writer flushes the text and closes the stream under it; closing the
                // stream again afterwards does no harm.
                if (aStreamWriter != null)
                    aStreamWriter.Close();
                if (aFileStream != null)
                    aFileStream.Close(); 
            }
        }

        /// <summary>
        /// Given the fileanme, this will open it in notepad
        /// </summary>
        static private void ShowFileUsingNotepad(string fileName)
        {

            // Does nothing if the file does not exist, for example when WriteToFile could not
            // create it. The path is quoted so spaces in it reach Notepad as one argument, and the
            // method returns without waiting for Notepad to exit.
            if (System.IO.File.Exists(fileName))
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "notepad.exe";
                proc.StartInfo.Arguments = "\"" + fileName + "\"";
                proc.Start();

            }



        }
    }
}
