// Stand-in for EnumLicenseType of the client core (Codice.CM.Common): the kinds of licence.
namespace Codice.CM.Common
{
    public enum EnumLicenseType
    {
        Trial,
        Named,
        Unlimited
    }
}
