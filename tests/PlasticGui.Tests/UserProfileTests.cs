/*
 * Tests the user-profile flow against an in-process HTTP server that acts as the server's web
 * admin API: logging in for an access token, fetching the profile template and the user's profile,
 * building form entries from them, validating and patching the result back. Each test's request
 * handler answers by path, and an unmatched request has its body kept as the patch. Window stands
 * in for the progress, panel and dialog-closer interfaces and keeps only the last error, the
 * entries and a closed flag for assertions; Answer turns a body or null into the status-and-body
 * pair the handlers return.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Utils;
using PlasticGui.Api;
using PlasticGui.PreferencesWindow;
using PlasticGui.Profile;
using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.ConfigUi;
using WebAdmin.WebApi.Controllers.Template;
using Xunit;

namespace PlasticGui.Tests
{
    public class UserProfileTests
    {
        /// <summary>
        /// A string, a bool and a group holding an int; the group is the third entry, which the
        /// form check at index 2 relies on.
        /// </summary>
        const string Template = @"[
  { ""name"": ""fullName"", ""displayName"": ""Full name"", ""type"": ""string"" },
  { ""name"": ""notify"", ""displayName"": ""Notify me"", ""type"": ""bool"" },
  { ""name"": ""chat"", ""displayName"": ""Chat"", ""type"": ""group"", ""items"": [
      { ""name"": ""port"", ""displayName"": ""Port"", ""type"": ""int"" } ] }
]";

        [Fact]
        public void ProfileIsReadAsAFormAndSavedBackToTheWebAdminOfTheServer()
        {
            string patched = null;

            using (LocalHttpServer webAdmin = new LocalHttpServer((method, path, body) =>
            {
                // Login succeeds only when the request body carries the expected password;
                // otherwise Answer(null) produces a 401.
                if (path == "/api/v1/login/accesstoken")
                    return Answer(body.Contains("\"|SoC|secret\"") ?
                        "{\"accessToken\":\"tk-1\"}" : null);

                if (path == "/api/v1/users/profiletemplate")
                    return Answer(Template);

                // The user name appears percent-encoded in the path, with "%40" standing for "@".
                if (path == "/api/v1/users/ann%40acme/profile" && method == "GET")
                    return Answer("{\"fullName\":\"Ann\",\"notify\":\"true\",\"chat\":{\"port\":\"5222\"}}");

                // Anything else reaching the handler is treated as the patch and its body kept.
                patched = body;
                return Answer("{}");
            }))
            {
                string token = PlasticRestApi.Login.AccessToken(webAdmin.BaseAddress, null,
                    new PlasticRestApi.Login.Data { User = "ann@acme", Password = "|SoC|secret" });
                Assert.Equal("tk-1", token);

                PlasticRestApi api = new PlasticRestApi(webAdmin.BaseAddress, token);
                List<TemplateEntry> template = api.GetProfileTemplate(null);
                // The form combines the template with the current profile values.
                List<object> form = ProfileUIBuilder.BuildProfileUI(template, api.GetUserProfile(null, "ann@acme"));

                Assert.True(form[2] is Group);
                Assert.True(ProfileUILayout.ShouldAddPadding(form, 0, Texts.Size.Small));
                Assert.False(ProfileUILayout.IsVerticalLayout(Texts.Size.Small));

                List<object> result = ProfileUIResult.Build(form);
                string error;
                Assert.True(ProfileUIResultValidator.IsValid(result, out error));

                api.PatchUserProfile(null, "ann@acme", ConfigBuilder.BuildFromUIResult(result));

                // Unchanged values come back as the same JSON, with the bool and the int still
                // written as strings.
                Assert.Equal("{\"fullName\":\"Ann\",\"notify\":\"true\",\"chat\":{\"port\":\"5222\"}}", patched);
                Assert.Contains(webAdmin.Requests, request => request.StartsWith("PATCH /api/v1/users/ann%40acme/profile"));
            }
        }

        [Fact]
        public void AnInvalidValueInsideAGroupIsRefused()
        {
            // An int input given a non-numeric value, nested inside a group, so validation must
            // look into groups to find it.
            InputResult port = new InputResult("port", Input.Type.Int);
            port.SetResult("fifty");
            string error;

            Assert.False(ProfileUIResultValidator.IsValid(
                new List<object> { ConfigUIResult.BuildGroupResult("chat", new List<object> { port }) }, out error));
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.EnterValidIntValue), error);
        }

        [Fact]
        public void ProfilePanelLoadsAndSavesTheProfileOfTheServersUser()
        {
            string patched = null;

            using (LocalHttpServer webAdmin = new LocalHttpServer((method, path, body) =>
            {
                // This login requires both the user name and the password in the body.
                if (path == "/api/v1/login/accesstoken")
                    return Answer(body.Contains("\"ann\"") && body.Contains("\"|SoC|secret\"") ?
                        "{\"accessToken\":\"tk-2\"}" : null);

                if (path == "/api/v1/users/profiletemplate")
                    return Answer(Template);

                // Every other GET gets the profile, whatever user the path names.
                if (method == "GET")
                    return Answer("{\"fullName\":\"Ann\",\"notify\":\"false\",\"chat\":{\"port\":\"5222\"}}");

                patched = body;
                return Answer("{}");
            }))
            {
                GuiHelpTests.WithConfigFolder(folder =>
                {
                    string server = "127.0.0.1:8087";
                    // The client config names the server, the users working mode and stored
                    // credentials; serverinfo.conf maps that server to the fake web admin's port
                    // so the panel operations reach it.
                    File.WriteAllLines(Path.Combine(folder, "client.conf"), new[]
                    {
                        "WorkspaceServer=" + server,
                        "WorkingMode=UsersWorkingMode",
                        "SecurityConfig=ann:" + CryptoServices.GetCipherPassword("secret")
                    });
                    File.WriteAllText(Path.Combine(folder, "serverinfo.conf"),
                        server + ".webadminport=" + new Uri(webAdmin.BaseAddress).Port + "\n");
                    // The API is created only after the config files exist and is cleared in
                    // finally, so a failing assertion does not leave it set for other tests.
                    Plastic.API = new PlasticAPI();
                    try
                    {
                        Window window = new Window();
                        UserProfilePanelOperations.Refresh(server, window, window);

                        Assert.Null(window.Error);
                        Assert.Equal(3, window.Entries.Count);
                        // Request 0 is the login; request 1 must carry the token that login
                        // returned.
                        Assert.Equal("Bearer tk-2", webAdmin.Authorizations[1]);

                        // Save builds the result from the entries Refresh filled, patches them and
                        // closes the dialog.
                        UserProfilePanelOperations.Save(
                            server, ProfileUIResult.Build(window.Entries), window, window, window);

                        Assert.Null(window.Error);
                        Assert.True(window.Closed);
                        Assert.Equal("{\"fullName\":\"Ann\",\"notify\":\"false\",\"chat\":{\"port\":\"5222\"}}", patched);

                        Window unknown = new Window();
                        // A server with no saved profile yields the localized not-found error
                        // naming that server.
                        UserProfilePanelOperations.Refresh("other:8087", unknown, unknown);
                        Assert.Equal(PlasticLocalization.GetString(
                            PlasticLocalization.Name.UserProfileServerProfileNotFound, "other:8087"), unknown.Error);
                    }
                    finally
                    {
                        Plastic.API = null;
                    }
                });
            }
        }

        [Fact]
        public void RefusedLoginIsReportedWithTheServerMessage()
        {
            // Every request is refused with 401 and a message body.
            using (LocalHttpServer webAdmin = new LocalHttpServer((method, path, body) =>
                new KeyValuePair<int, string>(401, "Wrong user or password")))
            {
                Exception ex = Assert.Throws<Exception>(() => PlasticRestApi.Login.AccessToken(
                    webAdmin.BaseAddress, "acme",
                    new PlasticRestApi.Login.Data { User = "ann", Password = "|SoC|bad" }));

                // The thrown exception's message is the server's response body, and passing an
                // organization puts it into the login path.
                Assert.Equal("Wrong user or password", ex.Message);
                Assert.StartsWith("POST /api/v1/organizations/acme/login/accesstoken", webAdmin.Requests[0]);
            }
        }

        /// <summary>
        /// Records only what the assertions need: the filled entries, the last error shown and
        /// whether the dialog closed; the other notifications do nothing.
        /// </summary>
        class Window : IProgressControls, UserProfilePanelOperations.IUserProfilePanel, IPlasticDialogCloser
        {
            internal List<object> Entries;
            internal string Error;
            internal bool Closed;

            public void ShowProgress(string message) { }
            public void HideProgress() { }
            public void ShowNotification(string message) { }
            public void ShowError(string message) { Error = message; }
            public void ShowWarning(string message) { }
            public void ShowSuccess(string message) { }
            public void Fill(List<object> uiTemplateEntries) { Entries = uiTemplateEntries; }
            public void Clear() { Entries = null; }
            public void ClearUserProfileDirty() { }
            public void CloseDialog() { Closed = true; }
        }

        /// <summary>
        /// Null means a refused login (401 with a message); any other body is a 200 answer carrying
        /// it.
        /// </summary>
        static KeyValuePair<int, string> Answer(string body)
        {
            return body == null ?
                new KeyValuePair<int, string>(401, "Wrong user or password") :
                new KeyValuePair<int, string>(200, body);
        }
    }
}
