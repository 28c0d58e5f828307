// Stand-in for the vendor's ClangSharp API (SourceLocation), handing on to libclang's CXSourceLocation.
using ClangSharp.Interop;

namespace ClangSharp
{
    /// <summary>
    /// Reads libclang's expansion location; a null file handle leaves File null, so IsValid is
    /// false.
    /// </summary>
    public class SourceLocation
    {
        public File File { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }
        public int Offset { get; private set; }

        public bool IsValid
        {
            get { return File != null; }
        }

        public int OffsetAtStartOfLine
        {
            get { return Offset - (Column - 1); }
        }

        internal SourceLocation(CXSourceLocation location)
        {
            CXFile file;
            uint line;
            uint column;
            uint offset;
            location.GetExpansionLocation(out file, out line, out column, out offset);

            File = file.Handle == System.IntPtr.Zero ? null : new File(file);
            Line = (int)line;
            Column = (int)column;
            Offset = (int)offset;
        }
    }
}
