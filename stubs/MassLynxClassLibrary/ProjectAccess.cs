// Stand-in for the outside library MassLynxClassLibrary, which talks to the acquisition host
// program. The host is not rebuilt: its current project is the folder named in the setting
// CurrentProject under HKEY_LOCAL_MACHINE\Software\AcquisitionHost.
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
    }
}
