/*
 * Applies a chosen resolution by casting the conflict to the interface that action needs and
 * calling it; the conflict classes themselves set their operations and resolved flag.
 */
namespace Codice.CM.SemanticMerge
{
    public class ConflictsResolver
    {
        public void Resolve(Conflict conflict, ResolveConflictAction action, string param)
        {
            // Recorded before dispatch, so it stays set even when the conflict rejects the action
            // with an exception. An action not listed below only records this and leaves the
            // conflict unresolved.
            conflict.ConflictResolutionOption = action;

            switch (action)
            {
                case ResolveConflictAction.KeepSource:
                    KeepSource(conflict);
                    break;
                case ResolveConflictAction.KeepDestination:
                    KeepDestination(conflict);
                    break;
                case ResolveConflictAction.KeepBoth:
                    KeepBoth(conflict);
                    break;
                case ResolveConflictAction.Rename:
                    RenameSource(conflict, param);
                    break;
                case ResolveConflictAction.Merge:
                // AutoMerge and Merge take the same path, with param as the merged declaration
                // text. For Rename, param is the new name; the other actions ignore it.
                case ResolveConflictAction.AutoMerge:
                    Merge(conflict, param);
                    break;
            }
        }

        void KeepSource(Conflict conflict)
        {
            // Throws a plain System.Exception when the conflict lacks the interface. Of the
            // classes shown, every KeepSrcDstResolutionConflict subclass supports this, while
            // ModifiedModifiedConflict does not.
            if (!(conflict is IKeepSrcDstResolution))
            {
                throw new System.Exception(
                    "Keeping source is not supported for this type of conflict");
            }

            IKeepSrcDstResolution resolutor = conflict as IKeepSrcDstResolution;
            resolutor.KeepSource();
        }

        void KeepDestination(Conflict conflict)
        {
            if (!(conflict is IKeepSrcDstResolution))
            {
                throw new System.Exception(
                    "Keep destination is not supported for this type of conflict");
            }

            IKeepSrcDstResolution resolutor = conflict as IKeepSrcDstResolution;
            resolutor.KeepDestination();
        }

        /// <summary>
        /// Of the classes shown, only DivergentMoveConflict supports this, through
        /// KeepBothResolutionConflict.
        /// </summary>
        void KeepBoth(Conflict conflict)
        {
            if (!(conflict is IKeepBothResolution))
            {
                throw new System.Exception(
                    "Keeping both is not supported for this type of conflict");
            }

            IKeepBothResolution resolutor = conflict as IKeepBothResolution;
            resolutor.KeepBoth();
        }

        void RenameSource(Conflict conflict, string newName)
        {
            if (!(conflict is IRenameResolution))
            {
                throw new System.Exception(
                    "Renaming is not supported for this type of conflict");
            }

            IRenameResolution resolutor = conflict as IRenameResolution;
            resolutor.RenameSource(newName);
        }

        /// <summary>
        /// Supported among the classes shown by RenameResolutionConflict subclasses, which edit the
        /// source declaration, and by ModifiedModifiedConflict, which builds a new changed diff.
        /// </summary>
        void Merge(Conflict conflict, string declarationText)
        {
            if (!(conflict is IMergeResolution))
            {
                throw new System.Exception(
                    "Merge is not supported for this type of conflict");
            }

            IMergeResolution resolutor = conflict as IMergeResolution;
            resolutor.Merge(declarationText);
        }
    }
}
