/*
 * Finds branch-explorer draw objects for selection and directional navigation. It looks them up by
 * changeset id, branch guid or labeled changeset, finds the workspace's home object, and finds the
 * nearest changeset, branch or label in a direction from a current one. The public GetObjectOn*
 * methods branch on the runtime type of the current object (changeset, branch or label) and on the
 * modifier flags. They then pass the matching lists from the BrExLayout to shared scans. Vertical
 * scans pick the Euclidean-nearest candidate strictly above or below by Y, while horizontal scans
 * keep only candidates on the same row and measure the horizontal gap. The class holds no state,
 * and each scan is one pass over its list that returns null when no candidate qualifies.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class FindDrawInfo
    {
        /// <summary>
        /// Compares the top-left corners (Bounds.X, Bounds.Y) of each candidate with the target's
        /// corner by squared distance. The target itself is not skipped, so if it is in the list it
        /// wins at distance 0. On ties the earliest candidate in the list is kept because the
        /// comparison is strict.
        /// </summary>
        public static ChangesetDrawInfo GetNearestChangeset(
            ChangesetDrawInfo targetChangesetDraw,
            List<ChangesetDrawInfo> changesetDraws)
        {
            if (changesetDraws.Count == 0)
                return null;

            ChangesetDrawInfo nearestChangeset = null;
            double minDistance = Double.MaxValue;

            foreach (ChangesetDrawInfo changesetDraw in changesetDraws)
            {
                double distance = DistanceSquared(
                    changesetDraw.Bounds.X,
                    changesetDraw.Bounds.Y,
                    targetChangesetDraw.Bounds.X,
                    targetChangesetDraw.Bounds.Y);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestChangeset = changesetDraw;
                }
            }

            return nearestChangeset;
        }

        /// <summary>
        /// Newest means the largest Column. Seeding with the first element and using a strict
        /// comparison means equal columns keep the earliest one. For example, columns 3, 7, 7
        /// return the first changeset with column 7.
        /// </summary>
        public static ChangesetDrawInfo GetNewestChangeset(List<ChangesetDrawInfo> changesetDraws)
        {
            if (changesetDraws.Count == 0)
                return null;

            ChangesetDrawInfo newestChangeset = changesetDraws[0];

            foreach (ChangesetDrawInfo changesetDraw in changesetDraws)
            {
                if (IsNewest(changesetDraw, newestChangeset))
                    newestChangeset = changesetDraw;
            }

            return newestChangeset;
        }

        /// <summary>
        /// If the workspace branch exists and reports IsEmpty, that branch is the home object.
        /// Otherwise, including when the workspace branch has content, the home is the changeset
        /// flagged IsWorkspaceChangeset, or null if none is flagged.
        /// </summary>
        public static ObjectDrawInfo GetHomeDrawInfo(
            List<ChangesetDrawInfo> changesetDraws,
            List<BranchDrawInfo> branchDraws)
        {
            BranchDrawInfo branchDrawInfo = GetHomeBranch(branchDraws);

            if (branchDrawInfo != null && branchDrawInfo.IsEmpty())
                return branchDrawInfo;

            return GetHomeChangeset(changesetDraws);
        }

        /// <summary>
        /// A null list yields null rather than an exception. The match is on the Id of the
        /// BrExChangeset stored in Tag, so every Tag in the list must be a BrExChangeset or the
        /// cast throws.
        /// </summary>
        public static ChangesetDrawInfo GetChangeset(List<ChangesetDrawInfo> changesets, long changesetId)
        {
            if (changesets == null)
                return null;

            foreach (ChangesetDrawInfo changeset in changesets)
            {
                if (((BrExChangeset)changeset.Tag).Id == changesetId)
                    return changeset;
            }

            return null;
        }

        public static BranchDrawInfo GetBranch(List<BranchDrawInfo> branches, Guid branchGuid)
        {
            if (branches == null)
                return null;

            foreach (BranchDrawInfo branch in branches)
            {
                if (branch.BranchId == branchGuid)
                    return branch;
            }

            return null;
        }

        public static LabelDrawInfo GetLabel(List<LabelDrawInfo> labels, long labeledChangesetId)
        {
            if (labels == null)
                return null;

            // Labels with no changeset are skipped before the Tag cast so that they neither throw
            // nor match. The first label on the given changeset id is returned.
            foreach (LabelDrawInfo label in labels)
            {
                if (label.Changeset == null)
                    continue;

                if (((BrExChangeset)label.Changeset.Tag).Id == labeledChangesetId)
                    return label;
            }

            return null;
        }

        public static ObjectDrawInfo GetObjectOnTop(ObjectDrawInfo drawInfo, BrExLayout layout)
        {
            if (drawInfo is ChangesetDrawInfo)
                return GetClosestChangesetOnTop(drawInfo, layout);

            if (drawInfo is BranchDrawInfo)
                return GetClosestBranchOnTop((BranchDrawInfo)drawInfo, layout);

            if (drawInfo is LabelDrawInfo)
                return GetClosestLabelOnTop(drawInfo, layout);

            return null;
        }

        public static ObjectDrawInfo GetObjectOnBottom(ObjectDrawInfo drawInfo, BrExLayout layout)
        {
            if (drawInfo is ChangesetDrawInfo)
                return GetClosestChangesetOnBottom(drawInfo, layout);

            if (drawInfo is BranchDrawInfo)
                return GetClosestBranchOnBottom((BranchDrawInfo)drawInfo, layout);

            if (drawInfo is LabelDrawInfo)
                return GetClosestLabelOnBottom(drawInfo, layout);

            return null;
        }

        /// <summary>
        /// Shift widens the search to changesets and labels together, so a changeset can jump to a
        /// label on its row and the reverse. Branches always search only among branches.
        /// </summary>
        public static ObjectDrawInfo GetObjectOnRight(ObjectDrawInfo drawInfo, BrExLayout layout, bool isShiftPressed)
        {
            if (drawInfo is ChangesetDrawInfo)
            {
                if (isShiftPressed)
                {
                    return GetClosestChangesetOrLabelOnRight(drawInfo, layout);
                }

                return GetClosestChangesetOnRight(drawInfo, layout);
            }

            if (drawInfo is BranchDrawInfo)
            {
                return GetClosestBranchOnRight(drawInfo, layout);
            }

            if (drawInfo is LabelDrawInfo)
            {
                if (isShiftPressed)
                {
                    return GetClosestChangesetOrLabelOnRight(drawInfo, layout);
                }

                return GetClosestLabelOnRight(drawInfo, layout);
            }

            return null;
        }

        /// <summary>
        /// Without modifiers, moving left from a changeset follows its parent link rather than its
        /// screen position. Shift takes precedence over Alt. Alt gives the purely spatial nearest
        /// changeset on the same row.
        /// </summary>
        public static ObjectDrawInfo GetObjectOnLeft(
            ObjectDrawInfo drawInfo, BrExLayout layout,
            bool isShiftPressed, bool isAltPressed, bool displayOnlyRelevantParents)
        {
            if (drawInfo is ChangesetDrawInfo)
            {
                if (isShiftPressed)
                {
                    return GetClosestChangesetOrLabelOnLeft(drawInfo, layout);
                }
                if (isAltPressed)
                {
                    return GetClosestChangesetOnLeft(drawInfo, layout);
                }

                return GetParentChangeset((ChangesetDrawInfo)drawInfo, displayOnlyRelevantParents);
            }

            if (drawInfo is BranchDrawInfo)
            {
                return GetClosestBranchOnLeft(drawInfo, layout);
            }

            if (drawInfo is LabelDrawInfo)
            {
                if (isShiftPressed)
                {
                    return GetClosestChangesetOrLabelOnLeft(drawInfo, layout);
                }

                return GetClosestLabelOnLeft(drawInfo, layout);
            }

            return null;
        }

        /// <summary>
        /// Cycles between related objects. A changeset goes to its first label, found by guid, or
        /// to its own branch if it has no label. A branch goes to its end changeset, and a label
        /// goes to the branch of its labeled changeset.
        /// </summary>
        public static ObjectDrawInfo GetAlternativeObject(ObjectDrawInfo drawInfo, BrExLayout layout)
        {
            if (drawInfo is ChangesetDrawInfo)
            {
                LabelDrawInfo label = GetChangesetLabel((ChangesetDrawInfo)drawInfo, layout.LabelDraws);

                if (label != null)
                    return label;

                return ((ChangesetDrawInfo)drawInfo).Branch;
            }

            if (drawInfo is BranchDrawInfo)
                return ((BranchDrawInfo)drawInfo).EndChangeset;

            if (drawInfo is LabelDrawInfo)
                return ((LabelDrawInfo)drawInfo).Changeset.Branch;

            return null;
        }

        public static ChangesetDrawInfo GetInitialChangeset(ObjectDrawInfo drawInfo)
        {
            if (drawInfo is ChangesetDrawInfo)
                return ((ChangesetDrawInfo)drawInfo).Branch.InitChangeset;

            if (drawInfo is BranchDrawInfo)
                return ((BranchDrawInfo)drawInfo).InitChangeset;

            if (drawInfo is LabelDrawInfo)
                return ((LabelDrawInfo)drawInfo).Changeset.Branch.InitChangeset;

            return null;
        }

        public static ChangesetDrawInfo GetEndChangeset(ObjectDrawInfo drawInfo)
        {
            if (drawInfo is ChangesetDrawInfo)
                return ((ChangesetDrawInfo)drawInfo).Branch.EndChangeset;

            if (drawInfo is BranchDrawInfo)
                return ((BranchDrawInfo)drawInfo).EndChangeset;

            if (drawInfo is LabelDrawInfo)
                return ((LabelDrawInfo)drawInfo).Changeset.Branch.EndChangeset;

            return null;
        }

        /// <summary>
        /// Picks RelevantParent when the view shows only relevant parents, so navigation follows
        /// the same link the view draws. Otherwise it picks Parent.
        /// </summary>
        static ObjectDrawInfo GetParentChangeset(
            ChangesetDrawInfo changesetDraw, bool displayOnlyRelevantParents)
        {
            return displayOnlyRelevantParents ?
                changesetDraw.RelevantParent : changesetDraw.Parent;
        }

        static ObjectDrawInfo GetClosestChangesetOnTop(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnTop(current, layout.ChangesetDraws);
        }

        /// <summary>
        /// Row 0 has nothing above it, so it returns null at once. For lower rows the choice is the
        /// branch nearest in squared distance among those with a smaller Y, not one limited to the
        /// row above.
        /// </summary>
        static ObjectDrawInfo GetClosestBranchOnTop(BranchDrawInfo current, BrExLayout layout)
        {
            int targetRow = current.Row - 1;

            if (targetRow < 0)
                return null;

            return GetClosestObjectOnTop(current, layout.BranchDraws);
        }

        static ObjectDrawInfo GetClosestLabelOnTop(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnTop(current, layout.LabelDraws);
        }

        static ObjectDrawInfo GetClosestChangesetOnBottom(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnBottom(current, layout.ChangesetDraws);
        }

        /// <summary>
        /// Unlike the upward case, this only considers branches whose Row is exactly one more than
        /// the current row. It returns null when that row has no branch.
        /// </summary>
        static ObjectDrawInfo GetClosestBranchOnBottom(BranchDrawInfo current, BrExLayout layout)
        {
            int targetRow = current.Row + 1;

            return GetClosestBranchOnRow(current, layout.BranchDraws, targetRow);
        }

        static ObjectDrawInfo GetClosestLabelOnBottom(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnBottom(current, layout.LabelDraws);
        }

        /// <summary>
        /// Builds a new combined list so one scan can compare changesets and labels, and the
        /// layout's own lists are left unchanged. The same-row test for mixed types uses vertical
        /// containment.
        /// </summary>
        static ObjectDrawInfo GetClosestChangesetOrLabelOnRight(ObjectDrawInfo current, BrExLayout layout)
        {
            var drawInfos = new List<ObjectDrawInfo>();
            drawInfos.AddRange(layout.ChangesetDraws);
            drawInfos.AddRange(layout.LabelDraws);

            return GetClosestObjectOnRight(current, drawInfos);
        }

        static ObjectDrawInfo GetClosestBranchOnRight(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnRight(current, layout.BranchDraws);
        }

        static ObjectDrawInfo GetClosestChangesetOnRight(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnRight(current, layout.ChangesetDraws);
        }

        static ObjectDrawInfo GetClosestLabelOnRight(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnRight(current, layout.LabelDraws);
        }

        static ObjectDrawInfo GetClosestChangesetOrLabelOnLeft(ObjectDrawInfo drawInfo, BrExLayout layout)
        {
            var drawInfos = new List<ObjectDrawInfo>();
            drawInfos.AddRange(layout.ChangesetDraws);
            drawInfos.AddRange(layout.LabelDraws);

            return GetClosestObjectOnLeft(drawInfo, drawInfos);
        }

        static ObjectDrawInfo GetClosestChangesetOnLeft(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnLeft(current, layout.ChangesetDraws);
        }

        static ObjectDrawInfo GetClosestBranchOnLeft(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnLeft(current, layout.BranchDraws);
        }

        static ObjectDrawInfo GetClosestLabelOnLeft(ObjectDrawInfo current, BrExLayout layout)
        {
            return GetClosestObjectOnLeft(current, layout.LabelDraws);
        }

        /// <summary>
        /// Only candidates with a strictly smaller Y count, and the winner is the nearest by
        /// squared distance of the corners. It may therefore sit diagonally rather than straight
        /// above.
        /// </summary>
        static ObjectDrawInfo GetClosestObjectOnTop(ObjectDrawInfo current, IEnumerable<ObjectDrawInfo> drawInfos)
        {
            ObjectDrawInfo closestObject = null;
            double currentDistance = Double.MaxValue;

            foreach (ObjectDrawInfo drawInfo in drawInfos)
            {
                if (drawInfo == current)
                    continue;

                if (current.Bounds.Y <= drawInfo.Bounds.Y)
                    continue;

                double distance = DistanceSquared(
                    drawInfo.Bounds.X, drawInfo.Bounds.Y,
                    current.Bounds.X, current.Bounds.Y);

                if (distance < currentDistance)
                {
                    closestObject = drawInfo;
                    currentDistance = distance;
                }
            }

            return closestObject;
        }

        /// <summary>
        /// Mirror of the upward scan: candidates must have a strictly greater Y. Equal Y is
        /// excluded in both directions, so an object on the same line is never picked vertically.
        /// </summary>
        static ObjectDrawInfo GetClosestObjectOnBottom(ObjectDrawInfo current, IEnumerable<ObjectDrawInfo> drawInfos)
        {
            ObjectDrawInfo closestObject = null;
            double currentDistance = Double.MaxValue;

            foreach (ObjectDrawInfo drawInfo in drawInfos)
            {
                if (drawInfo == current)
                    continue;

                if (drawInfo.Bounds.Y <= current.Bounds.Y)
                    continue;

                double distance = DistanceSquared(
                    drawInfo.Bounds.X, drawInfo.Bounds.Y,
                    current.Bounds.X, current.Bounds.Y);

                if (distance < currentDistance)
                {
                    closestObject = drawInfo;
                    currentDistance = distance;
                }
            }

            return closestObject;
        }

        static BranchDrawInfo GetClosestBranchOnRow(
            BranchDrawInfo current, IEnumerable<BranchDrawInfo> drawBranchInfos, int targetRow)
        {
            BranchDrawInfo closestObject = null;
            double currentDistance = Double.MaxValue;

            foreach (BranchDrawInfo branchDrawInfo in drawBranchInfos)
            {
                if (branchDrawInfo.Row != targetRow)
                    continue;

                if (branchDrawInfo == current)
                    continue;

                double distance = DistanceSquared(
                    branchDrawInfo.Bounds.X, branchDrawInfo.Bounds.Y,
                    current.Bounds.X, current.Bounds.Y);

                if (distance < currentDistance)
                {
                    closestObject = branchDrawInfo;
                    currentDistance = distance;
                }
            }

            return closestObject;
        }

        /// <summary>
        /// Candidates must be on the same row and start at or after the current X. The distance is
        /// measured from the current object's right edge to the candidate's left edge. For example,
        /// with current X=100 and width 20 (Right=120), candidates at X=130 and X=150 give 10 and
        /// 30, so the one at X=130 wins.
        /// </summary>
        static ObjectDrawInfo GetClosestObjectOnRight(
            ObjectDrawInfo current, IEnumerable<ObjectDrawInfo> drawInfos)
        {
            ObjectDrawInfo closestObject = null;
            double currentDistance = Int32.MaxValue;

            foreach (ObjectDrawInfo drawInfo in drawInfos)
            {
                if (drawInfo == current)
                    continue;

                if (!AreOnSameRow(drawInfo, current))
                    continue;

                if (drawInfo.Bounds.X < current.Bounds.X)
                    continue;

                double distance = drawInfo.Bounds.X - current.Bounds.Right;

                if (distance < currentDistance)
                {
                    closestObject = drawInfo;
                    currentDistance = distance;
                }
            }

            return closestObject;
        }

        /// <summary>
        /// Candidates must be on the same row and start strictly left of the current X. The
        /// distance is the difference between the two left edges. For example, with current X=200,
        /// candidates at 50 and 180 give 150 and 20, so the one at 180 wins.
        /// </summary>
        static ObjectDrawInfo GetClosestObjectOnLeft(ObjectDrawInfo current, IEnumerable<ObjectDrawInfo> drawInfos)
        {
            ObjectDrawInfo closestObject = null;
            double currentDistance = Double.MaxValue;

            foreach (ObjectDrawInfo drawInfo in drawInfos)
            {
                if (drawInfo == current)
                    continue;

                if (!AreOnSameRow(drawInfo, current))
                    continue;

                if (drawInfo.Bounds.X >= current.Bounds.X)
                    continue;

                double distance = current.Bounds.X - drawInfo.Bounds.X;

                if (distance < currentDistance)
                {
                    closestObject = drawInfo;
                    currentDistance = distance;
                }
            }

            return closestObject;
        }

        static LabelDrawInfo GetChangesetLabel(
            ChangesetDrawInfo changeset, IEnumerable<LabelDrawInfo> labels)
        {
            foreach (LabelDrawInfo label in labels)
            {
                if (changeset.Guid == label.Changeset.Guid)
                    return label;
            }

            return null;
        }

        static ChangesetDrawInfo GetHomeChangeset(List<ChangesetDrawInfo> changesets)
        {
            foreach (ChangesetDrawInfo changeset in changesets)
            {
                if (changeset.IsWorkspaceChangeset)
                    return changeset;
            }

            return null;
        }

        static BranchDrawInfo GetHomeBranch(List<BranchDrawInfo> branches)
        {
            foreach (BranchDrawInfo branch in branches)
            {
                if (branch.IsWorkspaceBranch)
                    return branch;
            }

            return null;
        }

        /// <summary>
        /// Objects of the same type count as one row only if their Y values differ by less than
        /// Single.Epsilon. Objects of different types use their vertical extents: one must fully
        /// contain the other. For example, Top/Bottom 10/30 and 15/25 are on one row, but 10/30 and
        /// 20/40 are not.
        /// </summary>
        static bool AreOnSameRow(ObjectDrawInfo draw1, ObjectDrawInfo draw2)
        {
            if (draw1.GetType().Equals(draw2.GetType()))
                return Math.Abs(draw1.Bounds.Y - draw2.Bounds.Y) < Single.Epsilon;

            int b1Top = draw1.Bounds.Top;
            int b2Top = draw2.Bounds.Top;
            int b1Bottom = draw1.Bounds.Bottom;
            int b2Bottom = draw2.Bounds.Bottom;

            return (b1Top <= b2Top && b1Bottom >= b2Bottom) ||
                   (b2Top <= b1Top && b2Bottom >= b1Bottom);
        }

        /// <summary>
        /// The square root is skipped because callers only compare distances, and squaring keeps
        /// their order. For example, (0,0) to (3,4) gives 25.
        /// </summary>
        static double DistanceSquared(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Pow(dx, 2) + Math.Pow(dy, 2);
        }

        static bool IsNewest(ChangesetDrawInfo changeset1, ChangesetDrawInfo changeset2)
        {
            return changeset1.Column > changeset2.Column;
        }
    }
}
