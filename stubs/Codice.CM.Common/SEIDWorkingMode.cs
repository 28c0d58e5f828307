// Stand-in for SEIDWorkingMode of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum SEIDWorkingMode
    {
        ACTIVE_DIRECTORY,
        ADWorkingMode,
        ExternalSSOWorkingMode,
        ID_WORKINGMODE,
        LDAPSvrMode,
        LDAPWorkingMode,
        LDAP_WORKINGMODE,
        NAME_WORKINGMODE,
        NameWorkingMode,
        NoAuth,
        OIDCWorkingMode,
        OIDC_WORKINGMODE,
        SAMLWorkingMode,
        SSOWorkingMode,
        SSO_WORKINGMODE,
        UPWorkingMode,
        UP_WORKINGMODE,
        Unassigned,
        UsersWorkingMode
    }
}
