/*
 * Models merge differences as a hierarchy. Difference holds a declaration with its parent Id and
 * position, DiffChanged adds the base declaration, and DiffMoved adds the base parent, the base
 * position and MovedType flags. MovedTypesOperator treats MovedType as a bit-flag set. DiffMoved
 * relies on it to decide whether two moves are the same or conflict. DifferenceComparer tests
 * equality field by field and requires the exact same runtime type. It never compares Description.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class Difference
    {
        public DifferenceType Type { get; private set; }
        public Declaration Declaration { get; private set; }
        public long ParentId { get; private set; }
        /// <summary>
        /// Position and Description stay settable after construction, unlike Type, Declaration and
        /// ParentId.
        /// </summary>
        public int Position { get; set; }
        public string Description { get; set; }

        public Difference(Declaration declaration,
            long parentId, int position, DifferenceType type)
        {
            Declaration = declaration;
            ParentId = parentId;
            Position = position;
            Type = type;
        }
    }

    public class DiffChanged : Difference
    {
        public Declaration BaseDeclaration { get; set; }

        public DiffChanged(Declaration declaration,
            long parentId, int position, DifferenceType type,
            Declaration baseDeclaration)
            : base(declaration, parentId, position, type)
        {
            BaseDeclaration = baseDeclaration;
        }

        /// <summary>
        /// True when the base declaration and the current declaration come from different file
        /// identifiers.
        /// </summary>
        public bool IsMultiFile()
        {
            return BaseDeclaration.FileIdentifier !=
                Declaration.FileIdentifier;
        }
    }

    public class DiffMoved : DiffChanged
    {
        public long BaseParentId { get; private set; }
        public int BasePosition { get; set; }
        public MovedType MovedType { get; private set; }

        public DiffMoved(
            MovedType movedType,
            Declaration declaration,
            long parentId, int position, DifferenceType type,
            Declaration baseDeclaration,
            long baseParentId, int basePosition)
            : base(declaration, parentId, position, type, baseDeclaration)
        {
            BaseParentId = baseParentId;
            BasePosition = basePosition;
            MovedType = movedType;
        }

        /// <summary>
        /// Two moves are the same when they have the same flags, the same destination parent and
        /// the same identifier. Positions are compared only when PositionChanged is among the
        /// flags. For example, two ParentChanged moves into parent 7 with the same identifier match
        /// even at positions 2 and 5.
        /// </summary>
        internal bool IsSameMoved(DiffMoved diffMoved)
        {
            if (MovedType != diffMoved.MovedType)
                return false;

            if (ParentId != diffMoved.ParentId)
                return false;

            if (Declaration.Identifier != diffMoved.Declaration.Identifier)
                return false;

            if (!MovedTypesOperator.ContainsAny(
                    MovedType, MovedType.PositionChanged))
                return true;

            return Position == diffMoved.Position;
        }

        /// <summary>
        /// Renamed is stripped from both flag sets before comparing. If neither set has other flags
        /// left, the two conflict only when the resulting identifiers differ. If only one has other
        /// flags left, they do not conflict. Otherwise they conflict when the remaining flags
        /// differ, when the destination parents differ, or, if PositionChanged is set, when the
        /// positions differ.
        /// </summary>
        internal bool IsConflictedMoved(DiffMoved diffMoved)
        {
            MovedType thisMovedWithoutRenamed = MovedTypesOperator.RemoveTypes(
                MovedType, MovedType.Renamed);
            MovedType diffMovedWithoutRenamed = MovedTypesOperator.RemoveTypes(
                diffMoved.MovedType, MovedType.Renamed);

            if (MovedTypesOperator.IsEmpty(thisMovedWithoutRenamed) &&
                MovedTypesOperator.IsEmpty(diffMovedWithoutRenamed))
                return Declaration.Identifier != diffMoved.Declaration.Identifier;

            if (MovedTypesOperator.IsEmpty(thisMovedWithoutRenamed) ||
               MovedTypesOperator.IsEmpty(diffMovedWithoutRenamed))
                return false;

            if (thisMovedWithoutRenamed != diffMovedWithoutRenamed)
                return true;

            if (ParentId != diffMoved.ParentId)
                return true;

            // At this point the flag sets without Renamed are equal, so checking this instance's
            // flags decides for both.
            if (!MovedTypesOperator.ContainsAny(
                    MovedType, MovedType.PositionChanged))
                return false;

            return Position != diffMoved.Position;
        }
    }

    /// <summary>
    /// Bit-flag helpers for MovedType. For example, RemoveTypes(ParentChanged | Renamed, Renamed)
    /// yields ParentChanged, and ContainsAny is true if at least one bit is shared.
    /// </summary>
    public class MovedTypesOperator
    {
        public static bool IsEmpty(MovedType types)
        {
            return (types == MovedType.None);
        }

        public static bool AreEquals(MovedType types, MovedType matchTo)
        {
            return (types == matchTo);
        }

        public static bool ContainsAny(MovedType types, MovedType matchTo)
        {
            return ((types & matchTo) != 0);
        }

        public static MovedType RemoveTypes(
            MovedType types, MovedType typesToRemove)
        {
            return types & ~typesToRemove;
        }
    }

    public static class DifferenceComparer
    {
        /// <summary>
        /// Two nulls are equal, and one null is never equal to a non-null. Because the exact
        /// runtime types must match, a DiffMoved never equals a DiffChanged with the same fields.
        /// </summary>
        public static bool EqualsDifference(Difference src, Difference dst)
        {
            if (src == null || dst == null)
                return src == dst;

            if (src.GetType() != dst.GetType())
                return false;

            // DiffMoved is tested before DiffChanged because it derives from DiffChanged and would
            // otherwise be compared without its move fields.
            if (src is DiffMoved)
                return EqualsDiffMoved((DiffMoved)src, (DiffMoved)dst);

            if (src is DiffChanged)
                return EqualsDiffChanged((DiffChanged)src, (DiffChanged)dst);

            return EqualsDifferenceBase(src, dst);
        }

        /// <summary>
        /// Like EqualsDiffChanged, but parent Id and position are ignored, so the same change at
        /// another place still counts as equal.
        /// </summary>
        public static bool EqualsDiffChangedAllowingMove(
            DiffChanged src, DiffChanged dst)
        {
            return EqualsDifferenceBaseAllowingMove(src, dst) &&
                DeclarationComparer.EqualsDeclaration(
                    src.BaseDeclaration,
                    dst.BaseDeclaration);
        }

        static bool EqualsDiffMoved(DiffMoved src, DiffMoved dst)
        {
            return EqualsDiffChanged(src, dst) &&
                src.BaseParentId == dst.BaseParentId &&
                src.BasePosition == dst.BasePosition &&
                src.MovedType == dst.MovedType;
        }

        static bool EqualsDiffChanged(DiffChanged src, DiffChanged dst)
        {
            return EqualsDifferenceBase(src, dst) &&
                DeclarationComparer.EqualsDeclaration(
                    src.BaseDeclaration,
                    dst.BaseDeclaration);
        }

        /// <summary>
        /// Besides EqualsDeclaration, the declaration Ids, the parent Id and the position must all
        /// match.
        /// </summary>
        static bool EqualsDifferenceBase(Difference src, Difference dst)
        {
            return src.Type == dst.Type &&
                DeclarationComparer.EqualsDeclaration(
                    src.Declaration,
                    dst.Declaration) &&
                src.Declaration.Id == dst.Declaration.Id &&
                src.ParentId == dst.ParentId &&
                src.Position == dst.Position;
        }

        static bool EqualsDifferenceBaseAllowingMove(Difference src, Difference dst)
        {
            return src.Type == dst.Type &&
                DeclarationComparer.EqualsDeclaration(
                    src.Declaration,
                    dst.Declaration) &&
                src.Declaration.Id == dst.Declaration.Id;
        }
    }
}
