/*
 * Finds which other changes a selection depends on and adds them to that selection.
 * SearchDependencies stores its result, and later IncludeDependencies and
 * AddDependenciesToSelectedItems read it. Access goes through a lock because the search runs on a
 * worker thread while the other calls may run elsewhere. Callers must search first, or the other
 * two methods find nothing.
 */
using System.Linq;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using static Codice.Client.Common.GuiMessage;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public class DependenciesHandler
    {
        public DependenciesHandler(
            WorkspaceInfo wkInfo,
            IDependenciesDialog dependenciesDialog,
            IChangesDependenciesChecker checker)
        {
            mWkInfo = wkInfo;
            mDependenciesDialog = dependenciesDialog;
            mChecker = checker;
        }

        public void SearchDependencies(
            List<ChangeInfo> changes,
            List<ChangeInfo> dependenciesCandidates)
        {
            // No candidates: clear any earlier result so that a later add step adds nothing.
            if (dependenciesCandidates.Count == 0)
            {
                SetChangesDependencies(null);
                return;
            }

            ChangesDependenciesFinder dependenciesFinder =
                new ChangesDependenciesFinder(mChecker);

            SetChangesDependencies(
                dependenciesFinder.GetDependencies(changes, dependenciesCandidates));
        }

        public bool IncludeDependencies()
        {
            IList<ChangeDependencies> changesDependencies = GetChangesDependencies();

            // Nothing was found, so there is nothing to confirm, and the operation proceeds
            // without showing the dialog.
            if (changesDependencies == null || changesDependencies.Count == 0)
                return true;

            return mDependenciesDialog.IncludeDependencies(
                mWkInfo, changesDependencies);
        }

        public void AddDependenciesToSelectedItems(List<ChangeInfo> selectedItems)
        {
            IList<ChangeDependencies> changesDependencies = GetChangesDependencies();

            // The result is null when no search has run or no candidates were given; the list is
            // then left as it is.
            if (changesDependencies == null)
                return;

            foreach (ChangeDependencies changeDependencies in changesDependencies)
            {
                // Both the change and its dependencies are added only if List.Contains does not
                // find them, so overlapping dependencies or repeated calls add no duplicates.
                if (!selectedItems.Contains(changeDependencies.Change))
                    selectedItems.Add(changeDependencies.Change);

                foreach(ChangeInfo dependency in changeDependencies.Dependencies)
                {
                    if (!selectedItems.Contains(dependency))
                        selectedItems.Add(dependency);
                }
            }
        }

        IList<ChangeDependencies> GetChangesDependencies()
        {
            lock (mLock)
            {
                return mChangesDependencies;
            }
        }

        void SetChangesDependencies(IList<ChangeDependencies> changesDependencies)
        {
            lock (mLock)
            {
                mChangesDependencies = changesDependencies;
            }
        }

        /// <summary>
        /// Guards mChangesDependencies. The list reference is swapped and read as a whole and is
        /// never changed in place here.
        /// </summary>
        object mLock = new object();

        IList<ChangeDependencies> mChangesDependencies;
        IChangesDependenciesChecker mChecker;
        IDependenciesDialog mDependenciesDialog;
        WorkspaceInfo mWkInfo;

        public interface IDependenciesDialog
        {
            bool IncludeDependencies(
                WorkspaceInfo wkInfo,
                IList<ChangeDependencies> dependencies);
        }
    }
}
