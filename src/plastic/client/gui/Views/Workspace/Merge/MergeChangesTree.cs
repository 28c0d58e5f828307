/*
 * Builds and holds the categorized list of changes a merge would apply, putting each entry of a
 * MergeTreeResult into one category per kind: directory conflicts, file conflicts, changed,
 * protection changes, moved, deleted, added and discarded warnings. BuildForMergeView and
 * BuildForIncomingChangesView both go through BuildTree. BuildTree has FillMergeChangeInfos fill
 * eight lists, recursing into resolved writable xlink conflicts, and then wraps each non-empty
 * list in a category. Filter then sets a filtered view that GetNodes, GetCategory and
 * GetCheckedPaths read. Sort, ResolveUserNames and ResolveComments work on the full category list
 * instead. ResolveComments first hands changeset ids to the resolver per repository, then reads
 * each changeset back to fill the comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands.Merge;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Merge
{
    /// <summary>
    /// Implements both the sorting and the tree interfaces over the same categories; the private
    /// constructor means instances come only from the static builders.
    /// </summary>
    public class MergeChangesTree : ITreeSortable, IPlasticTree
    {
        /// <summary>
        /// ResolveUserNames calls this once per change whose revision has an owner, passing the
        /// server of that change's own mount.
        /// </summary>
        public interface IResolveUserName
        {
            string GetUserNameFromSEID(string server, SEID seid);
        }

        /// <summary>
        /// Default resolver that delegates the lookup to the UserInfo singleton for the given
        /// server.
        /// </summary>
        public class ResolveUserName : IResolveUserName
        {
            string IResolveUserName.GetUserNameFromSEID(string server, SEID seid)
            {
                return UserInfo.Get().GetNameFromSeidOnServer(server, seid);
            }
        }

        /// <summary>
        /// Supplies the resolution text stored with each directory conflict; FillMergeChangeInfos
        /// calls it once per directory conflict, including conflicts inside xlinked repositories,
        /// so it must be non-null whenever any exist.
        /// </summary>
        public interface IGetConflictResolution
        {
            string GetConflictResolution(DirectoryConflict conflict);
        }

        /// <summary>
        /// Checks the unfiltered categories, so a tree whose filter hides everything still counts
        /// as non-empty; since BuildTree adds only non-empty lists, zero categories there means no
        /// changes at all.
        /// </summary>
        public bool IsEmpty()
        {
            return mCategories.Count == 0;
        }

        public bool IsCheckable()
        {
            return mIsCheckable;
        }

        public static MergeChangesTree BuildEmptyForTesting()
        {
            return new MergeChangesTree();
        }

        /// <summary>
        /// Categories are added exactly as given, including empty ones, unlike BuildTree which
        /// drops empty lists.
        /// </summary>
        public static MergeChangesTree BuildForTesting(
            params MergeChangesCategory[] categories)
        {
            MergeChangesTree result = new MergeChangesTree();

            result.mCategories.AddRange(categories);
            return result;
        }

        /// <summary>
        /// Marking the tree checkable makes the checked-state counting in MergeChangesTreeParser
        /// take effect.
        /// </summary>
        public static MergeChangesTree BuildCheckableTreeForTesting(
            params MergeChangesCategory[] categories)
        {
            MergeChangesTree result = BuildForTesting(categories);
            result.mIsCheckable = true;
            return result;
        }

        /// <summary>
        /// Walks the visible, possibly filtered, categories and keeps a path only when its checked
        /// value is exactly true; null and false are skipped. The HashSet keeps a path once even if
        /// it appears in several categories, and the returned order is not guaranteed to follow the
        /// tree order.
        /// </summary>
        public List<string> GetCheckedPaths()
        {
            HashSet<string> paths = new HashSet<string>();

            foreach (MergeChangesCategory category in GetNodes())
            {
                foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
                {
                    if (CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true)
                        continue;

                    string path = mergeChangeInfo.GetPath();

                    if (!paths.Contains(path))
                        paths.Add(path);
                }
            }

            return paths.ToList();
        }

        /// <summary>
        /// mFilteredCategories is null when no filter is active, so callers then see every
        /// category; otherwise only categories that kept children after filtering.
        /// </summary>
        public List<MergeChangesCategory> GetNodes()
        {
            return mFilteredCategories != null ? mFilteredCategories : mCategories;
        }

        /// <summary>
        /// Returns the first visible category of that type, or null when it is absent or hidden by
        /// the current filter; BuildTree creates at most one category per type.
        /// </summary>
        public MergeChangesCategory GetCategory(
            MergeChangesCategory.Type type)
        {
            foreach (MergeChangesCategory category in GetNodes())
            {
                if (category.CategoryType == type)
                    return category;
            }

            return null;
        }

        /// <summary>
        /// Sorts children inside each category in place, including categories hidden by a filter;
        /// the order of the categories themselves stays as BuildTree set it. A category with 10001
        /// children gets the fast comparer, one with exactly 10000 the standard one. Both comparers
        /// are cached and reconfigured with key and direction on every call, and the elapsed
        /// TickCount milliseconds are logged.
        /// </summary>
        public void Sort(string key, bool bAscending)
        {
            int tickCountBeforeSorting = Environment.TickCount;

            foreach (MergeChangesCategory category in mCategories)
            {
                IComparer<MergeChangeInfo> comparer =
                    category.GetChildrenCount() > 10000 ?
                    GetFastComparer(key, bAscending) :
                    GetStandardComparer(key, bAscending);

                category.SortChildren(comparer);
            }

            mLog.DebugFormat("Merge changes tree sorted ({0}) in {1} ms.",
                key, Environment.TickCount - tickCountBeforeSorting);
        }

        /// <summary>
        /// An empty filter resets mFilteredCategories to null but still passes the filter to every
        /// category. A non-empty filter rebuilds the visible list from mCategories in original
        /// order, keeping only categories with children left; a filter matching nothing leaves an
        /// empty, non-null list, so GetNodes returns no categories.
        /// </summary>
        public void Filter(Filter filter, List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                mFilteredCategories = null;

                foreach (MergeChangesCategory category in mCategories)
                {
                    category.ApplyFilter(filter, columnNames);
                }
            }
            else
            {
                mFilteredCategories = new List<MergeChangesCategory>();

                foreach (MergeChangesCategory category in mCategories)
                {
                    category.ApplyFilter(filter, columnNames);

                    if (category.GetChildrenCount() > 0)
                        mFilteredCategories.Add(category);
                }
            }
        }

        /// <summary>
        /// Passing the checked-state manager makes the tree checkable only when it is non-null, and
        /// isIncomingMerge is false so discarded-change warnings are collected.
        /// </summary>
        public static MergeChangesTree BuildForMergeView(
            MergeViewCheckedStateManager checkedStateManager,
            RepId repId,
            MergeTreeResult resultConflicts,
            IGetConflictResolution getConflictResolution,
            MountPointWithPath mount,
            bool isCherrypickMerge)
        {
            return BuildTree(
                checkedStateManager,
                repId,
                resultConflicts,
                getConflictResolution,
                mount,
                false,
                isCherrypickMerge);
        }

        /// <summary>
        /// No checked-state manager is passed, so this tree is never checkable; isIncomingMerge is
        /// set, which skips discarded-change warnings, and cherry-pick is always false.
        /// </summary>
        public static MergeChangesTree BuildForIncomingChangesView(
            RepId repId,
            MergeTreeResult resultConflicts,
            IGetConflictResolution getConflictResolution,
            MountPointWithPath mount)
        {
            return BuildTree(
                null,
                repId,
                resultConflicts,
                getConflictResolution,
                mount,
                true,
                false);
        }

        /// <summary>
        /// Counts resolved directory conflicts in the given category regardless of checked state;
        /// entries without a DirectoryConflict are skipped, so any category can be passed.
        /// </summary>
        public static int GetSolvedDirectoryConflictsCount(MergeChangesCategory category)
        {
            int result = 0;

            foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
            {
                if (mergeChangeInfo.DirectoryConflict == null)
                    continue;

                if (mergeChangeInfo.DirectoryConflict.IsResolved())
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Counts visible categories, not individual changes.
        /// </summary>
        int IPlasticTree.GetNodesCount()
        {
            return GetNodes().Count;
        }

        /// <summary>
        /// Each visible category is cast to IPlasticTreeNode lazily as the sequence is enumerated.
        /// </summary>
        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return GetNodes().Cast<IPlasticTreeNode>();
        }

        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
            Filter(filter, columnNames);
        }

        /// <summary>
        /// mIsCheckable is set only after the null check, so a null result yields an empty tree
        /// that is not checkable even when a checked-state manager was given.
        /// </summary>
        static MergeChangesTree BuildTree(
            MergeViewCheckedStateManager checkedStateManager,
            RepId repId,
            MergeTreeResult resultConflicts,
            IGetConflictResolution getConflictResolution,
            MountPointWithPath mount,
            bool isIncomingMerge,
            bool isCherrypickMerge)
        {
            MergeChangesTree result = new MergeChangesTree();

            if (resultConflicts == null)
                return result;

            // One list per category; FillMergeChangeInfos appends to them, also for nested xlink
            // results, so changes from all repositories share the same categories.
            List<MergeChangeInfo> directoryConflicts = new List<MergeChangeInfo>();
            List<MergeChangeInfo> fileConflicts = new List<MergeChangeInfo>();
            List<MergeChangeInfo> filesModifiedOnSource = new List<MergeChangeInfo>();
            List<MergeChangeInfo> fsProtectionsModifiedOnSource = new List<MergeChangeInfo>();
            List<MergeChangeInfo> moved = new List<MergeChangeInfo>();
            List<MergeChangeInfo> deleted = new List<MergeChangeInfo>();
            List<MergeChangeInfo> added = new List<MergeChangeInfo>();
            List<MergeChangeInfo> discardedConflicts = new List<MergeChangeInfo>();

            FillMergeChangeInfos(checkedStateManager, repId, resultConflicts, getConflictResolution, mount,
                null, isIncomingMerge, isCherrypickMerge,
                ref directoryConflicts, ref fileConflicts, ref filesModifiedOnSource,
                ref fsProtectionsModifiedOnSource, ref moved, ref deleted, ref added,
                ref discardedConflicts);

            // Must be set before the categories are built because each category receives this
            // flag.
            result.mIsCheckable = checkedStateManager != null;

            // Categories are added in this fixed order and only when non-empty; a merge with two
            // added files and nothing else yields a single Added category.
            if (directoryConflicts.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.DirectoryConflicts,
                    isIncomingMerge,
                    directoryConflicts,
                    result.mIsCheckable));
            }
            if (fileConflicts.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.FileConflicts,
                    isIncomingMerge,
                    fileConflicts,
                    result.mIsCheckable));
            }
            if (filesModifiedOnSource.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.Changed,
                    isIncomingMerge,
                    filesModifiedOnSource,
                    result.mIsCheckable));
            }
            if (fsProtectionsModifiedOnSource.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.FsProtectionChanged,
                    isIncomingMerge,
                    fsProtectionsModifiedOnSource,
                    result.mIsCheckable));
            }
            if (moved.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.Moved,
                    isIncomingMerge,
                    moved,
                    result.mIsCheckable));
            }
            if (deleted.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.Deleted,
                    isIncomingMerge,
                    deleted,
                    result.mIsCheckable));
            }
            if (added.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.Added,
                    isIncomingMerge,
                    added,
                    result.mIsCheckable));
            }
            if (discardedConflicts.Count > 0)
            {
                result.mCategories.Add(new MergeChangesCategory(
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge,
                    discardedConflicts,
                    result.mIsCheckable));
            }

            return result;
        }

        /// <summary>
        /// Overwrites the author of each change whose revision has an owner, asking the server of
        /// that change's own mount so xlinked changes resolve against their own server; this also
        /// covers categories hidden by a filter.
        /// </summary>
        public void ResolveUserNames(IResolveUserName resolveUserName)
        {
            foreach (MergeChangesCategory category in mCategories)
            {
                foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
                {
                    RevisionInfo revInfo = mergeChangeInfo.GetRevision();

                    if (revInfo == null || revInfo.Owner == null)
                        continue;

                    mergeChangeInfo.SetAuthor(
                        resolveUserName.GetUserNameFromSEID(
                            mergeChangeInfo.GetMount().RepSpec.Server,
                            revInfo.Owner));
                }
            }
        }

        /// <summary>
        /// Works in two passes: each repository's changeset ids are first handed to
        /// ResolveChangesetsIfNeeded in one call per repository, then FillComments reads each
        /// changeset back by id.
        /// </summary>
        public void ResolveComments(IResolveChangeset resolveChangeset)
        {
            Dictionary<RepositorySpec, List<long>> changesetIdsByMount =
                GetChangesetIdsByRepository(mCategories);

            foreach (KeyValuePair<RepositorySpec, List<long>> item in changesetIdsByMount)
                resolveChangeset.ResolveChangesetsIfNeeded(item.Key, item.Value);

            FillComments(mCategories, resolveChangeset);
        }

        /// <summary>
        /// Appends one MergeChangeInfo per entry of the merge result to the matching ref list,
        /// tagging each with the current mount and, in nested calls, the xlink conflict it came
        /// from. Directory conflicts are limited to repId by GetDirectoryConflicts, while the other
        /// groups are taken whole.
        /// </summary>
        static void FillMergeChangeInfos(
            MergeViewCheckedStateManager checkedStateManager,
            RepId repId,
            MergeTreeResult conflicts,
            IGetConflictResolution getConflictResolution,
            MountPointWithPath mount,
            ClientWritableXlinkConflict xlink,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            ref List<MergeChangeInfo> directoryConflicts,
            ref List<MergeChangeInfo> fileConflicts,
            ref List<MergeChangeInfo> filesModifiedOnSource,
            ref List<MergeChangeInfo> fsProtectionsModifiedOnSource,
            ref List<MergeChangeInfo> moved,
            ref List<MergeChangeInfo> deleted,
            ref List<MergeChangeInfo> added,
            ref List<MergeChangeInfo> discardedConflicts)
        {
            foreach (DirectoryConflict directoryConflict in GetDirectoryConflicts(repId, conflicts))
            {
                directoryConflicts.Add(new MergeChangeInfo(mount, directoryConflict,
                    xlink, getConflictResolution.GetConflictResolution(directoryConflict),
                    MergeChangesCategory.Type.DirectoryConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (FileConflict fileConflict in conflicts.FileConflicts)
            {
                fileConflicts.Add(new MergeChangeInfo(mount, fileConflict,
                    MergeChangesCategory.Type.FileConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (FileConflict fileConflict in conflicts.FilesModifiedOnSource)
            {
                filesModifiedOnSource.Add(new MergeChangeInfo(mount, fileConflict,
                    MergeChangesCategory.Type.Changed,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (Difference difference in conflicts.FSProtectionsToApply)
            {
                fsProtectionsModifiedOnSource.Add(new MergeChangeInfo(mount, difference,
                    MergeChangesCategory.Type.FsProtectionChanged,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (Difference difference in conflicts.MovesToApply)
            {
                moved.Add(new MergeChangeInfo(mount, difference,
                    MergeChangesCategory.Type.Moved,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (Difference difference in conflicts.DeletesToApply)
            {
                deleted.Add(new MergeChangeInfo(mount, difference,
                    MergeChangesCategory.Type.Deleted,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (Difference difference in conflicts.AddsToApply)
            {
                added.Add(new MergeChangeInfo(mount, difference,
                    MergeChangesCategory.Type.Added,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            // Discarded-change warnings are collected only when the merge is not incoming.
            if (!isIncomingMerge)
            {
                FillMergeChangeInfosForDiscardedConflicts(checkedStateManager, conflicts,
                    mount, discardedConflicts, isIncomingMerge, isCherrypickMerge);
            }
            // Recurses into each xlink conflict's own merge result with a mount built for the
            // xlinked repository, so nested changes land in the same lists as the outer ones.
            foreach (ClientWritableXlinkConflict writableXlinkConflict in conflicts.WritableXlinkConflicts)
            {
                Codice.CM.Common.Mount.MountPointWithPath newMountPoint =
                    XlinkMountPointBuilder.BuildXlinkMountPointWithServerPath(
                        writableXlinkConflict,
                        mount);

                // Only resolved xlinks that carry a merge result with result conflicts are
                // expanded; those resolved xlinks are also hidden from the directory conflicts by
                // IsHidden, so their nested changes take their place.
                if (!writableXlinkConflict.IsResolved() ||
                    writableXlinkConflict.XlinkMergeResult == null ||
                    writableXlinkConflict.XlinkMergeResult.ResultConflicts == null)
                    continue;

                // Passing the xlink source repository id makes the nested GetDirectoryConflicts
                // keep only conflicts from that repository.
                FillMergeChangeInfos(
                    checkedStateManager,
                    writableXlinkConflict.XlinkMergeSource.repInfo.Id,
                    writableXlinkConflict.XlinkMergeResult.ResultConflicts,
                    getConflictResolution,
                    newMountPoint,
                    writableXlinkConflict,
                    isIncomingMerge,
                    isCherrypickMerge,
                    ref directoryConflicts,
                    ref fileConflicts,
                    ref filesModifiedOnSource,
                    ref fsProtectionsModifiedOnSource,
                    ref moved,
                    ref deleted,
                    ref added,
                    ref discardedConflicts);
            }
        }

        /// <summary>
        /// Copies the unsolved and solved sets into lists because GetSortedDirectoryConflicts
        /// removes matched entries from them.
        /// </summary>
        static List<DirectoryConflict> GetDirectoryConflicts(
            RepId repId,
            MergeTreeResult conflicts)
        {
            List<DirectoryConflict> result = new List<DirectoryConflict>();

            List<MergeConflict> unsolved = new List<MergeConflict>(
                conflicts.GetUnsolvedDirectoryConflicts());

            List<MergeConflict> solved = new List<MergeConflict>(
                conflicts.GetSolvedDirectoryConflicts());

            result.AddRange(GetSortedDirectoryConflicts(repId, conflicts, unsolved, solved));
            return result;
        }

        // Solved XlinkConflicts that result in directory conflicts must be hidden
        static List<DirectoryConflict> GetSortedDirectoryConflicts(
            RepId repId,
            MergeTreeResult conflicts,
            List<MergeConflict> unsolved,
            List<MergeConflict> solved)
        {
            // Orders conflicts as GetAllDirectoryConflicts lists them, keeping those found in the
            // unsolved or solved list that are not hidden and match repId; each match is removed
            // from its list. With all = [A, B], unsolved = [B, C] and solved = [A], this loop
            // yields A then B and the leftover loops add C. A conflict listed in all but in
            // neither list is dropped.
            List<DirectoryConflict> results = new List<DirectoryConflict>();

            foreach (DirectoryConflict c in conflicts.GetAllDirectoryConflicts())
            {
                if (IsHidden(c))
                    continue;

                if (!c.GetRepId().Equals(repId))
                    continue;

                int index = unsolved.IndexOf(c);

                if (index > -1)
                {
                    results.Add(c);
                    unsolved.RemoveAt(index);
                }

                int indexSolved = solved.IndexOf(c);

                if (indexSolved > -1)
                {
                    results.Add(c);
                    solved.RemoveAt(indexSolved);
                }
            }

            // Conflicts found only in the unsolved list come after the ordered ones, then those
            // found only in the solved list, with the same hidden and repository checks.
            foreach (DirectoryConflict c in unsolved)
            {
                if (IsHidden(c))
                    continue;

                if (!c.GetRepId().Equals(repId))
                    continue;

                results.Add(c);
            }

            foreach (DirectoryConflict c in solved)
            {
                if (IsHidden(c))
                    continue;

                if (!c.GetRepId().Equals(repId))
                    continue;

                results.Add(c);
            }

            return results;
        }

        /// <summary>
        /// Only resolved writable xlink conflicts are hidden; FillMergeChangeInfos lists their
        /// nested merge results instead.
        /// </summary>
        static bool IsHidden(DirectoryConflict conflict)
        {
            if (conflict is ClientWritableXlinkConflict xlink)
                return xlink.IsResolved();

            return false;
        }

        /// <summary>
        /// Turns every kind of discarded or warned change into a DiscardedConflicts entry carrying
        /// its warning message; for delete-delete warnings the source delete is the listed diff,
        /// and for path conflicts the warning's own Diff.
        /// </summary>
        static void FillMergeChangeInfosForDiscardedConflicts(
            MergeViewCheckedStateManager checkedStateManager,
            MergeTreeResult conflicts,
            MountPointWithPath mount,
            List<MergeChangeInfo> discardedConflicts,
            bool isIncomingMerge,
            bool isCherrypickMerge)
        {
            foreach (DiffChanged diffChanged in conflicts.DiscardedChangedsWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, diffChanged,
                    MergeWarningMessages.GetDiscardedChangedWarningMessage(diffChanged),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (DiffMoved diffMoved in conflicts.DiscardedMovesWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, diffMoved,
                    MergeWarningMessages.GetDiscardedMovedWarningMessage(diffMoved),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (DiffChanged diffChanged in conflicts.DiscardedDeletesWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, diffChanged,
                    MergeWarningMessages.GetDiscardedDeleteWarningMessage(diffChanged),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (DiffChanged diffChanged in conflicts.DiscardedAddsWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, diffChanged,
                    MergeWarningMessages.GetDiscardedAddWarningMessage(diffChanged),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (DeleteDeleteWarning deleteDeleteWarning in conflicts.DeleteDeleteWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, deleteDeleteWarning.SrcDelete,
                    MergeWarningMessages.GetDeleteDeleteWarningMessage(deleteDeleteWarning),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (DiffChanged diffChanged in conflicts.DiscardedFSProtectionsWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, diffChanged,
                    MergeWarningMessages.GetDiscardedFSProtectionWarningMessage(diffChanged),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
            foreach (PathInConflictWarning pathInConflictWarning in conflicts.PathInConflicWarnings)
            {
                discardedConflicts.Add(new MergeChangeInfo(mount, pathInConflictWarning.Diff,
                    MergeWarningMessages.GetPathInConflictWarningMessage(pathInConflictWarning),
                    MergeChangesCategory.Type.DiscardedConflicts,
                    isIncomingMerge, isCherrypickMerge, checkedStateManager));
            }
        }

        /// <summary>
        /// Looks up each change's changeset in the repository of that change's mount and copies its
        /// comment; changes without a revision, or whose changeset the resolver returns null for,
        /// keep their current comment.
        /// </summary>
        static void FillComments(
            List<MergeChangesCategory> categories,
            IResolveChangeset resolveChangeset)
        {
            foreach (MergeChangesCategory category in categories)
            {
                foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
                {
                    RepositorySpec repSpec = mergeChangeInfo.GetMount().RepSpec;
                    RevisionInfo revInfo = mergeChangeInfo.GetRevision();

                    if (revInfo == null)
                        continue;

                    ChangesetInfo changesetInfo =
                        resolveChangeset.GetChangesetInfo(repSpec, revInfo.Changeset);

                    if (changesetInfo == null)
                        continue;

                    mergeChangeInfo.SetComment(
                        changesetInfo.Comment);
                }
            }
        }

        /// <summary>
        /// Groups the changeset ids of all changes by the repository spec of their mount, relying
        /// on RepositorySpec equality as the dictionary key. Ids are not deduplicated: three
        /// changes from changeset 5 in one repository give [5, 5, 5].
        /// </summary>
        static Dictionary<RepositorySpec, List<long>> GetChangesetIdsByRepository(
            List<MergeChangesCategory> categories)
        {
            Dictionary<RepositorySpec, List<long>> result =
                new Dictionary<RepositorySpec, List<long>>();

            foreach (MergeChangesCategory category in categories)
            {
                foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
                {
                    RepositorySpec repSpec = mergeChangeInfo.GetMount().RepSpec;
                    RevisionInfo revInfo = mergeChangeInfo.GetRevision();

                    if (revInfo == null)
                        continue;

                    List<long> changesetIds;

                    if (!result.TryGetValue(repSpec, out changesetIds))
                    {
                        changesetIds = new List<long>();
                        result[repSpec] = changesetIds;
                    }

                    changesetIds.Add(revInfo.Changeset);
                }
            }

            return result;
        }

        /// <summary>
        /// Created on first use and reused afterwards; SetupSorting reconfigures the same instance
        /// for each Sort call.
        /// </summary>
        MergeChangeInfoComparer GetStandardComparer(string key, bool bAscending)
        {
            if (mStandardComparer == null)
                mStandardComparer = MergeChangeInfoComparer.Build();

            mStandardComparer.SetupSorting(key, bAscending);
            return mStandardComparer;
        }

        MergeChangeInfoComparer GetFastComparer(string key, bool bAscending)
        {
            if (mFastComparer == null)
                mFastComparer = MergeChangeInfoComparer.BuildWithFastTextComparer();

            mFastComparer.SetupSorting(key, bAscending);
            return mFastComparer;
        }

        /// <summary>
        /// Full unfiltered category list in BuildTree order; Filter never removes entries from it.
        /// </summary>
        readonly List<MergeChangesCategory> mCategories = new List<MergeChangesCategory>();
        bool mIsCheckable;
        /// <summary>
        /// Null means no filter is active; otherwise it holds the subset that GetNodes returns.
        /// </summary>
        List<MergeChangesCategory> mFilteredCategories;
        MergeChangeInfoComparer mStandardComparer;
        MergeChangeInfoComparer mFastComparer;
        static readonly ILog mLog = LogManager.GetLogger("MergeChangesTree");

        MergeChangesTree()
        {
        }
    }
}
