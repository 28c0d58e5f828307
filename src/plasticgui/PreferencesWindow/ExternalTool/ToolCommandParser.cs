/*
 * IExistFile backed by File.Exists, implemented explicitly so it is reachable only through the
 * interface.
 */
using System.IO;

namespace PlasticGui.PreferencesWindow
{
    public class ExistFile : ToolCommandParser.IExistFile
    {
        bool ToolCommandParser.IExistFile.ForPath(string filePath)
        {
            return File.Exists(filePath);
        }
    }
}
