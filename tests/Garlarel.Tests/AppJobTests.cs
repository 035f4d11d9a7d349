using Xunit;

namespace Garlarel.Tests
{
    [Collection("phone")]
    public class AppJobTests
    {
        [Fact]
        public void A_first_start_shows_the_introduction_and_start_opens_the_licences()
        {
            var phone = new Phone();
            Assert.Contains("Welcome", phone.Screen);
            Assert.Contains("Permis Voiture", phone.Do("tap 1"));
        }
    }
}
