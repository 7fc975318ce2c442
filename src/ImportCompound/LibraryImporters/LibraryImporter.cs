namespace CMDB.ImportCompound.LibraryImporters
{
    /// <summary>
    /// What an import from a spectral library takes.
    /// </summary>
    public class LibraryImporter
    {
        /// <summary>
        /// Compounds with their ions and spectra (IM_TRACE), or compounds only.
        /// </summary>
        public enum IMPORT_MODE
        {
            IM_TRACE,
            COMPOUND
        }
    }
}
