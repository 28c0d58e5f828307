/*
 * Data for a conflict menu on a diff icon: a list of entries (headers with their conflicts, or
 * separators) and a status color.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;
using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui.Semantic
{
    public class DiffIconConflictInfo
    {
        public List<DiffIconConflictActionInfo> Actions { get; set; }
        public ArgbColor StatusColor { get; set; }
    }

    public class DiffIconConflictActionInfo
    {
        public string HeaderText { get; set; }
        public Conflict Conflict { get; set; }
        public bool IsSeparator { get; set; }

        /// <summary>
        /// A separator has only IsSeparator set, so HeaderText and Conflict stay null.
        /// </summary>
        public static DiffIconConflictActionInfo GetSeparator()
        {
            return new DiffIconConflictActionInfo()
            {
                IsSeparator = true
            };
        }
    }
}
