using Xunit;

namespace MediaGateway.Tests
{
    public class HostTests
    {
        /// <summary>
        /// The gateway started as a user starts it logs that it runs, and stops cleanly on "stop";
        /// at its start the web server's port (the configuration the registry names) is made its
        /// HttpPort.
        /// </summary>
        [Fact]
        public void StartsAndStopsOnStopCommand()
        {
            using (GatewayProcess gateway = new GatewayProcess("HttpPort=4599\n"))
            {
                Assert.Contains("\r\nListen 4599", System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Apache", "conf", "CGI_webserver.conf")));
                Assert.Equal(0, gateway.Stop());
                Assert.Contains("Media gateway stopped", gateway.Log);
            }
        }
    }
}
