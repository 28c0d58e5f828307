/*
 * Gives the display text of a security member for a column identified by its localized header. The
 * name column shows the member's name. The type column classifies the member as a group, a user,
 * the special everybody group or the special owner user. Any other column yields an empty string.
 */
using Codice.CM.Common;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class SecurityMemberView
    {
        public static string GetColumnText(string columnIdentifier, SecurityMember securityMember)
        {
            // Identifiers are compared with freshly localized header strings, so callers must pass
            // the exact localized header text.
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return securityMember.Name;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                if (securityMember.IsGroup)
                {
                    if (securityMember.Name == SEIDConsts.EVERYBODY_SEID_NAME)
                    {
                        return PlasticLocalization.GetString(PlasticLocalization.Name.SpecialGroup);
                    }
                    else
                        return PlasticLocalization.GetString(PlasticLocalization.Name.Group);
                }
                else
                {
                    if (securityMember.Name == SEIDConsts.OWNER_SEID_NAME)
                    {
                        return PlasticLocalization.GetString(PlasticLocalization.Name.SpecialUser);
                    }
                    else
                        return PlasticLocalization.GetString(PlasticLocalization.Name.User);
                }
            }

            return string.Empty;
        }
    }
}
