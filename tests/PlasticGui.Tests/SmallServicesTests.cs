/*
 * Covers a set of small GUI helpers: server banners, working-object info, registries of
 * refreshable views, delete alerts, annotate checks, comment formatting, avatar lookup,
 * client.conf backup, administrator checks, repository sorting and setting conversion. Most tests
 * run inside GuiHelpTests.WithConfigFolder, which passes the lambda a folder in which the test
 * writes the config files it needs. The nested Banner, View and Messages classes record what the
 * code under test hands them, and the assertions read those records.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;
using Codice.Client.Common;
using GluonGui;
using PlasticGui.Banner;
using PlasticGui.Testing;
using PlasticGui.WorkspaceWindow;
using Xunit;

namespace PlasticGui.Tests
{
    public class SmallServicesTests
    {
        [Fact]
        public void BannerWorkingObjectAndViewsOfAWorkspaceWindow()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                PlasticAPI api = new PlasticAPI();
                // Plastic.API is static and shared, so the test installs its own PlasticAPI and
                // sets it back to null in the finally block.
                Plastic.API = api;
                try
                {
                    api.CreateRepository("banner:8087", "game");
                    WorkspaceInfo wkInfo = api.CreateWorkspace(Path.Combine(folder, "wk"), "wk", "game@banner:8087");
                    // The banner for a server is read from a "server.message=" line in
                    // serverinfo.conf. The surrounding spaces are trimmed before it reaches the
                    // banner.
                    File.WriteAllText(Path.Combine(folder, "serverinfo.conf"),
                        "banner:8087.message=  Maintenance at 18:00  \n");

                    Banner banner = new Banner();
                    GetBannerContent.ForWorkspace(wkInfo, banner);
                    Assert.Equal("Maintenance at 18:00", banner.Content);

                    WorkingObjectInfo working = WorkingObjectInfo.Calculate(wkInfo);
                    Assert.Equal("/main", working.BranchInfo.Name);
                    // EqualsTo is true for two calculations of the same workspace and false
                    // against WorkingObjectInfo.Empty.
                    Assert.True(working.EqualsTo(WorkingObjectInfo.Calculate(wkInfo)));
                    Assert.False(working.EqualsTo(WorkingObjectInfo.Empty));

                    View branches = new View();
                    View other = new View();
                    ViewHost host = new ViewHost();
                    host.AddRefreshableView(ViewType.BranchesView, branches);
                    host.AddRefreshableView(ViewType.ChangesetsView, other);
                    // The branches view is refreshed once, then removed, so the second RefreshView
                    // doesn't reach it, and the host no longer returns a view for that type.
                    host.RefreshView(ViewType.BranchesView);
                    host.RemoveRefreshableView(ViewType.BranchesView, branches);
                    host.RefreshView(ViewType.BranchesView);

                    RefreshableViews views = new RefreshableViews();
                    views.Add(ViewType.ChangesetsView, other);
                    // The other view's single refresh comes from RefreshableViews, not from the
                    // host, since the host only refreshed the branches type.
                    views.RefreshView(ViewType.ChangesetsView);

                    Assert.Equal(1, branches.Refreshed);
                    Assert.Equal(1, other.Refreshed);
                    Assert.Null(host.GetRefreshableView(ViewType.BranchesView));
                }
                finally
                {
                    Plastic.API = null;
                }
            });
        }

        [Fact]
        public void AlertsAnnotateCheckCommentsAndClientConfBackup()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                Messages messages = new Messages();
                // GuiMessage.Initialize installs the fake globally, so the alerts below show their
                // messages through it.
                GuiMessage.Initialize(messages);

                // ShowItemsAlert returns the fake's answer (true by default), and its message
                // lists the items. After Answer is set to false, the count-based ShowAlert returns
                // false.
                Assert.True(DeleteObjectsAlert.ShowItemsAlert(new[] { "src/a.cs", "src/b.cs" }));
                Assert.Contains("src/b.cs", messages.Last);
                messages.Answer = false;
                Assert.False(DeleteObjectsAlert.ShowAlert(3));

                string image = Path.Combine(folder, "a.png");
                File.WriteAllBytes(image, new byte[] { 137, 80, 0, 71 });
                string text = Path.Combine(folder, "a.txt");
                File.WriteAllText(text, "hello\n");
                WorkspaceInfo wkInfo = new WorkspaceInfo("wk", folder);
                RevisionInfo revision = new RevisionInfo { Type = EnumRevisionType.Text };

                // Both paths get a Text revision, yet only the .txt file may be annotated, so the
                // check looks at more than the revision type.
                Assert.False(AnnotateItemCheck.CanBeAnnotated(GlobalConfig.Instance, wkInfo, image, "a.png", ".png", revision));
                Assert.True(AnnotateItemCheck.CanBeAnnotated(GlobalConfig.Instance, wkInfo, text, "a.txt", ".txt", revision));

                // The CRLF inside the comment becomes a single space, which keeps the formatted
                // comment on one line.
                Assert.Equal("Fix the build on Linux", CommentFormatter.GetFormattedComment("Fix the build\r\non Linux"));

                // The avatar file is named by the lowercase hex MD5 of the lowercase, trimmed
                // email, plus ".png". The lookup is given the email with a leading space and
                // capitals, so it must trim and lowercase the address before hashing to find the
                // file.
                string avatars = Directory.CreateDirectory(Path.Combine(folder, "avatars")).FullName;
                File.WriteAllBytes(Path.Combine(avatars, Convert.ToHexString(System.Security.Cryptography.MD5.HashData(
                    System.Text.Encoding.UTF8.GetBytes("ann@acme.example"))).ToLowerInvariant() + ".png"), new byte[] { 1, 2 });
                byte[] avatar = null;
                LoadAvatar.ForEmail(" Ann@Acme.example", null, (email, result, loaded) => avatar = result.Image);
                Assert.Equal(new byte[] { 1, 2 }, avatar);

                File.WriteAllText(Path.Combine(folder, "client.conf"), "WorkspaceServer=local\n");
                // The backup renames client.conf to client.conf.bak with its content unchanged,
                // after which the client no longer counts as configured.
                BackupClientConf.RenameClientConfForTesting();
                Assert.False(ClientConfig.IsConfigured());
                Assert.Equal("WorkspaceServer=local\n", File.ReadAllText(Path.Combine(folder, "client.conf.bak")));
            });
        }

        [Fact]
        public void AdministratorIsTheServersOwner()
        {
            // The current user counts as the administrator of the server, while another user id
            // neither is one nor can be made one.
            Assert.True(AdministratorActions.IsCurrentUserAdmin("admin:8087"));
            Assert.False(AdministratorActions.IsUserAdministrator(new SEID("mallory"), "admin:8087"));
            Assert.False(AdministratorActions.TryToMakeUserAdmin(new SEID("mallory"), "admin:8087"));
        }

        [Fact]
        public void RepositoriesSortByNameWithDeletedOnesLastAndSettingsKeepTheirValues()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                List<RepositoryInfo> repositories = new List<RepositoryInfo>
                {
                    Repository("zeta", false),
                    Repository("alpha", true),
                    Repository("beta", false)
                };
                // The comparer puts repositories that aren't deleted first, sorted by name, and
                // deleted ones last, even though "alpha" comes first alphabetically.
                repositories.Sort(new RepositoryNameComparer());
                Assert.Equal(new[] { "beta", "zeta", "alpha" }, repositories.ConvertAll(r => r.Name));

                List<string> keys = new List<string> { "src;main", "docs/a b" };
                // The list survives a round trip through its string form even with a semicolon and
                // a space inside the keys.
                Assert.Equal(keys, ConvertNodeKeysSetting.ToList(ConvertNodeKeysSetting.ToString(keys)));

                Guid wkGuid = Guid.NewGuid();
                PendingChangesCommentsStorage.SetConfigFile(Path.Combine(folder, "comments.conf"));
                // A newline inside the comment survives the save and the reload.
                PendingChangesCommentsStorage.SaveComment(wkGuid, "Fix the\nbuild");
                PendingChangesCommentsStorage.LoadFromConfigFile(Path.Combine(folder, "comments.conf"));
                Assert.Equal("Fix the\nbuild", PendingChangesCommentsStorage.GetComment(wkGuid));
                Assert.Equal(string.Empty, PendingChangesCommentsStorage.GetComment(Guid.NewGuid()));
            });
        }

        static RepositoryInfo Repository(string name, bool deleted)
        {
            // Every repository made here has RepId 1 and server "local", so the sort can only tell
            // them apart by name and the Deleted flag.
            RepositoryInfo result = new RepositoryInfo(
                new RepId(1), name, "local", Guid.NewGuid(), RepositoryType.Rep);
            result.Deleted = deleted;
            return result;
        }

        /// <summary>
        /// Keeps the last banner text it was given.
        /// </summary>
        class Banner : GetBannerContent.IUpdateBanner
        {
            internal string Content;

            public void ForContent(string bannerContent)
            {
                Content = bannerContent;
            }
        }

        /// <summary>
        /// Counts the Refresh calls it receives.
        /// </summary>
        class View : IRefreshableView
        {
            internal int Refreshed;

            public void Refresh()
            {
                Refreshed++;
            }
        }

        /// <summary>
        /// Last holds the text of the most recent message, error or question shown. The yes/no
        /// questions return Answer, and the yes/no/cancel question maps it to Positive or Negative.
        /// The check-box question always returns Positive with the box left unticked.
        /// </summary>
        class Messages : GuiMessage.IGuiMessage
        {
            internal string Last;
            internal bool Answer = true;

            public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType) { Last = message; }
            public void ShowError(string message) { Last = message; }

            public bool ShowQuestion(string title, string message, string positiveButtonText)
            {
                Last = message;
                return Answer;
            }

            public bool ShowYesNoQuestion(string title, string message) { return Answer; }
            public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message) { return Answer ? GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative; }

            public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessage.GuiMessageType messageType, MultiLinkLabelData checkBoxText,
                out bool checkBoxChecked)
            {
                checkBoxChecked = false;
                return GuiMessage.GuiMessageResponseButton.Positive;
            }
        }
    }
}
