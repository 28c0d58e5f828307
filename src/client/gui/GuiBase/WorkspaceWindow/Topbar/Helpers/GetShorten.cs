/*
 * Shortens names for display in the workspace top bar. Comments get a length cap with the full
 * text as a tooltip, and workspace paths become a clipped parent/name pair. Branch names lose
 * their parent path, and server names lose the ssl prefix, the port and the domain. Path, object
 * and server shortening log any exception and return the input unchanged.
 */
using System;
using System.IO;
using System.Net;

using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public static class GetShorten
    {
        public class CommentText
        {
            public string Text;
            public string Tooltip;
        }

        /// <summary>
        /// A null or empty comment gives the localized no-comment text and no tooltip. A Tooltip is
        /// set only when the text was cut.
        /// </summary>
        public static CommentText Comment(string comment, int maxLen)
        {
            CommentText result = new CommentText();

            if (string.IsNullOrEmpty(comment))
            {
                result.Text = PlasticLocalization.GetString(PlasticLocalization.Name.NoCommentSet);
                return result;
            }

            string formattedComment = CommentFormatter.GetFormattedComment(comment);
            if (formattedComment.Length <= maxLen)
            {
                result.Text = formattedComment;
                return result;
            }

            // For example, with maxLen 5, "Fix crash on load" becomes "Fix c..." and the tooltip
            // keeps the whole formatted comment.
            result.Text = formattedComment.Substring(0, maxLen) + "...";
            result.Tooltip = formattedComment;
            return result;
        }

        public static string WorkspacePath(string wkPath)
        {
            if (string.IsNullOrEmpty(wkPath))
                return null;

            try
            {
                // Directory.GetParent returns null for a root path, so the Name access throws and
                // the catch returns the path unchanged.
                string parentDirName = Directory.GetParent(wkPath).Name;
                string dirName = Path.GetFileName(wkPath);

                int totalAllowed = 50;
                int dirSeparatorLen = 7;
                string tooltipSuffix = "...";
                int parentDirNameLength = parentDirName.Length;
                int dirNameLength = dirName.Length;
                int totalCharsLen = parentDirNameLength + dirNameLength;

                if (totalCharsLen <= totalAllowed)
                    return GetWorkspacePath(parentDirName, dirName);

                // Clipping takes characters from the front of the parent name first, leaving it at
                // least dirSeparatorLen characters; the remainder comes off the end of the
                // directory name. For example, parent "projects" (8 characters) and a 50-character
                // name total 58, so 8 must go. One comes from the parent, giving "...rojects", and
                // 7 from the name, which keeps 43 characters plus "...".
                int charsToClip = totalCharsLen - totalAllowed;

                int parentDirNameCharsClipped = Math.Min(
                    Math.Max(0, parentDirNameLength - dirSeparatorLen), charsToClip);

                int dirNameCharsClipped = charsToClip - parentDirNameCharsClipped;

                string shortenParentDirName = tooltipSuffix
                    + parentDirName.Substring(parentDirNameCharsClipped);

                // When the parent alone absorbs the clip, the directory name is kept whole.
                if (dirNameCharsClipped == 0)
                    return GetWorkspacePath(shortenParentDirName, dirName);

                string shortenDirName = dirName.Substring(0, dirNameLength - dirNameCharsClipped) +
                    tooltipSuffix;

                return GetWorkspacePath(shortenParentDirName, shortenDirName);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("An error occurred shorting workspace path: {0}", ex.Message);
                mLog.DebugFormat("Stack trace {0}: ", ex.StackTrace);
                return wkPath;
            }
        }

        static string GetWorkspacePath(string parentDirName, string dirName)
        {
            return string.Format("{0}{1}{2}",
                parentDirName, Path.DirectorySeparatorChar, dirName);
        }

        public static string ObjectName(
            string objectName, string objectType)
        {
            try
            {
                // Only objects whose type text equals the localized branch label are shortened;
                // anything else is returned as is.
                if (objectType != PlasticLocalization.GetString(
                        PlasticLocalization.Name.Branch))
                    return objectName;

                return BranchName(objectName);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("An error occurred shorting object name: {0}", ex.Message);
                mLog.DebugFormat("Stack trace {0}: ", ex.StackTrace);
                return objectName;
            }
        }

        /// <summary>
        /// For example, "/main/task001" becomes "task001"; a name without '/' is returned whole.
        /// </summary>
        public static string BranchName(string brName)
        {
            int idx = brName.LastIndexOf('/');
            if (idx == -1)
                return brName;

            return brName.Substring(idx + 1);
        }

        public static string ServerName(string serverName)
        {
            try
            {
                if (serverName.StartsWith(SSL_PROTOCOL))
                    serverName = serverName.Replace(SSL_PROTOCOL, string.Empty);

                // Names containing '@' are returned whole, after the ssl prefix is removed.
                if (serverName.Contains("@"))
                    return serverName;

                int idx = serverName.LastIndexOf(':');
                if (idx == -1)
                    return serverName;

                string host = serverName.Substring(0, idx);
                IPAddress ipAddress;
                if (IPAddress.TryParse(host, out ipAddress))
                    return serverName;

                int indexOfFirstPoint = host.IndexOf('.');

                if (indexOfFirstPoint == -1)
                    return host;

                return host.Substring(0, indexOfFirstPoint);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("An error occurred shorting server name: {0}", ex.Message);
                mLog.DebugFormat("Stack trace {0}: ", ex.StackTrace);
                return serverName;
            }
        }

        const string SSL_PROTOCOL = "ssl://";

        static ILog mLog = LogManager.GetLogger("GetShorten");
    }
}
