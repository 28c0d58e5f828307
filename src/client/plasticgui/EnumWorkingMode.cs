using Codice.CM.Common;

namespace PlasticGui
{
    public static class EnumWorkingModeExtensions
    {
        public static string GetWorkingMode(SEIDWorkingMode value)
        {
            switch (value)
            {
                case SEIDWorkingMode.NAME_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.NameWorkingMode);
                case SEIDWorkingMode.ID_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.NameIdWorkingMode);
                case SEIDWorkingMode.ACTIVE_DIRECTORY:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ADWorkingMode);
                case SEIDWorkingMode.LDAP_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.LDAPWorkingMode);
                case SEIDWorkingMode.UP_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.UPWorkingMode);
                case SEIDWorkingMode.SSO_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.SSOWorkingMode);
                case SEIDWorkingMode.OIDC_WORKINGMODE:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.OIDCWorkingMode);
                default:
                    return string.Empty;
            }
        }
    }
}
