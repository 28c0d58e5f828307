/*
 * Four modes: user name, date and time, combination, or branch name.
 */
namespace Codice.CM.Client.Gui
{
    public enum HeaderCommentMode
    {
        UserName,
        DateTime,
        Combination,
        BranchName
    }
}
