/*
 * Looks up the workspace's shelved changes in the background and shows a notification for the
 * first shelve returned, or hides it when there are none. The after-operation delegate marks the
 * ExecutionStatus completed and hides the notification on an exception. It then refreshes the
 * apply-shelve view when one is supplied, and finally chooses Show or Hide.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
  public class CheckShelvedChanges
  {
    public static void ForWorkspace(
        WorkspaceInfo wkInfo,
        ExecutionStatus executionStatus,
        ICalculateShelvedChanges calculateShelvedChanges,
        IUpdateShelvedChangesNotification updateShelvedChangesNotification,
        IAutoRefreshApplyShelveView autoRefreshApplyShelveView)
    {
      ShelvedChangesInfo info = null;

      IThreadWaiter waiter = ThreadWaiter.GetWaiter();
      waiter.Execute(
          /*threadOperationDelegate*/ delegate {
            if (wkInfo.IsDynamic)
            {
              // A dynamic workspace gets up to 30 seconds to mount before its shelves are read.
              Plastic.API.WaitUntilDynamicWorkspaceIsMounted(
                  wkInfo, System.TimeSpan.FromSeconds(30));
            }

            info = calculateShelvedChanges.GetShelvedChanges(wkInfo);
          },
          /*afterOperationDelegate*/ delegate {
            executionStatus.SetAsCompleted();

            if (waiter.Exception != null)
            {
              executionStatus.DisabledBecauseExceptionHappened();
              updateShelvedChangesNotification.Hide(wkInfo);
              return;
            }

            if (autoRefreshApplyShelveView != null)
              autoRefreshApplyShelveView.IfVisible(wkInfo);

            // A null result and an empty list both hide the notification. Otherwise only element 0
            // and the repository spec are passed on.
            if (info == null || info.ShelvedChanges.Count == 0)
            {
              updateShelvedChangesNotification.Hide(wkInfo);
              return;
            }

            updateShelvedChangesNotification.Show(
                wkInfo, info.RepSpec, info.ShelvedChanges[0]);
          });
    }

    public interface IAutoRefreshApplyShelveView
    {
      void IfVisible(WorkspaceInfo wkInfo);
    }

    public interface IUpdateShelvedChangesNotification
    {
      void Show(WorkspaceInfo wkInfo, RepositorySpec repSpec, ChangesetInfo shelveInfo);
      void Hide(WorkspaceInfo wkInfo);
    }
  }
}
