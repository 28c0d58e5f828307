/*
 * Loads and stores the user's sync views in a line-based config file in the user config folder.
 * Every public operation takes one static lock and reads the whole file; changes rewrite the file
 * in full, so callers in this process do not interleave partial edits. Reading detects an older
 * format and hands it to a separate reader. Otherwise each line is a view header, a source with an
 * optional target, or an excluded branch of the last target. Parse failures other than
 * CmClientException are wrapped as a corrupt-configuration error.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Utils;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public static class SyncViewDataStore
    {
        /// <summary>
        /// Returns an empty list when the file does not exist.
        /// </summary>
        public static List<SyncView> ReadSyncViews()
        {
            var file = UserConfigFolder.GetConfigFile(SYNC_VIEWS_FILE);
            lock (mSyncLock)
            {
                return ReadSyncViews(file);
            }
        }

        public static void SaveSyncView(SyncView view)
        {
            if (view == null)
                return;

            var file = UserConfigFolder.GetConfigFile(SYNC_VIEWS_FILE);

            lock (mSyncLock)
            {
                List<SyncView> syncViews = ReadSyncViews(file);

                // IndexOf relies on SyncView equality to decide between replacing an existing view
                // and appending a new one.
                int index = syncViews.IndexOf(view);

                if (index == -1)
                    syncViews.Add(view);
                else
                    syncViews[index] = view;

                Save(file, syncViews);
            }
        }

        public static void DeleteSyncView(SyncView view)
        {
            if (view == null)
                return;

            var file = UserConfigFolder.GetConfigFile(SYNC_VIEWS_FILE);
            lock (mSyncLock)
            {
                List<SyncView> syncViews = ReadSyncViews(file);

                // When the view is absent, the file is not rewritten.
                if (!syncViews.Contains(view))
                    return;

                syncViews.Remove(view);

                Save(file, syncViews);
            }
        }

        internal static CmClientException BuildCorruptDataException()
        {
            return new CmClientException(
                "CORRUPT_CONFIGURATION_FILE",
                UserConfigFolder.GetConfigFile(SYNC_VIEWS_FILE));
        }

        /// <summary>
        /// Logs the file path, message and stack trace of the inner error before wrapping it, so
        /// the cause stays in the log.
        /// </summary>
        static CmClientException BuildCorruptDataException(
            Exception innerException)
        {
            var file = UserConfigFolder.GetConfigFile(SYNC_VIEWS_FILE);

            mLog.ErrorFormat(
                "Error reading the SyncView configuration file {0}. Error:{1} StackTrace:{2}",
                file, innerException.Message, innerException.StackTrace);

            return new CmClientException(innerException, "CORRUPT_CONFIGURATION_FILE", file);
        }

        static List<SyncView> ReadSyncViews(string syncViewFile)
        {
            if (!File.Exists(syncViewFile))
                return new List<SyncView>();

            // The file is opened read-only with shared read, and the format check and the parse
            // use the same reader.
            using (StreamReader reader = new StreamReader(
                new FileStream(syncViewFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                try
                {
                    if (SyncViewOldDataStoreReader.IsOldFormat(reader))
                        return SyncViewOldDataStoreReader.ReadSyncViews(reader);

                    return Read(reader);
                }
                catch (CmClientException)
                {
                    // CmClientException passes through unwrapped, so corrupt-data errors raised by
                    // the parser are not wrapped a second time.
                    throw;
                }
                catch (Exception ex)
                {
                    throw BuildCorruptDataException(ex);
                }
            }
        }

        /// <summary>
        /// The last view, source and target seen give context to each following line. Example:
        /// "sync: main" opens a view; "repo@srv -&gt; repo@other" adds source repo@srv with target
        /// repo@other; an "excluded:" line with a GUID adds to that target. A source line without
        /// "-&gt;" leaves no current target, so an excluded line after it is reported as corrupt.
        /// </summary>
        static List<SyncView> Read(StreamReader reader)
        {
            List<SyncView> syncViews = new List<SyncView>();

            string line;
            SyncView currentView = null;
            SyncReplicationSource currentSource = null;
            SyncReplicationTarget currentDestination = null;

            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();

                if (!IsLineNeeded(line))
                    continue;

                if (IsNewSyncView(line))
                {
                    currentView = new SyncView(GetSyncViewName(line));
                    syncViews.Add(currentView);
                    continue;
                }

                if (IsExcludedBranch(line))
                {
                    AddExcludedBranch(line, currentDestination);
                    continue;
                }

                // Any other line is taken as a source entry, and the target it yields, possibly
                // null, becomes the context for excluded lines.
                currentSource = AddSource(line, currentView);
                currentDestination = AddDestination(line, currentSource);
            }

            return syncViews;
        }

        /// <summary>
        /// Blank lines and lines starting with # or // are skipped. Lines are already trimmed, so
        /// indented comments are skipped too.
        /// </summary>
        static bool IsLineNeeded(string line)
        {
            if (line == string.Empty)
                return false;

            if (line.StartsWith(COMMENT_LINE_PREFIX_1))
                return false;

            return !line.StartsWith(COMMENT_LINE_PREFIX_2);
        }

        static bool IsNewSyncView(string line)
        {
            return line.StartsWith(SYNC_VIEW_PREFIX, StringComparison.OrdinalIgnoreCase);
        }

        static string GetSyncViewName(string line)
        {
            // Spaces after the prefix are dropped; with the case-insensitive prefix match, "SYNC:
            // main" names the view main.
            return line.Substring(SYNC_VIEW_PREFIX.Length).TrimStart();
        }

        static bool IsExcludedBranch(string line)
        {
            return line.StartsWith(
                EXCLUDED_BRANCH_PREFIX,
                StringComparison.OrdinalIgnoreCase);
        }

        static void AddExcludedBranch(string line, SyncReplicationTarget destination)
        {
            if (destination == null)
                throw BuildCorruptDataException();

            string guid = line.Substring(EXCLUDED_BRANCH_PREFIX.Length).TrimStart();
            if (string.IsNullOrEmpty(guid))
                throw BuildCorruptDataException();

            // A malformed GUID throws here, and ReadSyncViews wraps it as corrupt data. An empty
            // GUID is ignored, and a repeat for the same target is added once.
            Guid brGuid = new Guid(guid);

            if (brGuid == Guid.Empty)
                return;

            foreach (Guid b in destination.ExcludedBranches)
            {
                if (b == brGuid)
                    return;
            }

            destination.ExcludedBranches.Add(brGuid);
        }

        static SyncReplicationSource AddSource(string line, SyncView view)
        {
            if (view == null)
                throw BuildCorruptDataException();

            int sepIdx = line.IndexOf(SOURCE_TARGET_SEPARATOR);
            // Without the separator, the whole line is the source spec.
            string repSpec = sepIdx < 0 ? line : line.Substring(0, sepIdx).TrimEnd();

            if (string.IsNullOrEmpty(repSpec))
                throw BuildCorruptDataException();

            RepositorySpec source = GetRepositorySpec(repSpec);

            // Sources with an equal repository spec are reused, so several lines for one source
            // gather their targets under one entry.
            foreach (SyncReplicationSource existing in view.ReplicationSources)
            {
                if (existing.Repository.Equals(source))
                    return existing;
            }

            SyncReplicationSource result = new SyncReplicationSource(view, source);
            view.ReplicationSources.Add(result);
            return result;
        }

        static SyncReplicationTarget AddDestination(
            string line, SyncReplicationSource source)
        {
            if (source == null)
                throw BuildCorruptDataException();

            int sepIdx = line.IndexOf(SOURCE_TARGET_SEPARATOR);
            // No separator means a source with no target, so null is returned.
            if (sepIdx < 0)
                return null;

            string targetSpec = line.Substring(
                sepIdx + SOURCE_TARGET_SEPARATOR.Length);

            targetSpec = targetSpec.TrimStart();
            RepositorySpec target = GetRepositorySpec(targetSpec);

            // Same reuse rule as for sources: an equal target spec returns the existing target, so
            // its excluded branches accumulate across lines.
            foreach (SyncReplicationTarget existing in source.Targets)
            {
                if (existing.Repository.Equals(target))
                    return existing;
            }

            SyncReplicationTarget result = new SyncReplicationTarget(
                source, target);

            source.Targets.Add(result);
            return result;
        }

        static RepositorySpec GetRepositorySpec(string repository)
        {
            return mSpecGen.GenRepositorySpec(
                false, repository, CmConnection.Get().UnityOrgResolver);
        }

        /// <summary>
        /// The StreamWriter overwrites the file, so every save writes the complete list.
        /// </summary>
        static void Save(string syncViewsFile, List<SyncView> syncViews)
        {
            using (StreamWriter writer = new StreamWriter(syncViewsFile))
            {
                if (syncViews == null)
                    return;

                foreach (SyncView view in syncViews)
                    SaveView(writer, view);
            }
        }

        static void SaveView(StreamWriter writer, SyncView view)
        {
            writer.WriteLine("sync: " + view.Name);

            foreach (SyncReplicationSource source in view.ReplicationSources)
                SaveSource(writer, source);
        }

        static void SaveSource(StreamWriter writer, SyncReplicationSource source)
        {
            // A source without targets is still written, as a bare indented line, so it reads back
            // as a source with no target.
            if (source.Targets.Count == 0)
            {
                writer.WriteLine(INDENTANTION_LEVEL + source.Repository.ToString());
                return;
            }

            foreach (SyncReplicationTarget destination in source.Targets)
                SaveDestination(writer, destination);
        }

        /// <summary>
        /// Writes "source -&gt; target", then one indented "excluded:" line per excluded GUID,
        /// matching what Read parses. A blank line closes a non-empty exclusion block.
        /// </summary>
        static void SaveDestination(StreamWriter writer, SyncReplicationTarget destination)
        {
            writer.Write(SOURCES_INDENTANTION);
            writer.Write(destination.SyncReplicationSource.Repository);
            writer.Write(WRITER_FIELDS_SEPARATOR);
            writer.Write(SOURCE_TARGET_SEPARATOR);
            writer.Write(WRITER_FIELDS_SEPARATOR);
            writer.WriteLine(destination.Repository);

            foreach (Guid branchGuid in destination.ExcludedBranches)
            {
                writer.Write(EXCLUDED_INDENTANTION);
                writer.Write(EXCLUDED_BRANCH_PREFIX);
                writer.Write(WRITER_FIELDS_SEPARATOR);
                writer.WriteLine(branchGuid);
            }

            if (destination.ExcludedBranches.Count > 0)
                writer.WriteLine();
        }

        /// <summary>
        /// File name only; the full path is resolved through UserConfigFolder on each call.
        /// </summary>
        const string SYNC_VIEWS_FILE = "syncviews.conf";
        const string SYNC_VIEW_PREFIX = "sync:";
        const string EXCLUDED_BRANCH_PREFIX = "excluded:";
        const string SOURCE_TARGET_SEPARATOR = "->";
        const string COMMENT_LINE_PREFIX_1 = "#";
        const string COMMENT_LINE_PREFIX_2 = "//";

        const string WRITER_FIELDS_SEPARATOR = " ";
        const string INDENTANTION_LEVEL = "    ";
        const string SOURCES_INDENTANTION = "    ";
        const string EXCLUDED_INDENTANTION = "        ";

        static readonly object mSyncLock = new object();
        static readonly SpecGenerator mSpecGen = new SpecGenerator();

        static ILog mLog = LogManager.GetLogger("SyncViewDataStore");
    }
}
