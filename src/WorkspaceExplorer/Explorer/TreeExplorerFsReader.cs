/*
 * Holds the file-system reader for a workspace explorer. It uses a watcher-backed node reader when
 * the workspace watcher is enabled and a CachedFsNodeReader otherwise. RefreshFsReader builds and
 * stores a new reader. GetFsReader returns the stored reader, or a default FsReader that is not
 * stored if no refresh has happened yet. The lock guards only the read and swap of the field, so
 * each reader is built outside it.
 */
using Codice.Client.Common;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public class TreeExplorerFsReader
    {
        readonly WorkspaceInfo mWkInfo;

        FsReader mFsReader;

        readonly object mSyncLock = new object();

        public TreeExplorerFsReader(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
        }

        public FsReader GetFsReader()
        {
            FsReader reader;
            lock (mSyncLock)
            {
                reader = mFsReader;
            }

            return reader != null ?
                reader : new FsReader();
        }

        public FsReader RefreshFsReader()
        {
            FsReader.IFsNodeReader fsNodeReader;
            if (!WorkspaceWatcherFsNodeReadersCache.Get().IsWatcherEnabled(mWkInfo))
            {
                fsNodeReader = new CachedFsNodeReader();
            }
            else
            {
                fsNodeReader =
                    WorkspaceWatcherFsNodeReadersCache.Get().GetWorkspaceWatcherFsReader(
                        mWkInfo, new BuildWorkspacekIsRelevantNewChange());
            }

            FsReader reader = new FsReader(fsNodeReader);

            lock(mSyncLock)
            {
                mFsReader = reader;
            }

            return reader;
        }
    }
}
