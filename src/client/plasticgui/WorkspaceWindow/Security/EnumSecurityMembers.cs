/*
 * Which members a security list covers: all, users or groups.
 */
namespace PlasticGui.WorkspaceWindow.Security
{
    public enum EnumSecurityMembers
    {
        All,
        Users,
        Groups
    }
}
