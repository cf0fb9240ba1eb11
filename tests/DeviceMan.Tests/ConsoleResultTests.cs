/*
 * Sends a camera auto-scan job from a Console to a Gateway and checks that the
 * CHANNEL_INFO_UPDATED event it gets back lists the device's MAC address first.
 */
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// Results of the device side's jobs as they reach the console (or the device).
    /// </summary>
    public class ConsoleResultTests
    {
        [Fact]
        public void AutoScanDevicesReachALoggedInConsole()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                console.Send(REQ_TYPE.CMD_CAMERA_AUTO_SCAN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"DeviceIpScan\",\"ScanWaitTime\":3}]");
                string strFound = console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.CHANNEL_INFO_UPDATED, out nRes);
                Assert.Equal(gw.m_Device.MacAddress, (string)JArray.Parse(strFound)[0]["MacAddress"]);
            }
        }
    }
}
