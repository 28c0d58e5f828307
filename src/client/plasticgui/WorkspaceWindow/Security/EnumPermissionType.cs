/*
 * Kinds of permission entry: granted or denied, plain or override.
 */
namespace PlasticGui.WorkspaceWindow.Security
{
    public enum EnumPermissionType
    {
        epcGranted,
        epcDenied,
        epcOverrideGranted,
        epcOverrideDenied
    }
}
