// Stand-in for the outside library FileUtilitiesClassLibrary: a lock on a file, kept as a lock
// file beside it (the file's name with ".lock" added). The lock file names the user and machine
// holding it and stays open, unshared for writing, while it is held, so the operating system
// releases it when the holding program ends.
using System;
using System.Collections.Generic;
using System.IO;

namespace FileUtilitiesClassLibrary
{
    /// <summary>
    /// Locks files to this program.
    /// </summary>
    public class LockFile
    {
        private string fileName;
        private string fileContents = "";
        private Dictionary<string, FileStream> held = new Dictionary<string, FileStream>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The file the lock is about.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Who held the file when the last lock or unlock was refused.
        /// </summary>
        public string FileContents
        {
            get
            {
                return fileContents;
            }
        }

        /// <summary>
        /// Locks file to this program; false when another holds it.
        /// </summary>
        public bool LockThisFileToMe(string file)
        {
            if (!held.ContainsKey(file))
            {
                try
                {
                    FileStream stream = new FileStream(file + ".lock", FileMode.Create, FileAccess.Write, FileShare.Read);
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(Environment.UserName + " on " + Environment.MachineName);
                    writer.Flush();
                    held[file] = stream;
                }
                catch (IOException)
                {
                    return Refused(file);
                }
            }
            fileName = file;
            return true;
        }

        /// <summary>
        /// Releases this program's lock on file; false when another program holds it.
        /// </summary>
        public bool UnLockThisFileFromMe(string file)
        {
            if (held.ContainsKey(file))
            {
                held[file].Close();
                held.Remove(file);
                File.Delete(file + ".lock");
                return true;
            }
            if (!File.Exists(file + ".lock"))
            {
                return true;
            }
            try
            {
                File.Delete(file + ".lock");
                return true;
            }
            catch (IOException)
            {
                return Refused(file);
            }
        }

        /// <summary>
        /// Keeps who holds file, as its lock file names them, and returns false.
        /// </summary>
        private bool Refused(string file)
        {
            using (StreamReader reader = new StreamReader(new FileStream(file + ".lock", FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                fileContents = reader.ReadToEnd();
            }
            return false;
        }
    }
}
