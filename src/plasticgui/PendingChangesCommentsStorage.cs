/*
 * Persists the pending-changes comment for each workspace, keyed by workspace GUID, in a
 * plain-text config file. The whole map is loaded lazily once and kept in a static dictionary.
 * SaveComment updates that cached dictionary and then rewrites the entire file. The file holds a
 * "[wk:<guid>]" header line followed by the comment lines, repeated for each workspace.
 * SetConfigFile overrides the path used for saving and for later lazy loading, while
 * LoadFromConfigFile replaces the cache from another file without changing the save path.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui
{
    public static class PendingChangesCommentsStorage
    {
        public static void SaveComment(
            System.Guid wkGuid, string comment)
        {
            // This edits the shared cached dictionary, so GetComment sees the new value even if
            // writing the file fails.
            Dictionary<string, string> pendingChangesComments = GetComments();
            pendingChangesComments[wkGuid.ToString()] = comment;

            Save(pendingChangesComments);
        }

        public static string GetComment(System.Guid wkGuid)
        {
            Dictionary<string, string> pendingChangesComments = GetComments();

            string result;
            if (pendingChangesComments.TryGetValue(wkGuid.ToString(), out result))
                return result;

            // A workspace with no stored comment yields an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// This only affects where comments are read from if it is called before the first load.
        /// Once the cache is filled, the path only decides where Save writes.
        /// </summary>
        public static void SetConfigFile(string configFilePath)
        {
            mConfigFilePath = configFilePath;
        }

        public static void LoadFromConfigFile(string configFilePath)
        {
            mPendingChangesComments = LoadComments(configFilePath);
        }

        private static void Save(Dictionary<string, string> comments)
        {
            if (comments == null)
                return;

            // Write failures are logged and swallowed, so callers are not told that the comment
            // was not persisted.
            try
            {
                File.WriteAllText(
                    GetConfigFile(),
                    SerializeCheckinComments(comments));
            }
            catch (System.Exception ex)
            {
                mLog.ErrorFormat("An error occurred while saving pending changes comments: {0}",
                    ex.Message);

                mLog.DebugFormat("Stack trace {0}: ", ex.StackTrace);
            }
        }

        private static Dictionary<string, string> GetComments()
        {
            // Null means the map has not been loaded yet, so the first access reads the file and
            // later calls reuse the same dictionary.
            if (mPendingChangesComments == null)
                mPendingChangesComments = LoadComments(GetConfigFile());

            return mPendingChangesComments;
        }

        private static Dictionary<string, string> LoadComments(string configFile)
        {
            // A missing file yields an empty map, and so does a read error. A later save then
            // rewrites the file from that map.
            if (!File.Exists(configFile))
                return new Dictionary<string, string>();

            try
            {
                return
                    DeserializeComments(File.ReadAllLines(configFile));
            }
            catch (System.Exception ex)
            {
                mLog.ErrorFormat(
                    "An error occurred while saving pending changes comments: {0}",
                    ex.Message);

                mLog.DebugFormat("Stack trace {0}: ", ex.StackTrace);

                return new Dictionary<string, string>();
            }
        }

        private static Dictionary<string, string> DeserializeComments(
            string[] commentsConfig)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // For example, the lines "x", "[wk:A]", "hi", "there", "[wk:B]" give A = "hi" +
            // NewLine + "there" and B = "". Each body line is prefixed with NewLine, and Trim
            // removes that leading break along with any surrounding blank lines or spaces. A
            // repeated header overwrites the earlier value, and a body line shaped like a header
            // starts a new entry.
            bool hasFoundHeaderStart = false;
            string lastHeader = null;
            string lastFoundComment = string.Empty;

            foreach (string configLine in commentsConfig)
            {
                //Ignore lines until the first wk header is found
                if (!hasFoundHeaderStart && !IsConfigHeader(configLine))
                {
                    continue;
                }

                if (!hasFoundHeaderStart)
                {
                    lastHeader = GetKeyFromHeader(configLine);
                    hasFoundHeaderStart = true;
                    continue;
                }

                if (IsConfigHeader(configLine))
                {
                    result[lastHeader] = lastFoundComment.Trim();
                    lastFoundComment = string.Empty;
                    lastHeader = GetKeyFromHeader(configLine);
                    continue;
                }

                lastFoundComment += System.Environment.NewLine + configLine;
            }

            // This stores the final entry, which has no following header to trigger the store. If
            // no header was ever found, the result stays empty.
            if (hasFoundHeaderStart)
                result[lastHeader] = lastFoundComment.Trim();

            return result;
        }

        private static string SerializeCheckinComments(
            Dictionary<string, string> checkinComments)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in checkinComments)
            {
                // Each entry is written as "[wk:key]", a newline, the value and another newline. A
                // multi-line value keeps its own line breaks, and DeserializeComments rejoins them
                // with Environment.NewLine.
                builder.AppendFormat("{0}{1}{2}{3}{4}{3}",
                    COMMENT_HEADER_START_SEPARATOR,
                    pair.Key,
                    COMMENT_HEADER_END_SEPARATOR,
                    System.Environment.NewLine,
                    pair.Value);
            }

            return builder.ToString();
        }

        private static bool IsConfigHeader(string line)
        {
            // A line counts as a header only if it both starts with "[wk:" and ends with "]", so
            // leading or trailing whitespace stops it from being recognized.
            return line.StartsWith(COMMENT_HEADER_START_SEPARATOR) &&
                line.EndsWith(COMMENT_HEADER_END_SEPARATOR);
        }

        private static string GetKeyFromHeader(string line)
        {
            // Strips the trailing "]" and then the leading "[wk:", so "[wk:abc]" yields "abc" and
            // "[wk:]" yields an empty key.
            return line.Remove(
                line.Length - COMMENT_HEADER_END_SEPARATOR.Length).Substring(
                    COMMENT_HEADER_START_SEPARATOR.Length);
        }

        static string GetConfigFile()
        {
            // The resolved default path is stored in the same field, so a later SetConfigFile call
            // still overrides it.
            if (!string.IsNullOrEmpty(mConfigFilePath))
                return mConfigFilePath;

            mConfigFilePath = ConfigFileLocation.GetConfigFilePath(
                COMMENTS_CONFIG_FILE);

            return mConfigFilePath;
        }

        static string mConfigFilePath;
        static Dictionary<string, string> mPendingChangesComments = null;

        const string COMMENT_HEADER_START_SEPARATOR = "[wk:";
        const string COMMENT_HEADER_END_SEPARATOR = "]";
        const string COMMENTS_CONFIG_FILE = "pendingchangescomments.conf";
        static ILog mLog = LogManager.GetLogger("PedingChangesCommentsConfig");
    }
}
