/*
 * Loads native helper DLLs from the instrument folder named in the registry setting
 * InstrumentPath, and keeps their module handles in public static fields. Initialise is the entry
 * point: it calls LoadExportedAcquistionsDLL, which skips the load for IT_ACQ instruments.
 * Otherwise LoadLibrary builds the full path with GetInstrumentPath and loads it through
 * LoadLibraryW. On failure a handle stays IntPtr.Zero and the reason goes into lastError, which
 * callers read through LastError.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MassSpectrometerClassLibrary;
using System.Runtime.InteropServices;

namespace CMDB
{
  public class LibraryManager
	{
        #region PInvoke Functions

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true,
     CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr LoadLibraryW(string name);

        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true,
     CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr LoadLibraryA(string name);

        #endregion

        #region Constants

        public const string KERNEL32_DLL_NAME = "Kernel32.dll";
        public const string EXPORTEDACQUISITIONS_DLL_NAME = "ExportedAcquisitions.dll";
        private const string NIST_UTILITIES_DLL_NAME = "NistUtilities.dll";

        #endregion

        #region Public & private vars

        public static string INSTRUMENT_PATH = "InstrumentPath";
        /// <summary>
        /// Zero until a load succeeds, and not assigned at all when the current instrument type is
        /// IT_ACQ.
        /// </summary>
        public static IntPtr hMod_ExportedAcquisitions = IntPtr.Zero;
        public static IntPtr hMod_NistUtilities = IntPtr.Zero;
        /// <summary>
        /// Only written when a load fails and never reset on success, so it can still hold the text
        /// of an earlier failure.
        /// </summary>
        private static string lastError = "";

        #endregion

        #region Public properties

        public static string LastError
        {
            get { return lastError; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Results are combined with &amp;=, so if more loaders are chained here, one false makes
        /// Initialise return false while the others still run.
        /// </summary>
        public static bool Initialise()
        {
            bool result = true;
            result &= LoadExportedAcquistionsDLL();
            return result;
        }

        #endregion

        #region Private methods

        private static bool LoadExportedAcquistionsDLL()
        {
            // IT_ACQ instruments need no load, so this counts as success and the handle is left as
            // it was.
            if (MSGlobals.CurrentInstrument.InstrumentType != InstrumentType.IT_ACQ)
            {
                hMod_ExportedAcquisitions = LoadLibrary(EXPORTEDACQUISITIONS_DLL_NAME);
                return (hMod_ExportedAcquisitions != IntPtr.Zero);
            }
            else
            {
                return true;
            }
        }

        private static bool LoadNistUtilitiesDLL()
        {
            hMod_NistUtilities = LoadLibrary(NIST_UTILITIES_DLL_NAME);
            return (hMod_NistUtilities != IntPtr.Zero);
        }

        /// <summary>
        /// Returns false and an empty path when the setting is absent. "Unknown" is the lookup
        /// default used to detect that, so a stored value of exactly "Unknown" also counts as
        /// absent. For example, a stored value C:\Inst with fileName ExportedAcquisitions.dll gives
        /// C:\Inst\ExportedAcquisitions.dll, and an empty fileName gives the folder alone.
        /// </summary>
        private static bool GetInstrumentPath(string fileName, out string path)
        {
            bool status = false;
            path = "";

            UtilityClassLibrary.RegistryMgr regaccess
                                                 = new UtilityClassLibrary.RegistryMgr();
            Microsoft.Win32.RegistryKey basekey = regaccess.GetRegKey("");
            string instrumentpath;
            instrumentpath = regaccess.GetString(basekey, INSTRUMENT_PATH, "Unknown");
            if (instrumentpath != "Unknown")
            {
                path = fileName.Length > 0 ? instrumentpath + "\\" + fileName : instrumentpath;
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Returns IntPtr.Zero, with the reason in lastError, if the path cannot be built or the
        /// load fails.
        /// </summary>
        private static IntPtr LoadLibrary(string dllFileName)
        {
            string sFilePath;
            bool status;

            IntPtr hModule = IntPtr.Zero;
            status = GetInstrumentPath(dllFileName, out sFilePath);
            if (status)
            {
                // The wide entry point is used, so a path outside the system code page loads too.
                hModule = LoadLibraryW(sFilePath);
                if (hModule == IntPtr.Zero)
                {
                    lastError = "Could not load " + sFilePath;
                }
            }
            else
            {
                lastError = "Could not load " + dllFileName + ": the setting " + INSTRUMENT_PATH + " is missing";
            }

            return hModule;
        }

        #endregion
    }
}
