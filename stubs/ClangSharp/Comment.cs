// Stand-in for the vendor's ClangSharp API (Comment), a comment token of libclang.
namespace ClangSharp
{
    public class Comment
    {
        public SourceRange Extent { get; private set; }

        internal Comment(SourceRange extent)
        {
            Extent = extent;
        }
    }
}
