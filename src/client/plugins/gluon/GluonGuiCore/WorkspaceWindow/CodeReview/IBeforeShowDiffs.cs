/*
 * Lets diff display be stopped; a true result means unsaved changes cancelled it.
 */
namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface IBeforeShowDiffs
    {
        bool IsCanceledByUnsavedChanges();
    }
}
