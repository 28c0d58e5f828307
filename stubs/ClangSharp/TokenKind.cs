// Stand-in for the vendor's ClangSharp API (TokenKind), the libclang token kinds by their CXTokenKind values.
using ClangSharp.Interop;

namespace ClangSharp
{
    public enum TokenKind
    {
        Punctuation = CXTokenKind.CXToken_Punctuation,
        Keyword = CXTokenKind.CXToken_Keyword,
        Identifier = CXTokenKind.CXToken_Identifier,
        Literal = CXTokenKind.CXToken_Literal,
        Comment = CXTokenKind.CXToken_Comment
    }
}
