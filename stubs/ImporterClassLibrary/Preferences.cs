// Stand-in for the outside library ImporterClassLibrary: the choices that say how an import
// treats compounds and ion details that are new to the database or already in it, and whether it
// converts cone voltages. They are kept while the program runs.
namespace ImporterClassLibrary.Preferences
{
    /// <summary>
    /// The ways an import treats items. Each way has two names, which mean the same value.
    /// </summary>
    public class ImportPreferences
    {
        /// <summary>
        /// What is done with an item new to the database.
        /// </summary>
        public enum IMPORT_MODE_NEW_ITEM
        {
            IMPORT_MODE_NEW_IGNORE,
            IMPORT_MODE_NEW_ADD,
            IGNORE_NEW_ITEM = IMPORT_MODE_NEW_IGNORE,
            ADD_NEW_ITEM = IMPORT_MODE_NEW_ADD
        }

        /// <summary>
        /// What is done with an item already in the database: it is left as it is, replaced by
        /// the imported one, or given the values the import holds.
        /// </summary>
        public enum IMPORT_MODE_EXISTING_ITEM
        {
            IMPORT_MODE_EXISTING_IGNORE,
            IMPORT_MODE_EXISTING_OVERWRITE,
            IMPORT_MODE_EXISTING_UPDATE,
            IGNORE_EXISTING_ITEM = IMPORT_MODE_EXISTING_IGNORE,
            OVERWRITE_EXISTING_ITEM = IMPORT_MODE_EXISTING_OVERWRITE,
            UPDATE_EXISTING_ITEM = IMPORT_MODE_EXISTING_UPDATE
        }
    }

    /// <summary>
    /// How compounds are imported.
    /// </summary>
    public class CompoundImportPreferences
    {
        /// <summary>
        /// What is done with a compound new to the database.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_NEW_ITEM NewItemImportMode { get; set; } = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;

        /// <summary>
        /// What is done with a compound of the same name already in the database.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_EXISTING_ITEM ExistingItemImportMode { get; set; } = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_IGNORE;
    }

    /// <summary>
    /// How ion details and their acquisition details are imported.
    /// </summary>
    public class AcquisitionImportPreferences
    {
        /// <summary>
        /// What is done with the ions of a compound new to the database.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_NEW_ITEM NewItemImportModeForNewCompound { get; set; } = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;

        /// <summary>
        /// What is done with an ion of a compound in the database that has no ion of its kind
        /// (SIR or MRM) yet.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_NEW_ITEM NewItemImportModeForExistingCompound { get; set; } = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;

        /// <summary>
        /// What is done with an ion of a compound in the database that has ions of its kind, all
        /// in other ion modes.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_NEW_ITEM NewItemImportModeForExistingCompoundDIM { get; set; } = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;

        /// <summary>
        /// What is done with an ion of a compound in the database that has an ion of its kind in
        /// the same ion mode.
        /// </summary>
        public ImportPreferences.IMPORT_MODE_EXISTING_ITEM ExistingItemImportModeForExistingCompoundMIM { get; set; } = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_IGNORE;
    }

    /// <summary>
    /// Whether an import converts cone voltages, and with which instrument mapping.
    /// </summary>
    public class ConeVoltageConversionImportPreferences
    {
        /// <summary>
        /// Whether cone voltages are converted.
        /// </summary>
        public bool ConvertConeVoltages { get; set; }

        /// <summary>
        /// The key of the instrument mapping chosen last.
        /// </summary>
        public string InstrumentMappingName { get; set; } = "";
    }

    /// <summary>
    /// All the import preferences. Instance holds the ones imports use; a wizard edits a copy and
    /// copies it back when it imports.
    /// </summary>
    public class ImportPreferencesManager
    {
        private static ImportPreferencesManager instance = new ImportPreferencesManager();

        /// <summary>
        /// The preferences imports use.
        /// </summary>
        public static ImportPreferencesManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// How compounds are imported.
        /// </summary>
        public CompoundImportPreferences CompoundImportPrefs { get; } = new CompoundImportPreferences();

        /// <summary>
        /// How ion details are imported.
        /// </summary>
        public AcquisitionImportPreferences AcquisitionImportPrefs { get; } = new AcquisitionImportPreferences();

        /// <summary>
        /// Whether cone voltages are converted.
        /// </summary>
        public ConeVoltageConversionImportPreferences ConeVoltageConversionImportPrefs { get; } = new ConeVoltageConversionImportPreferences();

        /// <summary>
        /// Takes every preference of other.
        /// </summary>
        public void CopyFrom(ImportPreferencesManager other)
        {
            CompoundImportPrefs.NewItemImportMode = other.CompoundImportPrefs.NewItemImportMode;
            CompoundImportPrefs.ExistingItemImportMode = other.CompoundImportPrefs.ExistingItemImportMode;
            AcquisitionImportPrefs.NewItemImportModeForNewCompound = other.AcquisitionImportPrefs.NewItemImportModeForNewCompound;
            AcquisitionImportPrefs.NewItemImportModeForExistingCompound = other.AcquisitionImportPrefs.NewItemImportModeForExistingCompound;
            AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM = other.AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM;
            AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = other.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM;
            ConeVoltageConversionImportPrefs.ConvertConeVoltages = other.ConeVoltageConversionImportPrefs.ConvertConeVoltages;
            ConeVoltageConversionImportPrefs.InstrumentMappingName = other.ConeVoltageConversionImportPrefs.InstrumentMappingName;
        }
    }
}
