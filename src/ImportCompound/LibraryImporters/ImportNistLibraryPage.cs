using ResourceClassLibrary;

namespace CMDB.ImportCompound.LibraryImporters
{
    /// <summary>
    /// The reference spectral library file to import, in the import mode given.
    /// </summary>
    public class ImportNistLibraryPage : ImportMassLynxLibraryPage
    {
        /// <summary>
        /// Creates the page for wizardData, an ImportBaseFileWizardData, importing in importMode.
        /// </summary>
        public ImportNistLibraryPage(WizardData.WizardData wizardData, LibraryImporter.IMPORT_MODE importMode)
            : base(wizardData, importMode)
        {
        }

        /// <summary>
        /// The page's title.
        /// </summary>
        public override string PageTitle
        {
            get { return ResourceMgr.GetString("ImportNistLibrary_WhereAreWe"); }
        }

        /// <summary>
        /// The file types the browse dialog offers.
        /// </summary>
        protected override string FileTypesFilter
        {
            get { return ResourceMgr.GetString("ImportNistLibrary_FileTypesFilter"); }
        }
    }
}
