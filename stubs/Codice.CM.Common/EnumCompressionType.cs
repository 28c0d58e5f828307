// Stand-in for EnumCompressionType of the client core (Codice.CM.Common): how a server encrypts the data it sends.
namespace Codice.CM.Common
{
    public enum EnumCompressionType
    {
        None,
        Modern
    }
}
