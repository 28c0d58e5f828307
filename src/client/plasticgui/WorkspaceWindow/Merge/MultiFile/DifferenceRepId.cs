/*
 * Returns the repository id of a difference's revised revision, falling back to its base revision,
 * then to RepId.Invalid.
 */
using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    internal static class DifferenceRepId
    {
        internal static RepId Get(Difference difference)
        {
            if (difference.RevInfo != null)
                return difference.RevInfo.RepId;

            if (difference.Base != null)
                return difference.Base.RepId;

            return RepId.Invalid;
        }
    }
}
