// Stand-in for FsNode of the client core (Codice.Client.Common): a file or directory read from disk.
using System;

namespace Codice.Client.Common
{
    public class FsNode
    {
        public static readonly FsNode Missing = new FsNode(string.Empty, false, false, 0, DateTime.MinValue);

        public FsNode(string name, bool bIsDir, bool bIsSymlink, long size, DateTime lastModifiedUtc)
        {
            Name = name;
            IsDir = bIsDir;
            IsSymlink = bIsSymlink;
            Size = size;
            LastModifiedUtc = lastModifiedUtc;
        }

        public readonly string Name;
        public readonly bool IsDir;
        public readonly bool IsSymlink;
        public readonly long Size;
        public readonly DateTime LastModifiedUtc;
    }
}
