using System;
using System.Linq;
using System.Net;
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using VnpServer;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// A media server (the VNP stand-in on 127.0.0.1) connected through the gateway: DeviceMan owns its
    /// CDevice block and Module1 drives it; its cameras, a configuration reply, live frames and motion
    /// come back, and a disconnect frees the block.
    /// </summary>
    public class MediaServerTests
    {
        [Fact]
        public void ConnectedMediaServerGivesCamerasConfigRepliesFramesAndMotion()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid();
                RES_CODE nRes;
                string strReply = console.Ask(REQ_TYPE.CMD_DEVICE_CONNECT, SUB_REQ_TYPE.REGISTER, "[{\"TypeName\":\"Recorder\",\"RecorderType\":" + (int)RECORDER_TYPE.MediaServer + ",\"Uuid\":\"" + device + "\",\"Name\":\"MS\",\"NetInfo\":{\"m_lstAddress\":{\"DEVICE_CONTROL\":\"127.0.0.1\"},\"m_lstPort\":{\"DEVICE_CONTROL\":" + ms.MasterPort + "},\"m_arrAdditionalPassword\":[\"" + ms.Password + "\",null,null]}}]", out nRes, 30000);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                JArray reply = JArray.Parse(strReply);
                Assert.Equal(1 + ms.CameraCount, reply.Count);
                Assert.All(reply.Skip(1), cam => Assert.Equal(device.ToString(), (string)cam["ParentUuid"]));

                // The monitoring info of the server comes back in the configuration's XML.
                strReply = console.Ask(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaServerConfig\",\"Uuid\":\"" + device + "\",\"MsCommand\":110,\"MsSubCommand\":0,\"XmlData\":\"\"}]", out nRes, 30000);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains("VnpServer", (string)JArray.Parse(strReply)[0]["XmlData"]);

                // A camera's live frames come through the gateway.
                console.OpenMediaSession(gw.m_nPort);
                string strCamera = (string)reply[1]["Uuid"];
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(strCamera), out nRes, 30000);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                CS_MEDIA_HEADER_PACKET_EX media;
                byte[] btFrame = console.ReadFrame(out media, 15000);
                Assert.Equal(strCamera, media.uuid.ToString());
                Assert.Contains(btFrame.Length, new[] { 4000, 900 });   // the stand-in's frames, without their VNP header

                // Motion on camera 2 (object 12) reaches the console (motion needs the management server stored).
                Guid sm = Guid.NewGuid();
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\",\"m_nEventDiscardDuration\":3}]", out nRes);
                console.Send(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\"}]");
                ms.ObjectStatus(12, 4, 2, 0x2000);
                CS_HEADER_PACKET evt = new CS_HEADER_PACKET();
                Assert.NotNull(console.Wait(h => (evt = h).nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.VIDEO_MOTION, out nRes, 15000));
                Assert.Equal(2, evt.nParam);    // the camera's activate index

                // Disconnected, the server's block is gone and a configuration finds no server.
                console.Ask(REQ_TYPE.CMD_DEVICE_DISCONNECT, SUB_REQ_TYPE.DEVICE_RECONNECT, "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + device + "\"}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                console.Ask(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaServerConfig\",\"Uuid\":\"" + device + "\",\"MsCommand\":110,\"MsSubCommand\":0,\"XmlData\":\"\"}]", out nRes);
                Assert.Equal(RES_CODE.ERR_NOTCONNECT, nRes);
            }
        }
    }
}
