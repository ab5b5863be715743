using Xunit;

namespace CPRMeter.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheMainScreenWithItsTabsAndTheHelpTabTheConsentJustGiven()
        {
            var run = new AppRun();
            var output = run.Run("tap Yes", "tap Next", "tap Help");

            var main = AppRun.After(output, "tap Next");
            Assert.Contains("=== MainPage ===", main);
            Assert.Contains("(tab*) CPRmeter", main);
            Assert.Contains("(tab) Sessions", main);
            Assert.Contains("(tab) Help", main);
            // The help tab was built before the answer was stored; its usage data switch shows it all the same.
            Assert.Contains("Usage data\nShare anonymous usage data to help improve the app.\n[3] (switch on)", AppRun.After(output, "tap Help"));
        }
    }
}
