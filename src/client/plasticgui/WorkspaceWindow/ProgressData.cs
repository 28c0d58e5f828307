/*
 * A mutable holder for one progress snapshot: status, overall and per-phase progress values,
 * details, a warning, and exception and retry flags.
 */
namespace PlasticGui.WorkspaceWindow
{
    public class ProgressData
    {
        public string Status;
        public double ProgressValue;
        public string Details;
        public string WarningMessage;
        public double[] PhasesProgressValues;
        public bool HasExceptionOccurred;
        public bool IsRetryAvailable;
    }
}
