/*
 * Checks a new or changed item name and either shows the first error through the progress controls
 * or closes the dialog. The checks run in order: the name must differ from the old one, must not
 * be empty, must not exist on disk, and, when meta-file handling is on, must not collide with an
 * existing .meta file. ICheckExists lets callers replace the file-system checks. The default uses
 * Directory.Exists and File.Exists.
 */
using System.IO;

using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    /// <summary>
    /// Inputs for one name check; as a struct it is copied when passed.
    /// </summary>
    public struct NewNameData
    {
        public NewNameData(string oldName, string newName, string parentPath, bool bIsDirectory)
        {
            OldName = oldName;
            NewName = newName;
            ParentPath = parentPath;
            IsDirectory = bIsDirectory;
        }

        internal string OldName;
        public string NewName;
        public string ParentPath;
        internal bool IsDirectory;
    }

    public class NewNameValidation
    {
        public static void AsyncValidation(
            NewNameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            AsyncValidation(
                data, dialog, progressControls,
                new CheckExists());
        }

        public static void AsyncValidation(
            NewNameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls,
            ICheckExists checkExists)
        {
            // Runs before the empty check, so a null old name with a null new name reports
            // "provide a different name".
            if (data.NewName == data.OldName)
            {
                progressControls.ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.ProvideDifferentItemName));
                return;
            }

            if (string.IsNullOrEmpty(data.NewName))
            {
                progressControls.ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.ItemNameEmpty));
                return;
            }

            // The disk check is skipped when the two names count as the same under
            // case-insensitive comparison, for example "readme.txt" to "README.txt", because the
            // existing entry would be the item itself.
            if (!PathHelper.IsCaseInsensitiveFsSameName(data.OldName, data.NewName) &&
                IsOnDisk(Path.Combine(data.ParentPath, data.NewName), checkExists))
            {
                progressControls.ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.ItemExists, data.NewName));
                return;
            }

            bool bHandleMetaFiles = PlasticGuiConfig.Get().Configuration.HandleMetaFiles;

            // An empty old name marks a new item, so the meta check applies only to renames that
            // change more than case.
            if (bHandleMetaFiles &&
                !string.IsNullOrEmpty(data.OldName) &&
                !PathHelper.IsCaseInsensitiveFsSameName(data.OldName, data.NewName))
            {
                // For example, new name "Foo.cs" is checked against "Foo.cs.meta" in the same
                // parent.
                string metaPath = Path.Combine(data.ParentPath, data.NewName) + ".meta";
                if (checkExists.File(metaPath))
                {
                    progressControls.ShowError(PlasticLocalization.GetString(
                        PlasticLocalization.Name.ItemExists,
                            Path.GetFileName(metaPath)));
                    return;
                }
            }

            // Reached only when every check passed.
            dialog.CloseDialog();
        }

        static bool IsOnDisk(string path, ICheckExists checkExists)
        {
            return checkExists.Directory(path) || checkExists.File(path);
        }

        class CheckExists : ICheckExists
        {
            bool ICheckExists.Directory(string path)
            {
                return Directory.Exists(path);
            }

            bool ICheckExists.File(string path)
            {
                return System.IO.File.Exists(path);
            }
        }

        public interface ICheckExists
        {
            bool Directory(string path);

            bool File(string path);
        }
    }
}
