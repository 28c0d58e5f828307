// Stand-in for SEIDWorkingMode of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum SEIDWorkingMode
    {
        ADWorkingMode,
        ExternalSSOWorkingMode,
        LDAPWorkingMode,
        NameIDWorkingMode,
        NameWorkingMode,
        NoAuth,
        OIDCWorkingMode,
        SAMLWorkingMode,
        SSOWorkingMode,
        UPWorkingMode,
        Unassigned,
        UsersWorkingMode
    }
}
