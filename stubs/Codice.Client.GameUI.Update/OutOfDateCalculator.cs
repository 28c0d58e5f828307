// Stand-in for OutOfDateCalculator of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using System;
using System.Collections.Generic;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;

namespace Codice.Client.GameUI.Update
{
    public class OutOfDateCalculator
    {
        [Flags]
        public enum Options
        {
            None = 0,
            IncludeDependenciesCheckins = 1
        }

        public class InvolvedChangedItems
        {
        }

        public static OutOfDateItems CalculateOutOfDateItems(
            string wkPath,
            RepositorySpec repSpec,
            TreeNode localTree,
            TreeNode serverTree,
            TreeChangedNode changedTree,
            List<FullyCheckedDirectory> fullyCheckedDirs,
            List<ErrorMessage> errorMessages,
            InvolvedChangedItems involvedChangedItems,
            Options options,
            StringComparison pathComparison,
            IComparer<string> pathSorter)
        {
            throw new NotSupportedException("out-of-date calculation is not stood in");
        }
    }
}
