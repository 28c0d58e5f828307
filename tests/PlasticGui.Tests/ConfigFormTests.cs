/*
 * Checks the round trip between a JSON config template with stored values and the profile form.
 * BuildForm deserializes Template, pairs it with one value per entry, builds the UI and returns
 * its result objects. ConfigBuilder turns those objects back into config entries, and
 * ConfigUIResultValidator checks single fields. The template covers an int, an email, a string
 * with a list of choices and a group with one nested field.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using PlasticGui.Profile;
using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.ConfigUi;
using WebAdmin.WebApi.Controllers.Template;
using Xunit;

namespace PlasticGui.Tests
{
    public class ConfigFormTests
    {
        /// <summary>
        /// Entries with items are either the choices of a string field, as for mode, or the child
        /// fields of a group, as for proxy.
        /// </summary>
        const string Template = @"[
  { ""name"": ""port"", ""displayName"": ""Port"", ""type"": ""int"" },
  { ""name"": ""mail"", ""displayName"": ""E-mail"", ""type"": ""email"" },
  { ""name"": ""mode"", ""displayName"": ""Mode"", ""type"": ""string"", ""items"": [
      { ""name"": ""fast"", ""displayName"": ""Fast"", ""type"": ""string"" },
      { ""name"": ""safe"", ""displayName"": ""Safe"", ""type"": ""string"" } ] },
  { ""name"": ""proxy"", ""displayName"": ""Proxy"", ""type"": ""group"", ""items"": [
      { ""name"": ""host"", ""displayName"": ""Host"", ""type"": ""string"" } ] }
]";

        static List<object> BuildForm(string port, string mail)
        {
            List<TemplateEntry> template =
                JsonConvert.DeserializeObject<List<TemplateEntry>>(Template);
            // Values follow template order, and the group's value is itself a list of entries that
            // matches its nested host field.
            List<ConfigEntry> values = new List<ConfigEntry>
            {
                new ConfigEntry("port", port),
                new ConfigEntry("mail", mail),
                new ConfigEntry("mode", "safe"),
                new ConfigEntry("proxy", new List<ConfigEntry> { new ConfigEntry("host", "h1") })
            };
            // The result list keeps template order, so index 0 is the port input and index 1 the
            // mail input.
            return ProfileUIResult.Build(ProfileUIBuilder.BuildProfileUI(template, values));
        }

        [Fact]
        public void FormFromJsonTemplateGivesBackTheConfigEntries()
        {
            List<ConfigEntry> entries =
                ConfigBuilder.BuildFromUIResult(BuildForm("8087", "a@b.com"));

            Assert.Equal(new[] { "port", "mail", "mode", "proxy" },
                entries.ConvertAll(e => e.Name));
            Assert.Equal("8087", entries[0].Value);
            Assert.Equal("safe", entries[2].Value);
            // The nested host value comes back as the first item of the proxy entry.
            Assert.Equal("h1", entries[3].Items[0].Value);
        }

        [Fact]
        public void ValidatorRejectsANonNumberAndABadEmail()
        {
            List<object> form = BuildForm("80x", "not-a-mail");
            InputResult port = (InputResult)form[0];
            InputResult mail = (InputResult)form[1];

            Assert.True(ConfigUIResultValidator.IsInputIntType(port));
            Assert.False(ConfigUIResultValidator.IsIntValid(port));
            Assert.True(ConfigUIResultValidator.IsInputEmailType(mail));
            Assert.False(ConfigUIResultValidator.IsEmailValid(mail));

            // An empty port passes IsIntValid, so an int field left blank counts as valid.
            List<object> good = BuildForm("", "a@b.com");
            Assert.True(ConfigUIResultValidator.IsIntValid((InputResult)good[0]));
            Assert.True(ConfigUIResultValidator.IsEmailValid((InputResult)good[1]));
        }

        [Fact]
        public void MissingRequiredTemplateFieldIsRefused()
        {
            // A template entry whose name is null is refused while deserializing.
            Assert.Throws<JsonSerializationException>(() =>
                JsonConvert.DeserializeObject<List<TemplateEntry>>(
                    @"[ { ""name"": null, ""displayName"": ""Port"", ""type"": ""int"" } ]"));
        }
    }
}
