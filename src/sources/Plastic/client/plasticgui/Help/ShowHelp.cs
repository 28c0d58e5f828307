/*
 * Decides whether to show a contextual help entry for a GUI view and shows it in a help panel.
 * Each public For... method wraps a view-specific condition builder in a lambda and passes it,
 * with the view type and text parameters, to ForView. ForView drops the request when help is
 * switched off or an argument is missing. ShowHelpEntryForView evaluates the conditions and picks
 * an entry through a thread waiter, then updates the panel in the after-operation step. Help shown
 * automatically, rather than from the help button, is registered with AutomaticallyCloseHelpPanel,
 * which hides panels from a shared timer once their deadline passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

using PlasticGui.Gluon.Help.Conditions;
using PlasticGui.Help.Conditions;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary;
using PlasticGui.WorkspaceWindow;

namespace PlasticGui.Help
{
    public static class ShowHelp
    {
        /// <summary>
        /// Abstraction over the panel that displays help. ShowHelpEntryForView calls InitForView,
        /// UpdateHelp and Show in that order to display an entry, and calls Hide when no entry
        /// applies or when the auto-close deadline passes.
        /// </summary>
        public interface IHelpPanel
        {
            void InitForView(ViewType viewType, Dictionary<string, string> parameters);
            void UpdateHelp(HelpEntry entry);
            void Show();
            void Hide();
        }

        /// <summary>
        /// Among the wrappers here, this is the only one that forwards a callback to run after the
        /// help entry is computed. It passes false to HelpTextParameters.ForWorkspaceExplorer,
        /// whereas the Gluon variant passes true.
        /// </summary>
        public static void ForWorkspaceExplorer(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            WorkspaceInfo wkInfo,
            IHelpPanel helpPanel,
            bool bFromHelpButton,
            Action AfterCalculateGuiHelp)
        {
            ForView(
                guiHelp,
                ViewType.WorkspaceExplorerView,
                () => PlasticGui.Help.Conditions.WorkspaceExplorerConditions.Get(events, wkInfo, Plastic.API),
                HelpTextParameters.ForWorkspaceExplorer(wkInfo, false),
                helpPanel,
                bFromHelpButton,
                AfterCalculateGuiHelp,
                SecondsToCloseHelpPanel);
        }

        /// <summary>
        /// The conditions lambda is not run here; it is invoked later inside the thread waiter's
        /// operation, which is when the captured status and merge link values are read.
        /// </summary>
        public static void ForPendingChanges(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            WorkspaceInfo wkInfo,
            WorkspaceStatusResult status,
            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks,
            bool hasAllMergeChangesRequiredError,
            WorkspaceStatusOptions options,
            PendingMergeLink inProgressMergeLink,
            string currentFilter,
            int viewFilterItemsCount,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.PendingChangesView,
                () => PendingChangesConditions.Get(
                    events,
                    wkInfo,
                    status,                    
                    pendingMergeLinks,
                    inProgressMergeLink,
                    hasAllMergeChangesRequiredError,
                    options,
                    currentFilter,
                    viewFilterItemsCount,
                    Plastic.API),
                HelpTextParameters.ForPendingChanges(
                    ViewType.PendingChangesView,
                    status,
                    inProgressMergeLink),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForBranchExplorer(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            BrExTree brExTree,
            DateTime filterDateTime,
            int brExCalculationTime,
            bool bOnlyRelevantsButtonEnabled,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.BranchExplorerView,
                () => BranchExplorerConditions.Get(
                    events,
                    brExTree,
                    filterDateTime,
                    brExCalculationTime,
                    bOnlyRelevantsButtonEnabled,
                    Plastic.API),
                HelpTextParameters.ForBranchExplorer(
                    filterDateTime),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        /// <summary>
        /// Query-based views share this wrapper, so the caller chooses the view type; no text
        /// parameters are supplied.
        /// </summary>
        public static void ForQueryView(
            WorkspaceInfo workspaceInfo,
            GuiHelp guiHelp,
            ViewType viewType,
            int itemsCount,
            string currentFilter,
            string currentQuery,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                viewType,
                () => QueryViewConditions.Get(
                    workspaceInfo, viewType, itemsCount, currentFilter, currentQuery),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForSyncRepositories(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.SyncView,
                () => SyncConditions.Get(events),
                HelpTextParameters.ForSyncView(),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForCloud(
            GuiHelp guiHelp,
            int itemsCount,
            string currentFilter,
            string defaultServer,
            string organizationName,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.CloudView,
                () => CloudConditions.Get(
                    itemsCount,
                    currentFilter,
                    defaultServer,
                    organizationName,
                    Plastic.API),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForWorkspaces(
            GuiHelp guiHelp,
            int itemsCount,
            string currentFilter,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.WorkspacesView,
                () => WorkspacesConditions.Get(
                    itemsCount,
                    currentFilter),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForRepositories(
            GuiHelp guiHelp,
            int itemsCount,
            string currentFilter,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.RepositoriesView,
                () => RepositoriesConditions.Get(
                    itemsCount,
                    currentFilter),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForMerge(
            GuiHelp guiHelp,
            EnumMergeType mergeType,
            MergeResult mergeResult,
            ShowIncomingChangesFrom from,
            bool mergeHasFinished,
            bool explainMergeAvailable,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.MergeView,
                () => MergeConditions.Get(
                    mergeType,
                    mergeResult,
                    from,
                    mergeHasFinished,
                    explainMergeAvailable),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForCodeReview(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            CommentSummaryData comments,
            SEID currentSEID,
            IEnumerable<SEID> reviewers,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.MergeRequestWindow,
                () => CodeReviewConditions.Get(
                    events,
                    comments,
                    currentSEID,
                    reviewers),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForCodeReview(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary.CommentSummaryData comments,
            SEID currentSEID,
            IEnumerable<SEID> reviewers,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.MergeRequestWindow,
                () => CodeReviewConditions.Get(
                    events,
                    comments,
                    currentSEID,
                    reviewers),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForGluonWorkspaceExplorer(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            WorkspaceInfo wkInfo,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.WorkspaceExplorerView,
                () => PlasticGui.Gluon.Help.Conditions.WorkspaceExplorerConditions.Get(events, wkInfo, Plastic.API),
                HelpTextParameters.ForWorkspaceExplorer(wkInfo, true),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForGluonWorkspaceConfiguration(
            GuiHelp guiHelp,
            WorkspaceInfo wkInfo,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.WorkspaceConfigurationView,
                () => PlasticGui.Gluon.Help.Conditions.WorkspaceConfigurationConditions.Get(wkInfo, Plastic.API),
                null,
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        public static void ForCheckinView(
            GuiHelpEvents events,
            GuiHelp guiHelp,
            WorkspaceInfo wkInfo,
            WorkspaceStatusResult status,
            WorkspaceStatusOptions options,
            string currentFilter,
            int viewFilterItemsCount,
            IHelpPanel helpPanel,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.CheckinView,
                () => PlasticGui.Gluon.Help.Conditions.CheckinViewConditions.Get(events, wkInfo, status, options, currentFilter, viewFilterItemsCount),
                HelpTextParameters.ForPendingChanges(
                    ViewType.CheckinView,
                    status,
                    null),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        /// <summary>
        /// The locks view supplies an empty condition list, and its text parameters depend on
        /// whether the server is a cloud one.
        /// </summary>
        public static void ForLocks(
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            bool isCloudServer,
            bool bFromHelpButton)
        {
            ForView(
                guiHelp,
                ViewType.LocksView,
                () => new List<Condition>(),
                HelpTextParameters.ForLocksView(isCloudServer),
                helpPanel,
                bFromHelpButton,
                null,
                SecondsToCloseHelpPanel);
        }

        /// <summary>
        /// Turns off help for every later ForView call until Enable is called; a computation
        /// already started is not affected.
        /// </summary>
        public static void Disable()
        {
            SHOULD_SHOW_HELP = false;
        }

        public static void Enable()
        {
            SHOULD_SHOW_HELP = true;
        }

        /// <summary>
        /// Public entry point used by every wrapper. It returns without doing anything when there
        /// is no GuiHelp or no panel, or when help has been turned off through Disable. In those
        /// cases the conditions lambda is never evaluated and the after-calculation callback never
        /// runs.
        /// </summary>
        public static void ForView(
            GuiHelp guiHelp,
            ViewType view,
            Func<List<Condition>> GetConditions,
            Dictionary<string, string> textParameters,
            IHelpPanel helpPanel,
            bool bFromHelpButton,
            Action AfterCalculateGuiHelp,
            int secondsToAutomaticallyClose)
        {
            if (guiHelp == null)
                return;

            if (helpPanel == null)
                return;

            if (!SHOULD_SHOW_HELP)
                return;

            ShowHelpEntryForView(
                guiHelp,
                view,
                GetConditions,
                textParameters,
                helpPanel,
                bFromHelpButton,
                AfterCalculateGuiHelp,
                secondsToAutomaticallyClose);
        }

        /// <summary>
        /// Runs the condition evaluation and entry selection inside a thread waiter's operation
        /// delegate, then applies the result to the panel in its after-operation delegate. Both
        /// delegates share helpEntry and alreadyShown through the closure.
        /// </summary>
        static void ShowHelpEntryForView(
            GuiHelp guiHelp,
            ViewType view,
            Func<List<Condition>> GetConditions,
            Dictionary<string,string> textParameters,
            IHelpPanel helpPanel,
            bool bFromHelpButton,
            Action AfterCalculateGuiHelp,
            int secondsToAutomaticallyClose)
        {
            // These start as an empty set and HelpEntry.None, so that when the operation returns
            // early the after-operation step sees no entry and no already-seen keys.
            HashSet<HelpEntry> alreadyShown = new HashSet<HelpEntry>();
            HelpEntry helpEntry = HelpEntry.None;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    List<Condition> conditions = GetConditions();

                    // A request from the help button bypasses the DisableAllHelp setting and the
                    // don't-show-again and already-seen lists; its entry comes from
                    // GetEntryFromHelpButton instead.
                    if (bFromHelpButton)
                    {
                        helpEntry = guiHelp.GetEntryFromHelpButton(
                            view,
                            conditions,
                            DateTime.UtcNow);
                        return;
                    }

                    // With all help disabled in the configuration, helpEntry stays None, so the
                    // after-operation step hides the panel.
                    if (PlasticGuiConfig.Get().Configuration.DisableAllHelp)
                        return;

                    HashSet<HelpEntry> dontShowAgainKeys =
                        HelpViewStatusStorage.GetDontShowAgainKeys();

                    // Only entries seen on the current UTC date count as already shown, so an
                    // entry seen yesterday can be chosen again today.
                    alreadyShown =
                        HelpViewStatusStorage.GetAlreadySeenKeysInDate(
                            DateTime.UtcNow.Date);

                    helpEntry = guiHelp.GetEntryFromView(
                        view,
                        conditions,
                        DateTime.UtcNow,
                        dontShowAgainKeys,
                        alreadyShown);
                },
                /*afterOperationDelegate*/ delegate 
                {
                    // The callback runs before the exception check, so it fires even when
                    // computing the entry failed.
                    if (AfterCalculateGuiHelp != null)
                        AfterCalculateGuiHelp();

                    // A failed computation leaves the panel as it was, neither hidden nor updated.
                    if (waiter.Exception != null)
                        return;

                    // When no entry applies, any help currently displayed in the panel is hidden.
                    if (helpEntry == HelpEntry.None)
                    {
                        helpPanel.Hide();
                        return;
                    }

                    // Automatic help skips an entry already seen today unless it is a frustration
                    // entry, which may be shown again; help-button requests skip this check.
                    if (!bFromHelpButton &&
                        alreadyShown.Contains(helpEntry) &&
                        !HelpEntryExtensions.IsFrustration(helpEntry))
                        return;

                    // Every shown entry is recorded as seen, including those from the help button,
                    // so a later automatic request on the same day can skip it.
                    HelpViewStatusStorage.AddAlreadySeen(
                        helpEntry.ToString(),
                        DateTime.Now);
                    
                    // The panel is set up for the view and its text parameters before the entry is
                    // loaded and the panel is made visible.
                    helpPanel.InitForView(view, textParameters);
                    helpPanel.UpdateHelp(helpEntry);
                    helpPanel.Show();

                    // Only automatic help gets a close deadline; help opened from the help button
                    // stays until something else hides it.
                    if (!bFromHelpButton)
                    {
                        AutomaticallyCloseHelpPanel.AfterSeconds(
                            helpPanel, secondsToAutomaticallyClose);
                    }
                });
        }

        /// <summary>
        /// Auto-close delay passed by every wrapper: 300 seconds, so automatic help is hidden about
        /// five minutes after it appears.
        /// </summary>
        static int SecondsToCloseHelpPanel = 300;

        /// <summary>
        /// Switched by Disable and Enable and read by ForView; starts enabled.
        /// </summary>
        static bool SHOULD_SHOW_HELP = true;

        /// <summary>
        /// Keeps a deadline for each automatically shown panel and one shared timer that hides
        /// panels whose deadline has passed. The timer stops itself when no panels are left.
        /// </summary>
        public static class AutomaticallyCloseHelpPanel
        {
            /// <summary>
            /// Cancels a pending auto-close for the panel; if that empties the map, the running
            /// timer stops on its next tick.
            /// </summary>
            public static void Remove(IHelpPanel helpPanel)
            {
                mPanelsToClose.Remove(helpPanel);
            }

            /// <summary>
            /// Setting the deadline through the indexer replaces any earlier one, so showing help
            /// again in the same panel restarts its countdown; with 300 seconds at 10:00:00, the
            /// deadline is 10:05:00. A timer is created and started only when none is running, so
            /// every panel shares it.
            /// </summary>
            internal static void AfterSeconds(IHelpPanel helpPanel, int seconds)
            {
                mPanelsToClose[helpPanel] = DateTime.Now.AddSeconds(seconds);

                if (mPlasticTimer == null)
                {
                    mPlasticTimer = ThreadWaiter.GetTimer(
                        TIMER_INTERVAL,
                        UpdateHelpPanels);

                    mPlasticTimer.Start();
                }
            }

            /// <summary>
            /// Called on each timer tick; it hides every panel whose deadline has passed and
            /// removes that panel from the map.
            /// </summary>
            static void UpdateHelpPanels()
            {
                // Iterates over a copy of the keys because entries are removed inside the loop,
                // which would invalidate an enumerator over the dictionary itself.
                foreach (IHelpPanel helpPanel in 
                    new List<IHelpPanel>(mPanelsToClose.Keys))
                {
                    // A deadline equal to the current time is not yet expired, so the panel is
                    // hidden on a later tick.
                    if (DateTime.Now <= mPanelsToClose[helpPanel])
                        continue;

                    try
                    {
                        helpPanel.Hide();
                    }
                    catch (Exception ex)
                    {
                        // An exception thrown while hiding a panel is logged rather than allowed
                        // to escape the timer callback.
                        ExceptionsHandler.LogException(
                            nameof(AutomaticallyCloseHelpPanel), ex);
                    }
                    finally
                    {
                        // The entry is removed in finally so that a panel whose Hide throws is not
                        // retried on every tick.
                        mPanelsToClose.Remove(helpPanel);
                    }
                }

                // Stopping and clearing the timer once nothing is pending lets the next
                // AfterSeconds call start a fresh one.
                if (mPanelsToClose.Count == 0)
                {
                    mPlasticTimer.Stop();
                    mPlasticTimer = null;
                }
            }

            /// <summary>
            /// Null whenever no timer is running; AfterSeconds relies on this to decide whether to
            /// create one.
            /// </summary>
            static IPlasticTimer mPlasticTimer;
            /// <summary>
            /// Tick interval handed to ThreadWaiter.GetTimer; a panel can stay visible up to one
            /// interval past its deadline.
            /// </summary>
            const int TIMER_INTERVAL = 500;

            /// <summary>
            /// Maps each panel awaiting auto-close to the local time after which it is hidden. A
            /// panel appears at most once, so a new deadline overwrites the old one.
            /// </summary>
            static readonly Dictionary<IHelpPanel, DateTime> mPanelsToClose =
                new Dictionary<IHelpPanel, DateTime>();           
        }
    }
}
