/*
 * Proposes an xlink name for a folder, derived from the chosen repository. Slashes become hyphens,
 * and "_2", "_3" and so on are appended until no file or directory with that name exists under the
 * parent path. Call RepositoryChanged first; GetProposedXlinkName returns an empty string before
 * that.
 */
using System;
using System.IO;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class CreateXlinkDialogUserAssistant
    {
        public CreateXlinkDialogUserAssistant(string parentItemPath)
        {
            mParentItemPath = parentItemPath;
        }

        public void RepositoryChanged(string newRepository, string currentXlinkName)
        {
            UpdateXlinkName(newRepository, currentXlinkName);
        }

        public string GetProposedXlinkName()
        {
            return mProposedXlinkName;
        }

        void UpdateXlinkName(string newRepository, string currentXlinkName)
        {
            string nonExistingXlinkName = GetNonExistingXlinkName(newRepository);

            // A non-empty name that differs from the last automatic proposal counts as typed by
            // the user and is kept; the automatic name is still recorded for the next comparison.
            if (IsXlinkNameEditedByUser(currentXlinkName))
                mProposedXlinkName = currentXlinkName;
            else
                mProposedXlinkName = nonExistingXlinkName;

            mLastAutoXlinkName = nonExistingXlinkName;
        }

        string GetNonExistingXlinkName(string newRepository)
        {
            string validRepositoryName = GetValidRepositoryName(newRepository);

            string result = validRepositoryName;

            // For example, repository "group/lib" with a folder "group-lib" present yields
            // "group-lib_2", or "group-lib_3" if that also exists.
            int counter = 2;
            while (IsNameAlreadyUsed(result))
            {
                result = validRepositoryName + "_" + counter;
                counter++;
            }

            return result;
        }

        string GetValidRepositoryName(string newRepository)
        {
            return newRepository.Replace(SUBMODULE_SEPARATOR, '-');
        }

        bool IsXlinkNameEditedByUser(string currentXlinkName)
        {
            return !string.IsNullOrEmpty(currentXlinkName)
                && currentXlinkName != mLastAutoXlinkName;
        }

        bool IsNameAlreadyUsed(string name)
        {
            string absolutePath = Path.Combine(mParentItemPath, name);

            return File.Exists(absolutePath) || Directory.Exists(absolutePath);
        }

        string mLastAutoXlinkName = string.Empty;
        string mProposedXlinkName = string.Empty;
        string mParentItemPath;

        const char SUBMODULE_SEPARATOR = '/';
    }
}
