/*
 * Tests how GuiHelp picks a help entry for a view from its conditions, the current time, the
 * dont-show-again keys and the keys already seen on a date. It also tests how the related classes
 * build those inputs. HelpViewStatusStorage keeps the seen and dont-show-again keys under the
 * config folder. WithConfigFolder points that folder at a temporary directory for one test, then
 * restores the old value. Other tests cover help text parsing, merge and code review conditions,
 * adding the ForUnity ignore rules, and the page opened for lock rules, with the browser call
 * captured in a list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Utils;
using PlasticGui.Help;
using PlasticGui.Help.Actions;
using PlasticGui.Help.Conditions;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// The tests here change the process-wide config folder variable and global API objects, so the
    /// collection keeps other classes in it from running at the same time.
    /// </summary>
    [Collection("ConfigFolder")]
    public class GuiHelpTests
    {
        [Fact]
        public void ViewHelpIsChosenFromConditionsStoredStatusAndTheHelpTexts()
        {
            // Storage is redirected to a fresh folder, so no seen or dont-show-again keys exist
            // yet.
            WithConfigFolder(folder =>
            {
                GuiHelp guiHelp = GuiHelp.ForPlastic();
                DateTime now = DateTime.UtcNow;

                // With nothing stored, the workspaces view picks PlasticWorkspacesExplained for
                // these conditions.
                HelpEntry entry = guiHelp.GetEntryFromView(
                    ViewType.WorkspacesView,
                    WorkspacesConditions.Get(3, null),
                    now,
                    HelpViewStatusStorage.GetDontShowAgainKeys(),
                    HelpViewStatusStorage.GetAlreadySeenKeysInDate(now.Date));
                Assert.Equal(HelpEntry.PlasticWorkspacesExplained, entry);

                // Marking the entry as seen today makes the automatic view lookup return None. The
                // help button still returns the entry because it is not given the stored keys.
                HelpViewStatusStorage.AddAlreadySeen(entry.ToString(), now);
                Assert.Contains(entry, HelpViewStatusStorage.GetAlreadySeenKeysInDate(now.Date));
                Assert.Equal(HelpEntry.None, guiHelp.GetEntryFromView(
                    ViewType.WorkspacesView, WorkspacesConditions.Get(3, null), now,
                    HelpViewStatusStorage.GetDontShowAgainKeys(),
                    HelpViewStatusStorage.GetAlreadySeenKeysInDate(now.Date)));
                Assert.Equal(entry, guiHelp.GetEntryFromHelpButton(
                    ViewType.WorkspacesView, WorkspacesConditions.Get(3, null), now));

                // The help text is parsed for Linux with one related entry. That entry appears
                // under a Learn more section as a help link.
                HelpData data = HelpDataFromHelpEntry.Get(
                    HelpEntry.GluonReposExplained,
                    new List<HelpEntry> { HelpEntry.PlasticWorkspacesExplained },
                    null,
                    HelpMarkupParser.Platform.Linux);

                Assert.StartsWith("Repositories\nA repository keeps the full history", data.CleanText);
                Assert.Contains("Learn more", data.CleanText);
                Assert.Contains("* Workspaces", data.CleanText);
                Assert.Contains(data.Links, link => link.Link == "help:PlasticWorkspacesExplained");
            });
        }

        [Fact]
        public void FrustrationHelpIsShownAgainButDontShowAgainIsKept()
        {
            WithConfigFolder(folder =>
            {
                GuiHelp guiHelp = GuiHelp.ForPlastic();
                // These are the conditions for a repositories list whose filter text the test
                // names as matching nothing.
                List<Condition> filtered = RepositoriesConditions.Get(0, "nothing-matches");
                HashSet<HelpEntry> seen = new HashSet<HelpEntry> { HelpEntry.PlasticFrustrationFilterEnabled };

                // The frustration entry is chosen even though it is in the seen set, so seen
                // status does not suppress it.
                Assert.Equal(HelpEntry.PlasticFrustrationFilterEnabled, guiHelp.GetEntryFromView(
                    ViewType.RepositoriesView, filtered, DateTime.UtcNow, null, seen));

                // Once the entry is marked dont-show-again, the view falls back to the general
                // repositories entry.
                HelpViewStatusStorage.AddDontShowAgain(HelpEntry.PlasticFrustrationFilterEnabled.ToString());
                Assert.Equal(HelpEntry.PlasticReposExplained, guiHelp.GetEntryFromView(
                    ViewType.RepositoriesView, filtered, DateTime.UtcNow,
                    HelpViewStatusStorage.GetDontShowAgainKeys(), seen));
            });
        }

        [Fact]
        public void NewWorkspaceGetsTheFullEmptyHelpUntilItsRepositoryHasChangesets()
        {
            WithConfigFolder(folder =>
            {
                // Plastic.API is global state, so it is set for this test and reset in finally.
                PlasticAPI api = new PlasticAPI();
                Plastic.API = api;
                try
                {
                    api.CreateRepository("help:8087", "game");
                    // The workspace is created inside the temporary folder, which WithConfigFolder
                    // deletes at the end.
                    WorkspaceInfo wkInfo = api.CreateWorkspace(Path.Combine(folder, "wk"), "wk", "game@help:8087");

                    List<Condition> conditions = PlasticGui.Help.Conditions.WorkspaceExplorerConditions.Get(
                        GuiHelpEvents.BuildEmpty(), wkInfo, api);

                    // A newly created repository gives the full empty help.
                    Assert.Equal(HelpEntry.PlasticWkExplFullEmpty,
                        GuiHelp.ForPlastic().GetEntryFromHelpButton(
                            ViewType.WorkspaceExplorerView, conditions, DateTime.UtcNow));

                    // A changeset made directly on /main, starting from the tree of changeset 0,
                    // leaves the workspace behind, so the help switches to running an update.
                    Codice.CM.Server.RepositoryData repository = Codice.CM.WorkspaceServer.WorkspaceContent.GetRepository(wkInfo);
                    repository.Checkin(repository.GetBranch("/main"), "elsewhere", Environment.UserName,
                        repository.GetTree(0).GetRevisionsByPath(), new Dictionary<string, byte[]> { { "/a.txt", new byte[1] } });
                    Assert.Equal(HelpEntry.PlasticWkExplRunUpdate, GuiHelp.ForPlastic().GetEntryFromHelpButton(
                        ViewType.WorkspaceExplorerView,
                        PlasticGui.Help.Conditions.WorkspaceExplorerConditions.Get(GuiHelpEvents.BuildEmpty(), wkInfo, api),
                        DateTime.UtcNow));
                }
                finally
                {
                    // Reset even when an assertion fails, so no later test sees this API instance.
                    Plastic.API = null;
                }
            });
        }

        [Fact]
        public void MergeHelpFollowsTheMergeKindAndItsConflicts()
        {
            GuiHelp guiHelp = GuiHelp.ForPlastic();
            // One result object is changed step by step, so each assertion depends on the changes
            // made before it. The object starts with a single ancestor changeset.
            MergeResult result = new MergeResult { ResultConflicts = new MergeTreeResult(), AncestorCsetIds = new long[] { 4 } };

            // An incoming merge shown from an update, with no conflicts, gives the
            // incoming-from-update entry.
            Assert.Equal(HelpEntry.PlasticMergeIncomingFromUpdate, guiHelp.GetEntryFromHelpButton(ViewType.MergeView,
                MergeConditions.Get(EnumMergeType.IncomingMerge, result, ShowIncomingChangesFrom.Update, false, false),
                DateTime.UtcNow));

            // An unsolved file conflict plus a solved directory conflict gives the general
            // conflicts entry, so solved directory conflicts are not counted.
            result.ResultConflicts.FileConflicts.Add(new MergeConflict());
            result.ResultConflicts.DirectoryConflicts.Add(new MergeConflict { IsSolved = true });
            Assert.Equal(HelpEntry.PlasticMergeWithConflicts, guiHelp.GetEntryFromHelpButton(ViewType.MergeView,
                MergeConditions.Get(EnumMergeType.BranchLabelMerge, result, ShowIncomingChangesFrom.Checkin, false, false),
                DateTime.UtcNow));

            // An unsolved directory conflict takes precedence over the file conflict.
            result.ResultConflicts.DirectoryConflicts.Add(new MergeConflict());
            Assert.Equal(HelpEntry.PlasticMergeWithDirectoryConflicts, guiHelp.GetEntryFromHelpButton(ViewType.MergeView,
                MergeConditions.Get(EnumMergeType.BranchLabelMerge, result, ShowIncomingChangesFrom.Checkin, false, false),
                DateTime.UtcNow));

            // Two ancestor changesets make the merge recursive, and that entry wins over the
            // conflicts still in the result.
            result.AncestorCsetIds = new long[] { 4, 7 };
            Assert.Equal(HelpEntry.PlasticMergeRecursiveMergeDetected, guiHelp.GetEntryFromHelpButton(ViewType.MergeView,
                MergeConditions.Get(EnumMergeType.BranchLabelMerge, result, ShowIncomingChangesFrom.Checkin, false, false),
                DateTime.UtcNow));

            // A merge-to with a null result and the fourth flag set gives the entry for a finished
            // server-side merge.
            Assert.Equal(HelpEntry.PlasticMergeServerSideMergeFinished, guiHelp.GetEntryFromHelpButton(ViewType.MergeView,
                MergeConditions.Get(EnumMergeType.BranchMergeTo, null, ShowIncomingChangesFrom.Checkin, true, false),
                DateTime.UtcNow));
        }

        [Fact]
        public void CodeReviewHelpAsksReviewersForTheirFirstComment()
        {
            GuiHelp guiHelp = GuiHelp.ForPlastic();
            SEID ann = new SEID("ann");
            GuiHelpEvents events = GuiHelpEvents.BuildEmpty();

            // A user who is in the reviewer list and has an empty comment summary gets the
            // new-comment entry. A user outside the list gets the general help.
            Assert.Equal(HelpEntry.CodeReviewWindowNewComment, guiHelp.GetEntryFromHelpButton(ViewType.MergeRequestWindow,
                CodeReviewConditions.Get(events, new CommentSummaryData(), ann, new[] { ann }), DateTime.UtcNow));
            Assert.Equal(HelpEntry.CodeReviewWindowGeneralHelp, guiHelp.GetEntryFromHelpButton(ViewType.MergeRequestWindow,
                CodeReviewConditions.Get(events, new CommentSummaryData(), ann, new[] { new SEID("bob") }), DateTime.UtcNow));
        }

        [Fact]
        public void UnityIgnoreRulesAreWrittenToIgnoreConfOnce()
        {
            WithConfigFolder(folder =>
            {
                // The folder holds Assets and ProjectSettings, and an ignore.conf that already
                // contains Library.
                string wkPath = Directory.CreateDirectory(Path.Combine(folder, "wk")).FullName;
                Directory.CreateDirectory(Path.Combine(wkPath, "Assets"));
                Directory.CreateDirectory(Path.Combine(wkPath, "ProjectSettings"));
                File.WriteAllText(Path.Combine(wkPath, "ignore.conf"), "Library\n");
                WorkspaceInfo wkInfo = new WorkspaceInfo("wk", wkPath);
                GuiHelpEvents events = GuiHelpEvents.BuildEmpty();

                // IsUnityWorkspace accepts this folder layout. Library is not reported missing
                // because ignore.conf already holds it.
                Assert.True(UnityConditions.IsUnityWorkspace(wkPath, events, DateTime.UtcNow));
                Assert.DoesNotContain("Library", UnityConditions.GetMissingIgnoredRules(wkInfo));

                // Running ForUnity twice gives the same file: the second run adds nothing, Library
                // stays a single line, and no rule is left missing.
                AddIgnoreRules.ForUnity(wkInfo, null);
                string[] written = File.ReadAllLines(Path.Combine(wkPath, "ignore.conf"));
                AddIgnoreRules.ForUnity(wkInfo, null);

                Assert.Equal(written, File.ReadAllLines(Path.Combine(wkPath, "ignore.conf")));
                Assert.Contains("*.csproj", written);
                Assert.Single(written, "Library");
                Assert.Empty(UnityConditions.GetMissingIgnoredRules(wkInfo));
                Assert.True(UnityConditions.AreAllIgnoredRulesDefined(wkInfo, events, DateTime.UtcNow));
            });
        }

        [Fact]
        public void LockRulesPageIsTheOrganizationDashboardOrTheServerWebAdmin()
        {
            List<string> opened = new List<string>();
            // Opener is replaced with a list add so that no browser starts, and it is reset in
            // finally.
            OpenBrowser.Opener = opened.Add;
            try
            {
                // The cloud-style spec opens the organization's dashboard page, and the server
                // spec opens that server's web admin page on another port.
                OpenConfigureLockRulesPage.Run("acme@cloud");
                OpenConfigureLockRulesPage.Run("build.example:8087");
            }
            finally
            {
                OpenBrowser.Opener = null;
            }

            Assert.Equal(
                new[]
                {
                    "https://dashboard.vendor.example/devops/organizations/acme/lock-rules",
                    "http://build.example:7178/configuration/lock-rules"
                },
                opened);
        }

        /// <summary>
        /// Runs a test with PLASTIC_CONFIG_FOLDER pointing at a new temporary folder, even when the
        /// test throws. Afterwards it restores the previous value, which unsets the variable if
        /// that value was null, and deletes the folder with everything written into it.
        /// </summary>
        internal static void WithConfigFolder(Action<string> test)
        {
            // GetRandomFileName gives a fresh name, so separate runs do not share a folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string previous = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", folder);
            try
            {
                test(folder);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
