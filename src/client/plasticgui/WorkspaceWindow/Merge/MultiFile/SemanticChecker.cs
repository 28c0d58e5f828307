/*
 * Decides whether a conflict or difference can take part in semantic merging. Every present
 * revision must be text, and every path involved must map to a supported language.
 */
using Codice.CM.Common.Merge;
using Difference = Codice.CM.Common.Merge.Difference;
using DiffMoved = Codice.CM.Common.Merge.DiffMoved;
using Codice.CM.SemanticMerge;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    static class SemanticChecker
    {
        /// <summary>
        /// A missing side is ignored, so a conflict with both sides null counts as semantic.
        /// </summary>
        internal static bool IsSemanticConflict(MergeConflict conflict)
        {
            if (conflict.SrcDiff != null && !IsSemanticDifference(conflict.SrcDiff))
                return false;

            if (conflict.DstDiff != null && !IsSemanticDifference(conflict.DstDiff))
                return false;

            return true;
        }

        internal static bool IsSemanticDifference(Difference difference)
        {
            if (difference.RevInfo != null &&
                difference.RevInfo.Type != Codice.CM.Common.EnumRevisionType.Text)
                return false;

            if (difference.Base != null &&
                difference.Base.Type != Codice.CM.Common.EnumRevisionType.Text)
                return false;

            if (!IsSemanticPath(difference.Path))
                return false;

            // For a move, the original path must be supported too. Example: renaming a .cs file to
            // an unsupported extension fails here.
            if (!(difference is DiffMoved))
                return true;

            return IsSemanticPath(((DiffMoved)difference).SrcPath);
        }

        static bool IsSemanticPath(string path)
        {
            LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(path);

            return languageInfo.Language != Codice.Tree.Language.Unsupported;
        }
    }
}
