/*
 * Implements IPlasticAPI as one facade for the GUI, covering workspaces, repositories, users and
 * security, branches, labels, changesets, diffs, shelves, check-ins, attributes, code reviews,
 * locks and subscriptions, and forwards each call to lower-level services. Many methods first turn
 * a RepositorySpec into a RepositoryInfo through GetRepositoryInfo. They then call either a fresh
 * BaseCommandsImpl from GetBaseCommandsImpl or a handler that CmConnection.Get() returns for the
 * repository's server. Because each GetBaseCommandsImpl call builds a new instance, a notifier set
 * with SetNotifier only reaches calls made on that same instance. Failures are rethrown in some
 * methods and, in others, logged through mLog and turned into empty, null, false or -1 results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Acl;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.CheckIn;
using Codice.Client.BaseCommands.CheckIn.CodeReview;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.BaseCommands.IssueTracker;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Replication;
using Codice.Client.BaseCommands.SearchChanges;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.Client.GameUI.Checkin;
using Codice.Client.GameUI.Trees;
using Codice.Client.IssueTracker;
using Codice.Client.Common;
using Codice.Client.Common.Connection;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Locks;
using Codice.Client.Common.Xlinks;
using Codice.Utils;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Selectors;
using Codice.CM.Common.Serialization.Replication;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Common.Workspaces;
using Codice.CM.Interfaces;
using Codice.CM.SEIDInfo;

using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.Replication;
using PlasticGui.WorkspaceWindow.BranchExplorer;
using PlasticGui.WorkspaceWindow.BranchExplorer.Filters;

using Codice.CM.WorkspaceServer;
using Codice.CM.WorkspaceServer.Tree.GameUI;

namespace PlasticGui
{
    public partial class PlasticAPI : IPlasticAPI
    {
        /// <summary>
        /// Asks the connection which security working mode the given server uses. CheckCredentials
        /// takes such a mode to decide how the password is ciphered before it is sent.
        /// </summary>
        public SEIDWorkingMode GetWorkingMode(string server)
        {
            return CmConnection.Get().GetServerSecurityWorkingMode(server);
        }

        /// <summary>
        /// Validates a user against a server by asking it for a SEID with the ciphered password.
        /// Nothing here catches errors, so a rejected login surfaces as whatever GetSEIDFromServer
        /// throws.
        /// </summary>
        public void CheckCredentials(
            string server,
            SEIDWorkingMode mode,
            string user,
            string password)
        {
            // In UP mode an empty password is replaced by the local user ID before ciphering. This
            // must happen first, because GetCipherPassword turns an empty password into an empty
            // string.
            if (mode == SEIDWorkingMode.UPWorkingMode && String.IsNullOrEmpty(password))
                password = new WinSEIDInfo().GetLocalUserID();

            // The SEID returned by the server is discarded. The call matters here only for whether
            // it succeeds or throws.
            CmConnection.Get().GetSEIDFromServer(
                server,
                user,
                GetCipherPassword(mode, password));
        }

        public WorkspaceInfo GetWorkspaceFromPath(string wkPath)
        {
            return GetBaseCommandsImpl().GetWorkspaceFromPath(wkPath);
        }

        /// <summary>
        /// Goes through the connection's workspace handler instead of the base commands, passing
        /// false as the second argument of its path lookup.
        /// </summary>
        public WorkspaceInfo GetWorkspaceFromPathOnCache(string wkPath)
        {
            return CmConnection.Get().GetWorkspaceHandler().
                GetWorkspaceFromPath(wkPath, false);
        }

        public WorkspaceInfo GetWorkspaceFromId(Guid wkId)
        {
            return GetBaseCommandsImpl().GetWorkspaceFromId(wkId);
        }

        /// <summary>
        /// Builds one GUI entry per registered workspace. When the workspace's selector can be
        /// read, the entry also gets the normalized repository spec and the prefixed object spec.
        /// </summary>
        public List<PlasticGui.WorkspaceWindow.Home.Workspaces.WorkspaceGuiEntry>
            GetAllWorkspaces()
        {
            List<PlasticGui.WorkspaceWindow.Home.Workspaces.WorkspaceGuiEntry> result =
                new List<PlasticGui.WorkspaceWindow.Home.Workspaces.WorkspaceGuiEntry>();

            // A null workspace list from the base commands yields an empty result instead of an
            // exception.
            IList wks = GetBaseCommandsImpl().GetWorkspaceList();
            if (wks == null)
                return result;

            foreach (WorkspaceInfo wkInfo in wks)
            {
                SelectorInformation selectorInfo = null;

                // A failure to read one workspace's selector is logged and does not stop the loop,
                // so a broken workspace is still listed.
                try
                {
                    selectorInfo = GetSelectorUserInformation(wkInfo);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Unable to get selector for workspace '{0}': {1}",
                        wkInfo.Name, ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);
                }

                // Workspaces with no selector information, or with no repository named in it, are
                // listed with only their WorkspaceInfo.
                if (selectorInfo == null || selectorInfo.RepSpec == null)
                {
                    result.Add(new PlasticGui.WorkspaceWindow.Home.Workspaces.
                        WorkspaceGuiEntry(wkInfo));
                    continue;
                }

                // The spec is regenerated through the organization resolver, and its text is
                // written back into selectorInfo. GetPrefixedObjectSpec and the new entry
                // therefore both see the resolved form.
                SpecGenerator specGenerator = new SpecGenerator();
                RepositorySpec repSpec = specGenerator.GenRepositorySpec(
                    false, selectorInfo.RepSpec,
                    CmConnection.Get().UnityOrgResolver);

                selectorInfo.RepSpec = repSpec.ToString();

                result.Add(new PlasticGui.WorkspaceWindow.Home.Workspaces.
                    WorkspaceGuiEntry(
                        wkInfo,
                        selectorInfo.GetPrefixedObjectSpec(),
                        repSpec));
            }

            return result;
        }

        /// <summary>
        /// Returns the base commands' array unchanged, with no null handling, unlike
        /// GetAllWorkspaces.
        /// </summary>
        public WorkspaceInfo[] GetAllWorkspacesArray()
        {
            return GetBaseCommandsImpl().GetWorkspaceList();
        }

        public WorkspaceInfo AddExistingWorkspace(string path)
        {
            return GetBaseCommandsImpl().AddExistingWorkspace(path);
        }

        /// <summary>
        /// Reads the server's web admin port and protocol, with a fixed fallback for servers that
        /// do not offer the method.
        /// </summary>
        public WebadminAddress GetServerWebPortAndProtocol(string server)
        {
            try
            {
                return CmConnection.Get().GetInfoHandler(server).GetWebadminPortAndProtocol();
            }
            catch (Exception ex)
            {
                // Only a not-supported-method error is absorbed. In that case the result is a
                // WebadminAddress built from port 7178 and false, the fallback the log message
                // calls the default port.
                if (NotSupportedMethod.IsNotSupportedMethodError(ex))
                {
                    mLog.ErrorFormat("The GetWebadminPortAndProtocol method is not available on the server'{0}'. " +
                        "Using the default " +
                        "port: {1}", server, ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);
                    return new WebadminAddress(7178, false);
                }

                // Any other failure is logged, and the bare throw then rethrows it with its
                // original stack trace.
                mLog.ErrorFormat("Unable to obtain the webadmin port and protocol for the server'{0}': {1}",
                    server, ex.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Lists a server's repositories using the FilterErased repository type. When
        /// bFilterDeleted is set, repositories that RepositoryInfo.IsDeleted reports are also
        /// dropped.
        /// </summary>
        public List<RepositoryInfo> GetAllRepositories(
            string server,
            bool bFilterDeleted)
        {
            return DoGetAllRepositories(server, bFilterDeleted, RepositoryType.FilterErased);
        }

        public List<RepositoryInfo> GetAllRepositories(
            string server,
            bool bFilterDeleted,
            RepositoryType repositoryType)
        {
            return DoGetAllRepositories(server, bFilterDeleted, repositoryType);
        }

        /// <summary>
        /// Saves the given profile as a temporary profile before listing, then lists the same way
        /// as the two-argument overload.
        /// </summary>
        public List<RepositoryInfo> GetAllRepositories (
            string server,
            bool bFilterDeleted,
            ServerProfile profile)
        {
            ProfilesConfig.SaveTemporaryProfile(profile);

            return DoGetAllRepositories(server, bFilterDeleted, RepositoryType.FilterErased);
        }

        /// <summary>
        /// Shared by the three server-based GetAllRepositories overloads. It resolves the typed
        /// server name once, asks for the list, filters it and stamps each entry with the resolved
        /// server.
        /// </summary>
        List <RepositoryInfo> DoGetAllRepositories(
            string server,
            bool bFilterDeleted,
            RepositoryType repositoryType)
        {
            // The server text is resolved through the organization resolver. The same resolved
            // name is used for the request and is written onto every returned entry.
            string resolvedServer = ResolveServer.FromUserInput(server,
                CmConnection.Get().UnityOrgResolver);

            RepositoryInfo[] repositories =
                GetBaseCommandsImpl().GetRepositoryList(resolvedServer, repositoryType);

            List<RepositoryInfo> result = new List <RepositoryInfo> ();

            foreach (RepositoryInfo repository in repositories)
            {
                // Deleted repositories are skipped only when the caller asked for filtering;
                // otherwise every listed repository is kept.
                if (bFilterDeleted && RepositoryInfo.IsDeleted(repository))
                    continue;

                // Each kept repository is stamped with the resolved server name that the listing
                // was made against.
                repository.SetExplicitResolvedServer(resolvedServer);
                result.Add(repository);
            }

            return result;
        }

        public ResolvedUser GetCurrentUser(string server)
        {
            // Uses the SEID the connection holds for the server and pairs it with the name
            // UserInfo resolves for it on that server.
            SEID currentSeid = Plastic.API.GetRemoteSeidForServer(server);

            return new ResolvedUser(currentSeid, GetUserName(server, currentSeid));
        }

        public List<ResolvedUser> ResolveUserNamesOnServer(
            string server, List<SEID> seids)
        {
            // ResolveUserNamesOnServer and GetUserNames forward to the same UserInfo call and
            // return the same list.
            return UserInfo.Get().ResolveUserNamesOnServer(server, seids);
        }

        public string GetUserName(string server, SEID seid)
        {
            return UserInfo.Get().GetNameFromSeidOnServer(server, seid);
        }

        public List<ResolvedUser> GetUserNames(string server, List<SEID> seids)
        {
            return UserInfo.Get().ResolveUserNamesOnServer(server, seids);
        }

        public SecurityMember[] GetUsers(
            string server,
            string serverSideFilter)
        {
            // The filter string is forwarded to the server's security handler, and the array it
            // returns is passed back unchanged.
            return CmConnection.Get().GetSecurityHandler(server).GetUsers(
                serverSideFilter);
        }

        public SecurityMember[] GetGroups(
            string server,
            string serverSideFilter)
        {
            return CmConnection.Get().GetSecurityHandler(server).GetGroups(
                serverSideFilter);
        }

        public SecurityMember[] GetSecurityMembers(
            string server,
            string serverSideFilter)
        {
            return CmConnection.Get().GetSecurityHandler(server).GetSecurityMembers(
                serverSideFilter);
        }

        public SecurityMember[] GetGroupMembers(
            string server,
            string groupName,
            bool solveGroupMembersRecursively)
        {
            // solveGroupMembersRecursively is passed straight to the security handler, which
            // decides how nested groups are expanded.
            return CmConnection.Get().GetSecurityHandler(server).GetGroupMembers(
                groupName,
                solveGroupMembersRecursively);
        }

        public SecurityMember GetSecurityMemberFromName(
            string server,
            string name)
        {
            return CmConnection.Get().GetSecurityHandler(server).
                GetSecurityMemberFromName(name);
        }

        public SEID GetSeidFromName(
            string server,
            string name,
            bool isGroup)
        {
            // isGroup tells the security handler whether name is to be looked up as a group or as
            // a user.
            return CmConnection.Get().GetSecurityHandler(server).
                GetSEIDFromName(name, isGroup);
        }

        public OidcSignInInfo GetOidcSignInUrl(
            string server,
            Guid state)
        {
            // The state GUID is forwarded unchanged to the connection, which builds the sign-in
            // information for that server.
            return CmConnection.Get().GetOidcSignInUrlFromServer(server, state);
        }

        public SamlSignOnInfo GetSamlSignInUrl(
            string server,
            Guid id)
        {
            return CmConnection.Get().GetSamlSignOnInfoFromServer(server, id);
        }

        public List<RepositoryInfo> GetAllRepositories(bool bFilterDeleted)
        {
            // This overload has no server argument, so the whole listing, including the deleted
            // filter, is left to the base commands with no server resolution or stamping here.
            return GetBaseCommandsImpl().GetAllRepositories(bFilterDeleted);
        }

        public RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo)
        {
            return SelectorHandler.Get().GetRepositorySpec(wkInfo);
        }

        public bool CheckServerConnection(string repServer)
        {
            return ConnectionChecker.CheckConnection(repServer);
        }

        public bool CheckRepositoryExists(string repServer, string repName)
        {
            return GetBaseCommandsImpl().CheckRepositoryExists(repServer, repName);
        }

        public RepositoryInfo CreateRepository(string repServer, string repName)
        {
            return GetBaseCommandsImpl().MkRepository(repServer, repName);
        }

        public void UndeleteRepository(RepositoryInfo repInfo)
        {
            // Restores a deleted repository by adding it back under a name built from "rep_" and
            // the text of repInfo.Id, keeping its old name and server.
            GetBaseCommandsImpl().AddRepository(
                string.Format("rep_{0}", repInfo.Id.ToString()),
                repInfo.Name,
                repInfo.Server);
        }

        public RepositoryInfo RenameRepository(RepositoryInfo repInfo, string newName)
        {
            return GetBaseCommandsImpl().RenameRepository(repInfo, newName);
        }

        public void RemoveRepository(RepositoryInfo repInfo)
        {
            GetBaseCommandsImpl().RemoveRepository(repInfo);
        }

        public WorkspaceInfo CreateWorkspace(
            string wkPath,
            string wkName,
            string repName)
        {
            // The organization resolver is passed along with the repository name when the
            // workspace is created.
            return GetBaseCommandsImpl().MkWorkspace(wkPath, wkName,
                repName, CmConnection.Get().UnityOrgResolver);
        }

        public WorkspaceInfo CreateDynamicWorkspace(
            string wkPath,
            string wkName,
            string repName)
        {
            return GetBaseCommandsImpl().MkDynamicWorkspace(wkPath, wkName,
                repName, CmConnection.Get().UnityOrgResolver);
        }

        public void WaitUntilDynamicWorkspaceIsMounted(
            WorkspaceInfo wkInfo,
            TimeSpan maxWaitTime)
        {
            // The wait, bounded by maxWaitTime, is left entirely to the connection's workspace
            // handler.
            CmConnection.Get().GetWorkspaceHandler().
                WaitUntilDynamicWorkspaceIsMounted(wkInfo, maxWaitTime);
        }

        public WorkspaceInfo CreateTemporaryWorkspace(RepositorySpec repSpec)
        {
            return GetBaseCommandsImpl().MkTemporaryWorkspace(repSpec);
        }

        public WorkspaceInfo RenameWorkspace(WorkspaceInfo wkInfo, string newName)
        {
            return GetBaseCommandsImpl().RenameWorkspace(wkInfo, newName);
        }

        public void RemoveWorkspace(WorkspaceInfo wkInfo)
        {
            // Removes the workspace, passing false as the base commands' second argument.
            GetBaseCommandsImpl().RmWorkspace(wkInfo, false);
        }

        public QueryResult FindQuery(WorkspaceInfo wkInfo, string query)
        {
            // Workspace-scoped queries format dates with the FindOutputDateFormat from the client
            // configuration. The repository-scoped overloads below pass no date format.
            string dateFormat = ClientConfig.Get().GetClientConfigData().FindOutputDateFormat;

            return GetBaseCommandsImpl().FindQuery(wkInfo, query, dateFormat,
                CmConnection.Get().UnityOrgResolver);
        }

        public QueryResult FindQuery(RepositoryInfo repInfo, string query)
        {
            return GetBaseCommandsImpl().FindQuery(repInfo, query,
                CmConnection.Get().UnityOrgResolver);
        }

        public QueryResult FindQuery(RepositorySpec repSpec, string query)
        {
            // Resolves the spec to a RepositoryInfo first, then runs the same repository-scoped
            // query as the overload above.
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            return GetBaseCommandsImpl().FindQuery(repInfo, query,
                CmConnection.Get().UnityOrgResolver);
        }

        /// <summary>
        /// Returns the GUIDs of branches, changesets or labels that match a find condition in one
        /// repository. An empty condition, no result, or any error gives an empty set.
        /// </summary>
        public HashSet<Guid> FindGuids(
            RepositorySpec repSpec,
            WorkspaceInfo wkInfo,
            string condition,
            ObjectType objectType)
        {
            HashSet<Guid> result = new HashSet<Guid>();

            if (String.IsNullOrEmpty(condition))
                return result;

            // Unknown object types fall back to branches through GetFindObjectForRule.
            string typeName = GetFindObjectForRule(objectType);

            // For example, ObjectType.Changeset with condition "owner = 'me'" gives "find
            // changesets where owner = 'me' on repository '" followed by the repSpec text and a
            // closing "'".
            string query = string.Format(
            "find {0} where {1} on repository '{2}'", typeName,
                condition, repSpec);

            try
            {
                QueryResult queryResult = FindQuery(wkInfo, query);

                // A null query result, a null result array or an empty one all end as an empty
                // set. Only the first result list is read after this check.
                if (queryResult == null || queryResult.Result == null
                    || queryResult.Result.Length == 0)
                {
                    return result;
                }

                // Label results are turned into GUIDs with a separate server lookup by label id.
                // Branches and changesets take the GUID carried in each query result object.
                if (objectType == ObjectType.Label)
                    return GetLabelGuids(repSpec, queryResult.Result[0]);

                foreach (RepObjectInfo repObjectInfo in queryResult.Result[0])
                    result.Add(repObjectInfo.GUID);

                return result;
            }
            catch (Exception ex)
            {
                // Errors are logged with the full query text and then swallowed, so callers cannot
                // tell a failed query from one with no matches.
                mLog.ErrorFormat("Error executing query \"{0}\": {1}",
                    query, ex.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, ex.StackTrace);

                return result;
            }
        }

        public string SwitchWorkspaceSelector(
            WorkspaceInfo wkInfo,
            SwitchToSelectorEntry[] entries)
        {
            // Returns the selector text the base commands build for the switch entries.
            // SetSelectorForWorkspace passes text built this way on to SetSelector.
            return GetBaseCommandsImpl().SwitchWorkspaceSelector(wkInfo, entries);
        }

        public void SetSelector(
            WorkspaceInfo wkInfo,
            string selector,
            SetSelectorFlags flags)
        {
            GetBaseCommandsImpl().SetSelector(wkInfo, selector, flags);
        }

        /// <summary>
        /// Reports whether the file watcher of a workspace hit its watch limit. This is always
        /// false on Windows and macOS, and also false when no watcher reader is cached for the
        /// workspace.
        /// </summary>
        public bool IsFsReaderWatchLimitReached(WorkspaceInfo wkInfo)
        {
            if (PlatformIdentifier.IsWindows() ||
                PlatformIdentifier.IsMac())
                return false;

            WorkspaceWatcherFsNodeReadersCache fsNodeReadersCache =
                WorkspaceWatcherFsNodeReadersCache.Get();

            IWatcherFsReader watcherFsReader;

            // Only a reader already present in the WorkspaceWatcherFsNodeReadersCache is asked,
            // and none is created here.
            if (!fsNodeReadersCache.TryGetWorkspaceFsNodeReader(
                wkInfo, out watcherFsReader))
                return false;

            return watcherFsReader.IsWatchLimitReached();
        }

        public List<ChangeInfo> GetChanges(
            WorkspaceInfo wkInfo,
            List<string> basePaths,
            WorkspaceStatusOptions options)
        {
            // Runs a status over basePaths with unlimited recursion and no extra argument, and
            // keeps only the change list from the result.
            WorkspaceStatusResult workspaceStatusResult =
                new WorkspaceStatusCmdImpl(null).GetChanges(
                    wkInfo, basePaths, options,
                    null, RecursionDepth.Unlimited);
            return workspaceStatusResult.Changes;
        }

        public WorkspaceStatusResult GetChanges(
            WorkspaceInfo wkInfo,
            WorkspaceStatusOptions options,
            MovedMatchingOptions matchingOptions)
        {
            // Unlike the overload above, this returns the whole status result and takes
            // caller-supplied moved-matching options.
            WorkspaceStatusResult workspaceStatusResult =
                new WorkspaceStatusCmdImpl(null).GetChanges(
                    wkInfo, options, matchingOptions);
            return workspaceStatusResult;
        }

        public List<ChangeInfo> SearchMatches(
            WorkspaceInfo wkInfo,
            string path,
            double allowedChangesPerUnit)
        {
            // Only AllowedChangesPerUnit is set, so every other matching option keeps its
            // MovedMatchingOptions default.
            MovedMatchingOptions matchingOptions = new MovedMatchingOptions();
            matchingOptions.AllowedChangesPerUnit = allowedChangesPerUnit;

            WorkspaceStatusCmdImpl impl = new WorkspaceStatusCmdImpl(null);

            return impl.GetChangeMatches(
                wkInfo, path, matchingOptions);
        }

        public bool IsIncomingChangesInProgress(WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetOperationsHandler().
                IsIncomingChangesInProgress(wkInfo);
        }

        public ICheckinOperation CreateCheckInOperation()
        {
            return GetBaseCommandsImpl().CreateCheckInOperation();
        }

        public IPartialCheckinOperation CreatePartialCheckinOperation(
            WorkspaceInfo wkInfo,
            CheckinProgress progress,
            bool bKeepLock,
            bool bShelve)
        {
            // Builds the partial check-in operation directly. bKeepLock and bShelve go unchanged
            // into the CheckinOperation constructor.
            return new CheckinOperation(
                wkInfo, progress, bKeepLock, bShelve);
        }

        public WkAddResult Add(
            WorkspaceInfo wkInfo,
            string[] paths,
            AddOptions options,
            out IList checkouts)
        {
            // The two nulls leave the base commands' extra Add parameters empty. The base commands
            // fill checkouts.
            return GetBaseCommandsImpl().Add(
                wkInfo, paths, options, null, null, out checkouts);
        }

        public WkCheckoutResult Checkout(
            WorkspaceInfo wkInfo,
            string[] paths)
        {
            // Checks out with false as the third argument. A failed after-checkout trigger is
            // turned into an exception below.
            WkCheckoutResult result =
                GetBaseCommandsImpl().CheckOut(wkInfo, paths, false);

            // When the after-checkout trigger failed, its stored exception is thrown, so callers
            // only receive a result when the trigger did not fail.
            if (result.HasTriggerFailed)
                throw result.AfterTriggerException;

            return result;
        }

        public WkCheckoutResult Checkout(
            WorkspaceInfo wkInfo,
            string[] paths,
            CheckoutModifiers options)
        {
            // Same as the overload above, but caller-chosen CheckoutModifiers replace the fixed
            // false argument.
            WkCheckoutResult result =
                GetBaseCommandsImpl().CheckOut(wkInfo, paths, options);

            if (result.HasTriggerFailed)
                throw result.AfterTriggerException;

            return result;
        }

        public Codice.Client.Commands.CheckIn.CheckinResult ShelveChanges(
            WorkspaceInfo wkInfo,
            string[] paths,
            string comment,
            List<string> localPathsToInclude)
        {
            // Shelves the given paths through ShelvesetCommon. localPathsToInclude goes to the
            // shelve operation, and the last argument is null.
            CheckinParams parameters = new CheckinParams();
            parameters.paths = paths;
            parameters.comment = comment;
            // The time is left at DateTime.MinValue, the same value the other check-in and shelve
            // paths here use.
            parameters.time = DateTime.MinValue;
            // Recurse takes in directory contents, Partial marks a partial operation, and
            // DontUpdateCheckouts is included. ShelvePendingChangesWithOptions uses
            // CheckOutAsCheckedIn in place of that last flag.
            parameters.flags = CheckinFlags.Recurse
                | CheckinFlags.Partial
                | CheckinFlags.DontUpdateCheckouts;

            return ShelvesetCommon.RunShelveOperation(
                wkInfo,
                parameters,
                localPathsToInclude,
                null);
        }

        public void UndoShelvedChanges(
            WorkspaceInfo wkInfo,
            List<string> paths,
            List<string> skippedLocks)
        {
            // Undoes the shelved paths with both Shelve and LocallyCheckedinToPrivate set.
            // skippedLocks is passed through for the base commands to use.
            GetBaseCommandsImpl().UndoCheckout(
                wkInfo,
                paths,
                skippedLocks,
                UndoCheckoutModifiers.Shelve |
                    UndoCheckoutModifiers.LocallyCheckedinToPrivate);
        }

        public void UndoCheckout(
            WorkspaceInfo wkInfo,
            string[] paths,
            ICmdNotifier notifier)
        {
            // The notifier is set on this same instance before the undo. A separate
            // GetBaseCommandsImpl call would return a new instance without it.
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // The default modifier is LocallyCheckedinToPrivate, and no skipped-locks list is
            // given.
            cmd.UndoCheckout(wkInfo, paths, null, UndoCheckoutModifiers.LocallyCheckedinToPrivate, null);
        }

        public void UndoCheckout(
            WorkspaceInfo wkInfo,
            string[] paths,
            ICmdNotifier notifier,
            UndoCheckoutModifiers flags)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // Same as above, but the caller chooses the UndoCheckoutModifiers.
            cmd.UndoCheckout(wkInfo, paths, null, flags, null);
        }

        public LocalChangesApplierResult
            ApplyLocalChanges(
                WorkspaceInfo wkInfo,
                List<ChangeInfo> changes,
                LocalChangesApplierMode applierMode,
                ChangeTypes typesToApply)
        {
            // Uses an applier bound to this workspace and mode. Only the change types in
            // typesToApply are applied, and the third argument is true.
            LocalChangesApplier applier = new LocalChangesApplier(wkInfo, applierMode);

            return applier.ApplyLocalChanges(changes, typesToApply, true);
        }

        public Codice.CM.Common.EnumRevisionType ChangeRevisionType(
            WorkspaceInfo wkInfo, string path, Codice.CM.Common.EnumRevisionType type)
        {
            return GetBaseCommandsImpl().ChangeRevisionType(wkInfo, path, type);
        }

        public List<ErrorMessage> ApplyPartialShelveset(
            WorkspaceInfo wkInfo,
            ChangesetInfo shelveInfo,
            IToolLauncher xMergeLauncher,
            UpdateProgress updateProgress)
        {
            // Conflicts in the shelveset are resolved with a "forced" resolution that takes the
            // yours contributor, with both boolean options false.
            return GetBaseCommandsImpl().ApplyPartialShelveset(
                wkInfo,
                shelveInfo,
                new Codice.Client.BaseCommands.Merge.MergeResolutionOptions(
                    "forced", MergeContributorType.yours, false, false),
                xMergeLauncher,
                updateProgress);
        }

        public void UndoCheckout(
            WorkspaceInfo wkInfo,
            IList<string> paths,
            IList<string> skippedLocks,
            UndoCheckoutModifiers flags)
        {
            // The list-based overload installs no notifier and passes skippedLocks and flags
            // straight through.
            GetBaseCommandsImpl().UndoCheckout(wkInfo, paths, skippedLocks, flags, null);
        }

        public List<string> UndoUnchanged(WorkspaceInfo wkInfo, List<string> paths)
        {
            // Undoes checkouts on the given paths with UncoUnchangedModifiers.None. The list the
            // base commands return is passed back.
            return GetBaseCommandsImpl().UncoUnchanged(wkInfo, paths, UncoUnchangedModifiers.None);
        }

        public WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path)
        {
            // Without the bRecurse argument the tree is read non-recursively; the overload below
            // lets the caller choose.
            return GetBaseCommandsImpl().GetWorkspaceTree(
                wkInfo, path, false);
        }

        public WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool bRecurse)
        {
            return GetBaseCommandsImpl().GetWorkspaceTree(
                wkInfo, path, bRecurse);
        }

        public WorkspaceTreeNode GetWorkspaceTreeNode(WorkspaceInfo wkInfo, string path)
        {
            return GetBaseCommandsImpl().GetWorkspaceTreeNodeFromPath(wkInfo, path);
        }

        public IList<RevisionMerge> GetRevisionMerges(
            string serverName, Codice.CM.Common.RepId repId, long objId, Codice.CM.Common.ObjectType type, MergeChangeType changeType)
        {
            return GetBaseCommandsImpl().GetRevisionMerges(serverName, repId, objId, type, changeType);
        }

        public void DeleteLabel(RepositorySpec repSpec, MarkerInfo labelInfo)
        {
            // Deletes the label using the repository id and label id carried by labelInfo. repSpec
            // only supplies the server.
            CmConnection.Get().
                GetMarkerHandler(repSpec.Server).
                    DeleteMarker(labelInfo.RepId, labelInfo.Id);
        }

        public void MoveChangeset(RepositorySpec repSpec, ChangesetInfo csetInfo, BranchInfo brInfo)
        {
            GetBaseCommandsImpl().MoveChangeset(
                GetRepositoryInfo(repSpec), csetInfo, brInfo);
        }

        public bool DeleteChangeset(RepositorySpec repSpec, ChangesetInfo changesetInfo)
        {
            // As with labels, the repository id comes from changesetInfo, and repSpec only picks
            // the server's item handler.
            return CmConnection.Get().GetItemHandler(repSpec.Server).DeleteChangeset(changesetInfo.RepId,
                changesetInfo.ChangesetId);
        }

        public MarkerInfo RenameLabel(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            string newName)
        {
            // The new name is trimmed, so leading or trailing whitespace never becomes part of the
            // label name.
            return GetBaseCommandsImpl().RenameLabel(
                GetRepositoryInfo(repSpec), labelInfo.Id, newName.Trim());
        }

        public bool IsCopied(WorkspaceInfo wkInfo, string path, out bool bReplaced)
        {
            return GetBaseCommandsImpl().IsCopied(wkInfo, path, out bReplaced);
        }

        public bool CheckLabelExists(RepositorySpec repSpec, MarkerInfo mkInfo)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            return CmConnection.Get().GetMarkerHandler(repInfo.Server).
                CheckMarkerExists(repInfo.Id, mkInfo);
        }

        public MarkerInfo MkLabel(RepositorySpec repSpec, string labelName, long changeset, string comment)
        {
            return GetBaseCommandsImpl().MkLabel(
                GetRepositoryInfo(repSpec), labelName, changeset, comment);
        }

        public IList MkLabelInAllXlinkedRepositories(
            IList<ClientXlink> targetXlinks,
            string labelName,
            string comment)
        {
            // Creates the same label in every target xlinked repository. The base commands take
            // the arguments in a different order from this method.
            return GetBaseCommandsImpl().MkLabelInAllXlinkedRepositories(
                labelName,
                comment,
                targetXlinks);
        }

        public void ApplyLabelToWorkspace(WorkspaceInfo wkInfo, RepositorySpec repSpec, MarkerInfo labelInfo)
        {
            // Labels the workspace's content with an existing label by id, passing -1 as the last
            // argument.
            GetBaseCommandsImpl().LabelChangeset(
                repSpec, wkInfo, labelInfo.Id, -1);
        }

        public BranchInfo GetMainBranch(WorkspaceInfo wkInfo)
        {
            // Resolves the workspace's repository spec, then uses the spec-based overload.
            return GetMainBranch(GetRepositorySpec(wkInfo));
        }

        public BranchInfo GetMainBranch(RepositorySpec repSpec)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            return CmConnection.Get().GetBranchHandler(repInfo.Server).
                GetMainBranch(repInfo.Id);
        }

        /// <summary>
        /// Hides branches given as parallel lists, where repSpecs[i] holds branchInfos[i]. They are
        /// grouped so each repository gets one hide call with all its branch ids.
        /// </summary>
        public void HideBranches(
            IList<RepositorySpec> repSpecs,
            IList<BranchInfo> branchInfos)
        {
            Dictionary<RepositorySpec, List<long>> brIdsByRepSpec = GetBranchIdsByRepSpec(repSpecs, branchInfos);

            foreach (KeyValuePair<RepositorySpec, List<long>> entry in brIdsByRepSpec)
            {
                // Each repository spec in the grouping is resolved to a RepositoryInfo once, for
                // the whole batch of its branches.
                BranchCmdImpl.HideBranches(GetRepositoryInfo(entry.Key), entry.Value);
            }
        }

        public void UnhideBranches(
            IList<RepositorySpec> repSpecs,
            IList<BranchInfo> branchInfos)
        {
            Dictionary<RepositorySpec, List<long>> brIdsByRepSpec = GetBranchIdsByRepSpec(repSpecs, branchInfos);

            foreach (KeyValuePair<RepositorySpec, List<long>> entry in brIdsByRepSpec)
            {
                BranchCmdImpl.UnhideBranches(GetRepositoryInfo(entry.Key), entry.Value);
            }
        }

        public void HideBranchesById(
            RepositorySpec repSpec,
            List<long> branchIds)
        {
            // Hides branches already known by id in a single repository, with no grouping step.
            BranchCmdImpl.HideBranches(GetRepositoryInfo(repSpec), branchIds);
        }

        public void UnhideBranchesById(
            RepositorySpec repSpec,
            List<long> branchIds)
        {
            BranchCmdImpl.UnhideBranches(GetRepositoryInfo(repSpec), branchIds);
        }

        public void DeleteBranch(WorkspaceInfo wkInfo, RepositorySpec repSpec,
            BranchInfo branchInfo,
            DeleteBranchOptions deleteBranchOptions)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            // The branch is addressed by the spec "br:" followed by BranchName.
            string branchSpec = "br:" + branchInfo.BranchName;

            GetBaseCommandsImpl().DeleteBranch(wkInfo, repInfo, branchSpec, deleteBranchOptions);
            // The BranchCache entry is dropped only after DeleteBranch returns. If the delete
            // throws, the cache is left untouched.
            BranchCache.InvalidateBranchEntry(
                repInfo, branchInfo);
        }

        public bool WorkspaceHasChanges(WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetWorkspaceTreeHandler().HasChanges(wkInfo);
        }

        public ChangesetInfo GetChangesetInfoFromId(WorkspaceInfo wkInfo, long csId)
        {
            return GetChangesetInfoFromId(GetRepositorySpec(wkInfo), csId);
        }

        /// <summary>
        /// Returns the same loaded changeset as GetCurrentChangesetOnWorkspace.
        /// </summary>
        public long GetLoadedChangeset(WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetWorkspaceTreeHandler().
                GetLoadedChangeset(wkInfo);
        }

        public BranchInfo RenameBranch(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            string newName)
        {
            // Renames by branch spec with a trimmed new name. The parameter is reassigned to the
            // BranchInfo the base commands return, so the caller gets that returned object.
            string branchSpec = "br:" + branchInfo.BranchName;
            branchInfo = GetBaseCommandsImpl().RenameBranch(
                wkInfo, GetRepositoryInfo(repSpec), branchSpec, newName.Trim());

            return branchInfo;
        }

        public BranchInfo GetBranchInfo(
            RepositorySpec repSpec,
            string fullBranchName)
        {
            return GetBaseCommandsImpl().GetBranch(fullBranchName,
                GetRepositoryInfo(repSpec));
        }

        public List<BranchInfo> GetBranchInfos(
            RepositorySpec repSpec, List<long> branchIds)
        {
            // Loads branch infos without GUIDs.
            return GetBranchInfos(GetRepositoryInfo(repSpec), branchIds, false);
        }

        /// <summary>
        /// Loads branch infos for the given ids. When bGetGuids is true, it fetches their GUIDs in
        /// a second server request.
        /// </summary>
        public List<BranchInfo> GetBranchInfos(
            RepositoryInfo repInfo, List<long> branchIds, bool bGetGuids)
        {
            List<BranchInfo> result = CmConnection.Get().
                GetBranchHandler(repInfo.Server).
                    GetBranchInfos(repInfo.Id, branchIds);

            if (!bGetGuids)
                return result;

            // The ids are copied from the returned list, not from branchIds, so each GUID can be
            // matched to a result entry by position.
            long[] branchIdsArray = new long[result.Count];

            for (int i = 0; i < branchIdsArray.Length; i++)
                branchIdsArray[i] = result[i].Id;

            Guid[] guids = CmConnection.Get().
                GetItemHandler(repInfo.Server).
                    GetObjectGuids(repInfo.Id, branchIdsArray);

            // guids[i] is assigned to result[i]. This relies on GetObjectGuids returning GUIDs in
            // the order the ids were given.
            for (int i = 0; i < guids.Length; i++)
            {
                result[i].GUID = guids[i];
            }

            return result;
        }

        public ChangesetInfo GetChangesetInfoFromId(
            RepositorySpec repSpec,
            long csId)
        {
            return GetChangesetInfoFromId(GetRepositoryInfo(repSpec), csId);
        }

        public ChangesetInfo GetChangesetInfoFromId(
            RepositoryInfo repInfo,
            long csId)
        {
            return CmConnection.Get().GetItemHandler(repInfo.Server).
                GetChangesetInfo(repInfo.Id, csId);
        }

        public BranchInfo GetBranchInfo(RepositorySpec repSpec, Guid brGuid)
        {
            return GetBaseCommandsImpl().GetBranchInfo(
                GetRepositoryInfo(repSpec), brGuid);
        }

        public BranchInfo GetBranchInfo(RepositoryInfo repInfo, long brId)
        {
            return GetBaseCommandsImpl().GetBranchInfo(
                repInfo, brId);
        }

        public MarkerInfo GetMarkerInfo(RepositorySpec repSpec, long markerId)
        {
            return GetBaseCommandsImpl().GetMarkerInfo(
                GetRepositoryInfo(repSpec), markerId);
        }
        
        public MarkerInfo GetMarkerInfoByName(RepositorySpec repSpec, string markerName)
        {
            return GetBaseCommandsImpl().GetMarkerInfoByName(
                GetRepositoryInfo(repSpec), markerName);
        }

        public ChangesetInfo GetChangesetInfo(RepositorySpec repSpec, Guid csetGuid)
        {
            return GetBaseCommandsImpl().GetChangesetInfo(
                GetRepositoryInfo(repSpec), csetGuid);
        }

        /// <summary>
        /// Tries the batch GetChangesetsInfo call first. A server without that method raises
        /// MethodNotFoundException, and the private GetChangesetInfos then builds a find query
        /// instead.
        /// </summary>
        List<ChangesetInfo> IPlasticAPI.GetChangesetInfos(
            RepositorySpec repSpec, List<long> csetIds)
        {
            try
            {
                return CmConnection.Get().
                    GetItemHandler(repSpec.Server).
                        GetChangesetsInfo(GetRepositoryInfo(repSpec).Id, csetIds);
            }
            catch (PlasticPipe.PlasticProtocol.Messages.MethodVersion.MethodNotFoundException)
            {
                return GetChangesetInfos(repSpec, csetIds);
            }
        }

        /// <summary>
        /// Changes the comment of a repository object on the server, then refreshes client-side
        /// data that depends on it.
        /// </summary>
        public void UpdateObjectComment(
            RepositorySpec repSpec, RepObjectInfo repObject, string newComment)
        {
            // A null object or a negative id does nothing. For example, an object with Id -1 is
            // never sent.
            if (repObject == null || repObject.Id < 0)
                return;

            // The comment is set on the caller's object before the server call, so that object
            // holds the new comment even if UpdateObject throws.
            repObject.Comment = newComment;

            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            CmConnection.Get().GetItemHandler(repInfo.Server).
                UpdateObject(repInfo.Id, repObject);

            // Branch comment changes also drop the branch's BranchCache entry.
            if (repObject is BranchInfo)
            {
                BranchInfo branch = (BranchInfo)repObject;
                BranchCache.InvalidateBranchEntry(
                    repInfo, branch);
            }

            // Changeset comment changes are also passed, with the changeset id, to
            // UpdateChangeRequestsAppliedInChangeset.
            if (repObject is ChangesetInfo)
            {
                ChangesetInfo changeSet = (ChangesetInfo)repObject;
                UpdateChangeRequestsAppliedInChangeset.Update(
                    repInfo, changeSet.ChangesetId, newComment);
            }
        }

        /// <summary>
        /// Returns the replication sources of one object; a null object gives an empty list.
        /// </summary>
        public IList<ReplicationSourceInfo> GetReplicationSources(
            RepositorySpec repSpec, RepObjectInfo repObject)
        {
            List<ReplicationSourceInfo> result = new List<ReplicationSourceInfo>();

            if (repObject == null)
                return result;

            // The handler takes a list of ids, so the single object id is wrapped in a one-element
            // list.
            List<long> ids = new List<long>();
            ids.Add(repObject.Id);

            IList replicationSources = CmConnection.Get().
                GetReplicationHandler(repSpec.Server).
                    GetReplicationSourcesForObjects(repObject.RepId, ids);

            // The untyped IList from the handler is copied into a typed list. Each element is cast
            // to ReplicationSourceInfo.
            foreach (ReplicationSourceInfo replicationInfo
                     in replicationSources)
                result.Add(replicationInfo);

            return result;
        }

        public SerializedReplicationSyncStatus
            GetReplicationSyncStatus(
                RepositoryInfo sourceRepository,
                RepositoryInfo destinationRepository,
                BranchesFilter filter)
        {
            // The credentials are for the destination server, while the handler that computes the
            // status belongs to the source server.
            Credentials creds = CmConnection.Get().GetRemoteCreds(destinationRepository.Server);

            IReplicationHandler replicationHandler = CmConnection.Get().GetReplicationHandler(sourceRepository.Server);

            return replicationHandler.GetReplicationSyncStatus(
                sourceRepository, destinationRepository, creds, filter);
        }

        /// <summary>
        /// Runs one branch replication through the given operation, picking credentials for the
        /// remote side.
        /// </summary>
        public void RunReplica(DirectReplicationOperation operation,
                               BranchReplicationData replicationData)
        {
            // A push uses the destination server's credentials, and any other type uses the source
            // server's. For example, pushing a local branch to a remote server uses the remote's
            // credentials.
            Credentials creds = replicationData.Type == ReplicationType.Push ?
                CmConnection.Get().GetRemoteCreds(replicationData.DestinationRepSpec.Server) :
                CmConnection.Get().GetRemoteCreds(replicationData.SourceRepSpec.Server);

            // GUIDs are validated and translated without a translation table. The final argument
            // is true for every type except Push.
            operation.Run(
                GetRepositoryInfo(replicationData.SourceRepSpec),
                replicationData.BranchInfo,
                GetRepositoryInfo(replicationData.DestinationRepSpec),
                creds,
                replicationData.FetchOptions,
                EnumReplicationSEIDTranslationMode.ValidateAndTranslateGuids,
                null, // no translation table
                replicationData.Type != ReplicationType.Push);
        }

        public Guid GetObjectGuid(RepositorySpec repSpec, long objectId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            // The repository id is taken from the resolved RepositoryInfo, but the handler is
            // chosen by repSpec.Server.
            return CmConnection.Get().GetReplicationHandler(repSpec.Server).
                GetObjectGuid(repInfo.Id, objectId);
        }

        public BranchInfo MkBranch(
            RepositorySpec repSpec,
            string fullBranchName,
            long changeset,
            string comment)
        {
            // fullBranchName is created from the given changeset with the comment, through the
            // base commands.
            return GetBaseCommandsImpl().CreateBranch(
                GetRepositoryInfo(repSpec), fullBranchName, changeset, comment);
        }

        public bool CheckBranchExists(RepositorySpec repSpec, BranchInfo brInfo)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            // The caller's BranchInfo is modified: its RepId is set to the resolved repository id
            // before the existence check.
            brInfo.RepId = repInfo.Id;

            return CmConnection.Get().GetBranchHandler(repSpec.Server).
                CheckBranchExists(brInfo);
        }

        public bool IsBranchEmpty(RepositorySpec repSpec, long branchId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            return CmConnection.Get().GetBranchHandler(repInfo.Server).
                IsBranchEmpty(repInfo.Id, branchId);
        }

        public void UpdateBranchHead(
            RepositorySpec repSpec,
            long branchId,
            long changesetId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            // Sets the branch head to changesetId through the branch handler of the repository's
            // server.
            CmConnection.Get().GetBranchHandler(repInfo.Server).
                UpdateBranchHead(repInfo.Id, branchId, changesetId);
        }

        /// <summary>
        /// Creates a child branch of branchInfo at the changeset loaded in the workspace, with an
        /// empty comment.
        /// </summary>
        public BranchInfo CreateChildBranch(
            WorkspaceInfo wkInfo,
            BranchInfo branchInfo,
            string title)
        {
            // The child name is the parent name, a slash and the title. For example, "/main" and
            // "fix" give "/main/fix".
            string branchName = String.Format("{0}/{1}",
                branchInfo.Name, title);

            return MkBranch(GetRepositorySpec(wkInfo), branchName,
                GetCurrentChangesetOnWorkspace(wkInfo), string.Empty);
        }

        public BranchInfo CreateChildBranch(
            RepositorySpec repSpec,
            BranchInfo parentBranchInfo,
            string name,
            string comment)
        {
            // Passes -1 as the changeset to CreateChildBranchFromChangeset.
            return CreateChildBranchFromChangeset(
                repSpec, parentBranchInfo, -1, name, comment);
        }

        public BranchInfo CreateChildBranchFromChangeset(
            RepositorySpec repSpec,
            BranchInfo parentBranchInfo,
            long changeset,
            string name)
        {
            return CreateChildBranchFromChangeset(
                repSpec, parentBranchInfo, changeset, name, string.Empty);
        }

        /// <summary>
        /// Names the child as parent name, slash, name, and creates it from the given changeset
        /// through MkBranch.
        /// </summary>
        public BranchInfo CreateChildBranchFromChangeset(
            RepositorySpec repSpec,
            BranchInfo parentBranchInfo,
            long changeset,
            string name,
            string comment)
        {
            string branchName = String.Format("{0}/{1}",
                parentBranchInfo.Name, name);

            return MkBranch(repSpec, branchName, changeset, comment);
        }

        public void MarkTaskAsOpen(
            IPlasticIssueTrackerExtension extension,
            List<string> taskIds,
            string assignee)
        {
            // Each task is marked separately. A failure is logged and the loop moves on, so one
            // bad task id does not stop the others.
            foreach (string taskId in taskIds)
            {
                try
                {
                    extension.MarkTaskAsOpen(taskId, assignee);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Unable to mark as open the work item '{0}': {1}",
                        taskId, ex.Message);
                    mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                }
            }
        }

        public List<PlasticTask> LoadTasks(
            IPlasticIssueTrackerExtension extension,
            List<string> taskIds)
        {
            return extension.LoadTasks(taskIds);
        }

        public IIssueTrackerExtension GetIssueTracker(
            IGlobalConfig globalConfig, RepositorySpec mRepSpec)
        {
            // Both GetIssueTracker overloads read from IssueTrackerExtensionCache, one keyed by
            // repository spec and one by workspace.
            return IssueTrackerExtensionCache.GetIssueTracker(globalConfig, mRepSpec);
        }

        public IIssueTrackerExtension GetIssueTracker(
            IGlobalConfig globalConfig, WorkspaceInfo wkInfo)
        {
            return IssueTrackerExtensionCache.GetIssueTracker(globalConfig, wkInfo);
        }

        public IPlasticIssueTrackerExtensionFactory
            GetExtensionFactoryFromConfigLoader(
                ExtensionConfigurationLoader configLoader, WorkspaceInfo wkInfo)
        {
            // A null config loader gives a null factory without touching the cache.
            if (configLoader == null)
                return null;

            // Uses the tracker for GlobalConfig.Instance and the workspace, then builds the
            // factory from the extension DLL path the loader reports.
            return IssueTrackerExtensionCache.GetIssueTracker(
                GlobalConfig.Instance,
                wkInfo
                ).GetIssueTrackerExtensionFactory(
                    configLoader.GetExtensionDllFullPath());
        }

        public IssueTrackerConfiguration
            GetAllReposIssueTrackerConfig(
                IGlobalConfig globalConfig,
                string serverName,
                string issueTrackerName)
        {
            // Loads the tracker configuration for all repositories of a server, with true as the
            // loader's last argument. The single-repository variant below does the same.
            return IssueTrackerConfigurationLoader.LoadAllReposConfig(
                globalConfig, serverName, issueTrackerName,
                true);
        }

        public IssueTrackerConfiguration
            GetSingleRepoIssueTrackerConfig(
                IGlobalConfig globalConfig,
                RepositorySpec repSpec,
                string issueTrackerName)
        {
            return IssueTrackerConfigurationLoader.LoadConfig(
                globalConfig, repSpec, issueTrackerName,
                true);
        }

        public IUpdateResult Update(
            string path,
            UpdateFlags flags,
            IRunMergeDuringUpdate mergeController,
            ICmdNotifier notifier)
        {
            // The notifier is installed on this same instance before Update, because
            // GetBaseCommandsImpl returns a new one on each call.
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            return cmd.Update(
                path,
                null,
                flags,
                mergeController);
        }

        public IUpdateResult UpdateToLatest(
            WorkspaceInfo wkInfo,
            UpdateFlags flags,
            IRunMergeDuringUpdate mergeController,
            ICmdNotifier notifier)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // Updates the workspace to latest with the given flags and merge controller, passing
            // null for the remaining arguments.
            return cmd.UpdateToLatest(
                wkInfo,
                null,
                null,
                flags,
                mergeController,
                null);
        }

        public IList SelectiveUpdate(
            WorkspaceInfo wkInfo, UpdateFlags flags, IList dirs, IList files)
        {
            // The base commands take flags first and the workspace last, so the arguments are
            // reordered here.
            return GetBaseCommandsImpl().SelectiveUpdate(
                flags,
                dirs,
                files,
                wkInfo);
        }

        public List<ErrorMessage> PartialUpdate(
            WorkspaceInfo wkInfo, List<string> paths)
        {
            return GetBaseCommandsImpl().PartialUpdate(
                wkInfo, paths);
        }

        /// <summary>
        /// Works out what to do with pending changes before switching the workspace to
        /// newSelectorEntry, using the action set in the client configuration.
        /// </summary>
        PendingChangesBeforeSwitchAction.Action
            IPlasticAPI.GetPendingChangesActionBeforeSwitch(
                WorkspaceInfo wkInfo,
                SwitchToSelectorEntry newSelectorEntry,
                ICmdNotifier notifier)
        {
            UserAction pendingChangesOnSwitch =
                ClientConfig.Get().GetPendingChangesOnSwitchAction();

            // Builds the selector text the switch would produce and parses it into a
            // WorkspaceSelector for the calculation. Nothing here applies it to the workspace.
            string selectorText = SwitchWorkspaceSelector(wkInfo,
                new SwitchToSelectorEntry[] { newSelectorEntry });

            WorkspaceSelector selector =
                CmConnection.Get().GetSelectorHandler().GetSelectorFromText(
                    selectorText, true);

            // The calculation uses UpdateFlags.None and SetSelectorFlags.None with the configured
            // pending-changes action.
            return PendingChangesBeforeSwitchAction.CalculateForSwitch(
                wkInfo,
                selector,
                UpdateFlags.None,
                SetSelectorFlags.None,
                pendingChangesOnSwitch,
                null,
                notifier);
        }

        public IUpdateResult SwitchToBranch(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            BranchInfo brInfo,
            ICmdNotifier notifier,
            bool genUpdateReport)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // ParentUpdateInProgress is always set. For example, genUpdateReport true gives
            // ParentUpdateInProgress | GenerateReport.
            UpdateFlags flags = UpdateFlags.ParentUpdateInProgress;

            if (genUpdateReport)
                flags |= UpdateFlags.GenerateReport;

            return cmd.SwitchToBranch(
                wkInfo,
                GetRepositoryInfo(repSpec),
                brInfo,
                flags,
                null,
                null);
        }

        public IUpdateResult SwitchToChangeset(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            BranchInfo brInfo,
            ChangesetInfo csInfo,
            ICmdNotifier notifier,
            bool genUpdateReport)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // Same flag logic as SwitchToBranch, with both the branch and the changeset passed.
            UpdateFlags flags = UpdateFlags.ParentUpdateInProgress;

            if (genUpdateReport)
                flags |= UpdateFlags.GenerateReport;

            return cmd.SwitchToChangeset(
                wkInfo,
                GetRepositoryInfo(repSpec),
                brInfo,
                csInfo,
                flags,
                null,
                null);
        }

        public IUpdateResult SwitchToLabel(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            ICmdNotifier notifier,
            bool genUpdateReport)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            cmd.SetNotifier(notifier);
            // Same flag logic again for a label target.
            UpdateFlags flags = UpdateFlags.ParentUpdateInProgress;

            if (genUpdateReport)
                flags |= UpdateFlags.GenerateReport;

            return cmd.SwitchToLabel(
                wkInfo,
                GetRepositoryInfo(repSpec),
                labelInfo,
                flags,
                null,
                null);
        }

        /// <summary>
        /// Switches without running the base commands' switch: the selector is rewritten and saved
        /// first, and the checkout branch is recorded after.
        /// </summary>
        public void SwitchToBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo)
        {
            var switchToSelectorEntry = new SwitchToBranchSelectorEntry(
                GetRootRepositoryInfo(wkInfo),
                branchInfo.Name);

            // SaveSelectorBeforeUpdate is passed with the new selector, and
            // SetSelectorForWorkspace normalizes its line endings first.
            SetSelectorForWorkspace(
                wkInfo,
                new SwitchToSelectorEntry[] { switchToSelectorEntry },
                SetSelectorFlags.SaveSelectorBeforeUpdate);

            // The checkout branch is recorded only after the selector has been set. If
            // SetSelectorForWorkspace throws, it is not recorded.
            UpdateCheckoutBranch(wkInfo, branchInfo);
        }

        public void UpdateCheckoutBranch(
            WorkspaceInfo wkInfo, BranchInfo branchInfo)
        {
            CmConnection.Get().GetOperationsHandler().
                UpdateCheckoutBranch(wkInfo, branchInfo);
        }

        public long GetCurrentChangesetOnWorkspace(WorkspaceInfo wkInfo)
        {
            // Same call as GetLoadedChangeset; used here for the changeset a child branch starts
            // from.
            return CmConnection.Get().GetWorkspaceTreeHandler().
                GetLoadedChangeset(wkInfo);
        }

        public IDictionary<MountPoint, IList<PendingMergeLink>> GetPendingMergeLinks(
            WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetOperationsHandler().GetAllPendingMergeLinks(
                wkInfo);
        }

        public IDictionary<MountPoint, PendingMergeLink> GetInProgressMergeLinks(
            WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetOperationsHandler().GetInProgressMergeLinks(
                wkInfo);
        }

        public bool HasWorkspaceMergeChanges(WorkspaceInfo wkInfo)
        {
            // Uses the static OperationsHandler check, not the connection's operations handler
            // used above.
            return OperationsHandler.HasWorkspaceMergeChanges(wkInfo);
        }

        /// <summary>
        /// Single-revision diff: every left-side argument is null, and only the right revision,
        /// name and path are given.
        /// </summary>
        public DiffInfo GetDiffInfo(
            string revSpec,
            string symbolicName,
            string defaultPath,
            string fileExtension,
            WorkspaceInfo currrentWk)
        {
            return GetDiffInfo(null, revSpec, null, symbolicName, null, defaultPath,
                fileExtension, currrentWk);
        }

        public DiffInfo GetDiffInfo(string revspec1, string revspec2,
            string symbolicName1, string symbolicName2,
            string defaultPath1, string defaultPath2,
            string fileExtension, WorkspaceInfo currrentWk)
        {
            // Comparison method and encoding come from the GUI configuration. The argument before
            // the workspace is null.
            return GetBaseCommandsImpl().GetDiffInfo(
                revspec1, revspec2, symbolicName1, symbolicName2, defaultPath1, defaultPath2,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                fileExtension, null, currrentWk);
        }

        public DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo,
            ChangeInfo changeInfo)
        {
            return GetDiffInfo(wkInfo, changeInfo, null);
        }

        /// <summary>
        /// Builds diff info for a pending change. Added and deleted changes use single-sided diffs,
        /// and every other change compares both sides.
        /// </summary>
        public DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo,
            ChangeInfo changeInfo,
            ChangeInfo changedForMoved)
        {
            // Returns null when ChangeInfoType says the change has no diff info.
            if (!ChangeInfoType.HasDiffInfo(changeInfo))
                return null;

            BaseCommandsImpl cmd = GetBaseCommandsImpl();

            // The adapter uses the cached BranchResolver, and changedForMoved is passed along with
            // the change.
            DiffViewEntryChangeInfoAdapter
                adapter = new DiffViewEntryChangeInfoAdapter(GetBranchResolver());

            DiffViewEntry entry = adapter.Adapt(changeInfo, changedForMoved);

            if (ChangeInfoType.IsAdded(changeInfo))
                return cmd.GetAddedDiffInfo(
                    wkInfo, entry,
                    PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                    PlasticGuiConfig.Get().Configuration.Encoding,
                    changeInfo.GetExtension());

            if (ChangeInfoType.IsDeleted(changeInfo))
                return cmd.GetDeletedDiffInfo(
                    wkInfo, entry,
                    PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                    PlasticGuiConfig.Get().Configuration.Encoding,
                    changeInfo.GetExtension());

            return cmd.GetDiffInfo(
                wkInfo, entry,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                changeInfo.GetExtension());
        }

        /// <summary>
        /// Builds diff info for a repository difference under a mount point, converting it into a
        /// DiffViewEntry first.
        /// </summary>
        public DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            Difference diff)
        {
            DiffViewEntryClientDiffAdapter
                adapter = new DiffViewEntryClientDiffAdapter(
                GetBranchResolver(),
                new Codice.Client.BaseCommands.FileTypeChecker(
                    GlobalConfig.Instance, wkInfo, true),
                wkInfo.ClientPath);

            // A moved file whose content also changed is turned into a changed difference, so the
            // diff compares source and destination revisions.
            if (IsMovedChangedDifference(diff))
                diff = GetChangedForMovedDifference(diff);

            DiffViewEntry entry = adapter.Adapt(mount, diff);

            if (entry.Type == Codice.CM.Common.EnumCodeReviewEntryType.Added)
                return GetAddedDiffInfo(
                    wkInfo,
                    mount,
                    entry,
                    wkInfo);

            if (entry.Type == Codice.CM.Common.EnumCodeReviewEntryType.Deleted)
                return GetDeletedDiffInfo(wkInfo, entry, wkInfo);

            // The entry's repository path is mapped to a local path under the workspace root with
            // the platform separator. That local path is then used as both default paths and for
            // the extension.
            string fileNameWithWorkspacePath =
                WorkspacePath.GetWorkspacePathFromCmPath(
                    wkInfo.ClientPath, entry.Path, Path.DirectorySeparatorChar);


            CodeReviewData leftData = entry.Left;
            CodeReviewData rightData = entry.Right;

            // Both sides get a revision spec and a symbolic name from their own revision and
            // repository spec.
            return GetDiffInfo(
                GetRevSpec(leftData.Revision, leftData.RepositorySpec),
                GetRevSpec(rightData.Revision, rightData.RepositorySpec),
                GetSymbolicDiffName(leftData.Revision, fileNameWithWorkspacePath),
                GetSymbolicDiffName(rightData.Revision, fileNameWithWorkspacePath),
                fileNameWithWorkspacePath,
                fileNameWithWorkspacePath,
                Path.GetExtension(fileNameWithWorkspacePath),
                wkInfo);
        }

        public DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            RevisionInfo leftRev,
            RevisionInfo rightRev,
            string leftDefaultPath,
            string rightDefaultPath)
        {
            // Unlike the mount-based overload, both symbolic names are built from
            // wkInfo.ClientPath. The extension argument is null.
            return GetDiffInfo(
                GetRevSpec(leftRev, repSpec),
                GetRevSpec(rightRev, repSpec),
                GetSymbolicDiffName(leftRev, wkInfo.ClientPath),
                GetSymbolicDiffName(rightRev, wkInfo.ClientPath),
                leftDefaultPath,
                rightDefaultPath,
                null,
                wkInfo);
        }

        public void LaunchDifferences(DiffInfo diffInfo, IToolLauncher xDiffLauncher)
        {
            // Launches the diff tool with false as the last base commands argument.
            GetBaseCommandsImpl().LaunchDifferences(diffInfo, xDiffLauncher, false);
        }

        public DiffInfo BuildDiffInfoForDiffWithPrevious(
            string revspec2, string symbolicName2,
            string defaultPath2, string fileExt,
            WorkspaceInfo currrentWk)
        {
            // Diff against the previous revision: as in the single-revision GetDiffInfo, every
            // left-side argument is null.
            return GetBaseCommandsImpl().GetDiffInfo(
                null, revspec2, null, symbolicName2, null, defaultPath2,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                fileExt, null, currrentWk);
        }

        /// <summary>
        /// A branch's differences are computed from its parent changeset up to the branch's head
        /// changeset.
        /// </summary>
        public List<ClientDiff> GetBranchDifferences(
            RepositorySpec repSpec, BranchInfo brInfo)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            long csetId = GetParentChangesetIdForBranch(repInfo, brInfo);

            // A parent changeset id below zero, as GetParentChangesetIdForBranch returns when
            // there is none, gives an empty list.
            if (csetId < 0)
                return new List<ClientDiff>();

            return GetBaseCommandsImpl().DiffChangeset(
                repInfo, csetId, brInfo.Changeset);
        }

        public List<ClientDiff> GetBranchDifferencesForMountPoint(
            MountPointWithPath mount,
            BranchInfo brInfo)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(mount.RepSpec);

            long csetId = GetParentChangesetIdForBranch(repInfo, brInfo);

            if (csetId < 0)
                return new List<ClientDiff>();

            // Same as GetBranchDifferences, but the diff is taken through the mount point.
            return GetBaseCommandsImpl().DiffChangeset(
                mount, csetId, brInfo.Changeset);
        }

        public List<ClientDiff> GetBranchDifferencesWithoutMergeTracking(
            RepositorySpec repSpec,
            BranchInfo brInfo,
            long baseCsetId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            // Diffs from the caller's baseCsetId to the branch head, without merge tracking,
            // instead of from the parent changeset.
            return GetBaseCommandsImpl().DiffChangesetWithoutMergeTracking(
                repInfo, baseCsetId, brInfo.Changeset);
        }

        public bool GetParentBranchCommonAncestorId(
            RepositoryInfo repInfo,
            BranchInfo brInfo,
            IItemHandler itemHandler,
            IBranchHandler branchHandler,
            out long commonAncestorId)
        {
            // Any exception sets commonAncestorId to -1, is logged with the branch name, and makes
            // the method return false.
            try
            {
                return GetParentBranchCommonAncestor.TryGet(
                    repInfo, brInfo, itemHandler, branchHandler,
                    out commonAncestorId);
            }
            catch (Exception e)
            {
                commonAncestorId = -1;
                mLog.ErrorFormat("Unable to obtain parent branch common ancestor for branch '{0}': {1}",
                    brInfo.Name, e.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, e.StackTrace);
                return false;
            }
        }

        public long GetParentChangesetIdForBranch(RepositoryInfo repInfo, BranchInfo brInfo)
        {
            ChangesetInfo parentCs = CmConnection.Get().GetItemHandler(repInfo.Server).
                GetParentChangesetForBranch(repInfo.Id, brInfo.Id);

            // A missing parent changeset is reported as -1, not null.
            if (parentCs == null)
                return -1;

            return parentCs.ChangesetId;
        }

        public List<ClientDiff> GetChangesetDifferences(
            RepositorySpec repSpec, ChangesetInfo csetInfo)
        {
            // A changeset with id -1 gives an empty list.
            if (csetInfo.ChangesetId == -1)
                return new List<ClientDiff>();

            // A negative parent id also gives an empty list, because there is no parent to diff
            // against.
            if (csetInfo.ParentId < 0)
                return new List<ClientDiff>();

            return GetBaseCommandsImpl().DiffChangeset(
                GetRepositoryInfo(repSpec), csetInfo.ParentId,
                csetInfo.ChangesetId);
        }

        public List<ClientDiff> GetChangesetDifferences(
            MountPointWithPath mount,
            ChangesetInfo csetInfo)
        {
            // The mount-based overload checks only the parent id, not ChangesetId == -1.
            if (csetInfo.ParentId < 0)
                return new List<ClientDiff>();

            return GetBaseCommandsImpl().DiffChangeset(
                mount, csetInfo.ParentId, csetInfo.ChangesetId);
        }

        public List<ClientDiff> GetChangesetsDifferences(
            RepositorySpec repSpec,
            ChangesetInfo sourceCsetInfo,
            ChangesetInfo destinationCsetInfo)
        {
            // Diffs from the source changeset to the destination changeset. No parent or -1 checks
            // are made here.
            return GetBaseCommandsImpl().DiffChangeset(
                GetRepositoryInfo(repSpec), sourceCsetInfo.ChangesetId,
                destinationCsetInfo.ChangesetId);
        }

        public List<ClientDiff> GetChangesetsDifferences(
            RepositoryInfo repInfo,
            long sourceCsetId,
            long destinationCsetId)
        {
            return GetBaseCommandsImpl().DiffChangeset(
                repInfo, sourceCsetId, destinationCsetId);
        }

        public BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo)
        {
            // Asks for the working branch at the workspace root. If there is none, the branch of
            // the loaded changeset is used.
            BranchInfo result = CmConnection.Get().GetWorkspaceTreeHandler().
                TryGetWorkingBranch(wkInfo, wkInfo.ClientPath);

            if (result != null)
                return result;

            return GetBranchFromWorkingLabel(wkInfo);
        }

        public BranchInfo GetCheckoutBranch(WorkspaceInfo wkInfo)
        {
            // Same lookup without the fallback, so the result may be null.
            return CmConnection.Get().GetWorkspaceTreeHandler().
                TryGetWorkingBranch(wkInfo, wkInfo.ClientPath);
        }

        public RevisionInfo GetRemoteRevInfo(
            RepositorySpec localRepSpec,
            RepositorySpec remoteRepSpec,
            RevisionInfo localRevInfo)
        {
            RevisionSpecResolver resolver = new RevisionSpecResolver();
            return resolver.GetRemoteRevInfo(localRepSpec, remoteRepSpec, localRevInfo);
        }

        /// <summary>
        /// Returns the changeset loaded for a repository mounted in the workspace, or -1 when the
        /// repository is not mounted there.
        /// </summary>
        public long GetWorkingChangeset(RepositorySpec repSpec, WorkspaceInfo wkInfo)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            MountPointWithPath mountPointWithPath = GetMountPointForRep.Get(
                wkInfo, repInfo, null,
                CmConnection.Get().GetWorkspaceTreeHandler());

            if (mountPointWithPath == null)
                return -1;

            return CmConnection.Get().GetWorkspaceTreeHandler().
                GetLoadedChangeset(wkInfo, mountPointWithPath);
        }

        public SelectorInformation GetSelectorUserInformation(WorkspaceInfo wkInfo)
        {
            // A null workspace gives null before any selector is read.
            if (wkInfo == null)
                return null;

            BaseCommandsImpl cmd = GetBaseCommandsImpl();

            WorkspaceSelector selector = cmd.GetWorkspaceSelector(wkInfo);

            SelectorInformation selectorInfo = new SelectorInformation();

            // The base commands fill the SelectorInformation fields through out parameters, with
            // false as the last argument.
            GetBaseCommandsImpl().GetSelectorUserInformation(selector,
                out selectorInfo.RepSpec, out selectorInfo.BranchName,
                out selectorInfo.LabelName, out selectorInfo.ChangesetNumber,
                out selectorInfo.ShelveNumber,
                false);

            return selectorInfo;
        }

        /// <summary>
        /// Restores a removed item by finding its last file revision in the parent directory
        /// revision and undeleting it to restorePath.
        /// </summary>
        public void UndeleteRevision(
            RepositorySpec repSpec,
            RemovedRealizationInfo removed,
            string restorePath)
        {
            RepId repId = GetRepositoryInfo(repSpec).Id;

            IItemHandler itemHandler = CmConnection.Get().GetItemHandler(
                repSpec.Server);

            // Reads the children of the directory revision that contained the item, using
            // removed.DirRev.ParentId.
            ChildItem[] childItems = RevisionDataHandler.GetDirectoryRevisionData(
                itemHandler, repId, removed.DirRev.ParentId);

            long fileRevId = -1;

            // The first child whose FileItemId matches removed.ItemId gives the file revision. If
            // none matches, fileRevId stays -1.
            foreach (ChildItem childItem in childItems)
            {
                if (childItem.FileItemId != removed.ItemId)
                    continue;

                fileRevId = childItem.FileRevisionId;
                break;
            }

            RevisionInfo revInfo = null;

            if (fileRevId != -1)
                revInfo = itemHandler.GetRevisionInfo(repId, fileRevId);

            // When no revision was found, a localized message with the path, item id and parent id
            // is logged and thrown as a plain Exception.
            if (revInfo == null)
            {
                string message = PlasticLocalization.GetString(
                    PlasticLocalization.Name.ItemCannotBeUndeleted,
                    removed.CmPath, removed.ItemId, removed.DirRev.ParentId);
                mLog.Error(message);
                throw new Exception(message);
            }

            // The undelete spec uses only the revision's item id and changeset number.
            RevSpec revSpec = new RevSpec();
            revSpec.itemId = revInfo.ItemId;
            revSpec.changesetNumber = revInfo.Changeset;

            GetBaseCommandsImpl().UndeleteRevision(
                repSpec,
                revSpec,
                restorePath);
        }

        public void UndeleteClientDiff(
            ClientDiffInfo diff, string restorePath)
        {
            // Builds the same item-and-changeset spec from the diff's revision and undeletes it in
            // the mount's repository.
            RevSpec revSpec = new RevSpec();
            revSpec.itemId = diff.DiffWithMount.Difference.RevInfo.ItemId;
            revSpec.changesetNumber = diff.DiffWithMount.Difference.RevInfo.Changeset;

            GetBaseCommandsImpl().UndeleteRevision(
                diff.DiffWithMount.Mount.RepSpec,
                revSpec,
                restorePath);
        }

        public RevisionInfo GetRevisionInfo(
            RepositorySpec repSpec,
            long revisionId)
        {
            RepId repId = GetRepositoryInfo(repSpec).Id;

            return CmConnection.Get().GetItemHandler(repSpec.Server).
                GetRevisionInfo(repId, revisionId);
        }

        public List<RevisionInfo> GetRevisionsInfo(
            RepositorySpec repSpec,
            List<long> revisionIds)
        {
            RepId repId = GetRepositoryInfo(repSpec).Id;

            return CmConnection.Get().GetItemHandler(repSpec.Server).
                GetRevisionsInfo(repId, revisionIds);
        }

        public ObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec)
        {
            SpecResolver resolver = new SpecResolver();
            return resolver.GetObjectInfoFromSpec(objectSpec);
        }

        public void Move(
            WorkspaceInfo wkInfo,
            string source,
            string destination,
            MoveModifiers options)
        {
            GetBaseCommandsImpl().Move(wkInfo, source, destination, options);
        }

        public void DeleteControlled(
            WorkspaceInfo wkInfo,
            List<string> paths,
            DeleteModifiers options,
            Codice.Client.BaseCommands.DeleteProgress progress)
        {
            // Builds its BaseCommandsImpl directly. This is equivalent to GetBaseCommandsImpl,
            // which also returns a new instance.
            BaseCommandsImpl cmd = new BaseCommandsImpl();

            cmd.Delete(wkInfo, paths, options, progress);
        }

        public bool IsOnChangedTree(WorkspaceInfo wkInfo, string path)
        {
            return GetBaseCommandsImpl().IsOnChangedTree(path, wkInfo);
        }

        public string GetXlinkTypeString(Xlink xlink)
        {
            // Formats an xlink for display. For example, a writable xlink at root "/" with core 42
            // gives "wXlink -> 42@" and the repository's display string.
            string text = xlink.Writable ? "wXlink" : "Xlink";

            string core = GetXLinkCoreString(xlink);

            // Xlinks not rooted at "/" also show their root, for example "Xlink -> /lib 42@"
            // followed by the repository's display string.
            if (xlink.Root == "/")
            {
                return string.Format("{0} -> {1}@{2}",
                    text, core, xlink.RepSpec.ToDisplayString());
            }

            return string.Format("{0} -> {1} {2}@{3}",
                text, xlink.Root, core, xlink.RepSpec.ToDisplayString());
        }

        public List<ClientXlink> GetXLinksInChangesetTree(
            RepositorySpec repSpec, long changesetId)
        {
            BaseCommandsImpl cmd = GetBaseCommandsImpl();
            return cmd.GetXlinksInChangesetTree(repSpec, changesetId);
        }

        public List<WorkspaceXlink> GetWorkspaceXLinks(WorkspaceInfo wkInfo)
        {
            // Reads the workspace's xlinks through the workspace tree handler and returns them as
            // a list.
            return CmConnection.Get().GetWorkspaceTreeHandler().
                GetWorkspaceXlinks(wkInfo).GetXLinksList();
        }

        /// <summary>
        /// Builds an item's history list: its revisions first, then the moved and removed entries
        /// from two find queries.
        /// </summary>
        public List<RepObjectInfo> GetHistory(
            RepositorySpec repSpec, long itemId)
        {
            List<RepObjectInfo> result = new List<RepObjectInfo>();

            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            ItemHistory itemHistory =
                GetBaseCommandsImpl().GetRevisionHistory(repInfo, itemId);

            AddToTypedList(result, itemHistory.Revisions);

            // With itemId 77 the queries are "find moved where itemid = 77" and "find removed
            // where itemid = 77".
            string query = string.Format(MOVED_HISTORY_QUERY, itemId);

            QueryResult queryRes = FindQuery(repInfo, query);

            query = string.Format(REMOVED_HISTORY_QUERY, itemId);

            QueryResult removeQueryRes = FindQuery(repInfo, query);

            // Comments for moved and removed entries are loaded before those entries are appended.
            // The code reads each query's first result list without checking for null.
            LoadHistoryComments.ForMovedAndRemovedRealizationInfo(
                repInfo,
                queryRes.Result[0],
                removeQueryRes.Result[0]);

            AddToTypedList(result, queryRes.Result[0]);
            AddToTypedList(result, removeQueryRes.Result[0]);

            return result;
        }

        public ItemHistory GetRevisionHistory(RepositoryInfo repInfo,
            long itemId)
        {
            return GetBaseCommandsImpl().GetRevisionHistory(repInfo, itemId);
        }

        public void RevertToThisRevision(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            HistoryRevision revision,
            string path)
        {
            // Reverts the local item at path to a history revision, using the node's current
            // revision as the starting point.
            IWorkspaceTreeHandler handler = CmConnection.Get().GetWorkspaceTreeHandler();
            WorkspaceTreeNode wkNode = handler.WkGetWorkspaceTreeNode(
                wkInfo, path);

            // A path with no workspace tree node throws CmException with key "ISNOT_WK" and the
            // path.
            if (wkNode == null)
                throw new CmException("ISNOT_WK", new object[] { path });

            // The target revision is loaded from the server by the history revision's repository
            // and revision ids.
            RevisionInfo revToGet = CmConnection.Get().GetItemHandler(repSpec.Server).
                GetRevisionInfo(revision.RepId, revision.Id);

            GetBaseCommandsImpl().Revert(
                path,
                wkInfo,
                wkNode.RevInfo,
                revToGet,
                GetRevisionSpecResolver().GetRevisionSpec(revToGet));
        }

        public void RevertToClientDiffRevisions(
            WorkspaceInfo wkInfo,
            ClientDiffInfo clientDiff,
            WorkspaceTreeNode wkNode,
            string workspacePath)
        {
            // Reverts to the base revision of a diff, read from the server of the mount's
            // repository.
            RevisionInfo diffRevision = CmConnection.Get().
                GetItemHandler(clientDiff.DiffWithMount.Mount.RepSpec.Server).
                GetRevisionInfo(
                    clientDiff.DiffWithMount.Difference.Base.RepId,
                    clientDiff.DiffWithMount.Difference.Base.Id);

            GetBaseCommandsImpl().Revert(
                workspacePath,
                wkInfo,
                wkNode.RevInfo,
                diffRevision,
                GetRevisionSpecResolver().GetRevisionSpec(diffRevision));
        }

        public IItemHandler GetItemHandler(string server)
        {
            return CmConnection.Get().GetItemHandler(server);
        }

        public IBranchHandler GetBranchHandler(string server)
        {
            return CmConnection.Get().GetBranchHandler(server);
        }

        public RepositoryInfo GetRootRepositoryInfo(WorkspaceInfo wkInfo)
        {
            // The root repository is the one at the workspace's client path.
            return CmConnection.Get().GetWorkspaceTreeHandler().
                GetRepositoryFromPath(wkInfo, wkInfo.ClientPath);
        }

        public void GetRevisionDataToFile(
            RepositorySpec repSpec, HistoryRevision
            revision, string tmpFile)
        {
            // Loads the revision info for the history revision, then writes its data to tmpFile
            // through the other overload.
            RevisionInfo revInfo = CmConnection.Get().GetItemHandler(repSpec.Server).
               GetRevisionInfo(revision.RepId, revision.Id);

            GetRevisionDataToFile(repSpec, revInfo, tmpFile);
        }

        public void GetRevisionDataToFile(
            RepositorySpec repSpec, RevisionInfo revInfo, string tmpFile)
        {
            GetBaseCommandsImpl().GetRevisionDataToFile(repSpec, revInfo, tmpFile);
        }

        public void GetRevisionDatasToFiles(
            RepositorySpec[] repSpecs,
            RevisionInfo[] revInfos,
            string[] tmpFiles)
        {
            // The three arrays are parallel: revInfos[i] from repSpecs[i] is written to
            // tmpFiles[i].
            BaseCommandsImpl cmd = new BaseCommandsImpl();
            cmd.GetRevisionDatasToFiles(repSpecs, revInfos, tmpFiles);
        }

        public ReplicationLogEntryInfo[] GetSortedReplicationLogsFromBranch(
            RepositorySpec repSpec, BranchInfo branchInfo)
        {
            // The replication logs are queried by the branch id inside the resolved repository.
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            return ReplicationQuerier.GetSortedReplicationLogsFromBranch(
                repInfo, branchInfo.Id);
        }

        public ReplicationLogEntryInfo[] GetSortedReplicationLogsFromRepository(
            RepositorySpec repSpec)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            return ReplicationQuerier.GetSortedReplicationLogsFromRepository(repInfo);
        }

        public HumanReadableXlinkDataGenerator GetHumanReadableXlinkDataGenerator()
        {
            // The generator gets the cached BranchResolver.
            return new HumanReadableXlinkDataGenerator(GetBranchResolver());
        }

        /// <summary>
        /// Returns the GUID of the project a repository belongs to, or Guid.Empty when it has none.
        /// </summary>
        public Guid GetProjectGuid(RepositorySpec repSpec)
        {
            // The root name is the part before the first slash. For example, "game/art" gives
            // "game", and a name with no slash gives null and Guid.Empty.
            string rootRepositoryName = GetRootRepositoryName(repSpec.Name);

            if (String.IsNullOrEmpty(rootRepositoryName))
                return Guid.Empty;

            var result = GetRepositoryInfo(repSpec);

            // Only a repository of type Project gives its GUID. A missing repository or any other
            // type gives Guid.Empty.
            if (result == null || result.Type != RepositoryType.Project)
                return Guid.Empty;

            return result.GUID;
        }

        public RepositoryInfo GetRepositoryInfo(RepositorySpec repSpec)
        {
            // Resolution goes through the shared RepositorySpecResolverProvider, not through a
            // direct server call.
            return RepositorySpecResolverProvider.Get().GetRepInfo(repSpec);
        }

        public RepositoryInfo GetTargetRepInfo(WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetSelectorHandler().
                GetTargetRepInfo(wkInfo);
        }

        public RepositoryInfo GetRepositoryInfo(string server, string repName)
        {
            return CmConnection.Get().GetRepositoryHandler(server).
                GetRepositoryInfo(repName);
        }

        public HashAlgorithmType GetRepositoryHashingAlgorithm(
            string server, Codice.CM.Common.RepId repId)
        {
            // Reads the repository's hash algorithm through
            // GetRepositoryHashingAlgorithmWithFallback, using the server's repository handler.
            return GetRepositoryHashingAlgorithmWithFallback.Get(
                CmConnection.Get().GetRepositoryHandler(server),
                repId);
        }

        public bool IsStackTraceEnabled()
        {
            // Any exception reading the configuration is logged by message only and reported as
            // false.
            try
            {
                return ClientConfig.Get().DumpStackTrace();
            }
            catch (Exception e)
            {
                mLog.ErrorFormat("{0}", e.Message);
                return false;
            }
        }

        public bool IsReadOnlyFilesPreferenceEnabled()
        {
            return ClientConfig.Get().SetFilesAsReadOnly();
        }

        public void SetReadonlyFilesPreference(bool value)
        {
            // Reads the client configuration data, changes the read-only flag on it and saves the
            // whole configuration back.
            ClientConfigData config = ClientConfig.Get().GetClientConfigData();
            config.SetKeepFilesAsReadOnly(value);
            ClientConfig.Get().Save(config);
        }

        /// <summary>
        /// Added-file diff: only the right side exists, and its local path is built from the
        /// entry's repository path.
        /// </summary>
        public DiffInfo GetAddedDiffInfo(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            DiffViewEntry entry,
            WorkspaceInfo currrentWk)
        {
            string fileNameWithWorkspacePath =
                WorkspacePath.GetWorkspacePathFromCmPath(
                    wkInfo.ClientPath, entry.Path, Path.DirectorySeparatorChar);

            CodeReviewData rightData = entry.Right;

            return GetBaseCommandsImpl().GetAddedDiffInfo(
                GetRevSpec(rightData.Revision, rightData.RepositorySpec),
                GetSymbolicDiffName(rightData.Revision, fileNameWithWorkspacePath),
                fileNameWithWorkspacePath,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                Path.GetExtension(fileNameWithWorkspacePath), null, currrentWk);
        }

        public ChildItem[] GetRevisionChildren(RepositorySpec repSpec, RevisionInfo revInfo)
        {
            // A null spec or revision gives null without contacting the server.
            if (repSpec == null || revInfo == null)
                return null;

            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            IItemHandler itemHandler = CmConnection.Get().GetItemHandler(repSpec.Server);
            return itemHandler.GetRevisionChildren(repInfo.Id, revInfo.Id);
        }

        public TreeChangedNode GetChangedNodeForPath(WorkspaceInfo wkInfo, string path)
        {
            // A null workspace gives null; otherwise the workspace tree handler is asked for the
            // path's changed node.
            if (wkInfo == null)
                return null;

            IWorkspaceTreeHandler handler = CmConnection.Get().GetWorkspaceTreeHandler();
            return handler.GetChangedNodeForPath(wkInfo, path);
        }

        /// <summary>
        /// True only for a moved file whose revision changed in the move, that is, a DiffMoved that
        /// is not a directory and whose source and destination revision ids differ.
        /// </summary>
        public bool IsMovedChangedDifference(Difference diff)
        {
            if (!(diff is DiffMoved))
                return false;

            if (diff.RevInfo.Type == EnumRevisionType.enDirectory)
                return false;

            var movedDiff = (DiffMoved)diff;

            // For example, a file moved and then edited has source revision 10 and destination
            // revision 11, so this returns true. A pure move keeps one id and returns false.
            return movedDiff.SrcRevInfo.Id != movedDiff.DstRevInfo.Id;
        }

        /// <summary>
        /// Requires a DiffMoved, since the cast fails otherwise. The destination revision becomes
        /// the changed revision and the source revision becomes the base.
        /// </summary>
        public Difference GetChangedForMovedDifference(Difference diff)
        {
            var movedDiff = (DiffMoved)diff;

            return new DiffChanged(
                movedDiff.DstRevInfo,
                movedDiff.ItemFSProtection,
                movedDiff.Path,
                movedDiff.ParentItemId,
                Difference.DiffNodeStatus.CHANGED,
                movedDiff.SrcRevInfo,
                movedDiff.BaseItemFSProtection);
        }

        public Guid GetChangesetGuid(RepositorySpec repSpec, long changesetId)
        {
            // A null spec or a changeset id of -1 gives Guid.Empty, and so does a changeset the
            // lookup does not find.
            if (repSpec == null || changesetId == -1)
                return Guid.Empty;

            ChangesetInfo changesetInfo = GetChangesetInfoFromId(repSpec, changesetId);
            return changesetInfo != null ? changesetInfo.GUID : Guid.Empty;
        }

        public TreeContent GetTreeContent(
            RepositorySpec repSpec,
            string path,
            long changesetId,
            bool bRecurse)
        {
            // Reads the tree at a changeset by id, starting at path and recursing when bRecurse is
            // set.
            return GetBaseCommandsImpl().GetSelectorContent(
                GetRepositoryInfo(repSpec),
                changesetId,
                path,
                bRecurse);
        }

        public TreeContent GetTreeContent(
            RepositorySpec repSpec,
            string path,
            string branchName,
            bool bRecurse)
        {
            // Builds a three-line selector, with "repository" and the spec, "path" "/" and
            // "smartbranch" and the branch name, joined with Environment.NewLine.
            string selectorText = string.Format(
                @"repository ""{0}""" + Environment.NewLine +
                @"  path ""/""" + Environment.NewLine +
                @"    smartbranch ""{1}""",
                repSpec,
                branchName);

            return GetBaseCommandsImpl().GetSelectorContent(selectorText, path, bRecurse);
        }

        public LockRule GetLockRule(RepositorySpec repSpec)
        {
            // Reads the lock rule by repository name. AddLockRule below uses the resolved
            // repository id instead.
            return CmConnection.Get().GetItemHandler(repSpec.Server).GetLockRule(repSpec.Name);
        }

        public void AddLockRule(
            RepositorySpec repSpec, string newRule, bool bDryRun)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            // bDryRun is forwarded with the new rule to the server's item handler.
            CmConnection.Get().GetItemHandler(repSpec.Server).
                AddLockRule(repInfo.Id, newRule, bDryRun);
        }

        public LicenseData GetLicenseData(string server)
        {
            return CmConnection.Get().GetInfoHandler(server).GetLicenseData();
        }

        public void SendLicense(string server, byte[] licenseData)
        {
            IInfoHandler infoHandler = CmConnection.Get().GetInfoHandler(server);
            // The license bytes are sent unchanged to the server's info handler.
            infoHandler.UpdateLicense(licenseData);
        }

        public OutOfDateItems CalculateOutOfDateItems(WorkspaceInfo wkInfo)
        {
            return GetBaseCommandsImpl().PartialCalulateOutOfDateItems(wkInfo);
        }

        /// <summary>
        /// Returns the revision id loaded in the workspace for an item, or -1 when it can't be
        /// given.
        /// </summary>
        public long GetLoadedRevisionId(
            WorkspaceInfo wkInfo, RepositorySpec repSpec, long itemId)
        {
            IWorkspaceTreeHandler handler = CmConnection.Get().GetWorkspaceTreeHandler();

            RepositoryInfo rootRepInfo = handler.GetRepositoryFromPath(wkInfo, wkInfo.ClientPath);

            // Only the workspace's root repository is looked up; any other repository gives -1.
            if (!repSpec.EqualsToRepInfo(rootRepInfo))
            {
                return -1;
            }

            MountPointWithPath mountPoint =
                MountPointWithPath.BuildWorkspaceRootMountPoint(repSpec);

            WorkspaceTreeNode wkTreeNode = handler.GetWorkspaceContentForItem(
                wkInfo, mountPoint, itemId);

            if (wkTreeNode == null)
                return -1;

            // A checked-out item gives -1 instead of its revision id.
            if (wkTreeNode.RevInfo.CheckedOut)
                return -1;

            return wkTreeNode.RevInfo.Id;
        }

        public bool IsWorkingChangesetDeleted(WorkspaceInfo wkInfo)
        {
            return IsWorkspaceChangesetDeleted.Check(wkInfo);
        }

        public void DownloadFileFromPath(
            List<ConfiguredPath> filePaths,
            WorkspaceInfo wkInfo,
            UpdateProgress updateProgress)
        {
            // Downloads the files by running a partial configure on them, with both boolean
            // arguments false.
            PartialConfigureCmdImpl cmd = new PartialConfigureCmdImpl(
                null, updateProgress);

            cmd.PartialConfigure(wkInfo, false, filePaths, false);
        }

        PlasticGui.Diff.IDiffViewerDataProvider IPlasticAPI.GetDiffViewerDataProvider(
            WorkspaceInfo wkInfo,
            DiffViewManager diffViewManager,
            BranchResolver brResolver,
            Codice.Client.BaseCommands.Differences.IPreviewGeneratorFactory previewGeneratorFactory)
        {
            return new PlasticGui.Diff.DiffViewerDataProvider(
                wkInfo,
                diffViewManager,
                brResolver,
                previewGeneratorFactory);
        }

        void IPlasticAPI.GetObjectsData(
            string proxy, string server, RepositoryInfo repInfo,
            long[] revIds, EnumDataType[] types, ulong[] segments)
        {
            // The cache handler is picked by proxy and server; data is asked for the repository's
            // own server and id.
            ICacheHandler handler = CmConnection.Get().GetCacheHandler(proxy, server);
            handler.GetObjectsData(repInfo.Server, repInfo.Id, revIds, types, segments);
        }

        bool IPlasticAPI.IsCloud(string server)
        {
            return CmConnection.Get().IsCloud(server);
        }

        void IPlasticAPI.SetCredsToSolveCloudOrg(string user, string password)
        {
            CmConnection.Get().SetCredsToSolveCloudOrg(user, password);
        }

        void IPlasticAPI.CleanCredsToSolveCloudOrg()
        {
            CmConnection.Get().CleanCredsToSolveCloudOrg();
        }

        string IPlasticAPI.ResolveServerFromUserInput(
            string server)
        {
            // Same resolution as DoGetAllRepositories, through the connection's organization
            // resolver.
            return ResolveServer.FromUserInput(server,
                CmConnection.Get().UnityOrgResolver);
        }

        void IPlasticAPI.SetUnityOrganizationsSlugData(
            IList<string> genesisOrgIds, IList<string> slugs)
        {
            CmConnection.Get().SetUnityOrganizationsSlugData(genesisOrgIds, slugs);
        }

        RepositoryServerInfo IPlasticAPI.GetRepositoryServerInfo(
            string server)
        {
            return GetBaseCommandsImpl().GetRepositoryServerInfo(server);
        }

        void IPlasticAPI.UpdateSecuredPath(
            RepositorySpec repSpec,
            SecuredPathInfo secPathInfo,
            long[] newBrIds,
            AclParams aclParams)
        {
            // Updates a secured path in the resolved repository with new branch ids and ACL
            // parameters.
            GetBaseCommandsImpl().UpdateSecuredPath(
                GetRepositoryInfo(repSpec),
                secPathInfo,
                newBrIds,
                aclParams);
        }

        SecuredPathInfo IPlasticAPI.CreateSecuredPath(
            RepositorySpec repSpec,
            string path,
            string tag,
            long[] brIds,
            AclParams aclParams)
        {
            return GetBaseCommandsImpl().CreateSecuredPath(
                GetRepositoryInfo(repSpec),
                path,
                tag,
                brIds,
                aclParams);
        }

        void IPlasticAPI.DeleteSecuredPath(
            RepositorySpec repSpec, SecuredPathInfo secPathInfo)
        {
            GetBaseCommandsImpl().DeleteSecuredPath(
                GetRepositoryInfo(repSpec),
                secPathInfo);
        }

        void IPlasticAPI.CalculateAcl(
            string server,
            ObjectInfo obj,
            out AclInfo aclInfo,
            out AclEntry[] calculatedPermissions,
            out bool bIsOwner)
        {
            // Computes the ACL, the effective permissions and ownership for an object through out
            // parameters from the security handler.
            CmConnection.Get().GetSecurityHandler(server).CalculateAcl(
                obj,
                out aclInfo,
                out calculatedPermissions,
                out bIsOwner);
        }

        SEID IPlasticAPI.GetOwner(string server, ObjectInfo obj)
        {
            return CmConnection.Get().GetSecurityHandler(server).GetOwner(obj);
        }

        IList<SecuredPathInfo> IPlasticAPI.GetAllSecuredPaths(RepositorySpec repSpec)
        {
            // The repository is resolved through Plastic.API instead of this instance's
            // GetRepositoryInfo.
            return GetBaseCommandsImpl().GetAllSecuredPaths(Plastic.API.GetRepositoryInfo(repSpec));
        }

        IList<SecuredPathInfo> IPlasticAPI.GetSecuredPaths(
            RepositorySpec repSpec, string cmPath)
        {
            return GetBaseCommandsImpl().GetSecuredPaths(
                Plastic.API.GetRepositoryInfo(repSpec), cmPath);
        }

        IList<SecuredPathInfo> IPlasticAPI.GetSecuredPaths(
            string server,
            RepId repId,
            string path,
            string tag,
            long[] brIds)
        {
            // This overload bypasses the base commands and asks the security handler by repository
            // id, path, tag and branch ids.
            return CmConnection.Get().GetSecurityHandler(server).
                GetSecuredPaths(repId, path, tag, brIds);
        }

        void IPlasticAPI.SetPermissions(
           string server,
           ObjectInfo obj,
           SEID seid,
           Permissions granted,
           Permissions denied,
           Permissions overrideGranted,
           Permissions overrideDenied)
        {
            // Sets all four permission sets, granted, denied and the two override sets, for one
            // SEID on the object.
            CmConnection.Get().GetSecurityHandler(server).SetPermissions(
                obj,
                seid,
                granted,
                denied,
                overrideGranted,
                overrideDenied);
        }

        void IPlasticAPI.RemovePermissions(
            string server,
            ObjectInfo obj,
            SEID seid)
        {
            CmConnection.Get().GetSecurityHandler(server).RemovePermissions(
                obj,
                seid);
        }

        string IPlasticAPI.BuildWebApiTokenForCloudEditionDefaultUser()
        {
            return CmConnection.Get().BuildWebApiTokenForCloudEditionDefaultUser();
        }

        string IPlasticAPI.BuildWebApiTokenForCloudEditionForUser(
            string server,
            SEIDWorkingMode workingMode,
            string securityConfig)
        {
            return CmConnection.Get().BuildWebApiTokenForCloudEditionForUser(
                server,
                workingMode,
                securityConfig);
        }

        void IPlasticAPI.SaveToken(
            string server,
            string user,
            string token,
            string seidData)
        {
            CmConnection.Get().SaveAccessToken(
                server,
                user,
                token,
                seidData);
        }

        SEID IPlasticAPI.GetSeidFromProfile(ServerProfile profile)
        {
            // Reads the SEID from the profile's server, working mode and security config, using
            // the current connection.
            return UserInfo.GetSeidFromConfiguration(
                profile.Server,
                profile.WorkingMode,
                profile.SecurityConfig,
                CmConnection.Get());
        }

        SEID IPlasticAPI.GetRemoteSeidForServer(string server)
        {
            return CmConnection.Get().GetRemoteSEIDForServer(server);
        }

        bool IPlasticAPI.IsAdmin(SEID seid, string server)
        {
            return CmConnection.Get().GetSecurityHandler(server).IsAdministrator(seid);
        }

        ShelvedChangesInfo IPlasticAPI.GetShelvedChanges(WorkspaceInfo wkInfo)
        {
            // Calculates shelved changes with a helper built on a fresh BaseCommandsImpl.
            ICalculateShelvedChanges getShelvedChanges = new CalculateShelvedChanges(
                GetBaseCommandsImpl());

            return getShelvedChanges.GetShelvedChanges(wkInfo);
        }

        /// <summary>
        /// Shelves pending changes before a switch in three steps. Local changes are applied, then
        /// shelved, then undone using the same change list.
        /// </summary>
        long IPlasticAPI.ShelvePendingChangesBeforeSwitch(
            WorkspaceInfo wkInfo, ICmdNotifier notifier)
        {
            IShelveBeforeSwitchOperations operations =
                new ShelveBeforeSwitchOperations(notifier);

            List<string> logicalChangesAppliedToShelve = operations.ApplyLocalChanges(wkInfo);

            long result = operations.ShelvePendingChanges(wkInfo, logicalChangesAppliedToShelve);

            // The undo runs only after shelving returned, so a failed shelve leaves the applied
            // changes in place.
            operations.UndoPendingChanges(wkInfo, logicalChangesAppliedToShelve);

            return result;
        }

        bool IPlasticAPI.HasPendingChangesBeforeShelving(WorkspaceInfo wkInfo)
        {
            // Counts pending changes while leaving out added private content and changes already
            // shelved.
            WorkspaceStatusOptions statusOptions = WorkspaceStatusOptions.ExcludePrivateContentAdded
                                                          | WorkspaceStatusOptions.PendingChanges
                                                          | WorkspaceStatusOptions.FilterShelvedChanges;

            WorkspaceStatusCmdImpl statusCmdImpl = new WorkspaceStatusCmdImpl(null);
            WorkspaceStatusResult statusResult = statusCmdImpl.GetChanges(
                wkInfo,
                statusOptions,
                DefaultMovedMatchingOptions.Build());

            // A null or empty change list means there is nothing to shelve.
            return statusResult.Changes != null && statusResult.Changes.Count > 0;
        }

        long IPlasticAPI.CheckinPendingChanges(WorkspaceInfo wkInfo, string comment)
        {
            List<string> paths = new List<string>() { wkInfo.ClientPath };
            // Local changes are applied to the workspace for check-in before either check-in path
            // runs.
            ApplyWorkspaceLocalChanges.ApplyForCheckin(wkInfo, DefaultMovedMatchingOptions.Build());

            BaseCommandsImpl baseCommandsImpl = new BaseCommandsImpl();

            // Gluon workspaces use a partial check-in. A null check-in tree is reported as -1.
            if (((IPlasticAPI)this).IsGluonWorkspace(wkInfo))
            {
                CheckinTree handler = baseCommandsImpl.PartialCheckin(
                    wkInfo,
                    paths,
                    comment);

                return handler == null ? -1 : handler.CreatedChangesetId;
            }

            // Regular workspaces check in the whole workspace root recursively, with
            // CheckOutAsCheckedIn and DontUpdateCheckouts.
            var checkinParams = new CheckinParams();
            checkinParams.paths = paths.ToArray();
            checkinParams.comment = comment;
            checkinParams.time = DateTime.MinValue;
            checkinParams.flags = CheckinFlags.Recurse
                | CheckinFlags.CheckOutAsCheckedIn
                | CheckinFlags.DontUpdateCheckouts;

            var checkinResult = baseCommandsImpl.CheckIn(wkInfo, checkinParams);

            return checkinResult.LastCreatedChangesetId;
        }

        long IPlasticAPI.ShelvePendingChanges(WorkspaceInfo wkInfo, string comment)
        {
            // Shelves without options, so errors give -1 and the shelved changes are left in the
            // workspace.
            return ((IPlasticAPI)this).ShelvePendingChangesWithOptions(
                wkInfo, comment, ShelveOptions.None);
        }

        long IPlasticAPI.ShelvePendingChangesWithOptions(
            WorkspaceInfo wkInfo, string comment, ShelveOptions options)
        {
            // Shelves the whole workspace root and returns the new changeset id, or -1 when
            // nothing was created or an error was swallowed.
            List<string> paths = new List<string>() { wkInfo.ClientPath };

            try
            {
                // Local changes are applied for shelving. Paths whose checkout was refused because
                // of locks are taken from the ignored errors and passed to both shelve paths.
                var applyResult = ApplyWorkspaceLocalChanges.ApplyForShelve(
                    wkInfo, DefaultMovedMatchingOptions.Build());

                var nonCheckedoutAsLockedIds = GetPathsNotCheckedOutWithLockErrors.Get(
                    applyResult.IgnoredErrors);

                long csetId;

                if (((IPlasticAPI)this).IsGluonWorkspace(wkInfo))
                {
                    // Gluon workspaces shelve through a CheckinOperation constructed with
                    // bKeepLock and bShelve both true.
                    CheckinOperation operation = new CheckinOperation(
                        wkInfo, new CheckinProgress(), true, true);

                    string resultComment;
                    List<ItemError> errors;

                    CheckinTree handler = operation.Checkin(
                        paths.ToArray(),
                        comment,
                        nonCheckedoutAsLockedIds,
                        true,
                        false,
                        out resultComment,
                        out errors);
                    csetId = handler == null ? -1 : handler.CreatedChangesetId;
                }
                else
                {
                    var checkinParams = new CheckinParams();
                    checkinParams.paths = paths.ToArray();
                    checkinParams.comment = comment;
                    checkinParams.time = DateTime.MinValue;
                    // Regular workspaces shelve recursively and partially with
                    // CheckOutAsCheckedIn.
                    checkinParams.flags = CheckinFlags.Recurse
                        | CheckinFlags.Partial
                        | CheckinFlags.CheckOutAsCheckedIn;

                    var checkinResult = ShelvesetCommon.RunShelveOperation(
                        wkInfo,
                        checkinParams,
                        nonCheckedoutAsLockedIds,
                        null);

                    csetId = checkinResult.LastCreatedChangesetId;
                }

                // The shelved changes are undone only when UndoShelvedChanges is requested and a
                // changeset was created. For example, csetId -1 leaves the workspace untouched.
                if (options.HasFlag(ShelveOptions.UndoShelvedChanges)
                    && csetId != -1)
                    PlasticGui.WorkspaceWindow.PendingChanges.UndoShelvedChanges.Undo(
                        wkInfo, paths, nonCheckedoutAsLockedIds);

                return csetId;
            }
            catch (Exception e)
            {
                // The error is logged with the workspace path and its stack trace.
                mLog.ErrorFormat("Error trying to shelve pending changes for workspace '{0}': {1}",
                    wkInfo.ClientPath, e.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, e.StackTrace);

                // With ThrowOnError the original exception is rethrown; otherwise the failure is
                // reported as -1.
                if (options.HasFlag(ShelveOptions.ThrowOnError))
                    throw;

                return -1;
            }
        }

        void IPlasticAPI.UpgradeWorkspaceMetadataAfterOrgUnificationNeeded(WorkspaceInfo wkInfo)
        {
            UpgradeWorkspaceMetadataAfterOrgUnification.UpgradeIfNeeded(wkInfo);
        }

        string IPlasticAPI.GetCustomClientMessage(string server)
        {
            return CmConnection.Get().GetInfoHandler(server).GetCustomClientMessage();
        }

        /// <summary>
        /// Fallback for servers without the batch changeset call: builds one find query that ORs
        /// the ids together.
        /// </summary>
        private List<ChangesetInfo> GetChangesetInfos(
            RepositorySpec repSpec, List <long> csetIds)
        {
            // An empty id list gives an empty list without contacting the server.
            if (csetIds.Count == 0)
                return new List<ChangesetInfo>(0);

            StringBuilder findQuery = new StringBuilder();

            findQuery.Append("find changesets where");

            for (int i = 0; i < csetIds.Count; i++)
            {
                if (i > 0)
                    findQuery.Append(" OR");

                // For ids 5 and 7 the query becomes "find changesets where changesetid=5 OR
                // changesetid=7".
                findQuery.Append(" changesetid=").Append(csetIds[i]);
            }

            return GetChangesetInfosFromQuery(repSpec, findQuery.ToString());
        }

        private List<ChangesetInfo> GetChangesetInfosFromQuery(
            RepositorySpec repSpec, string query)
        {

            QueryResult queryRes = FindQuery(repSpec, query);

            // A null result, a null array or an empty array gives an empty list.
            if (queryRes == null || queryRes.Result == null || queryRes.Result.Length < 1)
                return new List<ChangesetInfo>(0);

            // Only the first result list is used, and each entry is cast to ChangesetInfo.
            return queryRes.Result[0].Cast<ChangesetInfo>().ToList();
        }

        /// <summary>
        /// Appends every element of an untyped sequence to a typed list. An element that isn't a T
        /// raises InvalidCastException.
        /// </summary>
        private void AddToTypedList<T>(
            List<T> result,
            IEnumerable data)
        {
            foreach (T item in data)
                result.Add(item);
        }

        /// <summary>
        /// Deleted-file diff: only the left side exists, and its local path is built from the
        /// entry's repository path.
        /// </summary>
        private DiffInfo GetDeletedDiffInfo(
            WorkspaceInfo wkInfo,
            DiffViewEntry entry,
            WorkspaceInfo currrentWk)
        {
            string fileNameWithWorkspacePath =
                WorkspacePath.GetWorkspacePathFromCmPath(
                    wkInfo.ClientPath, entry.Path, Path.DirectorySeparatorChar);

            CodeReviewData leftData = entry.Left;

            return GetBaseCommandsImpl().GetDeletedDiffInfo(
                GetRevSpec(leftData.Revision, leftData.RepositorySpec),
                GetSymbolicDiffName(leftData.Revision, fileNameWithWorkspacePath),
                fileNameWithWorkspacePath,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                Path.GetExtension(fileNameWithWorkspacePath), null, currrentWk);
        }

        /// <summary>
        /// The xlink's core text is its changeset id when it is a resolved client xlink. Otherwise
        /// it is its changeset GUID.
        /// </summary>
        private string GetXLinkCoreString(Xlink xlink)
        {
            if (!ClientXlink.IsClientXlink(xlink))
                return xlink.ChangesetGuid.ToString();

            ClientXlink clientXlink = (ClientXlink)xlink;

            if (clientXlink.IsUnresolved)
                return xlink.ChangesetGuid.ToString();

            return clientXlink.ChangesetId.ToString();
        }

        /// <summary>
        /// Builds selector text for the switch entries, then hands it to the text-based overload,
        /// which normalizes line endings and applies it.
        /// </summary>
        private void SetSelectorForWorkspace(
            WorkspaceInfo wkInfo,
            SwitchToSelectorEntry[] entries,
            SetSelectorFlags flags)
        {
            string selector =
                GetBaseCommandsImpl().SwitchWorkspaceSelector(wkInfo, entries);

            SetSelectorForWorkspace(wkInfo, selector, flags);
        }

        /// <summary>
        /// A null revision gives null. For example, changeset 42 and path "/wk/a.txt" give
        /// "rev:/wk/a.txt#cs:42".
        /// </summary>
        private string GetSymbolicDiffName(RevisionInfo revInfo, string path)
        {
            if (revInfo == null)
                return null;

            return string.Format("{0}#{1}", "rev:" + path, "cs:" + revInfo.Changeset);
        }

        /// <summary>
        /// Fallback for GetWorkingBranch: the branch of the changeset loaded in the root
        /// repository.
        /// </summary>
        private BranchInfo GetBranchFromWorkingLabel(WorkspaceInfo wkInfo)
        {
            long changesetId = CmConnection.Get().GetWorkspaceTreeHandler().
                GetLoadedChangeset(wkInfo);

            RepositoryInfo repInfo = GetRootRepositoryInfo(wkInfo);

            return ChangesetBranchResolver.GetChangesetBranchInfo(
                repInfo, changesetId);
        }

        private void SetSelectorForWorkspace(
            WorkspaceInfo wkInfo,
            string selector,
            SetSelectorFlags flags)
        {
            // Removing every "\r" before turning "\n" into "\r\n" avoids doubled carriage returns.
            // For example, "a\r\nb\nc" becomes "a\r\nb\r\nc".
            selector = selector.Replace("\r", string.Empty);
            selector = selector.Replace("\n", "\r\n");

            GetBaseCommandsImpl().SetSelector(
                wkInfo, selector, flags);
        }

        /// <summary>
        /// Created on first use and reused by this instance's later diff and xlink calls.
        /// </summary>
        private BranchResolver GetBranchResolver()
        {
            if (mBranchResolver == null)
                mBranchResolver = new BranchResolver();

            return mBranchResolver;
        }

        /// <summary>
        /// Created on first use and reused by both revert methods.
        /// </summary>
        private RevisionSpecResolver GetRevisionSpecResolver()
        {
            if (mRevisionSpecResolver == null)
                mRevisionSpecResolver = new RevisionSpecResolver();

            return mRevisionSpecResolver;
        }

        /// <summary>
        /// Returns a new instance on each call, so state such as a notifier does not carry over
        /// between calls.
        /// </summary>
        private BaseCommandsImpl GetBaseCommandsImpl()
        {
            return new BaseCommandsImpl();
        }

        /// <summary>
        /// An empty or null password always gives an empty string. LDAP and UP modes use
        /// GetCipherPassword, SSO uses GetOneWayCipherPassword, and any other mode gives an empty
        /// string.
        /// </summary>
        static string GetCipherPassword(SEIDWorkingMode mode, string password)
        {
            if (String.IsNullOrEmpty(password))
                return string.Empty;

            switch (mode)
            {
                case SEIDWorkingMode.LDAPWorkingMode:
                case SEIDWorkingMode.UPWorkingMode:
                    return CryptoServices.GetCipherPassword(password);

                case SEIDWorkingMode.SSOWorkingMode:
                    return CryptoServices.GetOneWayCipherPassword(
                        password, IsFIPSCompliant());
            }

            return string.Empty;
        }

        /// <summary>
        /// Any exception while reading the FIPS setting counts as not compliant.
        /// </summary>
        static bool IsFIPSCompliant()
        {
            try
            {
                return ClientConfig.IsFIPSCompliant();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns revision spec text into a RevisionInfo, resolving it in the repository's own
        /// context.
        /// </summary>
        static RevisionInfo GetRevisionInfo(RepositoryInfo repInfo, string revSpec)
        {
            SpecGenerator generator = new SpecGenerator(repInfo);

            BaseRevSpec rootRevSpec = generator.GenRevSpec(false, revSpec,
                CmConnection.Get().UnityOrgResolver);

            SpecResolver resolver = new SpecResolver(repInfo);

            var revisions = resolver.GetRevisionInfosFromSpec(
                repInfo.GetRepSpec(),
                new List<BaseRevSpec>() { rootRevSpec });

            // Only the first revision the resolver yields is returned.
            using (var enumerator = revisions.GetEnumerator())
            {
                enumerator.MoveNext();
                return enumerator.Current;
            }
        }

        /// <summary>
        /// Fetches label GUIDs by id. labels must hold MarkerInfo objects, and the GUIDs come back
        /// as a set.
        /// </summary>
        static HashSet<Guid> GetLabelGuids(RepositorySpec repSpec, IList labels)
        {
            RepositoryInfo repInfo = CmConnection.Get().GetRepositoryHandler(
                repSpec.Server).GetRepositoryInfo(repSpec.Name);

            long[] labelsIds = new long[labels.Count];

            for (int i = 0; i < labelsIds.Length; i++)
                labelsIds[i] = ((MarkerInfo)labels[i]).Id;

            Guid[] guids = CmConnection.Get().
                GetItemHandler(repSpec.Server).
                    GetObjectGuids(repInfo.Id, labelsIds);

            return new HashSet<Guid>(guids);
        }

        /// <summary>
        /// Changeset maps to "changesets" and Label to "labels". Every other type, branches
        /// included, maps to "branches".
        /// </summary>
        static string GetFindObjectForRule(ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Changeset:
                    return "changesets";

                case ObjectType.Label:
                    return "labels";

                default:
                    return "branches";
            }
        }

        static string GetRootRepositoryName(string repositoryName)
        {
            int index = repositoryName.IndexOf('/');

            return index == -1 ? null : repositoryName.Substring(0, index);
        }

        /// <summary>
        /// Groups parallel lists into branch ids per repository spec. For example, specs [A, B, A]
        /// with branches [1, 2, 3] give A: [1, 3] and B: [2].
        /// </summary>
        static Dictionary<RepositorySpec, List<long>> GetBranchIdsByRepSpec(
            IList<RepositorySpec> repSpecs, IList<BranchInfo> branchInfos)
        {
            Dictionary<RepositorySpec, List<long>> ret = new Dictionary<RepositorySpec, List<long>>();

            // Iterates over repSpecs, so branchInfos must have at least as many entries.
            for (int i = 0; i < repSpecs.Count; i++)
            {
                RepositorySpec repSpec = repSpecs[i];

                List<long> brIds;

                if (!ret.TryGetValue(repSpec, out brIds))
                {
                    brIds = new List<long>();
                    ret.Add(repSpec, brIds);
                }

                brIds.Add(branchInfos[i].Id);
            }

            return ret;
        }

        public List<AnnotatedLine> GetAnnotations(WorkspaceInfo wkInfo, RepositorySpec repSpec, RevisionInfo revInfo, string extension, string localPath, string comparisonMethod, string encoding)
        {
            // The local file is passed only when it exists on disk; otherwise null is passed.
            return GetBaseCommandsImpl().AnnotateWithExtendedInfo(
                wkInfo, repSpec, revInfo, extension, File.Exists(localPath) ? localPath : null, comparisonMethod, encoding);
        }

        public RevisionInfo GetParentRevision(RepositorySpec repSpec, RevisionInfo revInfo)
        {
            return CmConnection.Get().GetItemHandler(repSpec.Server).
                GetRevisionInfo(revInfo.RepId, revInfo.ParentId);
        }

        public long GetParentChangeset(RepositorySpec repSpec, long changesetId)
        {
            // Changeset 0 is returned as its own parent without a server call.
            if (changesetId == 0)
                return 0;

            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            ChangesetInfo changeSet = CmConnection.Get().
                    GetItemHandler(repInfo.Server).
                        GetChangesetInfo(repInfo.Id, changesetId);

            return changeSet.ParentId;
        }

        public RevisionInfo GetRevisionAtChangeset(RepositorySpec repSpec, long itemId, long changesetId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            // For example, item 15 at changeset 42 in repository "rep" on "srv" gives
            // "rev:itemid:15#cs:42@rep@srv".
            string revSpec = String.Format(
                "rev:itemid:{0}#cs:{1}@{2}@{3}",
                itemId, changesetId, repInfo.Name, repInfo.Server);
            return GetRevisionInfo(repInfo, revSpec);
        }

        /// <summary>
        /// Parses the attribute name into a spec before the server lookup. A null spec is passed to
        /// ExceptIncorrectSpec with the raw name.
        /// </summary>
        public bool CheckAttributeExists(RepositorySpec repSpec, string attrName)
        {
            RepId repId = GetRepositoryInfo(repSpec).Id;

            SpecGenerator specGenerator = new SpecGenerator();
            AttributeSpec attributeSpec = specGenerator.GenAttributeSpec(
                false, attrName,
                CmConnection.Get().UnityOrgResolver);

            if (attributeSpec == null)
                specGenerator.ExceptIncorrectSpec(attrName);

            return CmConnection.Get().GetAttributeHandler(repSpec.Server).
                       GetAttributeInfoByName(repId, attributeSpec.Name) != null;
        }

        public AttributeInfo CreateAttribute(RepositorySpec repSpec, string attrName, string attrComment)
        {
            RepId repId = GetRepositoryInfo(repSpec).Id;

            SpecGenerator specGenerator = new SpecGenerator();
            AttributeSpec attributeSpec = specGenerator.GenAttributeSpec(
                false, attrName,
                CmConnection.Get().UnityOrgResolver);

            if (attributeSpec == null)
                specGenerator.ExceptIncorrectSpec(attrName);

            // The new attribute uses the parsed spec's name, not the raw input.
            AttributeInfo attributeInfo = new AttributeInfo();
            attributeInfo.RepId = repId;
            attributeInfo.Name = attributeSpec.Name;
            attributeInfo.Comment = attrComment;

            return CmConnection.Get().GetAttributeHandler(repSpec.Server).
                     CreateAttribute(repId, attributeInfo);
        }

        public void EditAttributeComment(RepositoryInfo repInfo, string attributeSpec, string newComment)
        {
            // The attribute is addressed by spec text, resolved with the connection's organization
            // resolver.
            Codice.Client.BaseCommands.Attribute.EditComment(
                repInfo, attributeSpec, newComment, CmConnection.Get().UnityOrgResolver);
        }

        public void RenameAttribute(RepositoryInfo repInfo, long attId, string newName)
        {
            Codice.Client.BaseCommands.Attribute.Rename(repInfo, attId, newName);
        }

        public void DeleteAttribute(RepositoryInfo repInfo, long attId)
        {
            Codice.Client.BaseCommands.Attribute.Delete(repInfo, attId);
        }

        public AttributeRealizationInfo[] GetAttributeRealizations(RepositorySpec repSpec,
            long objectId)
        {
            // The handler works on lists of object ids, so the single id is wrapped.
            List<long> objIds = new List<long>();
            objIds.Add(objectId);

            RepId repId = GetRepositoryInfo(repSpec).Id;

            IList attRealizationInfos = CmConnection.Get().
                GetAttributeHandler(repSpec.Server).
                    GetAttributeRealizationForObjects(repId, objIds);

            // A null list from the handler gives null instead of an empty array.
            if (attRealizationInfos == null)
                return null;

            return attRealizationInfos.Cast<AttributeRealizationInfo>().ToArray();
        }

        public void DeleteAttributeFromObject(RepositorySpec repSpec,
            AttributeRealizationInfo attribute)
        {
            CmConnection.Get().GetAttributeHandler(repSpec.Server).
                DeleteAttributeFromObject(attribute.RepId,
                    attribute.SourceObject.Id, attribute.IdAttribute);
        }

        public AttributeInfo GetAttribute(string server, RepId repId, string attrName)
        {
            return CmConnection.Get().
                GetAttributeHandler(server).
                    GetAttributeInfoByName(repId, attrName);
        }

        public IList GetValuesForAttribute(string server, RepId repId, string attributeName)
        {
            return CmConnection.Get().GetAttributeHandler(server).
                GetValuesForAttribute(repId, attributeName);
        }

        public void SetAttribute(
            RepositorySpec repSpec,
            long attId,
            long objId,
            string attributeValue)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            GetBaseCommandsImpl().SetAttribute(
                repInfo, attId, objId, attributeValue);
        }

        public IList FindAttributeTypes(RepositorySpec repSpec)
        {
            QueryResult result = FindQuery(GetRepositoryInfo(repSpec), "find attributetype");

            // No result gives null, not an empty list; otherwise the first result list is returned
            // as is.
            if (result == null || result.Result == null || result.Result.Length == 0)
                return null;

            return result.Result[0];
        }

        public long GetAttributeIdForRepository(RepositorySpec repSpec,
            string attributeName)
        {
            // For example, "size" gives "find attributetype where name = 'size'".
            string findQuery = string.Format(
                "find attributetype where name = '{0}'", attributeName);

            QueryResult result = FindQuery(GetRepositoryInfo(repSpec), findQuery);

            // Returns -1 when there is no result, no list, an empty first list, or a first entry
            // that isn't an AttributeInfo.
            if (result == null || result.Result == null ||
                result.Result.Length == 0 || result.Result[0].Count == 0)
                return -1;

            AttributeInfo attInfo = result.Result[0][0] as AttributeInfo;

            if (attInfo != null)
                return attInfo.Id;

            return -1;
        }

        /// <summary>
        /// Builds the branch explorer tree and layout. A null repSpec gives a null layout and a
        /// null tree.
        /// </summary>
        public BrExLayout GetBranchExplorerLayout(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            FilterCollection filters,
            DisplayOptions options,
            WorkingObjectInfo workingObjectInfo,
            out BrExTree explorerTree)
        {
            if (repSpec == null)
            {
                explorerTree = null;
                return null;
            }

            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            BrExCmdImpl impl = new BrExCmdImpl(null);

            explorerTree =
                impl.GetExplorerTree(
                    wkInfo,
                    repInfo,
                    filters,
                    options,
                    false);

            // The remote current branch reported by SetCurrentBranchAndChangeset is not used
            // afterwards.
            Guid remoteCurrentBranch = Guid.Empty;

            // The current branch and changeset come from workingObjectInfo, with an empty name
            // when it has no branch.
            explorerTree.SetCurrentBranchAndChangeset(
                workingObjectInfo.GetChangesetId(),
                workingObjectInfo.BranchInfo != null ? workingObjectInfo.BranchInfo.Name : string.Empty,
                out remoteCurrentBranch);

            return GetLayoutFromExplorerTree(impl, repInfo, explorerTree, options);
        }

        /// <summary>
        /// Builds an explorer layout for explaining a merge. The tree is centered on the merge's
        /// destination changeset and branch.
        /// </summary>
        public BrExLayout GetBranchExplorerLayout(
            WorkspaceInfo wkInfo,
            RepositoryExplainMergeData explainMergeData,
            DisplayOptions options,
            out BrExTree explorerTree)
        {
            if (explainMergeData == null || explainMergeData.RepSpec == null)
            {
                explorerTree = null;
                return null;
            }

            RepositoryInfo repInfo = GetRepositoryInfo(explainMergeData.RepSpec);

            ChangesetInfo changesetInfo = CmConnection.Get().
                GetItemHandler(repInfo.Server).
                    GetChangesetInfo(repInfo.Id, explainMergeData.DstCset);

            var brInfo = CmConnection.Get().GetBranchHandler(repInfo.Server).
                GetBranchInfo(repInfo.Id, changesetInfo.BranchId);

            // The working object marks the destination branch as the checkout branch.
            var workingObjectInfo = new BrExWorkspaceCheckoutInfo();
            workingObjectInfo.HasCheckotus = true;
            workingObjectInfo.CheckoutBranch = brInfo.GUID;

            BrExCmdImpl impl = new BrExCmdImpl(null);

            explorerTree = impl.GetExplorerTree(
                    wkInfo,
                    repInfo,
                    new FilterCollection(),
                    options,
                    explainMergeData.DstCset,
                    brInfo.Name,
                    workingObjectInfo);

            ExplainMergeExplorerTreeFilter filter =
                explainMergeData.BuildFilter(explorerTree);

            // The explain-merge filter is applied to the tree before layout. The options' user and
            // branch filters are not applied here.
            filter.ApplyFilter();

            return impl.GetLayoutFromExplorerTree(repInfo, explorerTree, options, false);
        }

        public BrExLayout GetBranchExplorerLayout(
            RepositorySpec repSpec, BrExTree explorerTree, DisplayOptions options)
        {
            BrExCmdImpl impl = new BrExCmdImpl(null);

            return GetLayoutFromExplorerTree(
                impl, GetRepositoryInfo(repSpec), explorerTree, options);
        }

        /// <summary>
        /// Applies the user, branch, pending-merge and related-branch filters from the options,
        /// then lays out the filtered tree.
        /// </summary>
        static BrExLayout GetLayoutFromExplorerTree(
            BrExCmdImpl brex,
            RepositoryInfo repInfo,
            BrExTree explorerTree,
            DisplayOptions options)
        {
            BrExTree filteredTree =
                FilterBrExTree.ApplyFilters(
                    explorerTree,
                    options.UserFilter,
                    options.BranchFilter,
                    options.DisplayOnlyPendingToMergeBranches,
                    options.ShowRelatedBranches);

            return brex.GetLayoutFromExplorerTree(
                repInfo, filteredTree, options, false);
        }

        List<WorkspaceInfo> IPlasticAPI.GetAllCloudDriveWorkspaces()
        {
            return CmConnection.Get().GetCloudDriveWorkspaceHandler().
                GetCloudDriveWorkspaceList();
        }

        RepId IPlasticAPI.CreateCloudDriveWorkspace(string server, string name)
        {
            return CmConnection.Get().GetCloudWorkspaceHandler(server).
                CreateWorkspace(name);
        }

        void IPlasticAPI.ShareCloudDriveWorkspace(string server, RepId repId, List<SEID> collaborators)
        {
            // Shares with the collaborators, passing an empty string and null as the other
            // arguments.
            CmConnection.Get().GetCloudWorkspaceHandler(server).
                ShareWorkspace(repId, string.Empty, collaborators, null);
        }

        void IPlasticAPI.DeleteCloudDriveShare(string server, RepId repId, List<SEID> collaborators)
        {
            CmConnection.Get().GetCloudWorkspaceHandler(server).
                DeleteWorkspaceShare(repId, collaborators, null);
        }

        List<WorkspaceShareInfo> IPlasticAPI.GetWorkspaceShares(
            string server, RepId repId)
        {
            // Lists shared workspaces with 0 and -1 as the last two arguments, then finds the one
            // for repId.
            CloudWorkspaceList workspaces =
                CmConnection.Get().GetCloudWorkspaceHandler(server).
                    ListWorkspaces(ListCloudWorkspacesOptions.Shared, 0, -1);

            foreach (CloudWorkspaceInfo workspace in workspaces.Workspaces)
            {
                if (!workspace.WorkspaceRepository.Id.Equals(repId))
                    continue;

                // The first workspace whose repository id equals repId gives its shares. With no
                // match, an empty list is returned.
                return workspace.Shares;
            }

            return new List<WorkspaceShareInfo>();
        }

        void IPlasticAPI.DeleteCloudDriveWorkspace(string server, RepId repId)
        {
           CmConnection.Get().GetCloudWorkspaceHandler(server).DeleteWorkspace(repId);
        }

        public ReviewInfo CreateReview(
            RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            // Each code review method here resolves the spec to a RepositoryInfo and forwards to a
            // fresh BaseCommandsImpl.
            return GetBaseCommandsImpl().CreateCodeReview(
                GetRepositoryInfo(repSpec), reviewInfo);
        }

        public void DeleteReview(
            RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            GetBaseCommandsImpl().DeleteCodeReview(
                GetRepositoryInfo(repSpec), reviewInfo.Id);
        }

        public IList GetReviewComments(RepositorySpec repSpec, long reviewId)
        {
            return GetBaseCommandsImpl().GetReviewComments(
                GetRepositoryInfo(repSpec), reviewId);
        }

        public CodeReviewCommentInfo GetReviewComment(
            RepositorySpec repSpec, long reviewId, long commentId)
        {
            return GetBaseCommandsImpl().GetReviewComment(
                GetRepositoryInfo(repSpec), reviewId, commentId);
        }

        public IList GetReviewCommentsFromReviewIds(
            RepositorySpec repSpec, List<long> reviewIds)
        {
            return GetBaseCommandsImpl().GetReviewCommentsFromReviewIds(
                GetRepositoryInfo(repSpec), reviewIds);
        }

        public long CreateComment(
            RepositorySpec repSpec,
            long reviewId,
            CodeReviewCommentInfo comment)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            // A ParentCommentId of -1 creates a top-level comment with its location. Any other
            // value creates a reply to that parent.
            if (comment.ParentCommentId == -1)
            {
                return GetBaseCommandsImpl().CreateCodeReviewComment(
                    repInfo,
                    reviewId,
                    comment.Comment,
                    comment.Type,
                    comment.RevisionId,
                    comment.LocationSpec,
                    comment.ChangesetId);
            }

            // Replies carry only the text and type; revision, location and changeset are not sent.
            return GetBaseCommandsImpl().CreateCodeReviewCommentReply(
                repInfo,
                comment.ParentCommentId,
                comment.Comment,
                comment.Type);
        }

        public ReviewCommentInfo UpdateComment(
            RepositorySpec repSpec, long reviewId,
            CodeReviewCommentInfo editedComment)
        {
            return GetBaseCommandsImpl().EditReviewComment(
                    GetRepositoryInfo(repSpec),
                    reviewId,
                    editedComment);
        }

        public void DeleteComment(
            RepositorySpec repSpec, long commentId)
        {
            GetBaseCommandsImpl().DeleteReviewComment(
                GetRepositoryInfo(repSpec), commentId);
        }

        public ReviewInfo GetReview(RepositorySpec repSpec, long reviewId)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);
            return GetBaseCommandsImpl().GetCodeReviewInfo(repInfo, reviewId);
        }

        public List<CodeReviewerInfo> GetReviewers(RepositorySpec repSpec, long reviewId)
        {
            return GetBaseCommandsImpl().GetReviewers(GetRepositoryInfo(repSpec), reviewId);
        }

        public CodeReviewerInfo AddReviewer(RepositorySpec repSpec, long reviewId, SEID reviewer)
        {
            return GetBaseCommandsImpl().AddReviewer(GetRepositoryInfo(repSpec), reviewId, reviewer);
        }

        public void RemoveReviewer(RepositorySpec repSpec, long reviewId, SEID reviewer)
        {
            GetBaseCommandsImpl().RemoveReviewer(GetRepositoryInfo(repSpec), reviewId, reviewer);
        }

        public CodeReviewerInfo LegacyUpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            return GetBaseCommandsImpl().LegacyUpdateReviewer(GetRepositoryInfo(repSpec), reviewId, reviewer, status, statusChangeComment);
        }

        public CodeReviewerInfo UpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            return GetBaseCommandsImpl().UpdateReviewer(GetRepositoryInfo(repSpec), reviewId, reviewer, status, statusChangeComment);
        }

        public CodeReviewerInfo UpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer, CodeReviewStatus status)
        {
            // Updates with an empty status-change comment.
            return UpdateReviewer(repSpec, reviewId, reviewer, status, string.Empty);
        }

        public void EditReviewTitle(RepositorySpec repSpec, long reviewId, string title)
        {
            GetBaseCommandsImpl().EditReviewTitle(GetRepositoryInfo(repSpec), reviewId, title);
        }

        public void EditMergeRequestDestinationBranch(RepositorySpec repSpec, long reviewId, long newMergeDestinationBranchId)
        {
            GetBaseCommandsImpl().EditMergeRequestDestinationBranch(GetRepositoryInfo(repSpec), reviewId, newMergeDestinationBranchId);
        }

        public void EditMergeRequestStatus(RepositorySpec repSpec, long reviewId, MergeRequestStatus newStatus, long mergeChangesetId)
        {
            GetBaseCommandsImpl().EditMergeRequestStatus(GetRepositoryInfo(repSpec), reviewId, newStatus, mergeChangesetId);
        }

        bool IPlasticAPI.IsGluonWorkspace(WorkspaceInfo wkInfo)
        {
            // Gluon workspaces are the ones the tree handler reports as GameUI workspaces.
            return CmConnection.Get().GetWorkspaceTreeHandler().IsGameUIWorkspace(wkInfo);
        }

        void IPlasticAPI.SetAsGluonWorkspace(WorkspaceInfo wkInfo)
        {
            CmConnection.Get().GetWorkspaceTreeHandler().SetAsGameUIWorkspace(wkInfo);
        }

        ConfigurationTreeNode IPlasticAPI.GetConfigurationTree(WorkspaceInfo wkInfo)
        {
            return WorkspaceTreeLoader.GetRoot(wkInfo);
        }

        List<ConfigurationTreeNode> IPlasticAPI.GetConfigurationTreeNodeChildren(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            string path,
            bool bOnlyControlled,
            FsReader fsReader)
        {
            return WorkspaceTreeLoader.GetChildren(
                wkInfo,
                mount,
                path,
                bOnlyControlled,
                fsReader);
        }

        ConfigurationTreeNode IPlasticAPI.GetLocalConfigurationTree(
            WorkspaceInfo wkInfo)
        {
            // Loads the local tree from the workspace root, with true as the last argument.
            return LoadWorkspaceTree.AsConfigurationTree(
                wkInfo,
                wkInfo.ClientPath,
                true);
        }

        GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.StatusLoader.
            ICalculatedStatus IPlasticAPI.CalculateConfigurationTreeStatus(
                WorkspaceInfo wkInfo, bool bSkipPrivate, FsReader fsReader,
                Codice.Utils.CancelToken cancelToken)
        {
            // Status is computed by StatusCalculator with the caller's reader and cancel token.
            return GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.StatusCalculator.
                CalculateStatus(wkInfo, bSkipPrivate, fsReader, cancelToken);
        }

        ConfigurationTreeNode IPlasticAPI.GetHeadConfigurationTree(
            WorkspaceInfo wkInfo)
        {
            return TreeLoader.GetHeadConfigurationTree(wkInfo);
        }

        TreeChangedNode IPlasticAPI.GetChangesTree(WorkspaceInfo wkInfo)
        {
            return CmConnection.Get().GetWorkspaceTreeHandler().GetChangesTree(wkInfo);
        }

        PendingChangesBeforeSwitchAction.Action
            IPlasticAPI.GetPendingChangesActionBeforePartialSwitch(
                WorkspaceInfo wkInfo,
                ICmdNotifier notifier)
        {
            UserAction pendingChangesOnSwitch =
                ClientConfig.Get().GetPendingChangesOnSwitchAction();

            // Like the full-switch calculation, but there is no target selector, only the
            // configured action.
            return PendingChangesBeforeSwitchAction.CalculateForPartialSwitch(
                wkInfo,
                pendingChangesOnSwitch,
                null,
                notifier);
        }

        /// <summary>
        /// Switches the root repository to branchName and updates. A changesetId of -1 means the
        /// branch itself; any other value means that changeset.
        /// </summary>
        List<OutOfDateItemsByMount> IPlasticAPI.SetSelectorAndUpdate(
            WorkspaceInfo wkInfo,
            string branchName,
            long changesetId,
            UpdateProgress progress)
        {
            RepositoryInfo repInfo = GetRootRepositoryInfo(wkInfo);

            PartialSwitchCmdImpl cmd = new PartialSwitchCmdImpl(null);

            if (changesetId == -1)
            {
                return cmd.SetSelectorAndUpdate(
                    repInfo,
                    wkInfo,
                    branchName,
                    SetSelectorFlags.SaveSelectorBeforeUpdate,
                    progress);
            }

            return cmd.SetSelectorAndUpdateToChangeset(
                repInfo,
                wkInfo,
                branchName,
                changesetId,
                SetSelectorFlags.SaveSelectorBeforeUpdate,
                progress);
        }

        PlasticGui.Gluon.WorkspaceWindow.CheckIncomingChanges.ICalculateIncomingChanges
            IPlasticAPI.GetCheckIncomingChangesCalculateIncomingChanges ()
        {
            return new PlasticGui.Gluon.WorkspaceWindow.CheckIncomingChanges.
                CalculateIncomingChanges();
        }

        List<LockInfo> IPlasticAPI.ListLocks(RepositorySpec repSpec)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            // Lists locks with -1 and ListLockOptions.Private.
            return CmConnection.Get().GetLockHandler(repInfo.Server).ListLocks(
                repInfo.Id, -1, Codice.CM.Common.ListLockOptions.Private);
        }

        void IPlasticAPI.ReleaseLocks(
            RepositorySpec repSpec, List<LockInfo> locks)
        {
            // ReleaseLocks and RemoveLocks differ only in the last argument to SmartUnlock.Unlock,
            // false here and true below.
            Codice.Client.BaseCommands.SmartUnlock.Unlock(repSpec, locks, false);
        }

        void IPlasticAPI.RemoveLocks(
            RepositorySpec repSpec, List<LockInfo> locks)
        {
            Codice.Client.BaseCommands.SmartUnlock.Unlock(repSpec, locks, true);
        }

        void IPlasticAPI.GetLocksForRepoByItemId(
            RepositorySpec repSpec,
            long workingBranchId,
            ServerLocks.ForWorkingBranchOnRepoByItem locksForWorkingBranchOnRepoByItem)
        {
            // The caller-supplied delegate receives the locks found for the working branch.
            ServerLocks.GetLocksForRepoByItemId(
                repSpec, workingBranchId, locksForWorkingBranchOnRepoByItem);
        }

        /// <summary>
        /// True when the after-code-review trigger named "Code Review Email Trigger" exists and its
        /// filter matches this repository's name.
        /// </summary>
        public bool IsCodeReviewEmailTriggerEnabled(RepositorySpec repSpec)
        {
            TriggerInfo[] triggers = CmConnection.Get().
                GetTriggerHandler(repSpec.Server).GetTriggerList(
                    Codice.CM.Common.EnumTriggerType.CodeReview,
                    Codice.CM.Common.EnumTriggerEventType.After,
                    Codice.CM.Common.RepositoryType.FilterErased);

            TriggerInfo codeReviewEmailTrigger =
                GetCodeReviewEmailTrigger(triggers);

            if (codeReviewEmailTrigger == null)
                return false;

            return Codice.CM.Triggers.FilterTrigger.FilterMatchesRepositoryName(
                codeReviewEmailTrigger.Filter, repSpec.Name);
        }

        public Codice.CM.Common.ObjectSubscriptionInfo GetObjectSubscription(
            RepositorySpec repSpec,
            Codice.CM.Common.ObjectType objectType,
            long objectId,
            Codice.CM.Common.SEID user)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            return CmConnection.Get().
                GetSubscriptionHandler(repSpec.Server).
                    GetObjectSubscription(
                        repInfo.Id, objectType, objectId, user);
        }

        /// <summary>
        /// Reads the existing subscription first. None means create; otherwise update with the new
        /// reason.
        /// </summary>
        public Codice.CM.Common.ObjectSubscriptionInfo CreateOrUpdateObjectSubscription(
            RepositorySpec repSpec,
            Codice.CM.Common.ObjectType objectType,
            long objectId,
            Codice.CM.Common.ObjectSubscriptionReason reason,
            Codice.CM.Common.SEID user)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            Codice.CM.Common.ObjectSubscriptionInfo objectSubscription =
                GetObjectSubscription(repSpec, objectType, objectId, user);

            if (objectSubscription == null)
            {
                return CmConnection.Get().
                    GetSubscriptionHandler(repSpec.Server).CreateObjectSubscription(
                        repInfo.Id, objectType, objectId, reason, user);
            }

            return CmConnection.Get().
                GetSubscriptionHandler(repSpec.Server).UpdateObjectSubscription(
                    repInfo.Id, objectType, objectId, reason, user);
        }

        public Codice.CM.Common.ObjectSubscriptionInfo UpdateObjectSubscription(
            RepositorySpec repSpec,
            Codice.CM.Common.ObjectType objectType,
            long objectId,
            Codice.CM.Common.ObjectSubscriptionReason reason,
            Codice.CM.Common.SEID user)
        {
            RepositoryInfo repInfo = GetRepositoryInfo(repSpec);

            return CmConnection.Get().
                GetSubscriptionHandler(repSpec.Server).UpdateObjectSubscription(
                    repInfo.Id, objectType, objectId, reason, user);
        }

        /// <summary>
        /// Returns the first trigger whose name matches exactly, or null for a null array or no
        /// match.
        /// </summary>
        static TriggerInfo GetCodeReviewEmailTrigger(TriggerInfo[] triggers)
        {
            if (triggers == null)
                return null;

            foreach (var trigger in triggers)
            {
                if (trigger.Name == "Code Review Email Trigger")
                    return trigger;
            }

            return null;
        }

        /// <summary>
        /// Lazy-created resolvers owned by this instance, filled by GetBranchResolver and
        /// GetRevisionSpecResolver.
        /// </summary>
        BranchResolver mBranchResolver;
        RevisionSpecResolver mRevisionSpecResolver;

        /// <summary>
        /// Find-query templates used by GetHistory, with the item id as {0}.
        /// </summary>
        const string MOVED_HISTORY_QUERY = "find moved where itemid = {0}";
        const string REMOVED_HISTORY_QUERY = "find removed where itemid = {0}";

        /// <summary>
        /// Logger shared by all instances, used to record swallowed errors and stack traces.
        /// </summary>
        static readonly Codice.LogWrapper.ILog mLog =
            Codice.LogWrapper.LogManager.GetLogger("PlasticAPI");
    }
}
