using System;
using System.Linq;
using System.Threading;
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
        public void TimeListOfARecordedCameraCarriesItsRange()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                string strCamera = (string)JobTests.Connect(gw, console, device)[1]["Uuid"];
                RES_CODE nRes;
                string strCtrl = "[{\"TypeName\":\"MediaCtrl\",\"Uuid\":\"" + strCamera + "\"}]";
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_START, SUB_REQ_TYPE.NONE, strCtrl, out nRes);
                Thread.Sleep(2100);
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_STOP, SUB_REQ_TYPE.NONE, strCtrl, out nRes);
                string strDay = string.Format("\"wYear\":{0},\"wMonth\":{1},\"wDay\":{2}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
                JToken rec = JArray.Parse(console.Ask(REQ_TYPE.CMD_TIMELIST_OPEN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"SearchTime\",\"Uuid\":\"" + device + "\",\"CamUuidList\":[\"" + strCamera +
                                                     "\"],\"StartTime\":{" + strDay + "},\"EndTime\":{" + strDay + ",\"wHour\":23,\"wMinute\":59}}]", out nRes))[0]["RecDataList"][0];
                Func<JToken, DateTime> time = t => new DateTime((int)t["wYear"], (int)t["wMonth"], (int)t["wDay"], (int)t["wHour"], (int)t["wMinute"], (int)t["wSecond"]);
                Assert.InRange((time(rec["EndTime"]) - time(rec["StartTime"])).TotalSeconds, 1, 4);
                Assert.Equal(DateTime.UtcNow.Year, (int)rec["StartTime"]["wYear"]);
            }
        }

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

        [Fact]
        public void PresetTourSendsEachPresetInTurn()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":2,\"Action\":8}," +
                            "{\"TypeName\":\"PresetGroupCtrl\",\"m_CamUuid\":\"" + strCamera + "\",\"m_lstPresetIdx\":[3,5,7],\"m_nPresetDuration\":1}]", out nRes);
                Thread.Sleep(3500);
                string[] presets;
                lock (gw.m_Device.Received)
                    presets = gw.m_Device.Received.Where(c => c.Contains("GOTO_PRESET")).Select(c => c.Split(' ').Last()).Take(4).ToArray();
                Assert.Equal(new[] { "3", "5", "7", "3" }, presets);
            }
        }
    }
}
