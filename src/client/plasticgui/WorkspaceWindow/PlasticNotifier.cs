using Codice.Client.Interfaces;

namespace PlasticGui.WorkspaceWindow
{
    public class PlasticNotifier : IProgressNotifier
    {
        public string Log { get { return mLog; } }

        public bool Cancel;

        void IProgressNotifier.SetProgressElement(ProgressEventArgs progress)
        {
            mLog = progress.Message;
        }

        volatile string mLog = string.Empty;
    }
}
