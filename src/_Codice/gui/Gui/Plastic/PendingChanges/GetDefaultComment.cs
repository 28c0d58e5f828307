/*
 * Builds the header text that pre-fills the next check-in comment, following the configured header
 * comment mode. A missing, empty or unparsable mode yields an empty string. Otherwise the mode
 * chooses the user name, the current date and time, the branch name, or a format string combining
 * them. Any non-empty result gets ": " appended.
 */
using Codice.CM.Common;
using Codice.CM.Client.Gui;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class GetDefaultComment
    {
        public static string GetHeaderStr(WorkspaceInfo wkInfo)
        {
            string returnString = string.Empty;

            HeaderCommentMode headerCommentMode;
            string headerCommentModeStr;
            try
            {
                headerCommentModeStr = PlasticGuiConfig.Get().
                    Configuration.HeaderCommentMode;
                if(string.IsNullOrEmpty(headerCommentModeStr)) 
                    return "";
                // The mode name is parsed ignoring case; an unknown name throws and the catch
                // below returns "".
                headerCommentMode = (HeaderCommentMode)System.Enum.Parse(
                    typeof(HeaderCommentMode), headerCommentModeStr, true);
            }
            catch
            {
                return "";
            }

            switch (headerCommentMode)
            {
                case HeaderCommentMode.UserName:
                returnString = UserInfo.Get().GetNameFromSeidOnDefaultServer(
                    UserInfo.Get().GetCurrentSEID());
                break;
                case HeaderCommentMode.DateTime:
                returnString = System.DateTime.Now.ToString();
                break;
                case HeaderCommentMode.Combination:
                string combinationStr = PlasticGuiConfig.Get().
                    Configuration.HeaderCommentStr;
                if (combinationStr != null && combinationStr != string.Empty)
                {
                    try
                    {
                        // Format placeholders: {0} user name, {1} current date and time, {2}
                        // newline, {3} working branch name; for example "{3}{2}{0}" gives the
                        // branch, a line break, then the user.
                        returnString = string.Format(combinationStr,
                            UserInfo.Get().GetNameFromSeidOnDefaultServer(
                                UserInfo.Get().GetCurrentSEID()),
                            System.DateTime.Now,
                            System.Environment.NewLine,
                            GetWorkingBranchName(wkInfo));
                    }
                    catch (System.Exception)
                    {
                        // A bad format string shows an error and leaves the result empty, so no
                        // header is produced.
                        GuiMessage.ShowError(string.Format(PlasticLocalization.GetString(
                            PlasticLocalization.Name.CommentsAutoTextFormatErrorMessage), combinationStr));
                    }
                }
                break;
                case HeaderCommentMode.BranchName:
                returnString = GetWorkingBranchName(wkInfo);
                break;
            }

            // An empty result, as from an unlisted mode, a failed branch lookup or a bad format,
            // comes back without the ": " suffix.
            if (returnString == string.Empty) return returnString;

            return returnString + ": ";
        }

        static string GetWorkingBranchName(WorkspaceInfo wkInfo)
        {
            try
            {
                // Any failure while getting the working branch yields an empty name instead of an
                // exception.
                BranchInfo branchInfo = Plastic.API.GetWorkingBranch(wkInfo);
                return branchInfo.BranchName;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
