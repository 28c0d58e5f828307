/*
 * Kinds of Java syntax elements, from the whole file down to fields and methods.
 */
namespace Codice.CM.SemanticMerge
{
    public enum JavaNodeTypes
    {
        File,
        Package,
        Import,
        Class,
        Interface,
        Enum,
        Field,
        Method
    }
}
