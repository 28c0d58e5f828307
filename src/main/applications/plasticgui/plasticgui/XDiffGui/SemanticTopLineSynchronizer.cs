/*
 * Forwards to TopLineSynchronizer using a static, writable sync offset that starts at 5. Changing
 * SyncLinePosition affects every later call through this class.
 */
using System.Collections.Generic;

namespace XDiffGui
{
    public static class SemanticTopLineSynchronizer
    {
        public static int SyncLinePosition = DEFAULT_SYNC_LINE_POSITION;
        public const int DEFAULT_SYNC_LINE_POSITION = 5;

        public static int GetPhysicalTopLine(List<int> virtualLineMapping, int virtualLineIndex, bool bForceNavigateToPosition)
        {
            return TopLineSynchronizer.GetPhysicalTopLine(virtualLineMapping, virtualLineIndex, bForceNavigateToPosition, SyncLinePosition);
        }
    }
}
