/*
 * Checks in the background whether the workspace's branch has incoming changes, then shows or
 * hides a notification with the result. ForWorkspace runs its queries in the waiter's operation
 * delegate and stores the results in locals. The after-operation delegate reads those locals to
 * choose the text, button label, tooltip, severity and action passed to IUpdateIncomingChanges.
 * The calculations come through ICalculateIncomingChanges. Its CalculateIncomingChanges
 * implementation combines stored conflicts, overlapped items, a date-ranged changeset query and a
 * server-side merge conflict check. Every run marks the ExecutionStatus completed first, and a
 * failed run disables it and hides the notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Commands.Tree;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;
using StoreIncomingChanges = Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;

namespace PlasticGui.WorkspaceWindow
{
  public static class CheckIncomingChanges
  {
    public static void ForWorkspace(
        WorkspaceInfo wkInfo,
        ExecutionStatus executionStatus,
        ICalculateIncomingChanges calculateIncomingChanges,
        IUpdateIncomingChanges updateIncomingChanges,
        IAutoRefreshIncomingChangesView autoRefreshIncomingChangesView)
    {
      // The operation delegate writes these locals and the after-operation delegate reads them.
      // When the operation returns early, the after-operation logic sees the defaults: no changes,
      // a count of 0 and changeset -1.
      bool isWorkspaceChangesetDeleted = false;
      bool areNewChangesAvailable = false;
      int changesetsCount = 0;
      bool areConflictsInvolved = false;
      long loadedChangeset = -1;
      RepositoryInfo repInfo = null;
      BranchInfo workingBranchInfo = null;

      IThreadWaiter waiter = ThreadWaiter.GetWaiter();
      waiter.Execute(
          /*threadOperationDelegate*/ delegate {
          if (wkInfo.IsDynamic)
          {
            // A dynamic workspace gets up to 30 seconds to mount before the branch and changeset
            // queries below run against it.
            Plastic.API.WaitUntilDynamicWorkspaceIsMounted(wkInfo, TimeSpan.FromSeconds(30));
          }

          workingBranchInfo = Plastic.API.GetCheckoutBranch(wkInfo);

          // Changeset workspace (from old gluon semantics)
          if (workingBranchInfo == null)
          {
            // Without a checkout branch, only a deleted working changeset can be reported. If it
            // is not deleted, AreThereIncomingChanges sees a null branch and the notification is
            // hidden.
            isWorkspaceChangesetDeleted =
                Plastic.API.IsWorkingChangesetDeleted(wkInfo);
            return;
          }

          repInfo = Plastic.API.GetRootRepositoryInfo(wkInfo);
          // A null root repository leaves repInfo null, which AreThereIncomingChanges turns into a
          // hidden notification.
          if (repInfo == null)
            return;

          ChangesetInfo loadedChangesetInfo =
              Plastic.API.GetChangesetInfoFromId(repInfo, Plastic.API.GetLoadedChangeset(wkInfo));
          // A loaded changeset id that no longer resolves in the repository is treated as a
          // deleted working changeset.
          isWorkspaceChangesetDeleted = (loadedChangesetInfo == null);
          if (isWorkspaceChangesetDeleted)
            return;

          areNewChangesAvailable = calculateIncomingChanges.AreNewChangesAvailable(
              wkInfo, workingBranchInfo);

          // When no new changes are flagged, the count and conflict queries are skipped and
          // changesetsCount stays 0, so the notification is hidden.
          if (!areNewChangesAvailable)
            return;

          changesetsCount = calculateIncomingChanges.GetChangesetsCount(
              repInfo, workingBranchInfo, loadedChangesetInfo);

          areConflictsInvolved = calculateIncomingChanges.AreConflictsInvolved(
              wkInfo, repInfo, workingBranchInfo);

          // This is set only after every earlier check has passed. GetAction and GetActionText
          // compare it with 0 to choose between viewing incoming changes and updating.
          loadedChangeset = loadedChangesetInfo.ChangesetId;

        },
          /*afterOperationDelegate*/ delegate {

          // The run is marked completed before anything else, so the status stops reporting a run
          // even when the check failed.
          executionStatus.SetAsCompleted();

          // Any exception from the operation delegate disables the status and hides the
          // notification, and all result handling is skipped.
          if (waiter.Exception != null)
          {
            executionStatus.DisabledBecauseExceptionHappened();
            updateIncomingChanges.Hide(wkInfo);
            return;
          }

          if (autoRefreshIncomingChangesView != null)
            autoRefreshIncomingChangesView.IfVisible(wkInfo);

          // A deleted working changeset takes priority over any incoming changes and always offers
          // Update with warning severity.
          if (isWorkspaceChangesetDeleted)
          {
            updateIncomingChanges.Show(
                wkInfo,
                PlasticLocalization.GetString(PlasticLocalization.Name.WorkingChangesetMissing),
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdateButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.IncomingChangesWorkingChangesetMissingTooltip),
                Severity.Warning,
                Action.Update);
            return;
          }

          if (!AreThereIncomingChanges(repInfo, workingBranchInfo,
              areNewChangesAvailable, changesetsCount))
          {
            updateIncomingChanges.Hide(wkInfo);
            return;
          }

          // This point is reached only when areNewChangesAvailable was true, so loadedChangeset
          // holds the real loaded id rather than -1.
          updateIncomingChanges.Show(
              wkInfo,
              GetInfoText(changesetsCount, areConflictsInvolved),
              GetActionText(loadedChangeset),
              GetTooltipText(areConflictsInvolved),
              GetSeverity(areConflictsInvolved),
              GetAction(loadedChangeset));
        });
    }

    /// <summary>
    /// Both the repository and the branch must have been resolved. After that, either the
    /// new-changes flag or a positive count is enough.
    /// </summary>
    static bool AreThereIncomingChanges(
        RepositoryInfo repInfo,
        BranchInfo workingBranchInfo,
        bool areNewChangesAvailable,
        int changesetCount)
    {
      if (repInfo == null || workingBranchInfo == null)
        return false;

      return areNewChangesAvailable || changesetCount > 0;
    }

    static Severity GetSeverity(bool areConflictsInvolved)
    {
      return areConflictsInvolved ? Severity.Warning : Severity.Info;
    }

    /// <summary>
    /// A loaded changeset id of 0 offers Update, and any other id offers showing incoming changes.
    /// This matches the Update/View label chosen by GetActionText.
    /// </summary>
    static Action GetAction(long loadedChangeset)
    {
      return loadedChangeset != 0 ? Action.ShowIncomingChanges : Action.Update;
    }

    static string GetInfoText(int changesetsCount, bool areConflictsInvolved)
    {
      if (areConflictsInvolved)
        return GetConflictsText(changesetsCount);

      return GetNoConflictsText(changesetsCount);
    }

    /// <summary>
    /// A count of 1 uses the singular message. Any other count, including 0, uses the plural
    /// message with the count filled in.
    /// </summary>
    static string GetConflictsText(int changesetsCount)
    {
      if (changesetsCount == 1)
        return PlasticLocalization.GetString(
            PlasticLocalization.Name.IncomingChangesConflictsSingular);

      return PlasticLocalization.GetString(
          PlasticLocalization.Name.IncomingChangesConflictsPlural,
          changesetsCount);
    }

    static string GetNoConflictsText(int changesetsCount)
    {
      if (changesetsCount == 1)
        return PlasticLocalization.GetString(
            PlasticLocalization.Name.IncomingChangesAvailableSingular);

      return PlasticLocalization.GetString(
          PlasticLocalization.Name.IncomingChangesAvailablePlural,
          changesetsCount);
    }

    static string GetActionText(long loadedChangeset)
    {
      return loadedChangeset == 0 ?
          PlasticLocalization.GetString(PlasticLocalization.Name.UpdateButton) :
          PlasticLocalization.GetString(PlasticLocalization.Name.ViewButton);
    }

    static string GetTooltipText(bool areConflictsInvolved)
    {
      PlasticLocalization.Name text = areConflictsInvolved ?
          PlasticLocalization.Name.IncomingChangesInvolvedConflictsTooltip :
          PlasticLocalization.Name.IncomingChangesNoConflictsTooltip;

      return PlasticLocalization.GetString(text);
    }

    static QueryResult FindChangesetsQuery(
        RepositoryInfo repInfo,
        long brId,
        DateTime from,
        DateTime to)
    {
      // Dates use the round-trip "O" format. Only changesets on branch brId whose dates fall
      // between from and to are matched.
      string baseQuery = string.Format(
          "find changesets where branch = {0} and date between '{1}' and '{2}'",
          brId, @from.ToString("O"), to.ToString("O"));

      try
      {
        // The ignorehidden condition is tried first. A CmException with exactly this
        // unsupported-condition message makes the query run again without the condition, and any
        // other exception propagates.
        return Plastic.API.FindQuery(repInfo, baseQuery + " and ignorehidden = 'T'");
      }
      catch (CmException ex)
      {
        if (!ex.Message.Contains("The condition 104 is not supported yet."))
          throw;
      }

      return Plastic.API.FindQuery(repInfo, baseQuery);
    }

    public enum Action
    {
      ShowIncomingChanges,
      Update
    }

    public interface ICalculateIncomingChanges
    {
      bool AreNewChangesAvailable(WorkspaceInfo wkInfo, BranchInfo workingBranchInfo);

      int GetChangesetsCount(
          RepositoryInfo repInfo, BranchInfo workingBranchInfo, ChangesetInfo loadedChangeset);

      bool AreConflictsInvolved(
          WorkspaceInfo wkInfo, RepositoryInfo repInfo, BranchInfo workingBranchInfo);
    }

    public interface IUpdateIncomingChanges
    {
      void Show(
          WorkspaceInfo wkInfo,
          string infoText,
          string actionText,
          string tooltipText,
          Severity severity,
          Action action);

      void Hide(WorkspaceInfo wkInfo);
    }

    public enum Severity
    {
      Info,
      Warning
    }

    public interface IAutoRefreshIncomingChangesView
    {
      void IfVisible(WorkspaceInfo wkInfo);
    }

    public class CalculateIncomingChanges : ICalculateIncomingChanges
    {
      bool ICalculateIncomingChanges.AreNewChangesAvailable(
          WorkspaceInfo wkInfo, BranchInfo workingBranchInfo)
      {
        // Overlapped items count as new changes before stored file conflicts are even checked.
        if (OverlappedCalculator.HasOverlappedItems(wkInfo, workingBranchInfo))
          return true;

        return StoreIncomingChanges.FileConflicts.HasConflicts(wkInfo);
      }

      int ICalculateIncomingChanges.GetChangesetsCount(
          RepositoryInfo repInfo, BranchInfo workingBranchInfo, ChangesetInfo loadedChangeset)
      {
        // The head is the changeset that the working branch info points to.
        ChangesetInfo headChangesetInfo = Plastic.API.GetChangesetInfoFromId(
            repInfo, workingBranchInfo.Changeset);

        long id = ((ObjectInRepInfo)workingBranchInfo).Id;
        DateTime startDate = ((RepObjectInfo)loadedChangeset).LocalTimeStamp;
        DateTime endDate = ((RepObjectInfo)headChangesetInfo).LocalTimeStamp;

        // The count is the size of the first result of the query over the working branch, from the
        // loaded changeset's local timestamp to the head's.
        int count = ((ICollection)FindChangesetsQuery(repInfo, id, startDate, endDate).Result[0]).Count;

        // When the loaded changeset and the head share a branch, one result is treated as the
        // already loaded changeset, so 3 results give 2 incoming changesets. Across branches,
        // every result counts.
        return loadedChangeset.BranchId == headChangesetInfo.BranchId ?
          count - 1 : count;
      }

      bool ICalculateIncomingChanges.AreConflictsInvolved(
          WorkspaceInfo wkInfo,
          RepositoryInfo repInfo,
          BranchInfo workingBranchInfo)
      {
        // Stored file conflicts answer true without any merge calculation.
        if (StoreIncomingChanges.FileConflicts.HasConflicts(wkInfo))
          return true;

        MountPointWithPath mount = MountPointWithPath.BuildWorkspaceRootMountPoint(repInfo);
        TreeChangedNode workspaceTree = CmConnection.Get().GetWorkspaceTreeHandler().
            GetChangesTree(wkInfo);

        // Otherwise an incoming merge from the branch head into the workspace root mount is built.
        // The server then checks it, together with the workspace's local changes tree, for file
        // conflicts.
        MergeSource source = PlasticGui.WorkspaceWindow.Merge.MergeSourceBuilder.
            BuildIncomingMergeSourceFromHeadChangesetId(
            wkInfo,
            repInfo,
            mount,
            workingBranchInfo.Changeset);

        return Codice.Client.BaseCommands.Merge.FindMerge.HasIncomingMergeFileConflictsInServer(
            wkInfo,
            source,
            mount.Mount,
            workspaceTree,
            Codice.Client.BaseCommands.Merge.BuildMerge.ProgressForIncomingChanges(wkInfo),
            CmConnection.Get().GetOperationsHandler(),
            CmConnection.Get().GetWorkspaceTreeHandler());
      }
    }
  }
}
