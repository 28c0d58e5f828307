/*
 * Reads sync views from a tab-separated text format. A line starting "SyncView: " opens a view,
 * "Source repository: " lines add sources to it, and "Target: " lines add targets to the latest
 * source. IsOldFormat checks the first line and rewinds the stream, so ReadSyncViews can then read
 * the same stream from the start. ReadSyncViews groups the lines into one buffer per view and
 * turns each buffer into a SyncView with its sources and targets. A line with fewer than four
 * fields raises the store's corrupt-data exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Sync
{
    internal static class SyncViewOldDataStoreReader
    {
        internal static bool IsOldFormat(StreamReader reader)
        {
            try
            {
                string line;
                // Only the first line decides, because the loop returns on its first pass, and an
                // empty stream gives false.
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(SYNC_VIEW_DEFINITION))
                        return true;

                    return false;
                }

                return false;
            }
            finally
            {
                // Rewinding the base stream alone would leave stale data in the reader's buffer;
                // discarding it makes the next ReadLine start at the beginning.
                reader.BaseStream.Position = 0;
                reader.DiscardBufferedData();
            }
        }

        internal static List<SyncView> ReadSyncViews(StreamReader reader)
        {
            List<SyncView> views = new List<SyncView>();
            ArrayList buffer = new ArrayList();

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // A view header flushes the lines gathered so far as the previous view. The flush
                // before the first header is empty, and adds nothing, unless lines came before
                // that header.
                if (line.StartsWith(SYNC_VIEW_DEFINITION))
                {
                    AddSyncViewFromBuffer(buffer, views);
                    buffer.Clear();
                }

                buffer.Add(line);
            }

            // Flushes the last view, which no following header closes.
            AddSyncViewFromBuffer(buffer, views);
            return views;
        }

        static void AddSyncViewFromBuffer(
            ArrayList buffer, List<SyncView> viewsList)
        {
            if (viewsList == null)
                return;

            SyncView view = GetSyncViewFromBuffer(buffer);
            if (view == null)
                return;

            viewsList.Add(view);
        }

        static RepositorySpec GetRepositorySpec(string repName, string repServer)
        {
            // For example, name "code" with server "host:8087" gives "code@host:8087", and an
            // empty server leaves just "code".
            string repSpec = string.IsNullOrEmpty(repServer) ? repName : repName + "@" + repServer;

            return mSpecGen.GenRepositorySpec(
                false,
                repSpec,
                CmConnection.Get().UnityOrgResolver);
        }

        static SyncView GetSyncViewFromBuffer(ArrayList buffer)
        {
            if (buffer == null || buffer.Count == 0)
                return null;

            SyncView view = GetSyncViewFromLine(buffer[0] as string);
            SyncReplicationSource currentSource = null;

            foreach (string line in buffer)
            {
                // The header line was already used to create the view.
                if (line.StartsWith(SYNC_VIEW_DEFINITION))
                    continue;

                if (line.StartsWith(SYNC_REPLICATION_SOURCE_DEFINITION))
                {
                    currentSource = GetReplicationSourceFromLine(
                        view, line);

                    if (currentSource != null)
                    {
                        view.ReplicationSources.Add(currentSource);
                        continue;
                    }
                }

                if (line.StartsWith(SYNC_REPLICATION_TARGET_DEFINITION))
                {
                    //The source is always the first…
                    if (currentSource == null)
                        continue;

                    SyncReplicationTarget replicationTarget =
                        GetReplicationTargetFromLine(currentSource, line);

                    if (replicationTarget != null)
                        currentSource.Targets.Add(replicationTarget);
                }
            }

            return view;
        }

        static SyncView GetSyncViewFromLine(string line)
        {
            if (line == null || line == string.Empty)
                return null;

            // Fields are split on tabs, with the prefix text in field 0 and the view name in field
            // 1.
            string[] data = line.Split(SEPARATOR.ToCharArray());

            if (data.Length < SYNCVIEW_ARGS_NUM)
                throw SyncViewDataStore.BuildCorruptDataException();

            string syncViewName = data[PARSE_SYNCVIEW_NAME];

            return new SyncView(syncViewName);
        }

        static SyncReplicationSource GetReplicationSourceFromLine(SyncView view, string line)
        {
            if (line == null || line == string.Empty)
                return null;

            string[] data = line.Split(SEPARATOR.ToCharArray());

            if (data.Length < SYNCVIEW_ARGS_NUM)
                throw SyncViewDataStore.BuildCorruptDataException();

            // Source lines carry the server in field 1 and the repository name in field 2.
            string repName = data[PARSE_SYNCSOURCE_NAME];
            string repServer = data[PARSE_SYNCSOURCE_SERVER];

            return new SyncReplicationSource(
                view, GetRepositorySpec(repName, repServer));
        }

        static SyncReplicationTarget GetReplicationTargetFromLine(SyncReplicationSource source, string line)
        {
            if (line == null || line == string.Empty)
                return null;

            string[] data = line.Split(SEPARATOR.ToCharArray());

            if (data.Length < SYNCVIEW_ARGS_NUM)
                throw SyncViewDataStore.BuildCorruptDataException();

            // Target lines use a different layout, with the name in field 1 and the server in
            // field 3.
            string repName = data[PARSE_SYNCTARGET_NAME];
            string repServer = data[PARSE_SYNCTARGET_SERVER];

            return new SyncReplicationTarget(
                source, GetRepositorySpec(repName, repServer));
        }

        /// <summary>
        /// A single SpecGenerator serves every parse call.
        /// </summary>
        static SpecGenerator mSpecGen = new SpecGenerator();

        const string SEPARATOR = "\t";

        const int SYNCVIEW_ARGS_NUM = 4;
        const int PARSE_SYNCVIEW_NAME = 1;
        const int PARSE_SYNCSOURCE_SERVER = 1;
        const int PARSE_SYNCSOURCE_NAME = 2;
        const int PARSE_SYNCTARGET_NAME = 1;
        const int PARSE_SYNCTARGET_SERVER = 3;

        const string SYNC_VIEW_DEFINITION = "SyncView: ";
        const string SYNC_REPLICATION_SOURCE_DEFINITION = "Source repository: ";
        const string SYNC_REPLICATION_TARGET_DEFINITION = "Target: ";
    }
}
