// Stand-in for the vendor's ClangSharp API (File), handing on to libclang's CXFile.
using ClangSharp.Interop;

namespace ClangSharp
{
    public class File
    {
        internal File(CXFile file)
        {
            mFile = file;
        }

        public override bool Equals(object obj)
        {
            File other = obj as File;
            return other != null && other.mFile.Handle == mFile.Handle;
        }

        public override int GetHashCode()
        {
            return mFile.Handle.GetHashCode();
        }

        public static bool operator ==(File a, File b)
        {
            return object.ReferenceEquals(a, null) ? object.ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(File a, File b)
        {
            return !(a == b);
        }

        readonly CXFile mFile;
    }
}
