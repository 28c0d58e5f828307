/*
 * Carries a restore path and the outcome chosen for it; the path-only constructor leaves the
 * outcome as OK, the enum's first member.
 */
namespace PlasticGui.WorkspaceWindow.Diff
{
    public class GetRestorePathData
    {
        public enum ResultType
        {
            OK, Skip, Cancel
        }

        public readonly string Path;

        public ResultType Result;

        public GetRestorePathData(string path)
        {
            Path = path;
        }

        public GetRestorePathData(string path, ResultType result)
        {
            Path = path;
            Result = result;
        }
    }
}
