/*
 * Computes ShowDiffsData for a branch. It re-reads the branch from the server by GUID or by name
 * and refreshes its GUID. It then fetches the diffs through the injected IGetDifferences, resolves
 * the owner's name and builds the metadata. The Windows build also attaches an annotate loader and
 * a code review differences set that use the workspace, comparison method and text encoding; the
 * Unix build leaves those unset. A null return means the branch or its diffs could not be
 * obtained.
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
    public class ShowBranchDiffsDataCalculator : ExploreEntireBranch.IShowDiffsDataCalculator
    {
        /// <summary>
        /// The Windows build needs every argument, because the extra Windows parameters use the
        /// workspace, resolver, comparison method and encoding.
        /// </summary>
        public static ShowBranchDiffsDataCalculator BuildForWindows(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            PlasticGui.Diff.IGetDifferences getBranchDiffs)
        {
            return new ShowBranchDiffsDataCalculator(
                wkInfo, branchResolver, comparisonMethod, textEncoding, true, getBranchDiffs);
        }

        /// <summary>
        /// The Unix build supplies only the diff source, so the branch resolver is always built
        /// from the diffs.
        /// </summary>
        public static ShowBranchDiffsDataCalculator BuildForUnix(
            PlasticGui.Diff.IGetDifferences getBranchDiffs)
        {
            return new ShowBranchDiffsDataCalculator(
                null, null, null, null, false, getBranchDiffs);
        }

        /// <summary>
        /// Used as the diff view's header data. ObjectName is the branch name and ObjectGuid is the
        /// branch GUID as text.
        /// </summary>
        public static PlasticGui.Diff.DiffViewObjectMetadata BuildMetadata(
            RepositorySpec repSpec, BranchInfo branchInfo, string userName)
        {
            return new PlasticGui.Diff.DiffViewObjectMetadata()
            {
                RepSpec = repSpec,
                RepObject = branchInfo,
                UserName = userName,
                ObjectName = branchInfo.BranchName,
                ObjectGuid = branchInfo.GUID.ToString(),
                Comment = branchInfo.Comment,
                TimeStamp = branchInfo.LocalTimeStamp
            };
        }

        ShowBranchDiffsDataCalculator(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            bool needsExtraInfo,
            PlasticGui.Diff.IGetDifferences getBranchDiffs)
        {
            mWkInfo = wkInfo;
            mBrResolver = branchResolver;
            mComparisonMethod = comparisonMethod;
            mTextEncoding = textEncoding;
            mbNeedsExtraInfo = needsExtraInfo;
            mGetBranchDiffs = getBranchDiffs;
        }

        ShowDiffsData ExploreEntireBranch.IShowDiffsDataCalculator.For(
            RepositorySpec repSpec, BranchInfo diffedBranch)
        {
            // An empty GUID falls back to looking the branch up by name.
            diffedBranch =  diffedBranch.GUID != System.Guid.Empty
                ? Plastic.API.GetBranchInfo(repSpec, diffedBranch.GUID) 
                : Plastic.API.GetBranchInfo(repSpec, diffedBranch.BranchName);

            if (diffedBranch == null)
                return null;

            // The GUID is fetched again by object id, overwriting the value returned by the
            // lookup.
            diffedBranch.GUID = Plastic.API.GetObjectGuid(repSpec, diffedBranch.Id);

            List<ClientDiff> branchDiffs = mGetBranchDiffs.ForBranch(repSpec, diffedBranch);

            // Null diffs produce a null result, which ExploreEntireBranch treats as nothing to
            // show.
            if (branchDiffs == null)
                return null;

            string userName = Plastic.API.GetUserName(repSpec.Server, diffedBranch.Owner);

            ShowDiffsData res = new ShowDiffsData()
            {
                Diffs = branchDiffs,
                BranchResolver = mBrResolver ?? BuildBranchResolver.ForDiffs(branchDiffs),
                Metadata = BuildMetadata(repSpec, diffedBranch, userName)
            };

            // The Unix build returns here with WindowsParameters left null.
            if (!mbNeedsExtraInfo)
                return res;

            res.WindowsParameters = new ShowDiffsData.WindowsParametersInfo()
            {
                AnnotateLoader = new DiffBranchAnnotateLoader(
                MountPoint.BuildNotLoadedRootMountPoint(repSpec),
                    diffedBranch.Id,
                    mComparisonMethod,
                    mTextEncoding),
                DifferencesSet = RevisionInfoCodeReviewAdapter.CalculateCodeReviewEntries(
                    mWkInfo, branchDiffs, mBrResolver, false)
            };

            return res;
        }

        /// <summary>
        /// All fields are set once in the constructor. On the Unix build, every field except
        /// mGetBranchDiffs and the flag is null.
        /// </summary>
        BranchResolver mBrResolver;
        WorkspaceInfo mWkInfo;
        PlasticGui.Diff.IGetDifferences mGetBranchDiffs;
        string mComparisonMethod;
        string mTextEncoding;
        bool mbNeedsExtraInfo;
    }
}
