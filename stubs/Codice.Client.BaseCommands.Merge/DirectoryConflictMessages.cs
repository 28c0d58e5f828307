// Stand-in for DirectoryConflictMessages of the client core (Codice.Client.BaseCommands.Merge): the texts of the
// directory conflicts of a merge and the ways to solve each kind: keep the source's change, keep the destination's,
// and for clashes of two items at one path, rename the source's item.
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public static class DirectoryConflictMessages
    {
        public static string GetConflictName(DirectoryConflict conflict, bool bIsCherrypickMerge)
        {
            if (conflict is EvilTwinConflict)
                return ((EvilTwinConflict)conflict).IsMovedEvilTwin ? "Moved evil twin" : "Evil twin";

            if (conflict is ChangeDeleteConflict)
                return ((ChangeDeleteConflict)conflict).IsChangeDelete ? "Changed/deleted" : "Deleted/changed";

            if (conflict is MoveDeleteConflict)
                return ((MoveDeleteConflict)conflict).IsMoveDelete ? "Moved/deleted" : "Deleted/moved";

            if (conflict is DivergentMoveConflict)
                return "Divergent move";

            return conflict.GetType().Name;
        }

        public static DirectoryConflictUserInfo GetAddMoveConflictUserInfo(
            AddMoveConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Add/move conflict",
                "{src} was added on the source and another item was moved to {dst} on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetAddMoveConflictActions(AddMoveConflict conflict)
        {
            return KeepOrRename();
        }

        public static DirectoryConflictUserInfo GetMoveAddConflictUserInfo(
            AddMoveConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Move/add conflict",
                "{src} was moved on the source and another item was added at {dst} on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetMoveAddConflictActions(AddMoveConflict conflict)
        {
            return KeepOrRename();
        }

        public static DirectoryConflictUserInfo GetChangeDeleteConflictUserInfo(
            ChangeDeleteConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Change/delete conflict",
                "{src} was changed on the source and deleted on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetChangeDeleteConflictActions(
            ChangeDeleteConflict conflict, bool bIsCherrypickMerge)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetDeleteChangeConflictUserInfo(
            ChangeDeleteConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Delete/change conflict",
                "{src} was deleted on the source and changed on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetDeleteChangeConflictActions(ChangeDeleteConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetMoveDeleteConflictUserInfo(
            MoveDeleteConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Move/delete conflict",
                "{src} was moved on the source and deleted on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetMoveDeleteConflictActions(MoveDeleteConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetDeleteMoveConflictUserInfo(
            MoveDeleteConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Delete/move conflict",
                "{src} was deleted on the source and moved to {dst} on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetDeleteMoveConflictActions(MoveDeleteConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetEvilTwinConflictUserInfo(
            EvilTwinConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Evil twin", "{src} was added on both contributors.", conflict);
        }

        public static DirectoryConflictAction[] GetEvilTwinConflictActions(EvilTwinConflict conflict)
        {
            return KeepOrRename();
        }

        public static DirectoryConflictUserInfo GetMovedEvilTwinConflictUserInfo(
            EvilTwinConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Moved evil twin",
                "{src} was moved on the source to a path where the destination has another item.",
                conflict);
        }

        public static DirectoryConflictAction[] GetMovedEvilTwinConflictActions(EvilTwinConflict conflict)
        {
            return KeepOrRename();
        }

        public static DirectoryConflictUserInfo GetCycleMoveConflictUserInfo(
            CycleMoveConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Cycle move conflict",
                "The moves of {src} and {dst} put the directories inside each other.",
                conflict);
        }

        public static DirectoryConflictAction[] GetCycleMoveConflictActions(CycleMoveConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetDivergentMoveConflictUserInfo(
            DivergentMoveConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Divergent move conflict",
                "{src} was moved on the source and moved to {dst} on the destination.",
                conflict);
        }

        public static DirectoryConflictAction[] GetDivergentMoveConflictActions(DivergentMoveConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetLoadedTwiceConflictUserInfo(
            LoadedTwiceConflict conflict, MountPointWithPath mount, bool bIsCherrypickMerge)
        {
            return UserInfo("Item loaded twice", "{src} would be loaded at two paths.", conflict);
        }

        public static DirectoryConflictAction[] GetLoadedTwiceConflictActions(LoadedTwiceConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetReadonlyXlinkConflictUserInfo(
            ReadonlyXlinkConflict conflict, bool bIsCherrypickMerge)
        {
            return UserInfo("Read-only Xlink conflict",
                "The read-only Xlink {src} was changed on both contributors.",
                conflict);
        }

        public static DirectoryConflictAction[] GetReadonlyXlinkConflictActions(ReadonlyXlinkConflict conflict)
        {
            return Keep();
        }

        public static DirectoryConflictUserInfo GetWritableXlinkConflictUserInfo(
            Codice.Client.Commands.Merge.ClientWritableXlinkConflict conflict, bool bIsCherrypickMerge)
        {
            return UserInfo("Writable Xlink conflict",
                "The writable Xlink {src} was changed on both contributors.",
                conflict);
        }

        public static DirectoryConflictAction[] GetWritableXlinkConflictActions(
            Codice.Client.Commands.Merge.ClientWritableXlinkConflict conflict)
        {
            return Keep();
        }

        static DirectoryConflictUserInfo UserInfo(string title, string description, DirectoryConflict conflict)
        {
            DirectoryConflictUserInfo result = new DirectoryConflictUserInfo();
            result.Title = title;
            result.Description = description
                .Replace("{src}", GetPath(conflict.SrcDiff, conflict.DstDiff))
                .Replace("{dst}", GetPath(conflict.DstDiff, conflict.SrcDiff));
            return result;
        }

        static string GetPath(Difference diff, Difference other)
        {
            return (diff ?? other).Path;
        }

        static DirectoryConflictAction[] Keep()
        {
            return new DirectoryConflictAction[] {
                new DirectoryConflictAction(DirectoryConflictResolveActions.KeepSrcChanges, "Keep the source's change"),
                new DirectoryConflictAction(DirectoryConflictResolveActions.KeepDstChanges,
                    "Keep the destination's change") };
        }

        static DirectoryConflictAction[] KeepOrRename()
        {
            return new DirectoryConflictAction[] {
                new DirectoryConflictAction(DirectoryConflictResolveActions.KeepSrcChanges, "Keep the source's item"),
                new DirectoryConflictAction(DirectoryConflictResolveActions.KeepDstChanges,
                    "Keep the destination's item"),
                new DirectoryConflictAction(DirectoryConflictResolveActions.RenameOnDst,
                    "Keep both, renaming the source's item") };
        }
    }
}
