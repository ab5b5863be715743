using Xunit;

namespace CPRMeter.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheMainScreenWithItsTabs()
        {
            var run = new AppRun();
            var output = run.Run(AppRun.FirstRun);

            var main = AppRun.After(output, "tap Next");
            Assert.Contains("=== MainPage ===", main);
            Assert.Contains("(tab*) CPRmeter", main);
            Assert.Contains("(tab) Sessions", main);
            Assert.Contains("(tab) Help", main);
        }
    }
}
