// Stand-in for the outside library CompoundDatabaseClassLibrary: which ion modes can be acquired
// together. The rule this stand-in applies: one method uses one ion source, so the ion modes of
// the compounds chosen must share their source (the name without its polarity, "ES" of "ES+"),
// while both polarities of a source may be mixed.
using System.Collections.Generic;
using System.Linq;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// Looks up and compares the ion modes of compounds.
    /// </summary>
    public class IonModeHelper
    {
        private IonModeDataset ionModes;

        /// <summary>
        /// Creates the helper over the ion modes given, read when they are needed.
        /// </summary>
        public IonModeHelper(IonModeDataset ionModes)
        {
            this.ionModes = ionModes;
        }

        /// <summary>
        /// The key of the ion mode called name, or 0 when there is none.
        /// </summary>
        public int GetIonModeID(string name)
        {
            IonModeDataRow ionMode = ionModes.Dic.Values.Cast<IonModeDataRow>().FirstOrDefault(row => row.Name == name);
            return ionMode == null ? 0 : ionMode.IonModeID;
        }

        /// <summary>
        /// True when the ion modes to add can be acquired with those already chosen; otherwise the
        /// message says why, and conflicts holds the ion modes to add that cannot.
        /// </summary>
        public bool CheckIonModeCompatibility(List<int> toAdd, List<int> current, out string message, out List<int> conflicts)
        {
            List<string> sources = current.Concat(toAdd).Select(Source).Distinct().ToList();
            conflicts = sources.Count > 1 ? toAdd.Where(id => Source(id) != Source(current.Concat(toAdd).First())).ToList() : new List<int>();
            message = conflicts.Count > 0 ? "Compounds of ion sources " + string.Join(" and ", sources) + " cannot be acquired together" : "";
            return conflicts.Count == 0;
        }

        private string Source(int ionModeID)
        {
            IonModeDataRow ionMode = ionModes[ionModeID];
            return ionMode == null ? "" : ionMode.Name.TrimEnd('+', '-');
        }
    }
}
