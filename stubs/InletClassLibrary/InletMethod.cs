// Stand-in for the outside library InletClassLibrary: the inlet method stored with an analysis.
// The inlet is a device and is not rebuilt: a stored inlet method is the method's files, held in
// the database as hexadecimal text a file, and is written back as the files
// "<project>\AcquDB\<name>.<extension>". It fits the inlet when its inlet type is the one
// configured and each of its files is of a kind the inlet's methods are made of.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using UtilityClassLibrary;

namespace InletClassLibrary
{
    /// <summary>
    /// The inlet method of an analysis.
    /// </summary>
    public static class InletMethod
    {
        /// <summary>
        /// Reads the method of the analysis analysisID and its files into methodRow and
        /// methodBlobs; false when the analysis has no method or the method has no files.
        /// </summary>
        public static bool FillInDataset(CompoundDatabase db, int analysisID, ref MethodsDataRow methodRow, ref MethodBlobsDataset methodBlobs)
        {
            AnalysesDataset analyses = new AnalysesDataset();
            analyses.FillFromDB(db);
            AnalysesDataRow analysis = analyses[analysisID];
            if (analysis == null)
            {
                return false;
            }
            MethodsDataset methods = new MethodsDataset();
            methods.FillFromDB(db);
            methodRow = methods[analysis.MethodID];
            methodBlobs = new MethodBlobsDataset(analysis.MethodID);
            methodBlobs.FillFromDB(db);
            return methodRow != null && methodBlobs.Dic.Count > 0;
        }

        /// <summary>
        /// The files the method is written to in the project, named baseName.
        /// </summary>
        public static string[] GetListOfFilenames(string project, string baseName, MethodsDataRow methodRow, MethodBlobsDataset methodBlobs)
        {
            return methodBlobs.Dic.Values.Cast<MethodBlobsDataRow>().Select(blob => FileName(project, baseName, blob)).ToArray();
        }

        /// <summary>
        /// Whether the method fits the inlet configured.
        /// </summary>
        public static bool CheckValidity(MethodsDataRow methodRow, MethodBlobsDataset methodBlobs)
        {
            InletInformation inlet = new InletInformation();
            List<string> extensions = inlet.GetAllowedExtensions().Select(extension => extension.ToLower()).ToList();
            return string.Equals(methodRow.InletType, inlet.InletType, StringComparison.OrdinalIgnoreCase)
                && methodBlobs.Dic.Values.Cast<MethodBlobsDataRow>().All(blob => extensions.Contains("*." + blob.Extension.ToLower()));
        }

        /// <summary>
        /// Writes the method's files to the project, named baseName.
        /// </summary>
        public static void CreateMethodFiles(string project, string baseName, MethodsDataRow methodRow, MethodBlobsDataset methodBlobs)
        {
            foreach (MethodBlobsDataRow blob in methodBlobs.Dic.Values)
            {
                File.WriteAllBytes(FileName(project, baseName, blob), Hexadecimal.StringToBinary(blob.Blob));
            }
        }

        private static string FileName(string project, string baseName, MethodBlobsDataRow blob)
        {
            return project + "\\AcquDB\\" + baseName + "." + blob.Extension;
        }
    }
}
