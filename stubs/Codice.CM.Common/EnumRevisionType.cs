// Stand-in for EnumRevisionType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum EnumRevisionType
    {
        Binary,
        Directory,
        ENU_RT_Dir,
        Image,
        TYPE_ITEM,
        Text,
        Xml,
        enDirectory = Directory,
        enLink = 9
    }
}
