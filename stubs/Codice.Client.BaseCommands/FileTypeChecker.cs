// Stand-in for FileTypeChecker of the client core (Codice.Client.BaseCommands): a file is binary when its first
// bytes hold a zero byte (or, when it is not on disk, when its extension is one of the usual binary ones).
using System;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands
{
    public class FileTypeChecker
    {
        public FileTypeChecker(IGlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bUseFileExtension)
        {
        }

        public bool IsBinary(string fullPath, string name, string extension, bool bIsDirectory)
        {
            if (bIsDirectory)
                return false;

            if (!File.Exists(fullPath))
                return Array.IndexOf(BINARY_EXTENSIONS, (extension ?? string.Empty).ToLowerInvariant()) >= 0;

            byte[] buffer = new byte[8000];
            int read;

            using (FileStream stream = File.OpenRead(fullPath))
                read = stream.Read(buffer, 0, buffer.Length);

            return Array.IndexOf(buffer, (byte)0, 0, read) >= 0;
        }

        static readonly string[] BINARY_EXTENSIONS =
            { ".png", ".jpg", ".gif", ".bmp", ".exe", ".dll", ".zip", ".pdf", ".psd", ".fbx" };
    }
}
