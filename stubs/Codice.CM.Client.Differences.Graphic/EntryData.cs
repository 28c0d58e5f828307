// Stand-in for EntryData of the client's difference viewer (Codice.CM.Client.Differences.Graphic), which is not part of this project.
namespace Codice.CM.Client.Differences.Graphic
{
    public class EntryData
    {
        public string SymbolicName;

        public string File;

        public bool IsPurged;

        public System.Text.Encoding Encoding;

        public bool IsFirstRevision;

        public string Content;

        public int FsProtection;
    }
}
