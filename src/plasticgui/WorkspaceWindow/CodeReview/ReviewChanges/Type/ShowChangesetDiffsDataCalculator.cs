/*
 * Computes ShowDiffsData for one changeset. It fetches the changeset's diffs through the injected
 * IGetDifferences, resolves the owner's name and builds the metadata. The Windows build adds an
 * annotate loader keyed by changeset id and a code review differences set, while the Unix build
 * returns only diffs, resolver and metadata. Unlike the branch calculator, it uses the given
 * ChangesetInfo as is, without reloading it from the server.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using PlasticGui.Diff;
using PlasticGui.Diff.Annotate;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public class ShowChangesetDiffsDataCalculator : ExploreChangesets.IShowDiffsDataCalculator
    {
        /// <summary>
        /// The Windows build needs the workspace, resolver, comparison method and encoding for the
        /// extra Windows parameters.
        /// </summary>
        public static ShowChangesetDiffsDataCalculator BuildForWindows(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            PlasticGui.Diff.IGetDifferences getChangesetDiffs)
        {
            return new ShowChangesetDiffsDataCalculator(
                wkInfo, branchResolver, comparisonMethod, textEncoding, true, getChangesetDiffs);
        }

        /// <summary>
        /// The Unix build keeps only the diff source, so the branch resolver is built from each
        /// result's diffs.
        /// </summary>
        public static ShowChangesetDiffsDataCalculator BuildForUnix(
            PlasticGui.Diff.IGetDifferences getChangesetDiffs)
        {
            return new ShowChangesetDiffsDataCalculator(
                null, null, null, null, false, getChangesetDiffs);
        }

        public static PlasticGui.Diff.DiffViewObjectMetadata BuildMetadata(
            RepositorySpec repSpec, ChangesetInfo csetInfo, string userName)
        {
            return new PlasticGui.Diff.DiffViewObjectMetadata()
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

        ShowChangesetDiffsDataCalculator(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            bool needsExtraInfo,
            PlasticGui.Diff.IGetDifferences getChangesetDiffs)
        {
            mWkInfo = wkInfo;
            mBrResolver = branchResolver;
            mComparisonMethod = comparisonMethod;
            mTextEncoding = textEncoding;
            mbNeedsExtraInfo = needsExtraInfo;
            mGetChangesetDiffs = getChangesetDiffs;
        }

        ShowDiffsData ExploreChangesets.IShowDiffsDataCalculator.For(
            RepositorySpec repSpec, ChangesetInfo diffedCset)
        {
            // A null diff list makes the whole result null.
            List<ClientDiff> csetDiffs= mGetChangesetDiffs.ForChangeset(repSpec, diffedCset);

            if (csetDiffs == null)
                return null;

            string userName = Plastic.API.GetUserName(repSpec.Server, diffedCset.Owner);

            ShowDiffsData res = new ShowDiffsData()
            {
                Diffs = csetDiffs,
                BranchResolver = mBrResolver ?? BuildBranchResolver.ForDiffs(csetDiffs),
                Metadata = BuildMetadata(repSpec, diffedCset, userName)
            };

            // The Unix build returns here with WindowsParameters left null.
            if (!mbNeedsExtraInfo)
                return res;

            res.WindowsParameters = new ShowDiffsData.WindowsParametersInfo()
            {
                AnnotateLoader = new DiffChangesetAnnotateLoader(
                    MountPoint.BuildNotLoadedRootMountPoint(repSpec),
                    diffedCset.ChangesetId,
                    mComparisonMethod,
                    mTextEncoding),
                DifferencesSet = RevisionInfoCodeReviewAdapter.CalculateCodeReviewEntries(
                    mWkInfo, csetDiffs, mBrResolver, false)
            };

            return res;
        }

        /// <summary>
        /// All fields are set once in the constructor. On the Unix build, every field except
        /// mGetChangesetDiffs and the flag is null.
        /// </summary>
        BranchResolver mBrResolver;
        WorkspaceInfo mWkInfo;
        PlasticGui.Diff.IGetDifferences mGetChangesetDiffs;
        string mComparisonMethod;
        string mTextEncoding;
        bool mbNeedsExtraInfo;
    }
}
