/*
 * Formats localized texts asking the user to merge destination branches before a merge-to. Each
 * needed merge is described by branch name, repository name, server and mount path, in that
 * argument order.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands.Merge;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeToNeededMergesMessages
    {
        public static string BuildMergeNeededQuestion(
            ClientMergeToResult.MergeInfo mergeInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeToNeededQuestion,
                mergeInfo.DestinationBranchInfo.Name,
                mergeInfo.Mount.RepSpec.Name,
                mergeInfo.Mount.RepSpec.Server,
                mergeInfo.Mount.MountPath);
        }

        /// <summary>
        /// The result is an explanation line, a blank line, then one line per needed merge; an
        /// empty list gives only the first two.
        /// </summary>
        public static string BuildMultiRepoMergeNeededMessage(
            List<ClientMergeToResult.MergeInfo> neededMerges)
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine(PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeToMergeNeededExplanation));
            result.AppendLine();

            foreach (ClientMergeToResult.MergeInfo mergeInfo in neededMerges)
            {
                result.AppendLine(string.Format(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeToMergeNeededBranch),
                    mergeInfo.DestinationBranchInfo.Name,
                    mergeInfo.Mount.RepSpec.Name,
                    mergeInfo.Mount.RepSpec.Server,
                    mergeInfo.Mount.MountPath));
            }

            return result.ToString();
        }
    }
}
