/*
 * Turns conflicts into summary draw entries, one per conflict whose lines are not negative, each
 * colored by conflict type and solved state.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    public static class MergeSummaryDrawBuilder
    {
        public static List<DiffSummaryDraw> BuildSummaryDraws(
            List<ConflictManagerInfo> conflicts,
            IConflictSolvedStatusProvider conflictSolvedStatusProvider)
        {
            List<DiffSummaryDraw> draws = new List<DiffSummaryDraw>();

            foreach (ConflictManagerInfo conflict in conflicts)
            {
                DiffSummaryDraw draw = new DiffSummaryDraw(
                    conflict.VirtualInitialPosition,
                    conflict.VirtualEndPosition + 1,
                    GetConflictColor(conflict, conflictSolvedStatusProvider));

                // Draws with a negative top or bottom line are dropped.
                if (draw.TopLine < 0 || draw.BottomLine < 0)
                {
                    continue;
                }

                draws.Add(draw);
            }
            
            return draws;
        }

        static ArgbColor GetConflictColor(
            ConflictManagerInfo conflict, IConflictSolvedStatusProvider conflictSolvedStatusProvider)
        {
            // A conflict whose type is anything but Unidentified always gets the automatic color;
            // only Unidentified ones ask the provider whether they are solved.
            if (conflict.Conflict.Type != FileConflictTypes.Unidentified)
                return ColorConfiguration.Value.MergeAutomaticConflictColor;

            return conflictSolvedStatusProvider.IsConflictUnsolved(conflict) ? 
                ColorConfiguration.Value.MergeManualConflictColor : 
                ColorConfiguration.Value.MergeManualSolvedConflictColor;
        }
    }
}
