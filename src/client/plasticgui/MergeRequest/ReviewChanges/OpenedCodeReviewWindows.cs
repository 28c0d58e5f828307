/*
 * Keeps a registry of open code review windows and refreshes those that say they need it. Add,
 * Remove and the snapshot in Update lock the list. Update calls the windows on a copy outside the
 * lock, so windows can register or close during a refresh. An exception from one window is logged
 * and the others are still updated.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class OpenedCodeReviewWindows
    {
        public interface IRefreshableCodeReviewWindow
        {
            bool NeedsToBeUpdated(RepositorySpec repSpec, long workingBrId);
            void Update(bool areChangeRequestsApplied);
        }

        public OpenedCodeReviewWindows()
        {
            mCodeReviewWindows = new List<IRefreshableCodeReviewWindow>();
        }

        public void Add(IRefreshableCodeReviewWindow codeReviewWindow)
        {
            lock(mCodeReviewWindows)
            {
                // Registering the same window twice is ignored.
                if (mCodeReviewWindows.Contains(codeReviewWindow))
                    return;

                mCodeReviewWindows.Add(codeReviewWindow);
            }
        }

        public void Update(RepositorySpec repSpec, long workingBrId, bool areChangeRequestsApplied)
        {
            List<IRefreshableCodeReviewWindow> windows;
            lock (mCodeReviewWindows)
            {
                // The copy is taken under the lock so window callbacks run without holding it.
                windows = new List<IRefreshableCodeReviewWindow>(mCodeReviewWindows);
            }

            foreach (IRefreshableCodeReviewWindow window in windows)
            {
                try
                {
                    if (!window.NeedsToBeUpdated(repSpec, workingBrId))
                    {
                        continue;
                    }

                    window.Update(areChangeRequestsApplied);
                }
                catch (Exception ex)
                {
                    ExceptionsHandler.LogException("OpenedCodeReviewWindows", ex);
                }
            }
        }

        public void Remove(IRefreshableCodeReviewWindow codeReviewWindow)
        {
            lock (mCodeReviewWindows)
            {
                // Removing an unregistered window does nothing.
                if (!mCodeReviewWindows.Contains(codeReviewWindow))
                    return;

                mCodeReviewWindows.Remove(codeReviewWindow);
            }
        }

        List<IRefreshableCodeReviewWindow> mCodeReviewWindows;
    }
}
