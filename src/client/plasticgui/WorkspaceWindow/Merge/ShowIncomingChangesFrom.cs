namespace PlasticGui.WorkspaceWindow.Merge
{
    public enum ShowIncomingChangesFrom
    {
        NotificationBar,
        Checkin,
        Update
    }
}
