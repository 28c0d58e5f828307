/*
 * Contract returning LockRuleData for a given server path string.
 */
namespace PlasticGui.WorkspaceWindow.Items.LockRules
{
    public interface IGetLockRuleDataDialog
    {
        LockRuleData GetLockRuleData(string serverPath);
    }
}
