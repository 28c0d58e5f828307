/*
 * Holds where one merge conflict sits. It stores the conflict's span in the result text and its
 * span in the virtual view, the FileConflict it came from, two text regions, and the contributors'
 * entries. The line counts are computed on each read from the inclusive bounds, so they follow
 * whatever positions were last set.
 */
using System.Collections;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    public class ConflictManagerInfo
    {
        public int ResultInitialPosition
        {
            get { return mResultInitialPosition; }
            set { mResultInitialPosition = value; }
        }

        public int ResultEndPosition
        {
            get { return mResultEndPosition; }
            set { mResultEndPosition = value; }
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

        public FileConflict Conflict
        {
            get { return mConflict; }
            set { mConflict = value; }
        }

        public int NumRealLines
        {
            get { return mResultEndPosition - mResultInitialPosition + 1; }
        }

        public int NumVirtualLines
        {
            get { return mVirtualEndPosition - mVirtualInitialPosition + 1; }
        }

        public TextRegion ConflictRegion
        {
            get { return mConflictRegion; }
            set { mConflictRegion = value; }
        }

        public TextRegion UnchangedRegion
        {
            get { return mUnchangedRegion; }
            set { mUnchangedRegion = value; }
        }

        /// <summary>
        /// Leaves every position at 0 and both regions null, so NumRealLines reads 1 until callers
        /// set the properties.
        /// </summary>
        public ConflictManagerInfo() { }

        public ConflictManagerInfo(
            FileConflict conflict,
            int initialResultPosition,
            int endResultPosition,
            int initialVirtualPosition,
            int endVirtualPosition,
            TextRegion conflictRegion,
            params ContributorManagerInfo[] contributorManagerInfo)
        {
            mConflict = conflict;
            mResultInitialPosition = initialResultPosition;
            mResultEndPosition = endResultPosition;
            mVirtualInitialPosition = initialVirtualPosition;
            mVirtualEndPosition = endVirtualPosition;
            mConflictRegion = conflictRegion;
            // The params array lets callers pass any number of contributors; passing none adds
            // nothing and leaves the list empty.
            Contributors.AddRange(contributorManagerInfo);
        }

        /// <summary>
        /// Untyped list that the constructor fills with ContributorManagerInfo entries, so readers
        /// must cast each item; it starts empty rather than null.
        /// </summary>
        public ArrayList Contributors = new ArrayList();

        int mResultInitialPosition;
        int mResultEndPosition;
        int mVirtualInitialPosition;
        int mVirtualEndPosition;

        FileConflict mConflict;

        TextRegion mConflictRegion;
        /// <summary>
        /// No constructor sets this region; it stays null until assigned through UnchangedRegion.
        /// </summary>
        TextRegion mUnchangedRegion;
    }
}
