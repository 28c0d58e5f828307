/*
 * Progress sink that keeps the latest message in Log and hands the Cancel flag back on each
 * progress event.
 */
using Codice.Client.Interfaces;

namespace PlasticGui.WorkspaceWindow
{
    public class PlasticNotifier : IProgressNotifier
    {
        public string Log { get { return mLog; } }

        public bool Cancel;

        public virtual void SetProgressElement(ProgressEventArgs progress)
        {
            mLog = progress.Message;
            progress.Cancel = Cancel;
        }

        volatile string mLog = string.Empty;
    }
}
