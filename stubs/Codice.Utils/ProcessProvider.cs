// Stand-in for ProcessProvider of the client core (Codice.Utils): processes behind an interface.
using System.Diagnostics;

namespace Codice.Utils
{
    public static class ProcessProvider
    {
        public interface IProcess
        {
            ProcessStartInfo StartInfo { get; }
            bool Start();
        }

        public static IProcess CreateProcess()
        {
            return new SystemProcess();
        }

        class SystemProcess : IProcess
        {
            public ProcessStartInfo StartInfo { get { return mProcess.StartInfo; } }

            public bool Start()
            {
                return mProcess.Start();
            }

            readonly Process mProcess = new Process();
        }
    }
}
