/*
 * Holds the merge dialog's contributor, resolution-type and merge-tracking choices. The resolution
 * type is first read from the GUI configuration and is later overwritten from the dialog's
 * checkboxes through SaveOptions.
 */
using Codice.Client.Commands;
using Codice.Client.BaseCommands.Merge;
using Codice.CM.Client.Differences.Merge;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeDialogOptions
    {
        public bool IgnoreMergeTracking = false;
        public MergeResolutionType ResolutionType;
        public MergeContributorType Contributor;

        public MergeDialogOptions()
        {
            ResolutionType = MergeResolutionType.Manual;
            Contributor = MergeContributorType.Both;

            // Enum.Parse throws on a null, empty or unknown name; the catch keeps Manual in that
            // case.
            try
            {
                ResolutionType = (MergeResolutionType)System.Enum.Parse(
                    typeof(MergeResolutionType),
                    PlasticGuiConfig.Get().Configuration.MergeResolutionType);
            }
            catch
            {
                // ignore: default will be used
            }
        }

        public void SaveOptions(
            bool mergeBoth, bool mergeFromDestination,
            bool mergeFromSource, bool ignoreMergeTracking, bool onlyOne)
        {
            // mergeBoth wins over the other two flags, then destination, then source. If none is
            // set, the previous Contributor is kept.
            Contributor = mergeBoth ? MergeContributorType.Both
                   : mergeFromDestination ? MergeContributorType.OnlyDest
                   : mergeFromSource ? MergeContributorType.OnlySource
                                     : Contributor;

            IgnoreMergeTracking = ignoreMergeTracking;

            // onlyOne maps to Automatic resolution and anything else to Manual, whatever the
            // configuration supplied.
            ResolutionType = onlyOne ? MergeResolutionType.Automatic : MergeResolutionType.Manual;
        }
    }
}
