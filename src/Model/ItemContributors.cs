/*
 * Describes one file merge: SemanticContributorInfo pairs a contributor's Owner, Branch, Cset and
 * Comment with its file info, and ItemContributors groups the base, source and destination
 * contributors with the result file path and its encoding state.
 */
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class SemanticContributorInfo
    {
        public string Owner { get; set; }
        public string Branch { get; set; }
        public string Cset { get; set; }
        public string Comment { get; set; }
        public SemanticMergeFileInfo FileInfo;
    }

    public class ItemContributors
    {
        public ItemContributors(
            SemanticContributorInfo ancestor,
            SemanticContributorInfo src,
            SemanticContributorInfo dst,
            string result)
        {
            Base = ancestor;
            Src = src;
            Dst = dst;
            ResultFile = result;
        }

        public SemanticContributorInfo Base { get; private set; }
        public SemanticContributorInfo Src { get; private set; }
        public SemanticContributorInfo Dst { get; private set; }
        /// <summary>
        /// Only the constructor sets the three contributors, but the result path and its encoding
        /// stay writable after construction.
        /// </summary>
        public string ResultFile { get; set; }
        public Encoding ResultEncoding { get; set; }
        public bool HasEncodingConflict { get; set; }
    }
}
