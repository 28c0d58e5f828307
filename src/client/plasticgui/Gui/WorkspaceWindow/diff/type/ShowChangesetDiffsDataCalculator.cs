/*
 * Builds the diff data shown for a changeset. BuildForWindows stores a workspace, branch resolver,
 * comparison method and text encoding, and turns on extra parameters: an annotate loader and code
 * review entries. BuildForUnix leaves all of those null and off. For fetches the diffs, resolves
 * the owner name and builds metadata through BuildMetadata, which CalculateChangesetMetadata also
 * uses.
 */
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Common;
using PlasticGui.Diff;
using PlasticGui.Diff.Annotate;

namespace PlasticGui.WorkspaceWindow.Diff.Type
{
    public class ShowChangesetDiffsDataCalculator : ExploreChangesets.IShowDiffsDataCalculator
    {
        public static ShowChangesetDiffsDataCalculator BuildForWindows(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            IGetDifferences getChangesetDiffs)
        {
            return new ShowChangesetDiffsDataCalculator(
                wkInfo,
                branchResolver,
                comparisonMethod,
                textEncoding,
                true,
                getChangesetDiffs);
        }

        public static ShowChangesetDiffsDataCalculator BuildForUnix(
            IGetDifferences getChangesetDiffs)
        {
            return new ShowChangesetDiffsDataCalculator(
                null,
                null,
                null,
                null,
                false,
                getChangesetDiffs);
        }

        /// <summary>
        /// Returns null when no diffs are obtained. The owner name lookup runs on the calling
        /// thread, which in ExploreChangesets is the background waiter.
        /// </summary>
        ShowDiffsData ExploreChangesets.IShowDiffsDataCalculator.For(RepositorySpec repSpec, ChangesetInfo diffedCset)
        {
            var diffs = mGetChangesetDiffs.ForChangeset(repSpec, diffedCset);
            if (diffs == null)
                return null;

            string userName = Plastic.API.GetUserName(repSpec.Server, diffedCset.Owner);

            var result = new ShowDiffsData
            {
                Diffs = diffs,
                BranchResolver = mBrResolver ?? BuildBranchResolver.ForDiffs(diffs),
                Metadata = BuildMetadata(repSpec, diffedCset, userName)
            };

            // Without extra info, as in the Unix case, the result carries only diffs, resolver and
            // metadata.
            if (!mbNeedsExtraInfo)
                return result;

            // The annotate loader targets the changeset through a not-loaded root mount point of
            // the repository, using the stored comparison method and encoding.
            result.WindowsParameters = new ShowDiffsData.WindowsParametersInfo
            {
                AnnotateLoader = new DiffChangesetAnnotateLoader(
                    MountPoint.BuildNotLoadedRootMountPoint(repSpec),
                    diffedCset.ChangesetId,
                    mComparisonMethod,
                    mTextEncoding),
                DifferencesSet = RevisionInfoCodeReviewAdapter
                    .CalculateCodeReviewEntries(
                        mWkInfo, diffs, mBrResolver, false)
            };

            return result;
        }

        /// <summary>
        /// The object name is the changeset number as text, so changeset 42 gives "42". The
        /// timestamp is the local one.
        /// </summary>
        public static DiffViewObjectMetadata BuildMetadata(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            string userName)
        {
            return new DiffViewObjectMetadata
            {
                RepSpec = repSpec,
                RepObject = csetInfo,
                UserName = userName,
                ObjectName = csetInfo.ChangesetId.ToString(),
                ObjectGuid = csetInfo.GUID.ToString(),
                Comment = csetInfo.Comment,
                TimeStamp = csetInfo.LocalTimeStamp
            };
        }

        /// <summary>
        /// Private, so instances come only from the two factory methods.
        /// </summary>
        ShowChangesetDiffsDataCalculator(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            bool needsExtraInfo,
            IGetDifferences getChangesetDiffs)
        {
            mWkInfo = wkInfo;
            mBrResolver = branchResolver;
            mComparisonMethod = comparisonMethod;
            mTextEncoding = textEncoding;
            mbNeedsExtraInfo = needsExtraInfo;
            mGetChangesetDiffs = getChangesetDiffs;
        }

        readonly WorkspaceInfo mWkInfo;
        readonly BranchResolver mBrResolver;
        readonly string mComparisonMethod;
        readonly string mTextEncoding;
        /// <summary>
        /// True only for the Windows build. It controls whether the extra parameters are filled.
        /// </summary>
        readonly bool mbNeedsExtraInfo;
        readonly IGetDifferences mGetChangesetDiffs;
    }
}
