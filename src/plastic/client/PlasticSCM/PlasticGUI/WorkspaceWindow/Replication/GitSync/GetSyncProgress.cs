/*
 * Turns git sync status and phase records into text and numbers for the progress UI. It supplies a
 * localized status key for each sync direction and a details line that joins every phase's text
 * with " | ". It also gives per-phase percentages, a slot number 0–2 for each phase, and a capped
 * list of rejected push references. GetSyncPhaseString gets the phase label through
 * GetSyncPhaseKey and formats current/total counts through GetProgressString, which prints sizes
 * through SizeConverter when the phase measures data. Nothing is stored: every member is static
 * and depends only on its arguments and the two constants at the end.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Client.Common;
using Codice.Foreign;

namespace PlasticGui.WorkspaceWindow.Replication.GitSync
{
    public static class GetSyncProgress
    {
        /// <summary>
        /// Pull and Push each get their own key, and every other status falls back to the generic
        /// sync key.
        /// </summary>
        public static PlasticLocalization.Name StatusKey(SyncStatus syncStatus)
        {
            switch (syncStatus)
            {
                case SyncStatus.Pull:
                    return PlasticLocalization.Name.SyncStatusPullRepository;
                case SyncStatus.Push:
                    return PlasticLocalization.Name.SyncStatusPushRepository;
            }

            return PlasticLocalization.Name.SyncStatusSyncRepository;
        }

        /// <summary>
        /// Each phase string is appended with a trailing separator, and the last separator is cut
        /// off at the end. For example, phases "A..." and "B... 3/10" build "A... | B... 3/10 | ",
        /// which is trimmed to "A... | B... 3/10".
        /// </summary>
        public static string DetailsString(List<SyncPhase> syncPhases)
        {
            string result = string.Empty;
            // The early return matters because, for an empty list, the trim below would call
            // Substring(0, -3) and throw.
            if (syncPhases.Count == 0)
                return result;

            foreach (SyncPhase syncPhase in syncPhases)
            {
                result += GetSyncPhaseString(syncPhase) + SEPARATOR;
            }

            return result.Substring(0, result.Length - SEPARATOR.Length);
        }

        public static string GetSyncPhaseString(SyncPhase syncPhase)
        {
            string phaseName = PlasticLocalization.GetString(GetSyncPhaseKey(syncPhase));

            // A phase with no known total shows only its label, plus " OK" once it is completed
            // (for example "Compressing... OK"), so it never displays an x/0 count.
            if (syncPhase.IsIndeterminate || syncPhase.Total == 0)
            {
                string complete = syncPhase.IsCompleted ? " OK" : string.Empty;
                return string.Format("{0}...{1}", phaseName, complete);
            }

            // Data-size phases format both numbers as sizes, and other phases print raw counts,
            // for example "Downloading... 12/40".
            string current = GetProgressString(syncPhase.Current, syncPhase.IsDataSize);
            string total = GetProgressString(syncPhase.Total, syncPhase.IsDataSize);

            return string.Format("{0}... {1}/{2}", phaseName, current, total);
        }

        /// <summary>
        /// The result is truncated, not rounded: 1 of 3 gives 0.333, then 33.3, then 33. Total must
        /// be non-zero; the caller in SyncWithProgress checks it before calling.
        /// </summary>
        public static int GetSyncPhasePercent(SyncPhase item)
        {
            // Multiplying by 1.0 forces floating-point division; integer division would turn 3/10
            // into 0.
            double percent = item.Current / (item.Total * 1.0);
            return (int)(percent * 100);
        }

        /// <summary>
        /// The returned number indexes the three-slot PhasesProgressValues array in
        /// SyncWithProgress, so any new slot number needs a larger array. Phases without a slot,
        /// such as SyncTypeInfo, return -1, and the caller skips them.
        /// </summary>
        public static int GetSyncPhaseNumber(PhaseIdentifier phase)
        {
            switch (phase)
            {
                case PhaseIdentifier.UpgradingMappings:
                case PhaseIdentifier.Compressing:
                case PhaseIdentifier.ReceivingReferences:
                case PhaseIdentifier.Exporting:
                case PhaseIdentifier.DeterminingSyncType:
                    return 0;
                case PhaseIdentifier.Processing:
                case PhaseIdentifier.Downloading:
                case PhaseIdentifier.Packaging:
                    return 1;
                case PhaseIdentifier.Importing:
                case PhaseIdentifier.Uploading:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Each rejected reference becomes a new line of the form "- key -&gt; value", and the
        /// whole block fills the localized format string's placeholder.
        /// </summary>
        public static string AllRefsRejectedMessage(PushResult result)
        {
            string messageFormat = PlasticLocalization.GetString(
                PlasticLocalization.Name.GitSyncAllRefsRejected);

            StringBuilder refs_messages = new StringBuilder();
            int counter = 0;
            foreach (KeyValuePair<string, string> line in result.RejectedReferences)
            {
                // The check runs before appending, so at most 10 entries are listed, and "..." is
                // added only when an 11th one exists.
                if (counter == MAX_REF_REJECTIONS_ALLOWED)
                {
                    refs_messages.AppendFormat("{0}{1}", System.Environment.NewLine, "...");
                    break;
                }
                refs_messages.AppendFormat("{0}- {1} -> {2}", System.Environment.NewLine, line.Key, line.Value);
                counter++;
            }
            return string.Format(messageFormat, refs_messages);
        }

        static string GetProgressString(long value, bool isDataSize)
        {
            return isDataSize ? SizeConverter.ConvertToSizeString(value) :
                value.ToString();
        }

        /// <summary>
        /// SyncTypeInfo is labelled as completed, and identifiers that are not listed fall back to
        /// the receiving-references label.
        /// </summary>
        public static PlasticLocalization.Name GetSyncPhaseKey(SyncPhase syncPhase)
        {
            switch (syncPhase.Name)
            {
                case PhaseIdentifier.UpgradingMappings:
                    return PlasticLocalization.Name.SyncPhaseUpgradingMappings;
                case PhaseIdentifier.ReceivingReferences:
                    return PlasticLocalization.Name.SyncPhaseReceivingReferences;
                case PhaseIdentifier.DeterminingSyncType:
                    return PlasticLocalization.Name.SyncPhaseSyncType;
                case PhaseIdentifier.Compressing:
                    return PlasticLocalization.Name.SyncPhaseCompressing;
                case PhaseIdentifier.Downloading:
                    return PlasticLocalization.Name.SyncPhaseDownloading;
                case PhaseIdentifier.Processing:
                    return PlasticLocalization.Name.SyncPhaseProcessing;
                case PhaseIdentifier.Importing:
                    return PlasticLocalization.Name.SyncPhaseImporting;
                case PhaseIdentifier.Exporting:
                    return PlasticLocalization.Name.SyncPhaseExporting;
                case PhaseIdentifier.Packaging:
                    return PlasticLocalization.Name.SyncPhasePackaging;
                case PhaseIdentifier.Uploading:
                    return PlasticLocalization.Name.SyncPhaseUploading;
                case PhaseIdentifier.SyncTypeInfo:
                    return PlasticLocalization.Name.SyncPhaseCompleted;
            }

            return PlasticLocalization.Name.SyncPhaseReceivingReferences;
        }

        /// <summary>
        /// Its length is also used to cut the trailing separator in DetailsString.
        /// </summary>
        const string SEPARATOR = " | ";
        const int MAX_REF_REJECTIONS_ALLOWED = 10;
    }
}
