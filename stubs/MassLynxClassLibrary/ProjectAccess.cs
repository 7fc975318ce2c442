// Stand-in for the outside library MassLynxClassLibrary, which talks to the acquisition host
// program. The host is not rebuilt: its current project is the folder named in the setting
// CurrentProject under HKEY_LOCAL_MACHINE\Software\AcquisitionHost, a sample list it writes is a
// text file with a header line and a line for the sample, and the calls that make the host take
// up changes do nothing more.
using System;
using System.IO;
using UtilityClassLibrary;

namespace MassLynxClassLibrary
{
    /// <summary>
    /// The acquisition host's project.
    /// </summary>
    public static class ProjectAccess
    {
        /// <summary>
        /// The folder of the host's current project, or an empty string when none is set.
        /// </summary>
        public static string CurrentProject
        {
            get
            {
                RegistryMgr registry = new RegistryMgr();
                return registry.GetString(registry.GetRegKey(""), "CurrentProject", "");
            }
        }

        /// <summary>
        /// The program's working folder, handed to the host; the host is not rebuilt, so it is
        /// only kept.
        /// </summary>
        public static string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes the sample list file for one sample called baseName, acquired with the MS method
        /// and inlet method of that name when ms and lc are set, and processed with its quantify
        /// method when quan is set; false when the file cannot be written.
        /// </summary>
        public static bool CreateSampleList(string file, string baseName, bool ms, bool quan, bool lc)
        {
            try
            {
                File.WriteAllLines(file, new string[]
                {
                    "FileName,MSMethod,InletMethod,QuanMethod",
                    string.Join(",", baseName, ms ? baseName : "", lc ? baseName : "", quan ? baseName : "")
                });
                return true;
            }
            catch (Exception exception)
            {
                Logger.LOGGER.HandleException(exception);
                return false;
            }
        }

        /// <summary>
        /// Tells the host which sample list and methods the project now uses; the host is not
        /// rebuilt, so nothing more is done.
        /// </summary>
        public static void UpdateProject(string project, string sampleList, string quanMethod, string inletMethod, string msMethod)
        {
        }

        /// <summary>
        /// Tells the host to read the project again; the host is not rebuilt, so nothing more is
        /// done.
        /// </summary>
        public static void RefreshMLynx(string project)
        {
        }

        /// <summary>
        /// Brings the host's window to the front; the host is not rebuilt, so nothing is done.
        /// </summary>
        public static void ShowMassLynx()
        {
        }
    }
}
