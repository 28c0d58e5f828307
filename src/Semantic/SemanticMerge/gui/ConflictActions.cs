/*
 * Builds the lists of actions offered for a conflict. GetActionsForConflict adds actions tied to
 * the conflict's type, then calls AddViewOnResultOption for result-view actions, but only when the
 * conflict is resolved and does not keep a deleted side. GetResolveActionsForConflict separately
 * picks the resolution choices from whether the conflict is automatic and from its resolution
 * kind.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge.Gui
{
    public class ConflictActions
    {
        /// <summary>
        /// The three type checks are independent, so each matching check adds its action. They run
        /// before the resolution checks, so the type-based actions stay even when the method
        /// returns early.
        /// </summary>
        public static IList<ConflictAction> GetActionsForConflict(Conflict conflict)
        {
            IList<ConflictAction> result = new List<ConflictAction>();

            if (conflict is EvilTwinConflict)
                result.Add(ConflictAction.CreateNewFile);

            if (conflict is AddedMovedConflict)
                result.Add(ConflictAction.CreateNewFile);

            if (conflict is MovedMovedConflict)
                result.Add(ConflictAction.ShowDivergentMove);

            // If conflict is resolved but symbol was removed r.i.p
            if (!conflict.IsResolved())
                return result;

            // Keeping a side whose difference is a deletion leaves no symbol to show, so no
            // result-view action is added.
            if (ConflictExtensionMethods.IsResolvedKeepingDeleted(conflict))
                return result;

            AddViewOnResultOption(result, conflict);

            return result;
        }

        /// <summary>
        /// A Rename resolution gets two actions, one per side, and returns early; every other
        /// resolution option gets the single SetResult action.
        /// </summary>
        public static void AddViewOnResultOption(IList<ConflictAction> result, Conflict conflict)
        {
            if (conflict.ConflictResolutionOption == ResolveConflictAction.Rename)
            {
                result.Add(ConflictAction.SetDestinationAsResult);
                result.Add(ConflictAction.SetSourceAsResult);
                return;
            }

            result.Add(ConflictAction.SetResult);
        }

        /// <summary>
        /// Checks run in order and the first match returns. An automatic conflict gets only
        /// AutoMerge whatever its type, and a conflict matching none of the cases yields an empty
        /// list.
        /// </summary>
        public static IList<ResolveConflictAction> GetResolveActionsForConflict(Conflict conflict)
        {
            IList<ResolveConflictAction> result = new List<ResolveConflictAction>();
            if(conflict.IsAutomatic())
            {
                result.Add(ResolveConflictAction.AutoMerge);
                return result;
            }

            if (conflict is MergeResolutionConflict)
            {
                result.Add(ResolveConflictAction.MergeTextFile);
                return result;
            }

            if (conflict is RenameResolutionConflict)
            {
                result.Add(ResolveConflictAction.KeepSource);
                result.Add(ResolveConflictAction.KeepDestination);
                result.Add(ResolveConflictAction.Rename);
                result.Add(ResolveConflictAction.Discard);
                return result;
            }

            if (conflict is KeepSrcDstResolutionConflict)
            {
                result.Add(ResolveConflictAction.KeepSource);
                result.Add(ResolveConflictAction.KeepDestination);
                return result;
            }

            return result;
        }
    }
}
