// Stand-in for the vendor's ClangSharp API (ClangException), the error of the libclang bindings.
using System;

namespace ClangSharp
{
    public class ClangException : Exception
    {
        public ClangException()
        {
        }

        public ClangException(string message) : base(message)
        {
        }
    }
}
