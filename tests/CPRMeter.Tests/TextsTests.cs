/*
 * Walks through the main screens in one run and fails if any printed text matches the ?key?
 * pattern of a missing translation. The page list proves the popups and pages were actually shown,
 * and three spot checks confirm that translated texts appear.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CPRMeter.Tests
{
    public class TextsTests
    {
        // A key missing from Locales/en.txt shows as ?key? (I18N's not-found symbol around the key).
        [Fact]
        public void MainScreensShowNoMissingTranslationKey()
        {
            var output = new AppRun().Run(
                "tap No", "tap Next", "wait 1", "tap Help", "tap Sessions", "tap CPRmeter",
                "tap CPRmeter 1234", "wait 2", "tap Disconnect", "back", "tap 3", "back",
                "tap 4", "tap Clinical", "tap Firm", "tap Save", "wait 2",
                "tap Sessions", "tap 3", "tap Timeline");

            foreach (var page in new[] { "CollectDataPopup", "PermissionsPopup", "DisconnectPopup", "SessionDeleteConfirmationPopup", "SessionEditPopup", "SessionDetailsPage", "TimelinePage" })
                Assert.Contains("=== " + page + " ===", output);
            // A key starts with a letter or underscore, then word characters or dots.
            Assert.DoesNotMatch(new Regex(@"\?[A-Za-z_][\w.]*\?"), output);
            Assert.Contains("Help center", AppRun.After(output, "tap Help"));
            Assert.Contains("Battery 95%", AppRun.After(output, "wait 2"));
            Assert.Contains("Clinical session", AppRun.After(output, "tap 3"));
        }
    }
}
