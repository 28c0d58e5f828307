// Stand-in for FsNode of the client core (Codice.Client.Common): a file or directory read from disk.
using System;

namespace Codice.Client.Common
{
    public class FsNode
    {
        public static readonly FsNode Missing = new FsNode(string.Empty, false, false, 0, DateTime.MinValue);

        public FsNode()
        {
        }

        public FsNode(string name, bool bIsDir, bool bIsSymlink, long size, DateTime lastModifiedUtc)
        {
            Name = name;
            IsDir = bIsDir;
            IsSymlink = bIsSymlink;
            Size = size;
            LastModifiedUtc = lastModifiedUtc;
        }

        public string Name;
        public bool IsDir;
        public bool IsSymlink;
        public long Size;
        public DateTime LastModifiedUtc;
    }
}
