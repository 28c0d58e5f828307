/*
 * Checks that PlasticLocalization.GetString puts its argument into a text's placeholder and
 * returns a text without placeholders unchanged.
 */
using PlasticGui;
using Xunit;

namespace PlasticGui.Tests
{
    public class PlasticLocalizationTests
    {
        [Fact]
        public void GetStringFormatsTheTextWithTheArguments()
        {
            Assert.Equal(
                "Creating branch main/task001...",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CreatingBranch, "main/task001"));
            Assert.Equal(
                "Cancel",
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton));
        }
    }
}
