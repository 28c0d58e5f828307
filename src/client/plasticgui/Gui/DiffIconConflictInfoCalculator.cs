/*
 * Builds the colour and action-menu data shown for a difference's conflict icon. The constructor
 * indexes the given conflicts into a dictionary once. Each GetConflictInfo call then looks up the
 * difference's declaration id in that dictionary. It derives one status colour for all matching
 * conflicts and a flat action list that groups each conflict's actions, with separators between
 * the groups.
 */
using System.Collections.Generic;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui
{
    internal class DiffIconConflictInfoCalculator : XDiffGui.Semantic.IDiffIconConflictInfoCalculator
    {
        internal DiffIconConflictInfoCalculator(List<Conflict> conflicts)
        {
            mConflictsCache = new Dictionary<long, List<Conflict>>();
            ConflictsByIdCacheBuilder.Build(mConflictsCache, conflicts);
        }

        /// <summary>
        /// Returns null when the difference has no cached conflicts, so callers can skip the icon.
        /// Actions in the result may still be null when no conflict yields any action.
        /// </summary>
        public XDiffGui.Semantic.DiffIconConflictInfo GetConflictInfo(
            Difference diff)
        {
            List<Conflict> diffConflicts = GetConflicts(diff);

            if (diffConflicts == null)
                return null;

            XDiffGui.Semantic.DiffIconConflictInfo result = new XDiffGui.Semantic.DiffIconConflictInfo();
            result.StatusColor = GetStatusColor(diffConflicts);
            result.Actions = GetActions(diffConflicts);
            return result;
        }

        List<Conflict> GetConflicts(Difference diff)
        {
            if (mConflictsCache == null)
                return null;

            List<Conflict> conflicts;
            // A declaration id that is not in the cache means the difference has no conflicts,
            // which is signalled with null.
            if (!mConflictsCache.TryGetValue(diff.Declaration.Id, out conflicts))
                return null;

            return conflicts;
        }

        /// <summary>
        /// One unresolved conflict is enough to show the unresolved colour; the loop stops at the
        /// first one found.
        /// </summary>
        static ArgbColor GetStatusColor(List<Conflict> conflicts)
        {
            bool bAnyUnresolved = false;
            foreach (Conflict conflict in conflicts)
            {
                if (!conflict.IsResolved())
                {
                    bAnyUnresolved = true;
                    break;
                }
            }

            if (bAnyUnresolved)
                return ColorConfiguration.Value.UnresolvedColor;
            else
                return ColorConfiguration.Value.ResolvedColor;
        }

        /// <summary>
        /// Each conflict first contributes its conflict actions. Only unresolved conflicts add
        /// resolve actions and a trailing separator. For example, an unresolved conflict with one
        /// action and two resolve actions, followed by a resolved one with one action, gives [a,
        /// r1, r2, separator, b].
        /// </summary>
        static List<XDiffGui.Semantic.DiffIconConflictActionInfo> GetActions(List<Conflict> conflicts)
        {
            List<XDiffGui.Semantic.DiffIconConflictActionInfo> actions
                = new List<XDiffGui.Semantic.DiffIconConflictActionInfo>();
            foreach (Conflict conflict in conflicts)
            {
                actions.AddRange(GetConflictActions(conflict));
                if (conflict.IsResolved())
                {
                    continue;
                }
                actions.AddRange(GetResolveConflictActions(conflict));
                actions.Add(XDiffGui.Semantic.DiffIconConflictActionInfo.GetSeparator());
            }

            // An empty list becomes null, and the same check keeps the index below from reading an
            // empty list.
            if (actions.Count == 0)
                return null;

            // When the last conflict is unresolved the list ends with a separator, such as [a, r1,
            // r2, separator], and that dangling separator is dropped.
            if (actions[actions.Count - 1].IsSeparator)
                actions.RemoveAt(actions.Count - 1);

            return actions;
        }

        static List<XDiffGui.Semantic.DiffIconConflictActionInfo> GetConflictActions(
            Conflict conflict)
        {
            List<XDiffGui.Semantic.DiffIconConflictActionInfo>
                conflictActions =
                    new List<XDiffGui.Semantic.DiffIconConflictActionInfo>();
            IList<ConflictAction>
                availableActions = ConflictActions.GetActionsForConflict(conflict);
            // These three actions are taken out of the list returned for the conflict, so they
            // never appear in the icon menu.
            availableActions.Remove(ConflictAction.Diff);
            availableActions.Remove(ConflictAction.ViewConflictOnResult);
            availableActions.Remove(ConflictAction.ViewMoveSrcOnResult);

            foreach (ConflictAction action in availableActions)
            {
                conflictActions.Add(new DiffIconConflictAction
                {
                    HeaderText = GetHeaderText(action),
                    Conflict = conflict,
                    ConflictAction = action
                });
            }

            return conflictActions;
        }

        static List<XDiffGui.Semantic.DiffIconConflictActionInfo> GetResolveConflictActions(
            Conflict conflict)
        {
            List<XDiffGui.Semantic.DiffIconConflictActionInfo> conflictActions =
                    new List<XDiffGui.Semantic.DiffIconConflictActionInfo>();
            IList<ResolveConflictAction> availableActions =
                ConflictActions.GetResolveActionsForConflict(conflict);

            foreach (ResolveConflictAction action in availableActions)
            {
                conflictActions.Add(new DiffIconResolveConflictAction
                {
                    HeaderText = GetHeaderText(action),
                    Conflict = conflict,
                    ResolveConflictAction = action
                });
            }

            return conflictActions;
        }

        static string GetHeaderText(ConflictAction action)
        {
            switch (action)
            {
                case ConflictAction.Diff: return "Diff";
                case ConflictAction.ExplainMoveMove: return "Explain move";
                case ConflictAction.ViewConflictOnResult: return "View on result";
                case ConflictAction.ViewMoveSrcOnResult: return "Src on result";
                case ConflictAction.ViewMoveDstOnResult: return "Dst on result";
                default: return string.Empty;
            }
        }

        static string GetHeaderText(ResolveConflictAction action)
        {
            switch (action)
            {
                case ResolveConflictAction.KeepSource: return "Keep source";
                case ResolveConflictAction.KeepDestination: return "Keep destination";
                case ResolveConflictAction.KeepBoth: return "Keep both";
                case ResolveConflictAction.Rename: return "Rename";
                // Merge and AutoMerge share one label.
                case ResolveConflictAction.Merge:
                case ResolveConflictAction.AutoMerge: return "Merge";
                case ResolveConflictAction.TwoWayMerge: return "2 Merge";
                case ResolveConflictAction.ChangePosition: return "Change position";
                default: return string.Empty;
            }
        }

        Dictionary<long, List<Conflict>> mConflictsCache;
    }
}
