// Stand-in for the outside library ResourceClassLibrary: CMDB's user interface strings, read from
// the string table Strings.resx beside this file.
using System.Resources;

namespace ResourceClassLibrary
{
    /// <summary>
    /// Looks up the program's strings by key.
    /// </summary>
    public static class ResourceMgr
    {
        private static ResourceManager stringResourceManager = new ResourceManager("ResourceClassLibrary.Strings", typeof(ResourceMgr).Assembly);

        /// <summary>
        /// The manager of the string table.
        /// </summary>
        public static ResourceManager StringResourceManager
        {
            get
            {
                return stringResourceManager;
            }
        }

        /// <summary>
        /// Returns the string stored under key, or key itself when there is none, as callers also
        /// hand in text to show.
        /// </summary>
        public static string GetString(string key)
        {
            return stringResourceManager.GetString(key) ?? key;
        }

        /// <summary>
        /// Returns the string stored under key with each \n in it made a line break.
        /// </summary>
        public static string GetStringFormatted(string key)
        {
            return GetString(key).Replace("\\n", System.Environment.NewLine);
        }
    }
}
