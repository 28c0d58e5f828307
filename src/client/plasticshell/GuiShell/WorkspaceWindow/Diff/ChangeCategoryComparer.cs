/*
 * Orders change categories by the numeric value of their ChangeCategoryType, so lower enum values
 * come first.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Diff
{
    internal class ChangeCategoryComparer : IComparer<ChangeCategory>
    {
        public int Compare(ChangeCategory x, ChangeCategory y)
        {
            if (x == null || y == null)
                return x == y ? 0 : 1;

            return (int)x.Type - (int)y.Type;
        }
    }
}
