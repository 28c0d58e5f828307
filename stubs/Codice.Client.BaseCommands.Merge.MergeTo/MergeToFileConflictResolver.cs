// Stand-in for MergeToFileConflictResolver of the client core (Codice.Client.BaseCommands.Merge.MergeTo): the file
// conflicts of a merge-to merged in memory by the 3-way text merge (or taking one contributor when the options say so).
using System.Text;

using Codice.Client.Commands;
using Codice.Client.Interfaces;
using ComparisonMethodTypes = Codice.CM.Client.Differences.ComparisonMethodTypes;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Merge.MergeTo
{
    public static class MergeToFileConflictResolver
    {
        // True when every conflict is solved.
        public static bool TrySolveMergeToFileConflicts(
            MergeSource mergeSource,
            MergeResult mergeResult,
            MergeResolutionOptions options,
            MergeSolvedFileConflicts solvedFiles,
            IToolLauncher toolLauncher,
            MergeToFileTypeChecker fileTypeChecker,
            IProgressNotifier notifier)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(
                mergeSource.repInfo.Server, mergeSource.repInfo.Name);
            bool bAllSolved = true;

            foreach (FileConflict conflict in mergeResult.ResultConflicts.FileConflicts)
            {
                byte[] src = repository.GetContent(conflict.Src.RevInfo.Id);
                byte[] dst = repository.GetContent(conflict.Dst.RevInfo.Id);
                string result;

                if (options.Contributor == MergeContributorType.OnlySource)
                    solvedFiles.Add(conflict.Dst.ItemId, src);
                else if (options.Contributor == MergeContributorType.OnlyDest)
                    solvedFiles.Add(conflict.Dst.ItemId, dst);
                else if (Automatic3WayMerge.TryMerge(
                        Encoding.UTF8.GetString(repository.GetContent(conflict.Base.Id)),
                        Encoding.UTF8.GetString(src), Encoding.UTF8.GetString(dst),
                        ComparisonMethodTypes.RecognizeAll, out result))
                    solvedFiles.Add(conflict.Dst.ItemId, Encoding.UTF8.GetBytes(result));
                else
                    bAllSolved = false;
            }

            return bAllSolved;
        }
    }
}
