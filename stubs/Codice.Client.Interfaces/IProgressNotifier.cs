// Stand-in for IProgressNotifier of the client core (Codice.Client.Interfaces): where an operation reports its progress.
namespace Codice.Client.Interfaces
{
    public interface IProgressNotifier
    {
        void SetProgressElement(ProgressEventArgs progress);
    }
}
