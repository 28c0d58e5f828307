// Stand-in for the vendor's ClangSharp API (Type), handing on to libclang's CXType.
using ClangSharp.Interop;

namespace ClangSharp
{
    public class Type
    {
        public string Spelling
        {
            get { return mType.Spelling.ToString(); }
        }

        internal Type(CXType type)
        {
            mType = type;
        }

        public override bool Equals(object obj)
        {
            Type other = obj as Type;
            return other != null && other.mType.Equals(mType);
        }

        public override int GetHashCode()
        {
            return Spelling.GetHashCode();
        }

        readonly CXType mType;
    }
}
