// Stand-in for Permissions of the client core (Codice.CM.Common): the permissions an ACL grants or denies.
using System;

namespace Codice.CM.Common
{
    [Flags]
    public enum Permissions
    {
        None = 0,
        ApplyAttribute = 1,
        Delete = 2,
        Read = 4,
        View = 8,
        Checkin = 16,
        Change = 32,
        CreateBranch = 64,
        CreateLabel = 128,
        Rename = 256,
        ChangePermissions = 512,
        Merge = 1024,
        CreateRepository = 2048
    }
}
