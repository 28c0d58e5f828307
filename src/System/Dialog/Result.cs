/*
 * Two-value dialog outcome, either Ok or Cancel, used by GluonGui dialogs.
 */
namespace GluonGui.Dialog
{
    public enum Result
    {
        Ok,
        Cancel
    }
}
