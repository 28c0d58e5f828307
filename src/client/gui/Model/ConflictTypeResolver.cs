/*
 * Classifies a merge conflict by its runtime class and flags into a ConflictType, and turns that
 * type into English text for display. The overload that takes a tree prefixes the text with the
 * qualified name of the base-side declaration of the destination difference. Divergent moves get
 * text built from their rename, parent and position flags, falling back to the moved kinds of each
 * side's difference.
 */
using System.Text;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using XDiffGui.Semantic;
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class ConflictTypeResolver
    {
        /// <summary>
        /// Checks run in a fixed order and the first matching class decides; a conflict that
        /// matches none yields ConflictType.None.
        /// </summary>
        public static ConflictType GetConflictKind(Conflict conflict)
        {

            if (conflict is ModifiedModifiedConflict)
            {
                return ConflictType.ChangedBothContributors;
            }

            if (conflict is EvilTwinConflict)
            {
                if ((conflict as EvilTwinConflict).IsMovedEvilTwin)
                {
                    return ConflictType.MovedBothContributors;
                }

                else
                {
                    return ConflictType.AddedBothContributors;
                }
            }

            // The IsAddedMoved flag decides which side is reported as added and which as moved.
            if (conflict is AddedMovedConflict)
            {
                if ((conflict as AddedMovedConflict).IsAddedMoved)
                {
                    return ConflictType.AddedOnSourceMovedOnDestination;
                }

                else
                {
                    return ConflictType.MovedOnSourceAddedOnDestination;
                }
            }
            if (conflict is ChangeDeleteConflict)
            {
                // A change-delete conflict is classified by the source difference's kind and a
                // delete-change one by the destination's; for example, a moved source difference
                // gives MovedOnSourceDeletedOnDestination.
                if ((conflict as ChangeDeleteConflict).IsChangeDelete)
                {
                    return GetChangeDeleteConflictKind(conflict.SrcDiff);
                }

                else
                {
                    return GetDeleteChangeConflictKind(conflict.DstDiff);
                }
            }

            if (conflict is DivergentMoveConflict)
            {
                return ConflictType.DivergentMoved;
            }

            if (conflict is CycleMovedConflict)
            {
                return ConflictType.MovedBothContributorsCycle;
            }

            return ConflictType.None;
        }

        /// <summary>
        /// Maps the source difference's kind; any kind not listed gives None.
        /// </summary>
        static ConflictType GetChangeDeleteConflictKind(Difference difference)
        {
            switch (difference.Type)
            {
                case DifferenceType.Added:
                    return ConflictType.AddedOnSourceDeletedOnDestination;
                case DifferenceType.Deleted:
                    return ConflictType.DeletedOnSourceDeletedOnDestination;
                case DifferenceType.Moved:
                    return ConflictType.MovedOnSourceDeletedOnDestination;
                case DifferenceType.Changed:
                    return ConflictType.ChangedOnSourceDeletedOnDestination;
                default:
                    return ConflictType.None;
            }
        }

        /// <summary>
        /// Mirrors the source-side mapping, keyed on the destination difference's kind.
        /// </summary>
        static ConflictType GetDeleteChangeConflictKind(Difference difference)
        {
            switch (difference.Type)
            {
                case DifferenceType.Added:
                    return ConflictType.DeletedOnSourceAddedOnDestination;
                case DifferenceType.Deleted:
                    return ConflictType.DeletedOnSourceDeletedOnDestination;
                case DifferenceType.Moved:
                    return ConflictType.DeletedOnSourceMovedOnDestination;
                case DifferenceType.Changed:
                    return ConflictType.DeletedOnSourceChangedOnDestination;
                default:
                    return ConflictType.None;
            }
        }

        public static string GetConflictDescription(Conflict conflict, TreeNode tree)
        {
            // The declaration is taken from the base side of the destination difference: for
            // changed and moved differences that is the base declaration, otherwise the
            // difference's own declaration.
            Declaration dstDeclaration = DeclarationFromCodeTypeResolver.GetDeclaration(conflict.DstDiff, SourceCodeType.Base);
            // When the conflict has no description, string.Format renders the null argument as
            // empty, leaving the name followed by a space.
            return string.Format("{0} {1}", QualifiedNameResolver.GetQualifiedName(dstDeclaration, tree), GetConflictDescription(conflict));
        }

        /// <summary>
        /// Returns null for ConflictType.None, which the switch leaves unhandled.
        /// </summary>
        public static string GetConflictDescription(Conflict conflict)
        {
            ConflictType type = GetConflictKind(conflict);
            switch (type)
            {
                case ConflictType.ChangedBothContributors:
                    return "changed on both contributors";
                case ConflictType.MovedBothContributors:
                    return "moved by both contributors";
                case ConflictType.AddedBothContributors:
                    return "added on both contributors";
                case ConflictType.AddedOnSourceMovedOnDestination:
                    return "added on source and moved on destination";
                case ConflictType.MovedOnSourceAddedOnDestination:
                    return "moved on source and added on destination";
                case ConflictType.AddedOnSourceDeletedOnDestination:
                    return "added on source and deleted on destination";
                case ConflictType.MovedOnSourceDeletedOnDestination:
                    return "moved on source and deleted on destination";
                case ConflictType.ChangedOnSourceDeletedOnDestination:
                    return "changed on source and deleted on destination";
                case ConflictType.DeletedOnSourceAddedOnDestination:
                    return "deleted on source and added on destination";
                case ConflictType.DeletedOnSourceDeletedOnDestination:
                    return "deleted on source and deleted on destination";
                case ConflictType.DeletedOnSourceMovedOnDestination:
                    return "deleted on source and moved on destination";
                case ConflictType.DeletedOnSourceChangedOnDestination:
                    return "deleted on source and changed on destination";
                case ConflictType.DivergentMoved:
                    // The cast does not yield null here, because GetConflictKind returns
                    // DivergentMoved only for a DivergentMoveConflict.
                    return GetDivergentMoveDescription(conflict as DivergentMoveConflict);
                case ConflictType.MovedBothContributorsCycle:
                    return "cycle move between source and destination moves";
            }

            return null;
        }


        static string GetDivergentMoveDescription(DivergentMoveConflict conflict)
        {
            StringBuilder description = new StringBuilder();

            // Flags add text in order, so a conflict that is both renamed and moved reads 'renamed
            // by both contributors moved by both contributors'.
            if (conflict.IsRenamedConflict)
            {
                description.Append("renamed by both contributors");
            }

            if (conflict.IsParentChangedConflict ||
                conflict.IsPositionChangedConflict)
            {
                description.Append(" moved by both contributors");
                // The default-location note is appended only inside the moved branch, so it needs
                // a parent or position change.
                if (conflict.IsAutomatic())
                {
                    description.Append(", destination location set by default");
                }
            }

            // Only when neither flag group added text does the description fall back to each
            // side's own moved kind, for example 'moved and renamed on source and renamed on
            // destination'.
            if (description.Length == 0)
            {
                description.Append(string.Format(
                    "{0} on source and {1} on destination",
                    GetMovedDescription(conflict.SrcDiff as DiffMoved),
                    GetMovedDescription(conflict.DstDiff as DiffMoved))
                );
            }

            return description.ToString();
        }

        /// <summary>
        /// Parent and position changes both count as 'moved'; with both moved and renamed flags the
        /// result is 'moved and renamed', and with neither it is empty.
        /// </summary>
        static string GetMovedDescription(DiffMoved diffMoved)
        {
            return Concat(
                (MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.ParentChanged) ||
                 MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.PositionChanged))
                ? "moved" :
                  string.Empty,

                MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.Renamed) ?
                  "renamed" :
                  string.Empty);
        }

        /// <summary>
        /// Joins two optional parts with 'and', dropping an empty one: ('moved', '') gives 'moved',
        /// and ('', '') gives ''.
        /// </summary>
        static string Concat(string result, string text)
        {
            if (result == string.Empty)
                return text;

            if (text == string.Empty)
                return result;

            return string.Format("{0} and {1}", result, text);
        }
    }
}
