/*
 * Describes one contributor's part in a conflict. It records the contributor's span in its own
 * text and its span in the virtual view, whether it is selected, its ContributorTypes value and
 * two difference regions. Type is fixed at construction, and every other value can be changed
 * later. The line counts are derived from inclusive bounds. ObtainRealLinesInResult reads a
 * per-virtual-line mapping and counts how many of this contributor's virtual lines map to a
 * non-zero entry.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    public class ContributorManagerInfo
    {
        public ContributorTypes Type
        {
            // There is no setter, so the type chosen by the constructor cannot change.
            get { return mType; }
        }

        public int RealInitialPosition
        {
            get { return mRealInitialPosition; }
            set { mRealInitialPosition = value; }
        }

        public int RealEndPosition
        {
            get { return mRealEndPosition; }
            set { mRealEndPosition = value; }
        }

        public int VirtualInitialPosition
        {
            get { return mVirtualInitialPosition; }
            set { mVirtualInitialPosition = value; }
        }

        public int VirtualEndPosition
        {
            get { return mVirtualEndPosition; }
            set { mVirtualEndPosition = value; }
        }

        public bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; }
        }

        public int NumRealLines
        {
            get
            {
                // A Combination contributor ignores its real bounds and reports its virtual span,
                // so virtual 4 to 6 gives 3 whatever the real positions hold.
                if (mType.Equals(ContributorTypes.Combination))
                {
                    return NumVirtualLines;
                }

                // Inclusive count; with both bounds still at their -1 default it yields -1 - (-1)
                // + 1 = 1.
                return mRealEndPosition - mRealInitialPosition + 1;
            }
        }

        public int NumVirtualLines
        {
            get { return mVirtualEndPosition - mVirtualInitialPosition + 1; }
        }

        public TextRegion DifferenceRegion
        {
            get { return mDiffRegion; }
            set { mDiffRegion = value; }
        }

        public TextRegion ContributorDifferenceRegion
        {
            get { return mContributorDiffRegion; }
            set { mContributorDiffRegion = value; }
        }

        /// <summary>
        /// Only the type is set; positions stay at -1, selection is false and both regions are
        /// null.
        /// </summary>
        public ContributorManagerInfo(ContributorTypes type)
        {
            mType = type;
        }

        public ContributorManagerInfo(
            int realInitialPosition, int realEndPosition,
            int virtualInitialPosition, int virtualEndposition,
            bool selected, ContributorTypes type, TextRegion diffRegion)
        {
            mRealInitialPosition = realInitialPosition;
            mRealEndPosition = realEndPosition;
            mVirtualInitialPosition = virtualInitialPosition;
            mVirtualEndPosition = virtualEndposition;
            mSelected = selected;
            mType = type;
            mDiffRegion = diffRegion;
        }

        /// <summary>
        /// Same as the previous constructor, but it also stores the contributor-side difference
        /// region.
        /// </summary>
        public ContributorManagerInfo(
            int realInitialPosition, int realEndPosition,
            int virtualInitialPosition, int virtualEndposition,
            bool selected, ContributorTypes type,
            TextRegion diffRegion, TextRegion contributorDiffRegion)
        {
            mRealInitialPosition = realInitialPosition;
            mRealEndPosition = realEndPosition;
            mVirtualInitialPosition = virtualInitialPosition;
            mVirtualEndPosition = virtualEndposition;
            mSelected = selected;
            mType = type;
            mDiffRegion = diffRegion;
            mContributorDiffRegion = contributorDiffRegion;
        }

        /// <summary>
        /// Walks the mapping from VirtualInitialPosition through VirtualEndPosition inclusive,
        /// clamped to the list's end, and counts entries that are not 0. For example, with mapping
        /// [0,5,0,7,8] and virtual 1 to 3, it reads 5, 0 and 7 and returns 2.
        /// </summary>
        public int ObtainRealLinesInResult(List<int> resultMapping)
        {
            // A null mapping, or a start index at or past the list's end, has nothing to count.
            if (resultMapping == null || resultMapping.Count <= VirtualInitialPosition)
            {
                return 0;
            }

            int numRealLines = 0;

            for (int i = VirtualInitialPosition; i < resultMapping.Count; i++)
            {
                // The loop condition only stops at the list's end, so this break applies the
                // inclusive end bound.
                if (i > VirtualEndPosition)
                {
                    break;
                }

                int virtualLine = resultMapping[i];

                // A 0 entry is not counted as a real result line.
                if (virtualLine != 0)
                {
                    numRealLines++;
                }
            }

            return numRealLines;
        }

        /// <summary>
        /// -1 marks a position that has not been assigned yet.
        /// </summary>
        int mRealInitialPosition = -1;
        int mRealEndPosition = -1;
        int mVirtualInitialPosition = -1;
        int mVirtualEndPosition = -1;

        bool mSelected = false;

        ContributorTypes mType;

        TextRegion mDiffRegion;
        TextRegion mContributorDiffRegion;
    }
}
