/*
 * Maps a directory conflict to the user-facing description and the resolution actions offered for
 * it. It tests the conflict's runtime type against each known conflict class and calls the
 * matching pair of DirectoryConflictMessages builders. It also tells whether an action list offers
 * a rename on destination. It proposes a new name by inserting a suffix before the extension of
 * the destination item's name.
 */
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Merge;

using Codice.Client.BaseCommands.Merge;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class DirectoryConflictResolutionInfo
    {
        /// <summary>
        /// Each type test is an independent if, not an else-if chain. If one tested class derived
        /// from another, both blocks would run and the later assignment would win. The cherry-pick
        /// flag only changes the texts and, for change/delete, the offered actions.
        /// </summary>
        public static void FromDirectoryConflict(
            MountPointWithPath mount,
            DirectoryConflict conflict,
            bool bIsCherrypickMerge,
            out DirectoryConflictUserInfo conflictUserInfo,
            out DirectoryConflictAction[] conflictActions)
        {
            // Both outputs stay null when the conflict matches none of the tested types, so
            // callers must handle null for unrecognised conflicts.
            conflictUserInfo = null;
            conflictActions = null;

            // One class covers both add/move and move/add; IsAddMove chooses which message and
            // action set apply.
            if (conflict is AddMoveConflict)
            {
                AddMoveConflict conflictTyped = conflict as AddMoveConflict;

                if (conflictTyped.IsAddMove)
                {
                    conflictUserInfo = DirectoryConflictMessages.GetAddMoveConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetAddMoveConflictActions(conflictTyped);
                }
                else
                {
                    conflictUserInfo = DirectoryConflictMessages.GetMoveAddConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetMoveAddConflictActions(conflictTyped);
                }
            }

            // Change/delete and delete/change share a class. Only the change/delete action list
            // depends on whether this is a cherry-pick.
            if (conflict is ChangeDeleteConflict)
            {
                ChangeDeleteConflict conflictTyped = conflict as ChangeDeleteConflict;

                if (conflictTyped.IsChangeDelete)
                {
                    conflictUserInfo = DirectoryConflictMessages.GetChangeDeleteConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetChangeDeleteConflictActions(
                        conflictTyped, bIsCherrypickMerge);
                }
                else
                {
                    conflictUserInfo = DirectoryConflictMessages.GetDeleteChangeConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetDeleteChangeConflictActions(
                        conflictTyped);
                }
            }

            // Move/delete versus delete/move is decided by IsMoveDelete on the same class.
            if (conflict is MoveDeleteConflict)
            {
                MoveDeleteConflict conflictTyped = conflict as MoveDeleteConflict;

                if (conflictTyped.IsMoveDelete)
                {
                    conflictUserInfo = DirectoryConflictMessages.GetMoveDeleteConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetMoveDeleteConflictActions(
                        conflictTyped);
                }
                else
                {
                    conflictUserInfo = DirectoryConflictMessages.GetDeleteMoveConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetDeleteMoveConflictActions(
                        conflictTyped);
                }
            }

            // A moved evil twin gets its own texts and actions; otherwise the plain evil twin
            // builders are used.
            if (conflict is EvilTwinConflict)
            {
                EvilTwinConflict conflictTyped = conflict as EvilTwinConflict;

                if (conflictTyped.IsMovedEvilTwin)
                {
                    conflictUserInfo = DirectoryConflictMessages.GetMovedEvilTwinConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetMovedEvilTwinConflictActions(
                        conflictTyped);
                }
                else
                {
                    conflictUserInfo = DirectoryConflictMessages.GetEvilTwinConflictUserInfo(
                        conflictTyped, mount, bIsCherrypickMerge);
                    conflictActions = DirectoryConflictMessages.GetEvilTwinConflictActions(
                        conflictTyped);
                }
            }

            // Cycle move, divergent move and loaded-twice conflicts have a single variant each, so
            // no flag is tested.
            if (conflict is CycleMoveConflict)
            {
                CycleMoveConflict conflictTyped = conflict as CycleMoveConflict;
                conflictUserInfo = DirectoryConflictMessages.GetCycleMoveConflictUserInfo(
                    conflictTyped, mount, bIsCherrypickMerge);
                conflictActions = DirectoryConflictMessages.GetCycleMoveConflictActions(
                    conflictTyped);
            }

            if (conflict is DivergentMoveConflict)
            {
                DivergentMoveConflict conflictTyped = conflict as DivergentMoveConflict;
                conflictUserInfo = DirectoryConflictMessages.GetDivergentMoveConflictUserInfo(
                    conflictTyped, mount, bIsCherrypickMerge);
                conflictActions = DirectoryConflictMessages.GetDivergentMoveConflictActions(
                    conflictTyped);
            }

            if (conflict is LoadedTwiceConflict)
            {
                LoadedTwiceConflict conflictTyped = conflict as LoadedTwiceConflict;
                conflictUserInfo = DirectoryConflictMessages.GetLoadedTwiceConflictUserInfo(
                    conflictTyped, mount, bIsCherrypickMerge);
                conflictActions = DirectoryConflictMessages.GetLoadedTwiceConflictActions(
                    conflictTyped);
            }

            // Xlink conflicts build their description without the mount point, unlike every other
            // case above.
            if (conflict is ReadonlyXlinkConflict)
            {
                ReadonlyXlinkConflict conflictTyped = conflict as ReadonlyXlinkConflict;
                conflictUserInfo = DirectoryConflictMessages.GetReadonlyXlinkConflictUserInfo(
                    conflictTyped, bIsCherrypickMerge);
                conflictActions = DirectoryConflictMessages.GetReadonlyXlinkConflictActions(
                    conflictTyped);
            }

            // Writable xlink conflicts come from the client commands namespace, hence the fully
            // qualified type name.
            if (conflict is Codice.Client.Commands.Merge.ClientWritableXlinkConflict)
            {
                Codice.Client.Commands.Merge.ClientWritableXlinkConflict conflictTyped = conflict as Codice.Client.Commands.Merge.ClientWritableXlinkConflict;
                conflictUserInfo = DirectoryConflictMessages.GetWritableXlinkConflictUserInfo(
                    conflictTyped, bIsCherrypickMerge);
                conflictActions = DirectoryConflictMessages.GetWritableXlinkConflictActions(
                    conflictTyped);
            }
        }

        /// <summary>
        /// Linear scan that returns true at the first RenameOnDst action, and false for an empty
        /// array. A null array, which FromDirectoryConflict leaves for unrecognised conflicts,
        /// makes the foreach throw.
        /// </summary>
        public static bool HasRenameOption(DirectoryConflictAction[] conflictActions)
        {
            foreach (DirectoryConflictAction action in conflictActions)
            {
                if (action.ActionKind == DirectoryConflictResolveActions.RenameOnDst)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts "_" plus the suffix before the last extension. For example, "report.txt" with
        /// "dst" gives "report_dst.txt", "a.tar.gz" gives "a.tar_dst.gz", and "Makefile" gives
        /// "Makefile_dst".
        /// </summary>
        public static string GetProposeNewItemName(DirectoryConflict conflict, string suffix)
        {
            string oldName = GetOldItemName(conflict);
            string oldNameWithoutExtension = Path.GetFileNameWithoutExtension(oldName);
            string extension = Path.GetExtension(oldName);
            string result;

            // A name that is only an extension, such as ".gitignore", has an empty stem. The
            // suffix then goes after it: ".gitignore_dst".
            if (oldNameWithoutExtension == string.Empty)
            {
                result = string.Format(
                    "{0}_{1}", extension, suffix);

                return result;
            }

            result = string.Format(
            "{0}_{1}{2}", oldNameWithoutExtension, suffix, extension);

            return result;
        }

        /// <summary>
        /// The name comes from the destination side's path, not the source's.
        /// </summary>
        public static string GetOldItemName(DirectoryConflict conflict)
        {
            return MergePathOperations.GetName(conflict.DstDiff.Path);
        }
    }
}
