/*
 * Splits the items touched by cross-file moves into groups, working like a union-find. Each
 * multi-file move links the item of its base declaration with the item of its new declaration, so
 * items connected directly or through a chain of moves end up in one RefactorGroup. A dictionary
 * from item id to current group finds either end's group in a single lookup. Moves that are not
 * multi-file are skipped.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public class RefactorGroupsCalculator
    {
        public static List<RefactorGroup> GenerateRefactorGroups(
            List<DiffMoved> moves,
            Language language,
            IDeclarationItemDescriptor declarationItemDescriptor)
        {
            List<RefactorGroup> refactorGroup = new List<RefactorGroup>();
            // No moves gives an empty list.
            if (moves.Count == 0)
                return refactorGroup;

            Dictionary<long, RefactorGroup> itemIdRefactorGroupCache = new Dictionary<long, RefactorGroup>();
            foreach (DiffMoved diff in moves)
            {
                if (!diff.IsMultiFile())
                    continue;

                // Item ids come from the caller's descriptor, mapping each end of the move to the
                // item it lives in.
                long srcDiffDeclarationId = 
                    declarationItemDescriptor.GetItemId(diff.BaseDeclaration);

                long dstDiffDeclarationId = 
                    declarationItemDescriptor.GetItemId(diff.Declaration);

                RefactorGroup srcIdRefactorGroup;
                if (itemIdRefactorGroupCache.TryGetValue(
                    srcDiffDeclarationId, out srcIdRefactorGroup))
                {
                    RefactorGroup diffIdRefactorGroup;
                    if (itemIdRefactorGroupCache.TryGetValue(
                        dstDiffDeclarationId, out diffIdRefactorGroup))
                    {
                        // Both ends are already in the same group, so there is nothing to link.
                        if (srcIdRefactorGroup == diffIdRefactorGroup)
                            continue;

                        // The ends are in two different groups, so they are merged. For example,
                        // moves A→B, C→D and then B→C produce {A,B} and {C,D}; the third move
                        // joins them into {A,B,C,D}, and the emptied group is removed from the
                        // result.
                        UnifyRefactorGroups(srcIdRefactorGroup, 
                            diffIdRefactorGroup, itemIdRefactorGroupCache);

                        refactorGroup.Remove(diffIdRefactorGroup);
                        continue;
                    }

                    // Only the source end is known, so the destination item joins the source's
                    // group.
                    srcIdRefactorGroup.ItemIds.Add(dstDiffDeclarationId);
                    itemIdRefactorGroupCache.Add(dstDiffDeclarationId, srcIdRefactorGroup);
                    continue;
                }

                RefactorGroup diffIdRefactorGroup2;
                if (itemIdRefactorGroupCache.TryGetValue(
                    dstDiffDeclarationId, out diffIdRefactorGroup2))
                {
                    // Only the destination end is known, so the source item joins the
                    // destination's group.
                    diffIdRefactorGroup2.ItemIds.Add(srcDiffDeclarationId);
                    itemIdRefactorGroupCache.Add(srcDiffDeclarationId, diffIdRefactorGroup2);
                    continue;
                }

                // Neither end has been seen yet, so a new group is started. Groups take their
                // language only here, and merged groups keep the language of the group that
                // survives.
                RefactorGroup newRefactorGroup = CreateRefactorGroup(
                    srcDiffDeclarationId, dstDiffDeclarationId);
                newRefactorGroup.Language = language;

                itemIdRefactorGroupCache.Add(srcDiffDeclarationId, newRefactorGroup);
                itemIdRefactorGroupCache.Add(dstDiffDeclarationId, newRefactorGroup);
                refactorGroup.Add(newRefactorGroup);
            }

            return refactorGroup;
        }

        static RefactorGroup CreateRefactorGroup(long srcId, long dstId)
        {
            RefactorGroup refactorGroup = new RefactorGroup();

            refactorGroup.ItemIds.Add(srcId);
            refactorGroup.ItemIds.Add(dstId);
            return refactorGroup;
        }

        static void UnifyRefactorGroups(
            RefactorGroup srcRefactorGroup,
            RefactorGroup dstRefactorGroup,
            Dictionary<long, RefactorGroup> itemIdRefactorGroupCache)
        {
            // Ids are copied into the surviving group, and every cache entry is redirected to it,
            // so later lookups never return the discarded group.
            srcRefactorGroup.ItemIds.AddRange(dstRefactorGroup.ItemIds);
            foreach (long diffDeclarationId in dstRefactorGroup.ItemIds)
                itemIdRefactorGroupCache[diffDeclarationId] = srcRefactorGroup;
        }
    }
}
