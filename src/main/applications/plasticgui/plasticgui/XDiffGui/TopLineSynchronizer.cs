/*
 * Chooses the physical line to show at the top of an editor for a virtual line index.
 * virtualLineMapping holds a physical line for each virtual line, and entries of 0 are treated as
 * having none. The public overload uses an offset of 5. The main method either uses the mapped
 * line directly or infers one from the entry syncLinePosition lines further down. When a forced
 * navigation lands on an unmapped line, FindSuitablePosition falls back to the nearest mapped line
 * above it.
 */
using System.Collections.Generic;

namespace XDiffGui
{
    public static class TopLineSynchronizer
    {
        public const int DEFAULT_SYNC_LINE_POSITION = 5;

        public static int GetPhysicalTopLine(List<int> virtualLineMapping, int virtualLineIndex, bool bForceNavigateToPosition)
        {
            return GetPhysicalTopLine(virtualLineMapping, virtualLineIndex, bForceNavigateToPosition, DEFAULT_SYNC_LINE_POSITION);
        }

        internal static int GetPhysicalTopLine(List<int> virtualLineMapping, int virtualLineIndex, bool bForceNavigateToPosition, int syncLinePosition)
        {
            if (virtualLineIndex <= 0) return 1;

            int currentPhysicalFirstLine = virtualLineMapping[virtualLineIndex];

            if (bForceNavigateToPosition && currentPhysicalFirstLine > 0) return currentPhysicalFirstLine;

            // The offset entry is read only when it exists; otherwise the current mapping is
            // returned, which may be 0.
            if (virtualLineIndex + syncLinePosition >= virtualLineMapping.Count) return currentPhysicalFirstLine;

            int currentPhysicalFirstLinePlusOffset = virtualLineMapping[virtualLineIndex + syncLinePosition];

            // For example, with an offset of 5, index 10 mapping to 0 and index 15 mapping to 40,
            // the result is 35.
            if (currentPhysicalFirstLine == 0 && currentPhysicalFirstLinePlusOffset > 0)
                return currentPhysicalFirstLinePlusOffset - syncLinePosition;

            if (currentPhysicalFirstLine > 0 && currentPhysicalFirstLinePlusOffset == 0)
                return currentPhysicalFirstLine;

            // This point is reached with both entries equal to 0. Only a forced navigation
            // searches backward; otherwise the final return gives 0.
            if (currentPhysicalFirstLine == 0 && bForceNavigateToPosition)
                return FindSuitablePosition(virtualLineMapping, virtualLineIndex, syncLinePosition);

            return currentPhysicalFirstLine;
        }

        /// <summary>
        /// For example, with an offset of 5, a real line of 20 gives 15, a real line of 3 gives 3
        /// because 3 - 5 is not positive, and 0 gives 1.
        /// </summary>
        static int FindSuitablePosition(List<int> virtualLineMapping, int virtualLineIndex, int syncLinePosition)
        {
            int realLineOnTop = FindRealLineOnTop(virtualLineMapping, virtualLineIndex);

            if (realLineOnTop == 0)
                return 1;

            if (realLineOnTop - syncLinePosition > 0)
                return realLineOnTop - syncLinePosition;

            return realLineOnTop;
        }

        /// <summary>
        /// Walks backward from the index to the nearest entry above 0 and returns that value minus
        /// one. It returns 0 when the index is at or past the last entry, or when no earlier entry
        /// is mapped. For example, with [0,0,7,0,0] and index 3, it finds 7 and returns 6.
        /// </summary>
        static int FindRealLineOnTop(List<int> virtualLineMapping, int virtualLineIndex)
        {
            if (virtualLineIndex >= virtualLineMapping.Count - 1)
                return 0;

            for (int currentVirtualLine = virtualLineIndex; currentVirtualLine >= 0; currentVirtualLine --)
            {
                int currentPhysicalLine = virtualLineMapping[currentVirtualLine];
                if (currentPhysicalLine > 0)
                    return currentPhysicalLine - 1;
            }

            return 0;
        }
    }
}
