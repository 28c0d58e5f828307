// Stand-in for ChangeInfoPrinter of the client core (Codice.Client.BaseCommands.WkStatus.Printers): size and date of a change on disk.
using System;
using System.IO;

namespace Codice.Client.BaseCommands.WkStatus.Printers
{
    public static class ChangeInfoPrinter
    {
        public static long GetSize(ChangeInfo change)
        {
            return File.Exists(change.Path) ? new FileInfo(change.Path).Length : change.Size;
        }

        public static string GetSizeString(ChangeInfo change)
        {
            return change.IsDirectory ? string.Empty : string.Format("{0} bytes", GetSize(change));
        }

        public static DateTime GetLastWriteTime(ChangeInfo change)
        {
            return File.Exists(change.Path) ? File.GetLastWriteTime(change.Path) : DateTime.MinValue;
        }
    }
}
