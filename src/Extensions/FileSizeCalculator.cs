/*
 * Reads file sizes from disk, returning -1 for an empty path or for a file that does not exist.
 */
using System.IO;

namespace MergetoolGui
{
    public static class FileSizeCalculator
    {
        public static long GetFileSize(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return -1;

            if (!File.Exists(filePath))
                return -1;

            return new FileInfo(filePath).Length;
        }

        public static long GetMaxFileSize(params string[] paths)
        {
            if (paths == null)
                return 0;

            // Starting at 0 keeps missing files from making the maximum negative, and a null array
            // also gives 0.
            long maxSize = 0;

            foreach (string path in paths)
                maxSize = System.Math.Max(maxSize, GetFileSize(path));

            return maxSize;
        }
    }
}
