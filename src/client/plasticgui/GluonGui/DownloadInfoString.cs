/*
 * Formats a localized summary of how many files will be downloaded and their total size, using the
 * singular text for exactly one file and the plural text otherwise.
 */
using Codice.Client.Common;
using PlasticGui;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public class DownloadInfoString
    {
        public static string BuildString(int fileCount, long fileSizeInBytes)
        {
            // The size appears in parentheses only when the count is positive. A count of 0 gives
            // the plural text with count 0 and an empty size.
            string fileSizeString = fileCount <= 0 ?
                string.Empty : 
                "(" + SizeConverter.ConvertToSizeString(fileSizeInBytes) + ")";

            string result = fileCount == 1 ?
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DownloadInfoSingular,
                    fileSizeString) :
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DownloadInfoPlural,
                    fileCount, fileSizeString);

            return result;
        }
    }
}
