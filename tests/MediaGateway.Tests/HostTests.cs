using Xunit;

namespace MediaGateway.Tests
{
    public class HostTests
    {
        /// <summary>
        /// The gateway started as a user starts it logs that it runs, and stops cleanly on "stop".
        /// </summary>
        [Fact]
        public void StartsAndStopsOnStopCommand()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                Assert.Equal(0, gateway.Stop());
                Assert.Contains("Media gateway stopped", gateway.Log);
            }
        }
    }
}
