/*
 * Checks out workspace items on a background waiter, then refreshes the pending and incoming
 * changes and the explorer views. CheckoutRecursive expands each given path through the workspace
 * tree into the files under it that are not yet checked out. AddLockRuleAndCheckout first asks the
 * server whether the file is already lockable; if it isn't, it runs a dry run, asks the user for a
 * lock rule, adds it and then checks out. The plain and recursive routes end in the private
 * Checkout, and every route sends failures to HandleException. When several items are already
 * locked, HandleException can offer a retry that ignores the failed locks, showing a summary
 * parsed from the error text. The workspace tree handler is fetched once and kept in a static
 * field shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui;
using Plastic = PlasticGui.Plastic;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Items.LockRules;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class CheckoutOperation
    {
        /// <summary>
        /// Builds one flat list of file paths from all the given roots and sends it as a single
        /// non-modal checkout, so the end delegate and the view refreshes run once for the whole
        /// batch. Directories themselves and items already checked out never reach the list.
        /// </summary>
        public static void CheckoutRecursive(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string[] paths,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            List<string> filePaths = new List<string>();

            foreach (var path in paths)
            {
                // Each root gets its own tree, and the child paths are built from the root string
                // as given, so the list holds paths in the same form the caller passed.
                WorkspaceTreeNode treeNode = GetWkTreeHandler().GetWorkspaceTree(wkInfo, path, true);

                GetFilePathsRecursively(treeNode, path, filePaths);
            }

            Checkout(
                viewHost,
                progressControls,
                guiMessage,
                filePaths.ToArray(),
                false/*isModalOperation*/,
                pendingChangesUpdater,
                incomingChangesUpdater,
                endOperationDelegate,
                wkInfo);
        }

        /// <summary>
        /// Public entry for a plain checkout: it always uses the RemovePrivatedFile modifier, and
        /// the caller picks a modal or non-modal waiter.
        /// </summary>
        public static void Checkout(
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string[] paths,
            bool isModalOperation,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate,
            WorkspaceInfo wkInfo)
        {
            Checkout(
                viewHost,
                progressControls,
                guiMessage,
                paths,
                CheckoutModifiers.RemovePrivatedFile,
                isModalOperation,
                pendingChangesUpdater,
                incomingChangesUpdater,
                endOperationDelegate,
                wkInfo);
        }

        /// <summary>
        /// Does nothing for a null or empty path, and shows no progress in that case. The server
        /// check runs in the background; the decision runs afterwards in the completion delegate. A
        /// lockable file is checked out directly, a failed dry run shows its error, and only a
        /// successful dry run leads to the lock-rule dialog.
        /// </summary>
        public static void AddLockRuleAndCheckout(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IGetLockRuleDataDialog getLockRuleDialog,
            IGuiMessage guiMessage,
            string fullPath,
            bool isModalOperation,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            if (string.IsNullOrEmpty(fullPath))
                return;

            // The lock check and the lock rule work on the repository-side path, while the
            // checkout itself still uses the local full path.
            var serverPath = WorkspacePath.ClientToCM(fullPath, wkInfo.ClientPath);

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckingLockRulesProgress));

            var repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            // Both values are written by the background delegate and read only in the completion
            // delegate. dryRunResult is read only when the file was not lockable, and by then
            // TryExecuteDryRun has set it.
            bool bIsLockable = false;
            var dryRunResult = CheckAddLockRule.DryRunResult.Failure;

            // A modal waiter is used when the caller asked for a modal operation; otherwise a
            // regular waiter is used. The same choice is repeated in each operation below.
            IThreadWaiter waiter = isModalOperation ?
                ThreadWaiter.GetModalWaiter() : ThreadWaiter.GetWaiter();
            waiter.Execute(
            delegate
            {
                bIsLockable = CheckAddLockRule.IsFileLockable(repSpec, serverPath);
                // A lockable file needs no new rule, so the dry run is skipped.
                if (bIsLockable)
                    return;

                dryRunResult = CheckAddLockRule.TryExecuteDryRun(repSpec);
            },
            delegate
            {
                progressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                // The private Checkout shows its own progress again and does its own refreshes and
                // end delegate.
                if (bIsLockable)
                {
                    Checkout(
                        viewHost,
                        progressControls,
                        guiMessage,
                        new string[] { fullPath },
                        isModalOperation,
                        pendingChangesUpdater,
                        incomingChangesUpdater,
                        endOperationDelegate,
                        wkInfo);
                    return;
                }

                if (dryRunResult != CheckAddLockRule.DryRunResult.Success)
                {
                    CheckAddLockRule.ShowError(
                        dryRunResult,
                        repSpec,
                        guiMessage);
                    return;
                }

                // Runs in the completion delegate, so the lock-rule dialog appears only after the
                // background check has finished.
                DoLockAndCheckout(
                    viewHost,
                    progressControls,
                    getLockRuleDialog,
                    guiMessage,
                    repSpec, serverPath, fullPath,
                    isModalOperation,
                    pendingChangesUpdater,
                    incomingChangesUpdater,
                    endOperationDelegate,
                    wkInfo);
            });
        }

        /// <summary>
        /// Returns without showing progress when the dialog result is false. In the background it
        /// adds the rule first and checks out second; if AddLockRule throws, the checkout is not
        /// attempted. On success it refreshes the explorer and search views and calls the end
        /// delegate.
        /// </summary>
        static void DoLockAndCheckout(
            ViewHost viewHost,
            IProgressControls progressControls,
            IGetLockRuleDataDialog getLockRuleDialog,
            IGuiMessage guiMessage,
            RepositorySpec repSpec,
            string serverPath,
            string fullPath,
            bool isModalOperation,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate,
            WorkspaceInfo wkInfo)
        {
            LockRuleData lockRuleData = getLockRuleDialog.GetLockRuleData(serverPath);
            if (!lockRuleData.Result)
                return;

            // A one-element list means HandleException always just displays the error here,
            // because its retry offer needs more than one path.
            List<string> paths = new List<string> { fullPath };

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckoutProgress));

            TrackFeatureUseEvent.For(repSpec, "lock and checkout");

            IThreadWaiter waiter = isModalOperation ?
                ThreadWaiter.GetModalWaiter() : ThreadWaiter.GetWaiter();
            waiter.Execute(
            delegate
            {
                Plastic.API.AddLockRule(repSpec, lockRuleData.Rule, false);

                Plastic.API.Checkout(wkInfo, paths.ToArray(), CheckoutModifiers.RemovePrivatedFile);
            },
            delegate
            {
                progressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    HandleException(
                        viewHost,
                        progressControls,
                        guiMessage,
                        paths.ToArray(),
                        isModalOperation,
                        waiter.Exception,
                        pendingChangesUpdater,
                        incomingChangesUpdater,
                        endOperationDelegate,
                        wkInfo);
                    return;
                }

                if (pendingChangesUpdater != null)
                    pendingChangesUpdater.Update(DateTime.Now);
                if (incomingChangesUpdater != null)
                    incomingChangesUpdater.Update(DateTime.Now);

                viewHost.RefreshView(ViewType.WorkspaceExplorerView);
                viewHost.RefreshView(ViewType.SearchView);

                if (endOperationDelegate != null)
                    endOperationDelegate();
            });
        }

        /// <summary>
        /// The repository spec is resolved and the feature event tracked on the calling thread,
        /// before the background work starts. On failure the end delegate is not called directly;
        /// it is passed on to HandleException so a successful retry can still call it. On success
        /// each non-null updater gets the current time, and the explorer, search and locks views
        /// are refreshed.
        /// </summary>
        static void Checkout(
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string[] paths,
            CheckoutModifiers options,
            bool isModalOperation,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate,
            WorkspaceInfo wkInfo)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            TrackFeatureUseEvent.For(repSpec, "checkout");

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckoutProgress));

            IThreadWaiter waiter = isModalOperation ?
                ThreadWaiter.GetModalWaiter() : ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Any exception thrown here ends up in waiter.Exception, which the completion
                    // delegate checks.
                    Plastic.API.Checkout(wkInfo, paths, options);
                },
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        HandleException(
                            viewHost,
                            progressControls,
                            guiMessage,
                            paths,
                            isModalOperation,
                            waiter.Exception,
                            pendingChangesUpdater,
                            incomingChangesUpdater,
                            endOperationDelegate,
                            wkInfo);
                        return;
                    }

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);
                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    viewHost.RefreshView(ViewType.WorkspaceExplorerView);
                    viewHost.RefreshView(ViewType.SearchView);
                    viewHost.RefreshView(ViewType.LocksView);

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }

        /// <summary>
        /// Any error other than ITEMS_ALREADY_LOCKED, or any error for a single path, is only
        /// displayed. Example: with three paths and one of them locked, the user is asked, and a
        /// yes re-runs the checkout of all three with IgnoreFailedLocks in place of the earlier
        /// modifier. If that retry fails the same way, it comes back here and asks again.
        /// </summary>
        static void HandleException(
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string[] paths,
            bool isModalOperation,
            Exception exception,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate,
            WorkspaceInfo wkInfo)
        {
            if (!IsItemsAlreadyLockedException(exception) || paths.Length == 1)
            {
                ExceptionsHandler.DisplayException(guiMessage, exception);
                return;
            }

            bool bWantsCheckoutIgnoringFailed = UserWantsCheckoutIgnoringFailed(
                guiMessage, exception.Message);

            if (!bWantsCheckoutIgnoringFailed)
                return;

            Checkout(
                viewHost,
                progressControls,
                guiMessage,
                paths,
                CheckoutModifiers.IgnoreFailedLocks,
                isModalOperation,
                pendingChangesUpdater,
                incomingChangesUpdater,
                endOperationDelegate,
                wkInfo);
        }

        /// <summary>
        /// Turns the locked-items error text into one line of the form "a.png (locked by u1), b.png
        /// (locked by u2)". Lines from which no file name or no owner can be taken are skipped. If
        /// no line yields both, the result is null.
        /// </summary>
        static class LockedPathsSummary
        {
            internal static string GetSummary(string errorMessage)
            {
                StringBuilder summary = new StringBuilder();

                List<string> lockedPathLines = GetLockedPathLines(errorMessage);

                // Example line "/dir/a.png (wk:w1 owner:u1)": GetFileName gives "a.png",
                // GetLockedByUserFromMessage gives "u1", and the entry "a.png (locked by u1)" is
                // added.
                foreach (string lockedPathLine in lockedPathLines)
                {
                    string fileName = GetFileName(lockedPathLine);

                    if (fileName == null)
                        continue;

                    string lockedByUser = GetLockedByUserFromMessage(lockedPathLine);

                    if (lockedByUser == null)
                        continue;

                    summary.Append(
                        String.Format("{0} (locked by {1})", fileName, lockedByUser) + SEPARATOR);
                }

                if (summary.Length == 0)
                    return null;

                // Every entry is followed by the separator, so the last one is cut off. For
                // example "a (locked by u1), " becomes "a (locked by u1)".
                summary.Remove(
                    summary.Length - SEPARATOR.Length,
                    SEPARATOR.Length);

                return summary.ToString();
            }

            static List<string> GetLockedPathLines(string errorMessage)
            {
                // Splits on both CR and LF and drops the empty entries, so CRLF and LF line
                // endings give the same list.
                List<string> lockedPathsLines = errorMessage.Split(
                    new char[] {'\r', '\n'},
                    StringSplitOptions.RemoveEmptyEntries).ToList();

                // The first non-empty line is discarded; only the lines after it are parsed as
                // locked-path entries.
                lockedPathsLines.RemoveAt(0);
                return lockedPathsLines;
            }

            static string GetFileName(string errorMessageLine)
            {
                // Takes the text after the last '/' up to the first '(' and trims it. A line
                // without a '/', or without a '(' after it, gives null.
                int iLastIndexOf = errorMessageLine.LastIndexOf('/');

                if (iLastIndexOf == -1)
                    return null;

                string fileNameStep1 = errorMessageLine.Substring(iLastIndexOf + 1);

                iLastIndexOf = fileNameStep1.IndexOf('(');

                if (iLastIndexOf == -1)
                    return null;

                return fileNameStep1.Substring(0, iLastIndexOf).Trim();
            }

            static string GetLockedByUserFromMessage(string errorMessageLine)
            {
                // The match runs from "(wk:" to a closing parenthesis. The owner is the text after
                // the last ':' in the match, with every ')' removed; for "(wk:w1 owner:u1)" that
                // is "u1".
                Regex regex = new Regex(@"\(wk:.* owner:.*\)");

                Match match = regex.Match(errorMessageLine);

                if (!match.Success)
                    return null;

                int iLastIndexOf = match.Value.LastIndexOf(":");
                return match.Value.Substring(iLastIndexOf + 1).Replace(")", "");
            }

            const string SEPARATOR = ", ";
        }

        /// <summary>
        /// Adds the path of the current node when it is neither a directory nor checked out, then
        /// visits its children depth-first. Example: directory d holding a checked-out file a and
        /// an unchanged file b adds only d/b. Child paths use Path.Combine, so they carry the
        /// platform separator.
        /// </summary>
        static void GetFilePathsRecursively(
            WorkspaceTreeNode treeNode,
            string path,
            List<string> filePaths)
        {
            if (treeNode.RevInfo.Type != EnumRevisionType.Directory &&
                !treeNode.RevInfo.CheckedOut)
            {
                filePaths.Add(path);
            }

            if (!treeNode.HasChildren)
                return;

            foreach (WorkspaceTreeNode child in treeNode.Children)
            {
                string newPath = Path.Combine(path, child.Name);
                GetFilePathsRecursively(child, newPath, filePaths);
            }
        }

        /// <summary>
        /// The handler is fetched once from the connection and then reused by every later call.
        /// </summary>
        static IWorkspaceTreeHandler GetWkTreeHandler()
        {
            if (mWkTreeHandler == null)
                mWkTreeHandler = CmConnection.Get().GetWorkspaceTreeHandler();
            return mWkTreeHandler;
        }

        static bool UserWantsCheckoutIgnoringFailed(IGuiMessage guiMessage, string exceptionMessage)
        {
            // The summary may be null when no line of the message could be parsed; it is still
            // passed as the format argument.
            string summary = LockedPathsSummary.GetSummary(exceptionMessage);

            return guiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckoutIgnoringFailedRequest),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CheckoutIgnoringFailedRequestMessage,
                    summary));
        }

        /// <summary>
        /// Only a CmException whose key message equals ITEMS_ALREADY_LOCKED qualifies; any other
        /// exception type returns false.
        /// </summary>
        static bool IsItemsAlreadyLockedException(Exception exception)
        {
            if (!(exception is CmException))
                return false;

            return ((CmException)exception).KeyMessage == KEY_ITEMS_ALREADY_LOCKED;
        }

        static IWorkspaceTreeHandler mWkTreeHandler = null;

        const string KEY_ITEMS_ALREADY_LOCKED = "ITEMS_ALREADY_LOCKED";
    }
}
