// Stand-in for the product's external parsers: one top-level declaration found in a source file.
namespace ExternalParser
{
    class Declaration
    {
        internal string Type;
        internal string Name;
        internal int Start;
        internal int End;
    }
}
