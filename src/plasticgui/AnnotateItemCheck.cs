/*
 * Decides whether annotate may run on an item: text files always can, and binary files can only
 * when the revision type is TYPE_ITEM. Otherwise, callers can show a localized warning.
 */
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui
{
    public class AnnotateItemCheck
    {
        public static bool CanBeAnnotated(
            IGlobalConfig globalConfig,
            WorkspaceInfo wkInfo,
            string fullPath,
            string name,
            string extension,
            RevisionInfo revInfo)
        {
            FileTypeChecker checker = new FileTypeChecker(
                globalConfig, wkInfo, true);

            bool isBinary = checker.IsBinary(
                fullPath, name, extension, false);

            if (!isBinary)
                return true;

            // Binary files pass only for this revision type; every other type returns false.
            return revInfo.Type == EnumRevisionType.TYPE_ITEM;
        }

        public static void ShowCantAnnotateAlert()
        {
            GuiMessage.ShowWarning(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.AnnotateCantRunOnBinaryFiles));
        }
    }
}
