/*
 * Drives a permissions dialog for a repository server, a single object, or secured paths. It loads
 * ACL data through a modal thread waiter, fills the users/groups, permissions and secured-paths
 * views, and caches one PermissionsTable per object in mPermissionsDictionary. InitializeControls
 * must run first, because it settles mObjectInfo and the cache that later calls rely on. Selecting
 * a path swaps mObjectInfo and reuses or loads its table, and AclInfoChanged stores edits against
 * the current object. SaveAndUpdate then confirms secured-path additions, edits and removals,
 * pushes dirty permissions and owner changes, and rebuilds the current table, while
 * CleanBeforeClosing deletes paths that were created but never confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.WorkspaceServer;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Security
{
  public class PermissionsDialogLogic
  {
    public PermissionsDialogLogic(
        WorkspaceInfo workspaceInfo,
        RepositorySpec repSpec,
        ObjectInfo objectInfo,
        string cmPath,
        string serverName,
        IPermissionsDialog permissionsDialog,
        IUsersGroupsView userGroupView,
        IPermissionsView permissionsView,
        ISecuredPathsView securedPathsView,
        IProgressControls progressControls,
        IGuiMessage guiMessage)
    {
      mWkInfo = workspaceInfo;
      mRepSpec = repSpec;
      mObjectInfo = objectInfo;
      mCmPath = cmPath;
      mServerName = serverName;

      mPermissionsDialog = permissionsDialog;
      mUserGroupView = userGroupView;
      mPermissionsView = permissionsView;
      mSecuredPathsView = securedPathsView;
      mProgressControls = progressControls;
      mGuiMessage = guiMessage;
    }

    /// <summary>
    /// Chooses one background load in priority order: server permissions, then the given cm path,
    /// then all secured paths. If none applies, the background step does nothing and the object
    /// passed to the constructor is shown. The progress delegate shows whichever progressText the
    /// background step last set.
    /// </summary>
    public void InitializeControls(bool showRepositoryServerPermissions, bool showSecuredPaths)
    {
      if (mProgressControls != null)
        mProgressControls.ShowProgress(PlasticLocalization.GetString(
            PlasticLocalization.Name.CalculatingPermissionsInfo));

      string progressText = string.Empty;
      RepositoryInfo repInfo = null;
      IList<SecuredPathInfo> securedPathInfos = null;

      IThreadWaiter waiter = ThreadWaiter.GetModalWaiter(10);

      waiter.Execute(
        /*threadOperationDelegate*/ delegate
        {
          if (showRepositoryServerPermissions)
          {
            progressText = PlasticLocalization.GetString(PlasticLocalization.Name.RetrievingRepositoryServerInfoProgress);
            // Replaces the constructor's object with the server info, so the permissions panel
            // edits server-level ACLs.
            mObjectInfo = Plastic.API.GetRepositoryServerInfo(mServerName);
            return;
          }

          if (!string.IsNullOrEmpty(mCmPath))
          {
            progressText = PlasticLocalization.GetString(PlasticLocalization.Name.RetrievingSecuredPathsProgress);
            // When no secured path exists yet for mCmPath, GetSecuredPaths creates one on the
            // server and sets mPendingToConfirm.
            securedPathInfos = GetSecuredPaths(mRepSpec, mCmPath);
            repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
            return;
          }

          if (showSecuredPaths)
          {
            progressText = PlasticLocalization.GetString(
                PlasticLocalization.Name.RetrievingAllSecuredPathsProgress);
            securedPathInfos = GetAllSecuredPaths(mRepSpec);
            repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
          }
        },
        /*afterOperationDelegate*/ delegate
        {
          if (mProgressControls != null)
            mProgressControls.HideProgress();

          if (waiter.Exception != null)
          {
            ExceptionsHandler.DisplayException(waiter.Exception);
            return;
          }

          // mPendingToConfirm is set here only when the load just created a path; the label stays
          // until AclInfoChanged hides it.
          if (mPendingToConfirm != null)
            mPermissionsDialog.ShowNothingToSaveLabel();

          // For a single path, the permission panels are not filled here; they fill when
          // OnSelectedPathChanged is called. The add button is hidden.
          if (!string.IsNullOrEmpty(mCmPath))
          {
            InitializeSecuredPathsControl(
                repInfo, securedPathInfos, false);
            return;
          }

          // In the all-paths case, permissions for the current mObjectInfo are filled before the
          // paths list replaces the cache.
          InitializePermissions();

          if (showSecuredPaths)
          {
            InitializeSecuredPathsControl(
                repInfo, securedPathInfos, true);
            return;
          }

          mPermissionsDialog.HidePathsPanel();
        },
        /*progressDelegate*/ delegate
        {
          if (mProgressControls != null)
            mProgressControls.ShowProgress(progressText);
        });
    }

    public string GetServerName()
    {
      return mServerName;
    }

    /// <summary>
    /// Shows the pending owner from the table if it was changed, otherwise the object's stored
    /// owner.
    /// </summary>
    public void UpdateOwner()
    {
      mPermissionsDialog.SetOwner(
          AclSeidName.GetPrintableSeidName(mServerName, GetOwner()));
    }

    public void InitializeSecuredPathsControl(
        RepositoryInfo repInfo,
        IList<SecuredPathInfo> securedPaths,
        bool bAddButtonVisible)
    {
      // Resets the cache so each path maps to null, meaning "not loaded yet";
      // GetPermissionTableFromCache treats null as a miss. Dictionary.Add throws if two paths
      // compare equal.
      mPermissionsDictionary = new Dictionary<ObjectInfo, PermissionsTable>();

      foreach (SecuredPathInfo securedPath in securedPaths)
        mPermissionsDictionary.Add(securedPath, null);

      mSecuredPathsView.FillPathsInfo(
          repInfo, mWkInfo, new PathsTable(GetSecuredPaths()), this, mPermissionsDialog);

      if (bAddButtonVisible)
        mSecuredPathsView.ShowAddButton();
      else
        mSecuredPathsView.HideAddButton();
    }

    /// <summary>
    /// Creates the path on the server at once and marks it pending. CleanBeforeClosing deletes it
    /// unless a save with a non-null pathsToAdd clears the mark first.
    /// </summary>
    public SecuredPathInfo CreateInitialSecuredPath(string path)
    {
      SecuredPathInfo securedPath = CreateSecuredPath(path);
      mObjectInfo = securedPath;

      mPendingToConfirm = securedPath;
      return securedPath;
    }

    /// <summary>
    /// Stores the table under the current mObjectInfo, so edits survive switching between paths
    /// until SaveAndUpdate sends them.
    /// </summary>
    public void AclInfoChanged(PermissionsTable permissionsTable)
    {
      SaveAclInfo(permissionsTable);
      mPermissionsDialog.EnableApplyButton();

      if (mPendingToConfirm == null)
        return;

      mPermissionsDialog.HideNothingToSaveLabel();
    }

    /// <summary>
    /// Creates the path on the server right away. On CmException it shows the error and returns
    /// null, and nothing is cached. The path is not marked pending, so cleanup on close relies on
    /// the caller's pathsToAdd list.
    /// </summary>
    public SecuredPathInfo SecuredPathCreated(SecuredPathInfo securedPath)
    {
      SecuredPathInfo createdPath = null;

      try
      {
        createdPath = CreateSecuredPath(securedPath);
        mPermissionsDictionary.Add(createdPath, null);
        mPermissionsDialog.EnableApplyButton();
      }
      catch (CmException ex)
      {
        mGuiMessage.ShowError(ex.Message);
      }

      return createdPath;
    }

    public void OnSelectedPathChanged(SecuredPathInfo securedPath)
    {
      if (securedPath == null)
      {
        DisablePanels();
        return;
      }

      UpdateObjectInfo(securedPath);
    }

    /// <summary>
    /// Deletes the pending initial path and every path still in pathsToAdd. ConfirmEditions empties
    /// that list on a successful save, so confirmed paths are kept.
    /// </summary>
    public void CleanBeforeClosing(List<SecuredPathInfo> pathsToAdd)
    {
      if (mPendingToConfirm != null)
      {
        DeleteSecuredPath(mPendingToConfirm);
      }

      RemoveAddedNotConfirmedPaths(pathsToAdd);
    }

    public void SaveAndUpdate(
        List<SecuredPathInfo> pathsToAdd,
        Dictionary<SecuredPathInfo, long[]> pathsToEdit,
        List<SecuredPathInfo> pathsToRemove)
    {
      // The nested finally blocks rebuild the current table from the server even if saving throws,
      // and disable Apply even if the rebuild throws; exceptions still reach the caller.
      try
      {
        try
        {
          SaveChanges(pathsToAdd, pathsToEdit, pathsToRemove);
        }
        finally
        {
          InitializeAclInfo();
        }
      }
      finally
      {
        mPermissionsDialog.DisableApplyButton();
      }
    }

    void InitializePermissions()
    {
      // Must precede SetAclInfoForCurrentObject, because InitializeAclInfo passes
      // mApplicablePermissions into the new PermissionsTable.
      mApplicablePermissions = GetApplicablePermissions(mObjectInfo);

      SetAclInfoForCurrentObject();

      mPermissionsView.FillPermissionsInfo(
          mObjectInfo, mPermissionTable, mApplicablePermissions, GetOwner(), this);

      mUserGroupView.FillUserGroupInfo(
          mServerName, mObjectInfo, mPermissionTable, this);

      UpdateOwner();
    }

    void UpdateObjectInfo(SecuredPathInfo securedPath)
    {
      mObjectInfo = securedPath;
      InitializePermissions();
    }

    void DisablePanels()
    {
      mUserGroupView.Disable();
      mPermissionsView.Disable();
    }

    /// <summary>
    /// Order: path removals and edits, then dirty entries and owners, then removed SEIDs, then the
    /// view's pending additions. A null pathsToAdd skips all secured-path confirmation, including
    /// clearing mPendingToConfirm.
    /// </summary>
    void SaveChanges(
        List<SecuredPathInfo> pathsToAdd,
        Dictionary<SecuredPathInfo, long[]> pathsToEdit,
        List<SecuredPathInfo> pathsToRemove)
    {
      if (pathsToAdd != null)
      {
        ConfirmSecuredPathModifications(
            pathsToAdd, pathsToEdit, pathsToRemove);
      }

      SetPermissions();
      CleanRemovedSeids();
      CleanSeidsToAdd();
    }

    void CleanSeidsToAdd()
    {
      mUserGroupView.CleanSeidsToAdd();
    }

    SEID GetOwner()
    {
      // A pending owner change in the table wins over the owner stored on the object.
      if (mPermissionTable.IsChangedOwner())
        return mPermissionTable.GetOwner();

      return mObjectInfo.Owner;
    }

    void ConfirmSecuredPathModifications(
        List<SecuredPathInfo> pathsToAdd,
        Dictionary<SecuredPathInfo, long[]> pathsToEdit,
        List<SecuredPathInfo> pathsToRemove)
    {
      ConfirmRemovals(pathsToRemove);
      ConfirmEditions(pathsToAdd, pathsToEdit);

      // Clearing the mark keeps CleanBeforeClosing from deleting a path the user has now saved.
      mPendingToConfirm = null;
    }

    void ConfirmRemovals(List<SecuredPathInfo> pathsToRemove)
    {
      if (pathsToRemove == null || pathsToRemove.Count == 0)
        return;

      // Iterates a copy because the loop removes items from pathsToRemove. DeleteSecuredPath
      // reports errors without throwing, so failed deletions are still dropped from the list and
      // the cache.
      List<SecuredPathInfo> removedPaths = new List<SecuredPathInfo>(pathsToRemove);

      foreach (SecuredPathInfo removedPath in removedPaths)
      {
        DeleteSecuredPath(removedPath);

        mPermissionsDictionary.Remove(removedPath);
        pathsToRemove.Remove(removedPath);
      }
    }

    void ConfirmEditions(
        List<SecuredPathInfo> pathsToAdd,
        Dictionary<SecuredPathInfo, long[]> pathsToEdit)
    {
      // Only clears the list and makes no server call; after this, CleanBeforeClosing no longer
      // deletes those paths.
      pathsToAdd.Clear();

      if (pathsToEdit == null || pathsToEdit.Count == 0)
        return;

      // Only successful updates are removed from pathsToEdit, so failed edits remain in the
      // caller's dictionary.
      List<SecuredPathInfo> editedPaths = new List<SecuredPathInfo>();

      foreach (KeyValuePair<SecuredPathInfo, long[]> pathToEdit in pathsToEdit)
      {
        try
        {
          Plastic.API.UpdateSecuredPath(mRepSpec, pathToEdit.Key, pathToEdit.Value, null);
          editedPaths.Add(pathToEdit.Key);
        }
        catch (Exception ex)
        {
          ExceptionsHandler.DisplayException(mGuiMessage, ex);
        }
      }

      foreach (SecuredPathInfo editedPath in editedPaths)
      {
        pathsToEdit.Remove(editedPath);
      }
    }

    void RemoveAddedNotConfirmedPaths(List<SecuredPathInfo> pathsToAdd)
    {
      if (pathsToAdd == null || pathsToAdd.Count == 0)
        return;

      foreach (SecuredPathInfo path in pathsToAdd)
      {
        DeleteSecuredPath(path);
      }
    }

    List<SecuredPathInfo> GetSecuredPaths()
    {
      List<SecuredPathInfo> result = new List<SecuredPathInfo>();

      foreach (ObjectInfo objInfo in mPermissionsDictionary.Keys)
      {
        // The cast throws for a key that is not a SecuredPathInfo. InitializeSecuredPathsControl
        // fills the dictionary with paths only, just before this is called.
        result.Add((SecuredPathInfo)objInfo);
      }
      return result;
    }

    /// <summary>
    /// Reuses a cached table when one was loaded; otherwise it fetches the ACL and caches the new
    /// table under mObjectInfo.
    /// </summary>
    void SetAclInfoForCurrentObject()
    {
      if (GetPermissionTableFromCache())
        return;

      InitializeAclInfo();
      SaveAclInfo();
    }

    bool GetPermissionTableFromCache()
    {
      // A null dictionary, a missing key and a null value all count as a miss.
      if (mPermissionsDictionary == null ||
          !mPermissionsDictionary.TryGetValue(mObjectInfo, out PermissionsTable table))
      {
        return false;
      }

      if (table == null)
        return false;

      mPermissionTable = table;
      return true;
    }

    /// <summary>
    /// When no ACL comes back, an empty AclInfo tied to the current object is used. The finally
    /// block builds a new mPermissionTable even after an error, so the table never keeps the
    /// previous object's data.
    /// </summary>
    void InitializeAclInfo()
    {
      AclInfo aclInfo = null;
      AclEntry[] calculatedPermissions = null;

      try
      {
        CalculateACLInfo(
            mObjectInfo, out aclInfo, out calculatedPermissions, out mbIsOwner);

        if (aclInfo != null)
          return;

        aclInfo = new AclInfo();
        aclInfo.CreatorObject = mObjectInfo;
      }
      catch (CmException ex)
      {
        ExceptionsHandler.DisplayException(mGuiMessage, ex);
      }
      finally
      {
        mPermissionTable = new PermissionsTable(aclInfo, calculatedPermissions,
            !mbIsOwner, mServerName, mWkInfo, mApplicablePermissions, mGuiMessage);
      }
    }

    void CalculateACLInfo(
        ObjectInfo objInfo,
        out AclInfo aclInfo,
        out AclEntry[] calculatedPermissions,
        out bool bIsOwner)
    {
      // These defaults are what the caller receives if CalculateAcl throws before setting its
      // outputs: an empty ACL, no inheritance, and the user treated as owner.
      aclInfo = new AclInfo();
      aclInfo.Entries = new AclEntry[0];
      aclInfo.Inheritance = new AclInfo[0];
      calculatedPermissions = new AclEntry[0];
      bIsOwner = true;

      try
      {
        Plastic.API.CalculateAcl(
            mServerName, objInfo, out aclInfo, out calculatedPermissions, out bIsOwner);

        // mOwner is fetched again only when it is unset or differs from the current object's
        // owner.
        if (mOwner == null || mOwner != mObjectInfo.Owner)
          mOwner = Plastic.API.GetOwner(mServerName, mObjectInfo);
      }
      catch (CmException ex)
      {
        ExceptionsHandler.DisplayException(mGuiMessage, ex);
      }
    }

    void SaveAclInfo()
    {
      SaveAclInfo(mPermissionTable);
    }

    void SaveAclInfo(PermissionsTable table)
    {
      if (mPermissionsDictionary == null)
        mPermissionsDictionary = new Dictionary<ObjectInfo, PermissionsTable>();

      mPermissionsDictionary[mObjectInfo] = table;
    }

    void SetPermissions()
    {
      foreach (KeyValuePair<ObjectInfo, PermissionsTable> kpPermissionByPath in mPermissionsDictionary)
      {
        // A null value is a path whose permissions were never opened, so there is nothing to send
        // for it.
        if (kpPermissionByPath.Value == null)
          continue;

        ObjectInfo oi = kpPermissionByPath.Key;

        // A path missing on the server is created before its permissions are set, and the new
        // object becomes mObjectInfo.
        if (oi is SecuredPathInfo && !IsPathCreated(oi))
        {
          oi = CreateSecuredPath(
              (SecuredPathInfo)kpPermissionByPath.Key);

          mObjectInfo = oi;
        }

        SetPermissionsToEachSeid(oi, kpPermissionByPath.Value);

        // The owner is written only when the table records a change, and the table is then
        // notified through OwnerChanged.
        if (!kpPermissionByPath.Value.IsChangedOwner())
          continue;

        SetOwner(oi, kpPermissionByPath.Value.GetOwner());
        kpPermissionByPath.Value.OwnerChanged();
      }
    }

    bool IsPathCreated(ObjectInfo objInfo)
    {
      // Objects that are not secured paths are treated as always existing.
      if (!(objInfo is SecuredPathInfo))
        return true;

      SecuredPathInfo sp = objInfo as SecuredPathInfo;

      return Plastic.API.GetSecuredPaths(mServerName,
          ((ObjectInRepInfo)sp).RepId,
          sp.Path,
          sp.Tag,
          sp.BrIds).Count > 0;
    }

    void SetPermissionsToEachSeid(ObjectInfo objectInfo, PermissionsTable permissionTable)
    {
      foreach (SEID seid in permissionTable.GetSEIDs())
      {
        SEIDPermissionInfo spi = permissionTable.GetSEIDPermissionInfo(seid);

        // Only entries marked dirty reach the server.
        if (!spi.IsDirty)
          continue;

        SetPermissions(objectInfo, seid, spi);
      }
    }

    void SetPermissions(ObjectInfo objectInfo, SEID seid, SEIDPermissionInfo currentPermissions)
    {
      // Each of the four sets is masked with what this object type supports, so bits outside it
      // are never sent.
      Permissions applicablePermissions = ClientPermissions.GetApplicablePermissions(objectInfo);

      Permissions grantedPermissions =
        currentPermissions.GetPermissionsGranted() & applicablePermissions;
      Permissions deniedPermissions =
        currentPermissions.GetPermissionsDenied() & applicablePermissions;
      Permissions overrideGrantedPermissions =
        currentPermissions.GetPermissionsOverrideGranted() & applicablePermissions;
      Permissions overrideDeniedPermissions =
        currentPermissions.GetPermissionsOverrideDenied() & applicablePermissions;

      Plastic.API.SetPermissions(
          mServerName,
          objectInfo,
          seid,
          grantedPermissions,
          deniedPermissions,
          overrideGrantedPermissions,
          overrideDeniedPermissions);
    }

    void SetOwner(ObjectInfo objectInfo, SEID owner)
    {
      SetOwnerCmdImpl setOwnerCmd = new SetOwnerCmdImpl(null);
      setOwnerCmd.SetOwner(mServerName, objectInfo, owner);
    }

    void CleanRemovedSeids()
    {
      foreach (KeyValuePair<ObjectInfo, PermissionsTable> kpPermissionByPath in mPermissionsDictionary)
      {
        if (kpPermissionByPath.Value == null)
          continue;

        DeleteRemovedSeids(kpPermissionByPath.Key, kpPermissionByPath.Value.SEIDsToRemove);
        kpPermissionByPath.Value.CleanRemovedSeids();
      }
    }

    void DeleteRemovedSeids(
        ObjectInfo objectInfo, ArrayList seidsToRemove)
    {
      // Each SEID is removed independently. A failure shows the SEID's printable name and the
      // stack trace, then the loop moves on.
      foreach (SEID seid in seidsToRemove)
      {
        try
        {
          Plastic.API.RemovePermissions(mServerName, objectInfo, seid);
        }
        catch (Exception e)
        {
          string message = GetErrorMessage(
              AclSeidName.GetPrintableSeidName(mServerName, seid), e);

          mGuiMessage.ShowError(message);
        }
      }
    }

    static string GetErrorMessage(string v, Exception ex)
    {
      return v + "\r\n" + ex.StackTrace;
    }

    IList<SecuredPathInfo> GetAllSecuredPaths(RepositorySpec repSpec)
    {
      return Plastic.API.GetAllSecuredPaths(
          repSpec);
    }

    IList<SecuredPathInfo> GetSecuredPaths(RepositorySpec repSpec, string cmPath)
    {
      IList<SecuredPathInfo> paths = Plastic.API.GetSecuredPaths(repSpec, cmPath);

      // With no existing path, one is created, marked pending and appended; this relies on the API
      // returning a list that accepts Add.
      if (paths.Count > 0)
        return paths;

      SecuredPathInfo newSecuredPath = CreateInitialSecuredPath(cmPath);
      paths.Add(newSecuredPath);

      return paths;
    }

    SecuredPathInfo CreateSecuredPath(SecuredPathInfo securedPath)
    {
      return Plastic.API.CreateSecuredPath(mRepSpec, securedPath.Path, securedPath.Tag, securedPath.BrIds, null);
    }

    SecuredPathInfo CreateSecuredPath(string path)
    {
      // A new path starts with an empty tag and no branch ids.
      return Plastic.API.CreateSecuredPath(mRepSpec, path, string.Empty, new long[] { }, null);
    }

    void DeleteSecuredPath(SecuredPathInfo securedPath)
    {
      // Errors are shown, not rethrown, so batch callers keep going.
      try
      {
        Plastic.API.DeleteSecuredPath(mRepSpec, securedPath);
      }
      catch (Exception e)
      {
        string message = GetErrorMessage(securedPath.Path, e);
        mGuiMessage.ShowError(message);
      }
    }

    static IList GetApplicablePermissions(ObjectInfo objectInfo)
    {
      IList applicablePermissions = ClientPermissions.GetApplicablePermissionsList(
          objectInfo);

      if (!(objectInfo is SecuredPathInfo))
        return applicablePermissions;

      // Secured paths never offer Delete in the editable list; this relies on the returned list
      // being writable.
      applicablePermissions.Remove(Permissions.Delete);
      return applicablePermissions;
    }

    /// <summary>
    /// The dialog, the views and the logic call back into each other: the Fill methods receive this
    /// logic instance.
    /// </summary>
    public interface IPermissionsDialog
    {
      void SetOwner(string owner);

      void EnableApplyButton();
      void DisableApplyButton();

      void ShowNothingToSaveLabel();
      void HideNothingToSaveLabel();
      void HidePathsPanel();
    }

    public interface IUsersGroupsView
    {
      void FillUserGroupInfo(
          string serverName,
          ObjectInfo objectInfo,
          PermissionsTable permissionsTable,
          PermissionsDialogLogic permissionsDialogLogic);

      void CleanSeidsToAdd();

      void Disable();
    }

    public interface IPermissionsView
    {
      void FillPermissionsInfo(
          ObjectInfo objectInfo,
          PermissionsTable permissionTable,
          IList applicablePermissions,
          SEID owner,
          PermissionsDialogLogic permissionsDialogLogic);

      void Disable();
    }

    public interface ISecuredPathsView
    {
      void FillPathsInfo(
          RepositoryInfo repInfo,
          WorkspaceInfo wkInfo,
          PathsTable pathsTable,
          PermissionsDialogLogic permissionsDialogLogic,
          IPermissionsDialog permissionsDialog);

      void ShowAddButton();
      void HideAddButton();
    }

    /// <summary>
    /// The object being edited. It is replaced by server info on load, by the selected path, or by
    /// a path recreated in SetPermissions.
    /// </summary>
    ObjectInfo mObjectInfo;
    string mCmPath;

    bool mbIsOwner;
    SEID mOwner;

    PermissionsTable mPermissionTable;
    IList mApplicablePermissions;
    /// <summary>
    /// Per-object table cache, where a null value means not loaded yet. It starts null until a load
    /// or SaveAclInfo creates it.
    /// </summary>
    Dictionary<ObjectInfo, PermissionsTable> mPermissionsDictionary;

    /// <summary>
    /// Path created during the initial load and not yet confirmed by a save.
    /// </summary>
    SecuredPathInfo mPendingToConfirm;

    readonly ISecuredPathsView mSecuredPathsView;
    readonly IPermissionsView mPermissionsView;
    readonly IUsersGroupsView mUserGroupView;
    readonly IPermissionsDialog mPermissionsDialog;
    readonly IProgressControls mProgressControls;
    readonly IGuiMessage mGuiMessage;
    readonly string mServerName;

    readonly WorkspaceInfo mWkInfo;
    readonly RepositorySpec mRepSpec;
  }
}
