// Stand-in for the vendor's ClangSharp API (Util), text helpers over libclang source ranges.
namespace ClangSharp
{
    public static class Util
    {
        public static string Substring(string source, SourceRange range)
        {
            return source.Substring(range.Start.Offset, range.End.Offset - range.Start.Offset);
        }
    }
}
