/*
 * Tells whether the merge result file was written after a recorded moment by comparing the file's
 * current last write time with that earlier reading.
 */
using System;
using System.IO;

namespace MergetoolGui.Merge
{
    public static class ResultSavedStatus
    {
        public static DateTime GetResultFileLastWriteTime(string resultFile)
        {
            // An empty path and a missing file both give DateTime.MinValue, whose Ticks is zero.
            if (string.IsNullOrEmpty(resultFile))
                return DateTime.MinValue;

            if (!File.Exists(resultFile))
                return DateTime.MinValue;

            return new FileInfo(resultFile).LastWriteTime;
        }

        public static bool HasSavedResultFile(
            string resultFile, DateTime resultFileLastWriteTime)
        {
            // The comparison is strictly greater, so an unchanged timestamp counts as not saved,
            // and a missing file can never count as saved.
            return GetResultFileLastWriteTime(resultFile).Ticks > resultFileLastWriteTime.Ticks;
        }
    }
}
