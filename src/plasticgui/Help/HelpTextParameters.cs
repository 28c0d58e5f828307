/*
 * Builds string-keyed tables of values for help texts, one factory per view, each returning a new
 * dictionary whose keys are the lowercase constants at the end of the class. The values are
 * localized view names, the workspace path, status timing figures, a date or an in-progress merge
 * description, ready to fill placeholders. The overload of ForWorkspaceExplorer that takes a
 * WorkspaceInfo resolves the repository spec and the cloud flag through Plastic.API, then passes
 * plain values to the other overload.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using PlasticGui;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.Help
{
    public static class HelpTextParameters
    {
        /// <summary>
        /// Asks Plastic.API for the workspace's repository spec only to learn whether its server is
        /// a cloud one.
        /// </summary>
        public static Dictionary<string, string> ForWorkspaceExplorer(
            WorkspaceInfo wkInfo, bool bGluon)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            return ForWorkspaceExplorer(
                wkInfo.ClientPath,
                bGluon,
                Plastic.API.IsCloud(repSpec.Server));
        }

        public static Dictionary<string, string> ForWorkspaceExplorer(
            string workspacePath, bool bGluon, bool isCloudServer)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // Gluon and the full client label this view differently, so the name depends on
            // bGluon.
            string viewName = bGluon ?
                PlasticLocalization.GetString(PlasticLocalization.Name.ExploreWorkspace) :
                PlasticLocalization.GetString(PlasticLocalization.Name.MainSidebarItemsItem);

            result.Add(ViewName, viewName);
            result.Add(WorkspacePath, workspacePath);
            // Cloud servers get the UnityDashboard string as the place to configure lock rules,
            // other servers get WebAdmin; ForLocksView makes the same choice.
            result.Add(ConfigureLockRulesIn, isCloudServer ?
                PlasticLocalization.GetString(PlasticLocalization.Name.UnityDashboard) :
                PlasticLocalization.GetString(PlasticLocalization.Name.WebAdmin));
            return result;
        }

        /// <summary>
        /// All five keys are always added, so callers can read any of them. A null status gives
        /// UNKNOWN for both times and an empty description. A null merge link gives an empty merge
        /// text.
        /// </summary>
        public static Dictionary<string, string> ForPendingChanges(
            ViewType view,
            WorkspaceStatusResult status,
            PendingMergeLink inProgressMergeLink)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            string viewName = view == ViewType.PendingChangesView ?
                PlasticLocalization.GetString(PlasticLocalization.Name.PendingChangesViewTitle) :
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckinChanges);

            result.Add(ViewName, viewName);
            result.Add(TotalTime, status == null ?
                UNKNOWN : status.ExecutionTimes.Total.ToString() + " ms");
            result.Add(MovesTime, status == null ?
                UNKNOWN : status.ExecutionTimes.ProcessingMoved.ToString() + " ms");
            // Total is cast to int before it is graded; for example, a total of 1200 ms grades as
            // NotBad.
            result.Add(Description, status == null ?
                string.Empty : GetStatusDescriptionTime((int)status.ExecutionTimes.Total));
            result.Add(InProgressMergeFrom, inProgressMergeLink == null ?
                string.Empty : GetInProgressMerge(inProgressMergeLink));
            return result;
        }

        public static Dictionary<string, string> ForBranchExplorer(
            System.DateTime fromFilter)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // Uses the short date pattern of the current thread's UI culture, so the time of day
            // is dropped and the order of day and month follows the user's locale.
            result.Add(
                FromFilter,
                fromFilter.ToString(Thread.CurrentThread.CurrentUICulture.
                    DateTimeFormat.ShortDatePattern));
            return result;
        }

        public static Dictionary<string, string> ForSyncView()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add(ViewName, PlasticLocalization.GetString(PlasticLocalization.Name.SyncViewTitle));
            return result;
        }

        public static Dictionary<string, string> ForLocksView(bool isCloudServer)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add(ConfigureLockRulesIn, isCloudServer ?
                PlasticLocalization.GetString(PlasticLocalization.Name.UnityDashboard) :
                PlasticLocalization.GetString(PlasticLocalization.Name.WebAdmin));
            return result;
        }

        /// <summary>
        /// Thresholds are in milliseconds: below 500 gives FastEnough, 500 to 1999 gives NotBad,
        /// and 2000 or more gives TooMuch. Exactly 500 therefore gives NotBad.
        /// </summary>
        static string GetStatusDescriptionTime(int total)
        {
            if (total < 500)
                return PlasticLocalization.GetString(PlasticLocalization.Name.FastEnough);

            if (total < 2000)
                return PlasticLocalization.GetString(PlasticLocalization.Name.NotBad);

            return PlasticLocalization.GetString(PlasticLocalization.Name.TooMuch);
        }

        /// <summary>
        /// A BaseChangesetId of -1 means no base changeset, so only the source is named. With
        /// source 12 and base 15 the text reads "&lt;type&gt; &lt;From&gt; cs:12 &lt;To&gt; cs:15";
        /// with base -1 it reads "&lt;type&gt; &lt;From&gt; cs:12".
        /// </summary>
        static string GetInProgressMerge(PendingMergeLink link)
        {
            if (link.BaseChangesetId != -1L)
            {
                return string.Format(
                    "{0} {1} cs:{2} {3} cs:{4}",
                    MergeTypeResolver.GetMergeTypeString(link.MergeType),
                    PlasticLocalization.GetString(PlasticLocalization.Name.From),
                    link.SourceChangesetId,
                    PlasticLocalization.GetString(PlasticLocalization.Name.To),
                    link.BaseChangesetId);
            }

            return string.Format(
                "{0} {1} cs:{2}",
                MergeTypeResolver.GetMergeTypeString(link.MergeType),
                PlasticLocalization.GetString(PlasticLocalization.Name.From),
                link.SourceChangesetId);
        }

        /// <summary>
        /// These strings are the keys of the returned dictionaries; renaming one changes the key
        /// that callers look up.
        /// </summary>
        const string ViewName = "viewname";
        const string WorkspacePath = "workspacepath";
        const string TotalTime = "totaltime";
        const string MovesTime = "movestime";
        const string Description = "description";
        const string FromFilter = "fromtimestamp";
        const string InProgressMergeFrom = "inprogressmergefrom";
        const string ConfigureLockRulesIn = "configuresource";

        /// <summary>
        /// Stands in for a time when no status is available; unlike the other values, it is not
        /// localized.
        /// </summary>
        const string UNKNOWN = "(unable to calculate)";
    }
}
