/*
 * Contract with show, refresh and end calls; refresh receives a CheckinProgressData.
 */
namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public interface ICheckinProgress
    {
        void ShowProgress();
        void RefreshProgress(CheckinProgressData progressData);
        void EndProgress();
    }
}
