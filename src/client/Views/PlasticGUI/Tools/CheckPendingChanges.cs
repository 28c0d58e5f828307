/*
 * Computes the workspace status and pending merge links in the background, then refreshes the
 * pending changes view and updates a notification. ForWorkspace wraps both results in a
 * PendingChangesStatus. The after-operation delegate passes that status first to
 * IPendingChangesView.Refresh and then to UpdateNotification. If the operation throws, the
 * ExecutionStatus is disabled and the notification hidden, and the view is not refreshed.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using PlasticGui.WorkspaceWindow.PendingChanges;

using Gluon = PlasticGui.Gluon;
using Views = PlasticGui.Gluon.WorkspaceWindow.Views;

namespace PlasticGui.WorkspaceWindow
{
  /// <summary>
  /// Pairs a workspace status with the pending merge links per mount point. PendingMergeLinks is
  /// null for Gluon workspaces, whose merge links are never queried.
  /// </summary>
  public class PendingChangesStatus
  {
    public readonly WorkspaceStatusResult WorkspaceStatusResult;
    public readonly IDictionary<MountPoint, IList<PendingMergeLink>> PendingMergeLinks;

    public PendingChangesStatus(
        WorkspaceStatusResult workspaceStatusResult,
        IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks)
    {
      WorkspaceStatusResult = workspaceStatusResult;
      PendingMergeLinks = pendingMergeLinks;
    }
  }

  public static class CheckPendingChanges
  {
    public static void ForWorkspace(
        WorkspaceInfo wkInfo,
        INewChangesInWk newChangesInWk,
        ExecutionStatus executionStatus,
        ICalculatePendingChanges calculatePendingChanges,
        IUpdatePendingChanges updatePendingChanges,
        IPendingChangesView pendingChangesView)
    {
      PendingChangesStatus pendingChangesStatus = null;

      IThreadWaiter waiter = ThreadWaiter.GetWaiter();
      waiter.Execute(
          /*threadOperationDelegate*/ delegate {
            if (wkInfo.IsDynamic)
            {
              // A dynamic workspace gets up to 30 seconds to mount before its status is
              // calculated.
              Plastic.API.WaitUntilDynamicWorkspaceIsMounted(
                  wkInfo, System.TimeSpan.FromSeconds(30));
            }

            pendingChangesStatus = new PendingChangesStatus(
                calculatePendingChanges.GetPendingChanges(wkInfo, newChangesInWk),
                Plastic.API.IsGluonWorkspace(wkInfo) ? null : Plastic.API.GetPendingMergeLinks(wkInfo));
          },
          /*afterOperationDelegate*/ delegate {
            executionStatus.SetAsCompleted();

            if (waiter.Exception != null)
            {
              executionStatus.DisabledBecauseExceptionHappened();
              updatePendingChanges.Hide(wkInfo);
              return;
            }

            // The view is refreshed only on success, so after a failed run it keeps whatever it
            // showed before.
            pendingChangesView.Refresh(wkInfo, pendingChangesStatus);

            UpdateNotification(wkInfo, updatePendingChanges, pendingChangesStatus);
          });
    }

    /// <summary>
    /// A null status, a null status result or zero changes hide the notification, and anything else
    /// shows it. Pending merge links alone never make it appear.
    /// </summary>
    public static void UpdateNotification(
        WorkspaceInfo wkInfo,
        IUpdatePendingChanges updatePendingChanges,
        PendingChangesStatus pendingChangesStatus)
    {
      if ((pendingChangesStatus == null) ||
          (pendingChangesStatus.WorkspaceStatusResult == null) ||
          pendingChangesStatus.WorkspaceStatusResult.Changes.Count == 0)
      {
        updatePendingChanges.Hide(wkInfo);
        return;
      }

      updatePendingChanges.Show(wkInfo, pendingChangesStatus);
    }

    public interface IPendingChangesView
    {
      bool HasUnsavedChanges(WorkspaceInfo wkInfo);
      void Refresh(
          WorkspaceInfo wkInfo,
          PendingChangesStatus pendingChangesStatus);
    }

    public interface IUpdatePendingChanges
    {
      void Show(WorkspaceInfo wkInfo, PendingChangesStatus pendingChangesStatus);
      void Hide(WorkspaceInfo wkInfo);
    }

    public class CalculatePendingChanges : ICalculatePendingChanges
    {
      WorkspaceStatusResult ICalculatePendingChanges.GetPendingChanges(
          WorkspaceInfo wkInfo, INewChangesInWk newChangesInWk)
      {
        // The optional newChangesInWk is signalled before the status is computed with the default
        // status options and the moved-matching options.
        if (newChangesInWk != null)
          newChangesInWk.Detected();

        return GetStatus.ForWorkspace(
            wkInfo, GetStatus.DefaultOptions(), PendingChangesOptions.GetMovedMatchingOptions());
      }
    }

    public interface ICalculatePendingChanges
    {
      WorkspaceStatusResult GetPendingChanges(WorkspaceInfo wkInfo, INewChangesInWk newChangesInWk);
    }
  }
}
