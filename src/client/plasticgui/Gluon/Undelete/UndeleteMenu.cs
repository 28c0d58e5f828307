/*
 * Decides which undelete actions the menu offers for the current selection.
 */
using System;

namespace PlasticGui.Gluon.Undelete
{
    public static class UndeleteMenu
    {
        /// <summary>
        /// The implicit values make Undelete 1 and UndeleteToThisPath 2, distinct bits that can be
        /// combined.
        /// </summary>
        [Flags]
        public enum Operations : byte
        {
            None = 0,
            Undelete,
            UndeleteToThisPath
        }

        public static Operations GetAvailableOperations(
            SelectedGroupInfo info)
        {
            // A selection that is not an undelete selection, or is empty, gets no operations.
            // Exactly one item gets both operations, and more than one gets plain Undelete only.
            if (!info.IsUndeleteSelection || info.SelectedCount == 0)
                return Operations.None;

            if (info.SelectedCount == 1)
                return Operations.Undelete | Operations.UndeleteToThisPath;

            return Operations.Undelete;
        }

        public class SelectedGroupInfo
        {
            public bool IsUndeleteSelection;
            public int SelectedCount;
        }

        public interface IOperations
        {
            SelectedGroupInfo GetSelectedGroupInfo();
            void Undelete();
            void UndeleteToThisPath();
        }
    }
}
