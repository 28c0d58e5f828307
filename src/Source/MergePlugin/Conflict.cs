/*
 * Defines the conflicts the merge passes produce and the steps that resolve them. Conflict pairs a
 * source-side and a destination-side Difference and tracks resolution through mOpToApply,
 * mOpToUndo, bIsResolved and bIsAutomatic. The abstract subclasses add resolution methods that set
 * those fields. The concrete classes only store the pair and give a name. Equality uses the
 * runtime type plus both diffs, and hashing uses the same fields through GetCode, so equal
 * conflicts always hash alike.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public abstract class Conflict
    {
        public Difference SrcDiff
        {
            get { return mSrcDiff; }
        }

        public Difference DstDiff
        {
            get { return mDstDiff; }
        }

        public string Description { get; set; }

        public ResolveConflictAction ConflictResolutionOption { get; set; }

        public long GetSrcDeclarationId()
        {
            return GetDeclarationId(mSrcDiff);
        }

        public string GetSrcStatusString()
        {
            return GetStatusString(mSrcDiff);
        }

        public long GetDstDeclarationId()
        {
            return GetDeclarationId(mDstDiff);
        }

        public string GetDstStatusString()
        {
            return GetStatusString(mDstDiff);
        }

        /// <summary>
        /// Conflicts of different runtime types never compare equal, even with the same diffs. The
        /// calls below bind to the static Equals(Difference, Difference) overload, not to
        /// object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            if (obj.GetType() != this.GetType())
                return false;

            Conflict conflict = (Conflict)obj;

            if (!Equals(mSrcDiff, conflict.mSrcDiff))
                return false;

            return Equals(mDstDiff, conflict.mDstDiff);
        }

        /// <summary>
        /// GetCode uses only fields that Equals also compares, so equal conflicts share a hash.
        /// Conflicts that differ only in BaseDeclaration share one too.
        /// </summary>
        public override int GetHashCode()
        {
            string code = GetCode();
            return code.GetHashCode();
        }

        public string GetCode()
        {
            return string.Format("{0}#@{1}#{2}#@{3}#{4}",
                this.GetType(), GetSrcStatusString(), GetSrcDeclarationId(),
                GetDstStatusString(), GetDstDeclarationId());
        }

        public virtual bool HasOperationToApply()
        {
            return mOpToApply != null;
        }

        public bool HasOperationToUndo()
        {
            return mOpToUndo != null;
        }

        public virtual Difference GetOperationToApply()
        {
            return mOpToApply;
        }

        public virtual Difference GetOperationToUndo()
        {
            return mOpToUndo;
        }

        /// <summary>
        /// Returns null only when mOpToApply is mSrcDiff. In every other state, including
        /// unresolved, KeepDestination and merge results, it returns the source diff.
        /// </summary>
        public Difference GetDiscardedOperationToUndo()
        {
            if (mOpToApply == mSrcDiff)
                return null;

            return mSrcDiff;
        }

        /// <summary>
        /// Same test as the method above, so both return null together; otherwise it yields the
        /// destination diff.
        /// </summary>
        public virtual Difference GetDiscardedOperationToApply()
        {
            if (mOpToApply == mSrcDiff)
                return null;

            return mDstDiff;
        }

        /// <summary>
        /// bIsAutomatic is left set, so an automatic conflict still reports IsResolved afterwards.
        /// Declaration edits made by RenameSource or Merge are not reverted.
        /// </summary>
        public virtual void SetAsUnsolved()
        {
            bIsResolved = false;
            mOpToApply = null;
            mOpToUndo = null;
        }

        public abstract string GetUnlocalizedName();

        /// <summary>
        /// True both for unresolved conflicts and after KeepDestination, since neither sets an
        /// operation to apply.
        /// </summary>
        public virtual bool HasDestinationResolution()
        {
            return mOpToApply == null;
        }

        public bool AffectsToDifferentDeclarations()
        {
            if (SrcDiff == null || DstDiff == null)
                return false;

            return (SrcDiff.Declaration.Id != DstDiff.Declaration.Id);
        }

        public bool IsSrcDiffMultiFile()
        {
            if (SrcDiff is DiffChanged)
                return ((DiffChanged)SrcDiff).IsMultiFile();

            return false;
        }

        public bool IsDstDiffMultiFile()
        {
            if (DstDiff is DiffChanged)
                return ((DiffChanged)DstDiff).IsMultiFile();

            return false;
        }

        public bool IsResolved()
        {
            return bIsResolved || bIsAutomatic;
        }

        public bool IsAutomatic()
        {
            return bIsAutomatic;
        }

        /// <summary>
        /// Returns the assigned value, which is always true.
        /// </summary>
        internal bool SetAutomatic()
        {
            return bIsAutomatic = true;
        }

        /// <summary>
        /// Null diffs match only each other. Otherwise type and declaration id must agree. When
        /// either diff is a DiffChanged, both must be, with the same BaseDeclaration id.
        /// Declaration text is not compared.
        /// </summary>
        public static bool Equals(Difference diff, Difference conflictDiff)
        {
            if (diff == null || conflictDiff == null)
                return diff == conflictDiff;

            if (diff.Type != conflictDiff.Type)
                return false;

            if (diff.Declaration.Id != conflictDiff.Declaration.Id)
                return false;

            DiffChanged diffChanged = diff as DiffChanged;
            DiffChanged conflictChanged = conflictDiff as DiffChanged;

            if (diffChanged == null || conflictChanged == null)
                return diffChanged == conflictChanged;

            return diffChanged.BaseDeclaration.Id == conflictChanged.BaseDeclaration.Id;
        }

        long GetDeclarationId(Difference diff)
        {
            if (diff == null)
                return -1;

            return diff.Declaration.Id;
        }

        string GetStatusString(Difference diff)
        {
            if (diff == null)
                return string.Empty;

            return diff.Type.ToString();
        }

        /// <summary>
        /// Records the action and the resolved flag without touching the operations, unlike the
        /// Keep, Rename and Merge methods.
        /// </summary>
        public void SetAsSolved(ResolveConflictAction action)
        {
            bIsResolved = true;
            ConflictResolutionOption = action;
        }

        protected bool bIsResolved = false;
        protected bool bIsAutomatic = false;

        protected Difference mSrcDiff;
        protected Difference mDstDiff;
        protected Difference mOpToApply;
        protected Difference mOpToUndo;
    }

    public abstract class KeepSrcDstResolutionConflict : 
        Conflict, IKeepSrcDstResolution
    {
        /// <summary>
        /// The source diff is applied and the destination diff undone.
        /// </summary>
        public virtual void KeepSource()
        {
            bIsResolved = true;
            mOpToApply = mSrcDiff;
            mOpToUndo = mDstDiff;
        }

        /// <summary>
        /// No operation is left, so HasDestinationResolution returns true afterwards.
        /// </summary>
        public virtual void KeepDestination()
        {
            bIsResolved = true;
            mOpToApply = null;
            mOpToUndo = null;
        }
    }

    public abstract class RenameResolutionConflict : 
        KeepSrcDstResolutionConflict, IRenameResolution, IMergeResolution
    {
        /// <summary>
        /// Renames the source declaration in place and applies it with nothing undone, so both
        /// declarations survive under different names.
        /// </summary>
        public void RenameSource(string newName)
        {
            bIsResolved = true;
            DeclarationRenamer.Rename(mSrcDiff.Declaration, newName);
            mOpToApply = mSrcDiff;
            mOpToUndo = null;
        }

        /// <summary>
        /// Overwrites the source declaration's text and applies it, with the destination diff
        /// becoming the operation to undo.
        /// </summary>
        public void Merge(string declarationText)
        {
            bIsResolved = true;
            mSrcDiff.Declaration.Text = declarationText;
            mOpToApply = mSrcDiff;
            mOpToUndo = mDstDiff;
        }
    }

    public abstract class MovedMovedConflict : 
        KeepSrcDstResolutionConflict
    {
        /// <summary>
        /// Null when the stored diff is not a DiffMoved; the concrete subclasses here take
        /// DiffMoved in their constructors.
        /// </summary>
        public virtual DiffMoved Src
        { get { return mSrcDiff as DiffMoved; } }

        public virtual DiffMoved Dst
        { get { return mDstDiff as DiffMoved; } }
    }

    public abstract class KeepBothResolutionConflict :
        MovedMovedConflict, IKeepBothResolution
    {
        /// <summary>
        /// Applies the source move and undoes nothing, so the destination move stays as well.
        /// </summary>
        public void KeepBoth()
        {
            bIsResolved = true;
            mOpToApply = mSrcDiff;
            mOpToUndo = null;
        }
    }

    public abstract class MergeResolutionConflict : Conflict, IMergeResolution
    {
        /// <summary>
        /// Builds a new DiffChanged from a clone of the destination declaration with the merged
        /// text. It keeps the destination's parent, position and BaseDeclaration rather than
        /// editing either stored diff. mDstDiff must be a DiffChanged, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void Merge(string declarationText)
        {
            bIsResolved = true;
            Declaration clone = DeclarationCloner.Clone(mDstDiff.Declaration);
            clone.SetTextFromMergeResolution(declarationText);
            mOpToApply = new DiffChanged(
                clone, mDstDiff.ParentId, mDstDiff.Position,
                DifferenceType.Changed, ((DiffChanged)mDstDiff).BaseDeclaration);
            mOpToUndo = null;
        }
    }

    public class CycleMovedConflict : MovedMovedConflict
    {
        public CycleMovedConflict(DiffMoved src, DiffMoved dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        public override string GetUnlocalizedName()
        {
            return "CycleMoved";
        }
    }

    public class EvilTwinConflict : RenameResolutionConflict
    {
        public EvilTwinConflict(Difference src, Difference dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        public bool IsMovedEvilTwin { get { return mSrcDiff is DiffMoved; } }

        public override string GetUnlocalizedName()
        {
            return "EvilTwin";
        }
    }

    public class AddedMovedConflict : RenameResolutionConflict
    {
        public AddedMovedConflict(Difference src, Difference dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        /// <summary>
        /// ConflictNamesSearcher builds this class for source-added against destination-moved pairs
        /// and for the reverse. This property tells them apart by the source diff's type.
        /// </summary>
        public bool IsAddedMoved { get { return mSrcDiff.Type == DifferenceType.Added; } }

        public override string GetUnlocalizedName()
        {
            return "AddedMoved";
        }
    }

    public class DivergentMoveConflict :
        KeepBothResolutionConflict
    {
        public DivergentMoveConflict(DiffMoved src, DiffMoved dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        public override string GetUnlocalizedName()
        {
            return "DivergentMove";
        }

        /// <summary>
        /// Both moves carry the Renamed flag and ended with different identifiers.
        /// </summary>
        public bool IsRenamedConflict
        {
            get
            {
                return 
                    MovedTypesOperator.ContainsAny(Src.MovedType, MovedType.Renamed)
                    && MovedTypesOperator.ContainsAny(Dst.MovedType, MovedType.Renamed)
                    && SrcDiff.Declaration.Identifier != DstDiff.Declaration.Identifier;
            }
        }

        /// <summary>
        /// Both moves changed position or parent and ended under the same parent, but at different
        /// positions.
        /// </summary>
        public bool IsPositionChangedConflict
        {
            get
            {
                return 
                    MovedTypesOperator.ContainsAny(Src.MovedType, MovedType.PositionChanged | MovedType.ParentChanged)                 
                    && MovedTypesOperator.ContainsAny(Dst.MovedType, MovedType.PositionChanged | MovedType.ParentChanged)
                    && SrcDiff.ParentId == DstDiff.ParentId
                    && SrcDiff.Position != DstDiff.Position;
            }
        }

        /// <summary>
        /// Both moves changed parent and ended under different parents.
        /// </summary>
        public bool IsParentChangedConflict
        {
            get
            {
                return 
                    MovedTypesOperator.ContainsAny(Src.MovedType, MovedType.ParentChanged)
                    && MovedTypesOperator.ContainsAny(Dst.MovedType, MovedType.ParentChanged)
                    && SrcDiff.ParentId != DstDiff.ParentId;
            }
        }
    }

    public class ModifiedModifiedConflict : MergeResolutionConflict
    {
        public ModifiedModifiedConflict(Difference src, Difference dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        public override string GetUnlocalizedName()
        {
            return "ModifiedModified";
        }
    }

    public class ChangeDeleteConflict :
        KeepSrcDstResolutionConflict
    {
        public ChangeDeleteConflict(Difference src, Difference dst)
        {
            mSrcDiff = src;
            mDstDiff = dst;
        }

        /// <summary>
        /// Distinguishes the two argument orders ChangeDeleteConflictsSearcher uses. It puts the
        /// change first when searching source-to-destination and the destination's delete first
        /// otherwise.
        /// </summary>
        public bool IsChangeDelete
        { get { return ((mSrcDiff.Type != DifferenceType.Deleted)); } }

        public override string GetUnlocalizedName()
        {
            return "ChangeDelete";
        }
    }

    public class MoveSourceDeleteConflict :
        ChangeDeleteConflict
    {
        public MoveSourceDeleteConflict(Difference src, Difference dst)
            : base(src, dst)
        {
        }

        public bool IsMoveDelete
        { get { return mSrcDiff is DiffMoved; } }

        public override string GetUnlocalizedName()
        {
            return "MoveSourceDelete";
        }
    }

    /// <summary>
    /// A plain pair rather than a Conflict, so it carries no resolution state.
    /// </summary>
    public class DeleteDeleteWarning
    {
        public Difference SrcDelete { get; private set; }

        public Difference DstDelete { get; private set; }

        public DeleteDeleteWarning(Difference srcDelete, Difference dstDelete)
        {
            SrcDelete = srcDelete;
            DstDelete = dstDelete;
        }
    }
}
