/*
 * Builds a snapshot of per-node workspace status and wraps it, with any error text, in an object
 * the status loader can query from other threads. CalculateStatus loads the head and local
 * configuration trees, builds the changed-item cache while holding the workspace tree reader lock,
 * and then builds the status searcher from both trees and that cache. An exception raised after
 * the trees are loaded does not propagate: it becomes the error message of the returned object,
 * whose searcher may then be null.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.Commands;
using Codice.Client.GameUI.Status;
using Codice.Client.GameUI.Trees;
using Codice.CM.Common;
using Codice.Utils;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class CalculatedStatus : StatusLoader.ICalculatedStatus
    {
        internal CalculatedStatus(
            CachedStatusSearcher searcher,
            string errorMessage)
        {
            // The searcher is null when building it failed, so callers must check GetErrorMessage
            // before GetStatus, as StatusLoader does.
            mSearcher = searcher;
            mErrorMessage = errorMessage;
        }

        LocalConfigurationNodeStatus StatusLoader.ICalculatedStatus.GetStatus(ConfigurationTreeNode node)
        {
            // The instance lock serializes calls into the searcher, so concurrent tree-view
            // lookups through this object never run it at the same time.
            lock (mSyncLock)
            {
                return mSearcher.GetStatus(node);
            }
        }

        string StatusLoader.ICalculatedStatus.GetErrorMessage()
        {
            lock (mSyncLock)
            {
                return mErrorMessage;
            }
        }

        object mSyncLock = new object();

        readonly CachedStatusSearcher mSearcher;
        readonly string mErrorMessage;
    }

    public static class StatusCalculator
    {
        public static CalculatedStatus CalculateStatus(
            WorkspaceInfo wkInfo,
            bool bSkipPrivate,
            FsReader fsReader,
            CancelToken cancelToken)
        {
            // An empty message means success; StatusLoader treats any non-empty message as a
            // failed calculation.
            string errorMessage = string.Empty;
            CachedStatusSearcher cache = null;

            ConfigurationTreeNode cpTree = TreeLoader.GetHeadConfigurationTree(wkInfo);
            ConfigurationTreeNode localTree = LocalTreeLoader.GetLocalConfigurationTree(wkInfo);

            try
            {
                StatusChangedCache statusChangedCache;
                IWorkspaceTreeHandler wktree = CmConnection.Get().GetWorkspaceTreeHandler();
                // The reader lock is held only while the changed tree is read into the cache, and
                // the finally block releases it even when Build throws.
                wktree.AcquireReaderLock(wkInfo);

                try
                {
                    statusChangedCache = StatusChangedCache.Build(
                        localTree.Mount.Id,
                        WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo));
                }
                finally
                {
                    wktree.ReleaseReaderLock(wkInfo);
                }

                // if the treeview will show private items, we need to fetch the source std
                // ignored files to filter private files that are not ignored
                cache = CachedStatusSearcher.Build(
                    wkInfo,
                    cpTree, localTree,
                    statusChangedCache,
                    bSkipPrivate, fsReader,
                    bSkipPrivate ? null :
                        WkIgnoredFilesFilter.CreateForWorkspace(
                            GlobalConfig.Instance, wkInfo, true),
                    cancelToken);
            }
            catch (Exception e)
            {
                // If the failure happened before the searcher was built, cache is still null and
                // the result carries only this message.
                errorMessage = ExceptionsHandler.GetCorrectExceptionMessage(e);
            }

            return new CalculatedStatus(cache, errorMessage);
        }
    }
}
