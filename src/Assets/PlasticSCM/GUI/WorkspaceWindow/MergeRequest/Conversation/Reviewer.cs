/*
 * Holds a code reviewer's info, the display name resolved for that reviewer, and whether the
 * reviewer is the review's author.
 */
using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    public class Reviewer
    {
        public readonly CodeReviewerInfo Info;
        public readonly string Name;
        public readonly bool IsAuthor;

        public Reviewer(CodeReviewerInfo info, string name, bool isAuthor)
        {
            Info = info;
            Name = name;
            IsAuthor = isAuthor;
        }
    }
}
