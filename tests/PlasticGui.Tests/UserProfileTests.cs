using System;
using System.Collections.Generic;

using PlasticGui.Api;
using PlasticGui.Profile;
using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.ConfigUi;
using WebAdmin.WebApi.Controllers.Template;
using Xunit;

namespace PlasticGui.Tests
{
    public class UserProfileTests
    {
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
                if (path == "/api/v1/login/accesstoken")
                    return Answer(body.Contains("\"|SoC|secret\"") ?
                        "{\"accessToken\":\"tk-1\"}" : null);

                if (path == "/api/v1/users/profiletemplate")
                    return Answer(Template);

                if (path == "/api/v1/users/ann%40acme/profile" && method == "GET")
                    return Answer("{\"fullName\":\"Ann\",\"notify\":\"true\",\"chat\":{\"port\":\"5222\"}}");

                patched = body;
                return Answer("{}");
            }))
            {
                string token = PlasticRestApi.Login.AccessToken(webAdmin.BaseAddress, null,
                    new PlasticRestApi.Login.Data { User = "ann@acme", Password = "|SoC|secret" });
                Assert.Equal("tk-1", token);

                PlasticRestApi api = new PlasticRestApi(webAdmin.BaseAddress, token);
                List<TemplateEntry> template = api.GetProfileTemplate(null);
                List<object> form = ProfileUIBuilder.BuildProfileUI(template, api.GetUserProfile(null, "ann@acme"));

                Assert.True(form[2] is Group);
                Assert.True(ProfileUILayout.ShouldAddPadding(form, 0, Texts.Size.Small));
                Assert.False(ProfileUILayout.IsVerticalLayout(Texts.Size.Small));

                List<object> result = ProfileUIResult.Build(form);
                string error;
                Assert.True(ProfileUIResultValidator.IsValid(result, out error));

                api.PatchUserProfile(null, "ann@acme", ConfigBuilder.BuildFromUIResult(result));

                Assert.Equal("{\"fullName\":\"Ann\",\"notify\":\"true\",\"chat\":{\"port\":\"5222\"}}", patched);
                Assert.Contains(webAdmin.Requests, request => request.StartsWith("PATCH /api/v1/users/ann%40acme/profile"));
            }
        }

        [Fact]
        public void RefusedLoginIsReportedWithTheServerMessage()
        {
            using (LocalHttpServer webAdmin = new LocalHttpServer((method, path, body) =>
                new KeyValuePair<int, string>(401, "Wrong user or password")))
            {
                Exception ex = Assert.Throws<Exception>(() => PlasticRestApi.Login.AccessToken(
                    webAdmin.BaseAddress, "acme",
                    new PlasticRestApi.Login.Data { User = "ann", Password = "|SoC|bad" }));

                Assert.Equal("Wrong user or password", ex.Message);
                Assert.StartsWith("POST /api/v1/organizations/acme/login/accesstoken", webAdmin.Requests[0]);
            }
        }

        static KeyValuePair<int, string> Answer(string body)
        {
            return body == null ?
                new KeyValuePair<int, string>(401, "Wrong user or password") :
                new KeyValuePair<int, string>(200, body);
        }
    }
}
