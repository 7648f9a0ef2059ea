using Xunit;

namespace SnapACalorie.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnTheMainPageAskingForSettingsAndEndsCleanly()
        {
            var phone = new Phone().Run();

            Assert.Equal(0, phone.ExitCode);
            Assert.Contains("Tap on the settings button to calculate your daily calorie threshold.\n(APPLICATION SETTINGS)\n", phone.LastScreen);
        }
    }
}
