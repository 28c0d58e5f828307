// Stand-in for the vendor's ClangSharp API (Token), a libclang token read from CXToken.
namespace ClangSharp
{
    public class Token
    {
        public string Spelling { get; set; }
        public TokenKind Kind { get; private set; }
        public SourceRange Extent { get; private set; }

        internal Token(string spelling, TokenKind kind, SourceRange extent)
        {
            Spelling = spelling;
            Kind = kind;
            Extent = extent;
        }
    }
}
