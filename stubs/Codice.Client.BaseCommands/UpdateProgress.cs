// Stand-in for UpdateProgress of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System.Collections.Generic;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    /// <summary>
    /// Counters an update fills in; SetTotals ignores the directory count and Cancel only sets a
    /// flag.
    /// </summary>
    public class UpdateProgress
    {
        public List<ErrorMessage> ErrorMessages = new List<ErrorMessage>();
        public bool IsCanceled;
        public bool IsCalculating;
        public long FilesToDownload;
        public long DownloadedFiles;
        public long SizeToDownload;
        public long DownloadedSize;
        public string CurrentFile;
        public long CurrentSize;
        public long AppliedOperations;
        public long OperationsToApply;

        public void Cancel()
        {
            IsCanceled = true;
        }

        public void SetTotals(long sizeToDownload, long filesToDownload, long directoriesToCreate)
        {
            SizeToDownload = sizeToDownload;
            FilesToDownload = filesToDownload;
        }

        public void SetCurrentFile(string file)
        {
            CurrentFile = file;
        }

        public void AddDownloadedSize(long size)
        {
            DownloadedSize += size;
        }

        public void AddDownloadedFile()
        {
            DownloadedFiles++;
        }
    }
}
