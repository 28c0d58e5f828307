/*
 * Orders search results for display: all branches come before changesets and labels. Among
 * branches the main branch comes first, then branches with fewer '/' separators in their caption,
 * then branches by horizontal position. Non-branch shapes are ordered by horizontal position
 * alone.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Search
{
    internal class VirtualShapeComparer : IComparer<IVirtualShape>
    {
        /// <summary>
        /// Two nulls compare equal; a single null on either side returns 1.
        /// </summary>
        public int Compare(IVirtualShape x, IVirtualShape y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null || y == null)
                return 1;

            if (x.ShapeType != y.ShapeType)
            {
                return CompareDifferentShapes(x, y);
            }

            if (x.ShapeType == ShapeType.Branch)
            {
                return CompareBranchShapes(x, y);
            }

            return GetUsableXPosition(x).CompareTo(GetUsableXPosition(y));
        }

        /// <summary>
        /// Reached only when the types differ, so at most one side is a branch and the branch sorts
        /// first. Between a changeset and a label the left edge of their bounds decides.
        /// </summary>
        static int CompareDifferentShapes(IVirtualShape shape1, IVirtualShape shape2)
        {
            if (shape1.ShapeType == ShapeType.Branch)
                return -1;

            if (shape2.ShapeType == ShapeType.Branch)
                return 1;

            return GetUsableXPosition(shape1).CompareTo(GetUsableXPosition(shape2));
        }

        /// <summary>
        /// Nesting depth comes from counting separators. For example, "/main/task1" has 2 and sorts
        /// before "/main/feature/x", which has 3. Branches of equal depth are then ordered left to
        /// right by position.
        /// </summary>
        static int CompareBranchShapes(IVirtualShape shape1, IVirtualShape shape2)
        {
            BranchDrawInfo branchDrawInfo1 = (BranchDrawInfo)shape1.DrawInfo;
            BranchDrawInfo branchDrawInfo2 = (BranchDrawInfo)shape2.DrawInfo;

            if (IsMainBranch(branchDrawInfo1))
                return IsMainBranch(branchDrawInfo2) ? 0 : -1;

            if (IsMainBranch(branchDrawInfo2))
                return 1;

            int hierarchyLevel1 = GetHierarchyLevelFromCaption(branchDrawInfo1);
            int hierarchyLevel2 = GetHierarchyLevelFromCaption(branchDrawInfo2);

            if (hierarchyLevel1 < hierarchyLevel2)
                return -1;

            if (hierarchyLevel1 > hierarchyLevel2)
                return 1;

            return GetUsableXPosition(shape1).CompareTo(GetUsableXPosition(shape2));
        }

        /// <summary>
        /// A branch is placed by the left edge of its end changeset, and by its own bounds when it
        /// has none. Other shapes use their own left edge.
        /// </summary>
        static double GetUsableXPosition(IVirtualShape shape)
        {
            if (shape.ShapeType != ShapeType.Branch)
                return shape.DrawInfo.Bounds.X;

            BranchDrawInfo branchDrawInfo = (BranchDrawInfo)shape.DrawInfo;

            if (branchDrawInfo.EndChangeset == null)
            {
                return shape.DrawInfo.Bounds.X;
            }

            return branchDrawInfo.EndChangeset.Bounds.X;
        }

        static int GetHierarchyLevelFromCaption(BranchDrawInfo branchDrawInfo)
        {
            string caption = branchDrawInfo.Caption;
            int hierarchyLevel = caption.Count(f => f == BRANCH_SEPARATOR);
            return hierarchyLevel;
        }

        static bool IsMainBranch(BranchDrawInfo branchDrawInfo)
        {
            // The comparison is ordinal and case-sensitive against "/main" exactly, so a different
            // caption for the same branch, such as a short name, is not treated as main.
            return branchDrawInfo.Caption.Equals(MAIN_BRANCH_CAPTION);
        }

        const char BRANCH_SEPARATOR = '/';
        const string MAIN_BRANCH_CAPTION = "/main";
    }
}
