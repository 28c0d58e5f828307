// Stand-in for EnumLicenseEdition of the client core (Codice.CM.Common): the editions a licence is for.
namespace Codice.CM.Common
{
    public enum EnumLicenseEdition
    {
        Personal,
        Team,
        Enterprise,
        Cloud
    }
}
