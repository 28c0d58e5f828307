/*
 * A plain field bag of progress texts, values and a current-block flag, passed whole to
 * ICheckinProgress.RefreshProgress.
 */
namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public class CheckinProgressData
    {
        public string ProgressText;
        public string TotalProgressText;
        public int TotalProgressValue;
        public bool bShowCurrentBlock;
        public string CurrentBlockText;
        public int CurrentBlockProgressValue;
    }
}
