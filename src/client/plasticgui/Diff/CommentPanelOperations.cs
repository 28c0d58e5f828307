/*
 * Saves a new comment on a repository object through a ThreadWaiter and then reports the outcome.
 * If the update throws, the exception is shown through ExceptionsHandler and the listener is not
 * called. On success, IUpdateCommentListener is told, with the same repository spec and object.
 */
using Codice.CM.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class CommentsPanelOperations
    {
        /// <summary>
        /// Implemented by callers that need to react once a comment update has finished without
        /// error.
        /// </summary>
        public interface IUpdateCommentListener
        {
            void CommentUpdated(RepositorySpec repSpec, RepObjectInfo repObject);
        }

        public static void SaveComments(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            IUpdateCommentListener updateCommentListener,
            string newComment)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate {
                    Plastic.API.UpdateObjectComment(repSpec, repObject, newComment);
                },
                delegate {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    updateCommentListener.CommentUpdated(repSpec, repObject);
                });
        }
    }
}
