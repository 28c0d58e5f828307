/*
 * Adjusts a three-way merge conflict when one contributor's block was moved elsewhere. The static
 * ClassifyXMergeConflict decides whether a conflict is a source move, a destination move or
 * neither. A caller then builds an instance over the three text files and sets XConflictType and
 * Conflict. GetMovedFragment asks FileMerge to find the moved text, then translates its real line
 * range into result lines through resultMapping. GetContributorText gives the moved side the
 * user's selection and slices every other side from its file.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;

namespace MergetoolGui.Merge
{
    /// <summary>
    /// This class handles the Xmerge argument. When a Xmerge is present the diff is modified
    /// to take into account that the changes are moved
    /// </summary>
    public class XMergeManager
    {
        /// <summary>
        /// The three contributor files, chosen by GetContributorTextFile to extract a contributor's
        /// lines.
        /// </summary>
        TextFile mSrcFile;
        TextFile mBaseFile;
        TextFile mDstFile;

        /// <summary>
        /// This must be set before GetMovedFragment or GetContributorText is called. None and
        /// Unknown make GetMovedFragment return null.
        /// </summary>
        public XMergeConflictType XConflictType { get; set; }
        /// <summary>
        /// When this is null, GetContributorText returns an empty string for every contributor.
        /// </summary>
        public ConflictManagerInfo Conflict { get; set; }

        public XMergeManager(TextFile srcFile, TextFile baseFile, TextFile dstFile)
        {
            mSrcFile = srcFile;
            mBaseFile = baseFile;
            mDstFile = dstFile;
        }

        /// <summary>
        /// Only conflicts with exactly three contributors and type NoSrcNoDstConflictLines qualify.
        /// The first contributor, in list order, with zero real lines decides the outcome: an empty
        /// source gives SourceMoved, an empty destination gives DestinationMoved, and an empty base
        /// gives None. If no contributor is empty, the result is Unknown.
        /// </summary>
        public static XMergeConflictType ClassifyXMergeConflict(ConflictManagerInfo conflict)
        {
            if (conflict.Contributors.Count != 3
                || conflict.Conflict.Type != FileConflictTypes.NoSrcNoDstConflictLines)
            {
                return XMergeConflictType.None;
            }

            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                // NumRealLines is valid if the contributor is in the conflict or in a single difference
                if (contributor.NumRealLines != 0)
                    continue;

                switch (contributor.Type)
                {
                    case ContributorTypes.Source:
                        return XMergeConflictType.SourceMoved;
                    case ContributorTypes.Base:
                        return XMergeConflictType.None;
                    case ContributorTypes.Destination:
                        return XMergeConflictType.DestinationMoved;
                }
            }

            return XMergeConflictType.Unknown;
        }

        /// <summary>
        /// Returns null when move detection is disabled in the configuration, when the conflict is
        /// not a move, when FoundMoveText finds nothing, or when the found lines cannot be mapped
        /// onto the result.
        /// </summary>
        public DifferenceRange GetMovedFragment(
            int currentConflict,
            ConflictCollection fileConflicts,
            List<ConflictManagerInfo> conflicts,
            List<int> resultMapping,
            ComparisonMethodTypes comparisonMethod)
        {
            MovedDetectionOptionsInfo movedDetectionInfo = MovedDetectionOptionsInfo.LoadConfig();

            // If we don't allow moved detection there is nothing to modify (we assume that there are moved changes)
            if (!movedDetectionInfo.AllowMoveDetection)
                return null;

            if (XConflictType == XMergeConflictType.None || XConflictType == XMergeConflictType.Unknown)
                return null;

            bool bIsSourceContributor = XConflictType == XMergeConflictType.SourceMoved;

            DifferenceRange result = FileMerge.FoundMoveText(
                bIsSourceContributor, currentConflict, fileConflicts, comparisonMethod,
                movedDetectionInfo.ErrorRateAllowed,
                movedDetectionInfo.MinimunLinesNumber);

            if (result == null)
                return null;

            // The result must be translated from the calculated lines to the pure result content
            // contained in resultMapping
            return GetDifferenceRangeOnResult(conflicts, resultMapping, result, bIsSourceContributor);
        }

        /// <summary>
        /// On the moved side the user's selected text is returned as is. Base, and a side that did
        /// not move, are read from their files over the contributor's real line range.
        /// </summary>
        public string GetContributorText(ContributorTypes contributorType, string userSelection)
        {
            if (Conflict == null)
                return string.Empty;

            if (contributorType == ContributorTypes.Source)
            {
                if (XConflictType == XMergeConflictType.SourceMoved)
                    return userSelection;

                return GetContributorContents(Conflict, contributorType);
            }
            else if (contributorType == ContributorTypes.Destination)
            {
                if (XConflictType == XMergeConflictType.DestinationMoved)
                    return userSelection;

                return GetContributorContents(Conflict, contributorType);
            }
            else if (contributorType == ContributorTypes.Base)
            {
                return GetContributorContents(Conflict, contributorType);
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the first contributor on the moved side whose real line range overlaps the found
        /// range, and maps only that contributor. Base contributors are always skipped. The two
        /// checks reject contributors that end before the range starts or begin after it ends.
        /// </summary>
        DifferenceRange GetDifferenceRangeOnResult(
            List<ConflictManagerInfo> conflicts,
            List<int> resultMapping,
            DifferenceRange range,
            bool bIsSourceContributor)
        {
            foreach (ConflictManagerInfo conflict in conflicts)
            {
                foreach (ContributorManagerInfo contributor in conflict.Contributors)
                {
                    switch (contributor.Type)
                    {
                        case ContributorTypes.Source:
                            if (!bIsSourceContributor)
                                continue;
                            break;
                        case ContributorTypes.Destination:
                            if (bIsSourceContributor)
                                continue;
                            break;
                        default:
                            continue;
                    }

                    if (contributor.RealEndPosition < range.StartLine)
                        continue;

                    if (contributor.RealInitialPosition > range.EndLine)
                        continue;

                    return GetDifferenceRangeOnResult(contributor, resultMapping, range);
                }
            }
            return null;
        }

        DifferenceRange GetDifferenceRangeOnResult(
            ContributorManagerInfo contributor, List<int> resultMapping, DifferenceRange range)
        {
            if (!contributor.Selected)
                return null;

            if(contributor.ObtainRealLinesInResult(resultMapping) != contributor.NumRealLines)
                return null;

            int iRangeBegIndex = range.StartLine - contributor.RealInitialPosition;
            int iRangeNumLines = range.EndLine - range.StartLine + 1;
            int iRangeLinesChecked = 0;
            int iRangeLinesCounted = 0;

            int iStartResult = -1;
            int iEndResult = -1;

            for(int i = contributor.VirtualInitialPosition ; i <= contributor.VirtualEndPosition ; i++)
            {
                int iResultLine = resultMapping[i];

                if (iResultLine == 0)
                    continue;

                if (iRangeLinesChecked == iRangeBegIndex)
                    iStartResult = iResultLine;

                iRangeLinesChecked++;

                if (iRangeLinesChecked <= iRangeBegIndex)
                    continue;

                iRangeLinesCounted++;
                
                if (iRangeLinesCounted != iRangeNumLines)
                    continue;

                iEndResult = iResultLine;
                break;
            }

            if (iStartResult == -1 || iEndResult == -1)
                return null;

            return new DifferenceRange(iStartResult, iEndResult);
        }

        /// <summary>
        /// The start passed to GetContent is the real initial position minus one, turning the
        /// 1-based line into an index. The contributor is looked up in the Conflict property.
        /// </summary>
        string GetContributorContents(ConflictManagerInfo conflict, ContributorTypes contributorType)
        {
            ContributorManagerInfo contributorInfo = GetContributorInfo(Conflict, contributorType);

            TextFile contributorTextFile = GetContributorTextFile(contributorType);
            if (contributorTextFile == null)
                return string.Empty;

            return contributorTextFile.GetContent(
                contributorInfo.RealInitialPosition - 1, contributorInfo.RealEndPosition);
        }

        /// <summary>
        /// Returns the first contributor of the given type, or null when there is none.
        /// </summary>
        ContributorManagerInfo GetContributorInfo(ConflictManagerInfo conflict, ContributorTypes contributorType)
        {
            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (contributorType == contributor.Type)
                    return contributor;
            }
            return null;
        }

        TextFile GetContributorTextFile(ContributorTypes contributorType)
        {
            switch (contributorType)
            {
                case ContributorTypes.Source:
                    return mSrcFile;
                case ContributorTypes.Base:
                    return mBaseFile;
                case ContributorTypes.Destination:
                    return mDstFile;
                default:
                    return null;
            }
        }
    }
}
