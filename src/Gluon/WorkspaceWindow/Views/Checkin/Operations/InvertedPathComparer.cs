/*
 * Orders changes by full path, case-insensitively and in descending order. For "src/a.cs" and
 * "src", the longer child path comes first. A null on either side compares as -1.
 */
using Codice.Client.Common;
using Codice.Client.BaseCommands;
using System.Collections;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public class ChangeInfoInvertedPathComparer :
        System.Collections.Generic.IComparer<ChangeInfo>
    {
        public int Compare(ChangeInfo x, ChangeInfo y)
        {
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return -1;
            }

            return -mComparer.Compare(
                x.GetFullPath(), y.GetFullPath());
        }

        protected static IComparer mComparer = new CaseInsensitiveComparer();
    }
}
