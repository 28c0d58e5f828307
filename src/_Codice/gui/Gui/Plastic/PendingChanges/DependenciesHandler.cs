/*
 * Keeps the result of a dependency search between the changes to check in and the candidate
 * changes, and uses it to ask the view or to grow a selection. SearchDependencies writes the
 * result and the other methods read the last stored one. Reads and writes go through a lock, so
 * the search can run on a worker thread while other threads read it.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    internal class DependenciesHandler
    {
        internal DependenciesHandler(
            WorkspaceInfo wkInfo,
            IPendingChangesView view,
            IChangesDependenciesChecker checker)
        {
            mWkInfo = wkInfo;
            mView = view;
            mChecker = checker;
        }

        internal void SearchDependencies(
            List<ChangeInfo> changes,
            List<ChangeInfo> dependenciesCandidates)
        {
            // With no candidates no search runs and the stored result is set to null, so later
            // calls act as if there were no dependencies.
            if (dependenciesCandidates.Count == 0)
            {
                SetChangesDependencies(null);
                return;
            }

            ChangesDependenciesFinder finder = new ChangesDependenciesFinder(mChecker);

            SetChangesDependencies(
                   finder.GetDependencies(changes, dependenciesCandidates));
        }

        internal bool IncludeDependencies(string operation)
        {
            IList<ChangeDependencies> changesDependencies = GetChangesDependencies();

            // When nothing was found, the view isn't asked and the answer is true.
            if (changesDependencies == null || changesDependencies.Count == 0)
                return true;

            return mView.IncludeDependencies(
                changesDependencies,
                operation);
        }

        /// <summary>
        /// Adds each change that has dependencies, and each of its dependencies, to selectedItems
        /// in place; List.Contains skips items already present, so a change shared by several
        /// entries is added once.
        /// </summary>
        internal void AddDependenciesToSelectedItems(
            List<ChangeInfo> selectedItems)
        {
            IList<ChangeDependencies> changesDependencies = GetChangesDependencies();

            if (changesDependencies == null)
                return;

            foreach (ChangeDependencies dependency in changesDependencies)
            {
                if (!selectedItems.Contains(dependency.Change))
                    selectedItems.Add(dependency.Change);

                foreach (ChangeInfo dependencyChange in dependency.Dependencies)
                {
                    if (!selectedItems.Contains(dependencyChange))
                        selectedItems.Add(dependencyChange);
                }
            }
        }

        IList<ChangeDependencies> GetChangesDependencies()
        {
            // The lock only guards the swap of the reference; callers share the stored list
            // itself.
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

        IList<ChangeDependencies> mChangesDependencies;

        IChangesDependenciesChecker mChecker;
        IPendingChangesView mView;
        WorkspaceInfo mWkInfo;

        object mLock = new object();
    }
}
