using System;
using System.Linq;
using System.Net;
using System.Text;
using CommonLib;
using CommonLib.Network;
using DataManMS.Enumerations;
using Newtonsoft.Json.Linq;
using VnpServer;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// A media server (the VNP stand-in on 127.0.0.1) connected through the gateway: DeviceMan owns its
    /// CDevice block and Module1 drives it; its cameras, configuration replies, live frames with their
    /// metadata, its events and its reconnection come back, and a disconnect frees the block.
    /// </summary>
    public class MediaServerTests
    {
        /// <summary>
        /// Registers the stand-in as media server device; the reply: the device and its cameras.
        /// </summary>
        internal static JArray Register(Console console, VnpStandIn ms, Guid device)
        {
            RES_CODE nRes;
            string strReply = console.Ask(REQ_TYPE.CMD_DEVICE_CONNECT, SUB_REQ_TYPE.REGISTER, "[{\"TypeName\":\"Recorder\",\"RecorderType\":" + (int)RECORDER_TYPE.MediaServer + ",\"Uuid\":\"" + device + "\",\"Name\":\"MS\",\"NetInfo\":{\"m_lstAddress\":{\"DEVICE_CONTROL\":\"127.0.0.1\"},\"m_lstPort\":{\"DEVICE_CONTROL\":" + ms.MasterPort + "},\"m_arrAdditionalPassword\":[\"" + ms.Password + "\",null,null]}}]", out nRes, 30000);
            Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
            return JArray.Parse(strReply);
        }

        static RES_CODE Config(Console console, Guid device, int nMsCommand, string strXml, out string strXmlReply)
        {
            RES_CODE nRes;
            string strReply = console.Ask(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, new JArray(new JObject { { "TypeName", "MediaServerConfig" }, { "Uuid", device }, { "MsCommand", nMsCommand }, { "MsSubCommand", 0 }, { "XmlData", strXml } }).ToString(), out nRes, 30000);
            strXmlReply = strReply == null ? null : (string)JArray.Parse(strReply)[0]["XmlData"];
            return nRes;
        }

        [Fact]
        public void ConnectedMediaServerGivesCamerasFramesWithMetadataAndMotion()
        {
            using (VnpStandIn ms = new VnpStandIn { Metadata = true })
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid();
                JArray reply = Register(console, ms, device);
                Assert.Equal(1 + ms.CameraCount, reply.Count);
                Assert.All(reply.Skip(1), cam => Assert.Equal(device.ToString(), (string)cam["ParentUuid"]));

                // A camera's live frames come through the gateway, the server's metadata with one of them.
                console.OpenMediaSession(gw.m_nPort);
                string strCamera = (string)reply[1]["Uuid"];
                RES_CODE nRes;
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(strCamera), out nRes, 30000);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                CS_MEDIA_HEADER_PACKET_EX media;
                byte[] btFrame = console.ReadFrame(out media, 15000);
                Assert.Equal(strCamera, media.uuid.ToString());
                Assert.Contains(btFrame.Length, new[] { 4000, 900 });   // the stand-in's frames, without their VNP header
                for (int i = 0; i < 50 && media.nXmlExtPktLen == 0; i++)
                    btFrame = console.ReadFrame(out media, 5000);
                Assert.Contains("<Metadata camera=\"11\"", Encoding.UTF8.GetString(btFrame));

                // Motion on camera 2 (object 12) reaches the console (motion needs the management server stored).
                Guid sm = Guid.NewGuid();
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\",\"m_nEventDiscardDuration\":3}]", out nRes);
                console.Send(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\"}]");
                ms.ObjectStatus(12, 4, 2, 0x2001);
                CS_HEADER_PACKET evt = new CS_HEADER_PACKET();
                Assert.Contains((string)reply[2]["Uuid"], console.Wait(h => (evt = h).nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.VIDEO_MOTION, out nRes, 15000));
                Assert.Equal(2, evt.nParam);    // the camera's activate index

                // Disconnected, the server's block is gone and a configuration finds no server.
                console.Ask(REQ_TYPE.CMD_DEVICE_DISCONNECT, SUB_REQ_TYPE.DEVICE_RECONNECT, "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + device + "\"}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                string strXml;
                Assert.Equal(RES_CODE.ERR_NOTCONNECT, Config(console, device, 110, "", out strXml));
            }
        }

        [Fact]
        public void ConfigurationCommandsReachTheServerAndUnreadableXmlIsRefused()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid();
                Register(console, ms, device);
                string strXml;
                Assert.Equal(RES_CODE.RES_SUCCESS, Config(console, device, 31, "<AutoScan><ScanWaitTime>5</ScanWaitTime></AutoScan>", out strXml));
                Assert.Equal(RES_CODE.RES_SUCCESS, Config(console, device, 32, "<MsDeviceIpInstall><IpAddr>127.0.0.1</IpAddr><Port>80</Port><Password>pw</Password></MsDeviceIpInstall>", out strXml));
                Assert.Equal(RES_CODE.RES_SUCCESS, Config(console, device, 110, "", out strXml));
                Assert.Contains("VnpServer", strXml);   // the server's monitoring info
                Assert.Equal(RES_CODE.RES_SUCCESS, Config(console, device, 116, "<NASInfo><DiskName>N</DiskName><NASPath>nas/rec</NASPath></NASInfo>", out strXml));
                Assert.Contains("<NASPath>nas/rec</NASPath>", strXml);
                Assert.Equal(RES_CODE.RES_FAILED, Config(console, device, 31, "<AutoScan><ScanWaitTime>soon", out strXml));
                Assert.Equal(RES_CODE.RES_SUCCESS, Config(console, device, 110, "", out strXml));   // the link stays
            }
        }

        [Fact]
        public void CameraAndServerEventsReachTheConsoleAndAReconnectedServerIsConnectedAgain()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid();
                JArray reply = Register(console, ms, device);
                RES_CODE nRes;
                CS_HEADER_PACKET evt = new CS_HEADER_PACKET();
                Func<EVENT_TYPE, int, string> wait = (t, ms) => console.Wait(h => (evt = h).nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)t, out nRes, ms);

                // Camera 1 lost: the console gets its video loss; back and lost again: again.
                ms.ObjectStatus(11, 5, 0, 0);
                Assert.Contains((string)reply[1]["Uuid"], wait(EVENT_TYPE.VIDEO_LOSS, 15000));
                Assert.Equal(1, evt.nParam);
                ms.ObjectStatus(11, 11, 0, 1);
                ms.ObjectStatus(11, 5, 0, 0);
                Assert.Contains((string)reply[1]["Uuid"], wait(EVENT_TYPE.VIDEO_LOSS, 15000));

                // An event of the server itself (its service stopped) with the device.
                ms.ServerEvent(28);
                for (string strBody = wait(EVENT_TYPE.RES_MEDIA_SERVER_STATE, 15000); evt.nParam != (int)EventCode.MSServiceStop; strBody = wait(EVENT_TYPE.RES_MEDIA_SERVER_STATE, 15000))
                    Assert.Contains(device.ToString(), strBody);

                // The master link lost and made again by DataManMS (it retries every 10 s): the device is told connected again.
                ms.DropMasterClients();
                Assert.Contains(device.ToString(), wait(EVENT_TYPE.DEVICE_CONNECTED, 40000));
            }
        }
    }
}
