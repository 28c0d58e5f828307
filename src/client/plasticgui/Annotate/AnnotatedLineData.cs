/*
 * Formats two annotate columns for one line: the changeset, shown as "cs:" plus its number or as
 * localized local-revision text for a local change, and whether the line changed in a merge, shown
 * as localized Yes or No.
 */
using System.Text;

using Codice.Client.Common;
using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class AnnotatedLineData
    {
        public static string GetChangesetString(AnnotatedLine annotatedLine)
        {
            if (annotatedLine.IsLocalChange())
                return PlasticLocalization.GetString(PlasticLocalization.Name.AnnotateLocalRevision);

            return "cs:" + annotatedLine.AnnotateInfo.Rev.Changeset;
        }

        public static string GetLineChangedInMergeString(AnnotatedLine annotatedLine)
        {
            return annotatedLine.AnnotateInfo.IsMergeDstRev ?
                PlasticLocalization.GetString(PlasticLocalization.Name.Yes) :
                PlasticLocalization.GetString(PlasticLocalization.Name.No);
        }
    }
}
