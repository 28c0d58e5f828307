// Stand-in for the vendor's ClangSharp API (SourceRange), handing on to libclang's CXSourceRange.
using ClangSharp.Interop;

namespace ClangSharp
{
    public class SourceRange
    {
        public SourceLocation Start { get; private set; }
        public SourceLocation End { get; private set; }

        internal SourceRange(CXSourceRange range)
        {
            Start = new SourceLocation(range.Start);
            End = new SourceLocation(range.End);
        }
    }
}
