/*
 * Stores recent comments per workspace and per view in a config file, newest first, joined by a
 * multi-character separator. The key is the view name followed by ".recentcomments", all in lower
 * case. Reads cut the list down to the caller's history size. SaveRecentComment reads the list,
 * reorders it, cuts it and writes it back.
 */
using System.Collections.Generic;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow
{
    public static class RecentCommentsSettings
    {
        public static List<string> GetRecentComments(
            string configFile,
            string viewName,
            System.Guid wkId,
            int historySize)
        {
            ConfigurationSection section =
                ConfigurationManager.GetSection(configFile, wkId.ToString());

            List<string> result = ConvertSetting.ToList(section.GetString(
                GetRecentCommentsSettings(viewName)), MESSAGE_SEPARATOR);

            return FitHistorySize(result, historySize);
        }

        public static int GetRecentCommentsCount(string configFile, string viewName, System.Guid wkId)
        {
            ConfigurationSection section =
                ConfigurationManager.GetSection(configFile, wkId.ToString());

            // Counts the whole stored list with no history-size cap, so the count can be larger
            // than what GetRecentComments returns.
            return ConvertSetting.ToList(section.GetString(
                GetRecentCommentsSettings(viewName)), MESSAGE_SEPARATOR).Count;
        }

        public static void SaveRecentComment(
            string configFile,
            string viewName,
            System.Guid wkId,
            int historySize,
            string message)
        {
            List<string> currentComments = GetRecentComments(
                configFile, viewName, wkId, historySize);
            // ListMustBeUpdated changes currentComments in place. If the message is already first,
            // nothing is written. Example with size 3 and stored [a,b,c]: saving d gives
            // [d,a,b,c], which is cut to [d,a,b]; saving a writes nothing.
            if (!ListMustBeUpdated(currentComments, message))
                return;

            List<string> listToSave = FitHistorySize(currentComments, historySize);

            ConfigurationManager.SetEntry(configFile,
                wkId.ToString(),
                GetRecentCommentsSettings(viewName),
                ConvertSetting.ToString(listToSave, MESSAGE_SEPARATOR));

            ConfigurationManager.Save(configFile);
        }

        static List<string> FitHistorySize(List<string> list, int historySize)
        {
            // Keeps the first historySize entries, so a historySize of 0 yields an empty list.
            List<string> result = new List<string>(historySize);

            for (int i = 0; i < list.Count; i++)
            {
                if (i >= historySize)
                    break;
                result.Add(list[i]);
            }

            return result;
        }

        static bool ListMustBeUpdated(List<string> recentMessages, string message)
        {
            if (recentMessages.IndexOf(message) == 0)
                return false;

            if (recentMessages.Contains(message))
                recentMessages.Remove(message);

            recentMessages.Insert(0, message);

            return true;
        }

        static string GetRecentCommentsSettings(string viewName)
        {
            // The whole key is lower-cased, so view names that differ only in case share one
            // entry.
            return string.Format(
                RecentCommentsSetting, viewName).ToLowerInvariant();
        }

        const string RecentCommentsSetting = "{0}.recentcomments";

        const string MESSAGE_SEPARATOR = "_@#@_";
    }
}
