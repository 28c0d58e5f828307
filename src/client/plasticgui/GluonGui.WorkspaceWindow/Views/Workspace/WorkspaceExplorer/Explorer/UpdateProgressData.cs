/*
 * Plain field container: a status text, an integer progress value and details.
 */
namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class UpdateProgressData
    {
        public string Status;
        public int ProgressValue;
        public string Details;
    }
}
