/*
 * Works out how far below the view's top a synchronized declaration should appear, capped at
 * MAX_SYNC_LINE_POSITION, and the top line that follows from it.
 */
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model.Sync
{
    public static class DeclarationSynchronizerCalculator
    {
        /// <summary>
        /// Takes the smallest StartLine + 1 over the non-null ranges, never above 5. Starts of 2
        /// and 9 give 3; all-null or no ranges give 5.
        /// </summary>
        public static int GetSyncLinePosition(params DeclarationRange[] declarationRanges)
        {
            int syncLinePosition = MAX_SYNC_LINE_POSITION;

            foreach(DeclarationRange range in declarationRanges)
            {
                if (range == null) { continue; }

                int currentSyncPosition = range.StartLine + 1;

                if (currentSyncPosition < syncLinePosition)
                    syncLinePosition = currentSyncPosition;
            }

            return syncLinePosition;
        }

        public static int GetSyncTopLinePosition(int lineNumber, int syncLinePosition)
        {
            int topPosition = lineNumber - syncLinePosition;

            return topPosition > 0 ? topPosition : 0;
        }

        const int MAX_SYNC_LINE_POSITION = 5;
    }
}
