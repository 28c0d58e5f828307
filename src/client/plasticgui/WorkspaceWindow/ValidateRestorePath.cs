/*
 * Checks a restore destination inside a workspace. It returns false with a localized message at
 * the first rule that fails: the path must be non-empty and inside the workspace, must not exist
 * yet, and its parent must exist.
 */
using System.IO;

using Codice.Client.Common;
using PathHelperLib = Codice.Client.Common.PathHelper;

namespace PlasticGui.WorkspaceWindow
{
    public static class ValidateRestorePath
    {
        public static bool Check(string wkPath, string restorePath, out string errorMessage)
        {
            if (string.IsNullOrEmpty(restorePath) ||
                !IsInside(wkPath, restorePath))
            {
                errorMessage = PlasticLocalization.
                    GetString(PlasticLocalization.Name.EnterValidRestorePath);
                return false;
            }

            if (IsPathAlreadyUsed(restorePath))
            {
                errorMessage = PlasticLocalization.
                    GetString(PlasticLocalization.Name.RestorePathShouldNotExist);
                return false;
            }

            // Reuses IsPathAlreadyUsed as an existence test. For example, for restorePath
            // wk/new/dir, wk/new must already exist.
            if (!IsPathAlreadyUsed(new DirectoryInfo(restorePath).Parent.FullName))
            {
                errorMessage = PlasticLocalization.
                    GetString(PlasticLocalization.Name.RestorePathParentShouldExist);
                return false;
            }

            // errorMessage is null only when the check succeeds.
            errorMessage = null;
            return true;
        }

        internal static bool IsPathAlreadyUsed(string restorePath)
        {
            return File.Exists(restorePath) || Directory.Exists(restorePath);
        }

        static bool IsInside(string folder, string path)
        {
            return PathHelperLib.IsParentOf(folder, path);
        }
    }
}
