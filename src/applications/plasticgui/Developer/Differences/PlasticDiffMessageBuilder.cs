/*
 * Adds a note about changed file-system permissions to a diff viewer's message. The note appears
 * only when both sides exist, their protection values differ and the entry is not a moved-changed
 * one. Each side is then shown as a Unix permission string.
 */
using Codice.CM.Common;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.Diff
{
    public static class PlasticDiffMessageBuilder
    {
        internal static string AppendFsProtectionMessage(
            DiffViewerData diffData, DiffViewEntry entryData, bool bIsMovedChanged)
        {
            string fsMessage = GetFsProtectionMessage(entryData, bIsMovedChanged);

            // With no existing message, the result is the permission note alone, which may be null
            // when there is no difference.
            if (string.IsNullOrEmpty(diffData.Message))
                return fsMessage;

            if (string.IsNullOrEmpty(fsMessage))
                return diffData.Message;

            // Both texts exist here, so they are joined with a single space, existing message
            // first.
            return string.Format("{0} {1}", diffData.Message, fsMessage);
        }

        static string GetFsProtectionMessage(DiffViewEntry entryData, bool bIsMovedChanged)
        {
            if (!HasFsDifferences(entryData, bIsMovedChanged))
                return null;

            string leftPermissions = FSProtectionConverter.GetUnixPermissionsString(
                entryData.Left.FsProtection);

            string rightPermissions = FSProtectionConverter.GetUnixPermissionsString(
                entryData.Right.FsProtection);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.FsProtectionChanged,
                leftPermissions, rightPermissions);
        }

        static bool HasFsDifferences(DiffViewEntry entryData, bool bIsMovedChanged)
        {
            // A moved-and-changed entry never gets a permission note, even when its protections
            // differ.
            if (bIsMovedChanged)
                return false;

            if (entryData == null)
                return false;

            // An added or removed entry has one side missing, and nothing is compared for it.
            if (entryData.Left == null || entryData.Right == null)
                return false;

            // Compares the raw protection values. Any difference produces a note, even one that
            // gives the same Unix string.
            return entryData.Left.FsProtection != entryData.Right.FsProtection;
        }
    }
}
