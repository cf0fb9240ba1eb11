/*
 * Each test starts its own Gateway and a Console on its port, both disposed at the end. Most tests
 * connect a new device id through JobTests.Connect, whose returned array gives camera Uuids by
 * index. Requests go out with Ask, which waits, sets nRes and returns the body, or with Send,
 * which does not wait. Results are read at gw.m_Device, in gw.Log or from the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The device's settings and the cameras' state, asked by a console and done at the recorder
    /// stand-in; the requests the device side refuses; device events.
    /// </summary>
    public class DeviceSettingTests
    {
        /// <summary>
        /// Builds a one-element JSON array. strMore is appended as it is, so it must begin with a
        /// comma; nothing is escaped.
        /// </summary>
        static string Item(string strType, object uuid, string strMore = "")
        {
            return "[{\"TypeName\":\"" + strType + "\",\"Uuid\":\"" + uuid + "\"" + strMore + "}]";
        }

        [Fact]
        public void ConfigurationExportedToItsFileAndImportedBack()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                JobTests.Connect(gw, console, device);
                RES_CODE nRes;
                // The exported configuration comes back as bytes in console.m_btExt.
                console.Ask(REQ_TYPE.CMD_CONFIG_EXPORT, SUB_REQ_TYPE.NONE, Item("CfgExport", device, ",\"FileName\":\"nvr.cfg\""), out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                string strConfig = Encoding.UTF8.GetString(console.m_btExt);
                Assert.StartsWith("name=NVR;", strConfig);

                // The exported text with its name changed is imported again. FileSize must equal
                // the byte count.
                byte[] btConfig = Encoding.UTF8.GetBytes(strConfig.Replace("name=NVR;", "name=NVR-B;"));
                console.Ask(REQ_TYPE.CMD_CONFIG_IMPORT, SUB_REQ_TYPE.NONE, Item("CfgImport", device, ",\"FileName\":\"nvr.cfg\",\"FileSize\":" + btConfig.Length + ",\"m_nChannelType\":4097"), out nRes, 10000, btConfig);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Equal("NVR-B", gw.m_Device.Name);
                // An empty file is none; an unknown device's export is answered RES_FAILED.
                console.Ask(REQ_TYPE.CMD_CONFIG_IMPORT, SUB_REQ_TYPE.NONE, Item("CfgImport", device, ",\"FileName\":\"empty.cfg\",\"FileSize\":0,\"m_nChannelType\":4097"), out nRes);
                Assert.Equal(RES_CODE.RES_NO_FILE, nRes);
                Assert.NotNull(console.Ask(REQ_TYPE.CMD_CONFIG_EXPORT, SUB_REQ_TYPE.NONE, Item("CfgExport", Guid.NewGuid(), ",\"FileName\":\"none.cfg\""), out nRes));
                Assert.Equal(RES_CODE.RES_FAILED, nRes);
            }
        }

        [Fact]
        public void FirmwareReachesTheDeviceWithItsProgress()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                JobTests.Connect(gw, console, device);
                // Byte i wraps at 256, so byte 256 is 0 and byte 4999 is 135.
                byte[] btFirmware = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
                RES_CODE nRes;
                // FileSize equals the array length; the reply reports Progress 100.
                JArray reply = JArray.Parse(console.Ask(REQ_TYPE.CMD_SW_UPLOAD, SUB_REQ_TYPE.NONE, Item("SwUpgrade", device, ",\"FileName\":\"fw.bin\",\"FileSize\":5000,\"IsSendFile\":true,\"m_nChannelType\":4097"), out nRes, 10000, btFirmware));
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Equal(100, (int)reply[0]["Progress"]);
                Assert.Equal(btFirmware, gw.m_Device.Firmware);
            }
        }

        [Fact]
        public void DeleteChannelRecordDeletesItsRecordingsAtTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                // The entry at index 1 of the connect reply is a camera.
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                RES_CODE nRes;
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_START, SUB_REQ_TYPE.NONE, Item("MediaCtrl", strCamera), out nRes);
                // A start and a stop leave one recording, which the delete later reports.
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_STOP, SUB_REQ_TYPE.NONE, Item("MediaCtrl", strCamera), out nRes);
                console.Send(REQ_TYPE.CMD_DELETE_CHANNEL_RECORD, SUB_REQ_TYPE.NONE, Item("MediaCtrl", strCamera));
                // Send does not wait, so the log is polled for up to 5 s.
                for (int i = 0; i < 50 && !gw.Log.Contains("recording(s) deleted"); i++)
                    Thread.Sleep(100);
                Assert.Contains("CMD_DELETE_CHANNEL_RECORD UUID(" + strCamera + ") : 1 recording(s) deleted", gw.Log);
            }
        }

        /// <summary>
        /// The device keeps the passwords, any text; fewer than three are refused.
        /// </summary>
        [Fact]
        public void PasswordsAreSetAtTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                JobTests.Connect(gw, console, device);
                RES_CODE nRes;
                console.Ask(REQ_TYPE.CMD_SET_MULTI_PASSWORD, SUB_REQ_TYPE.NONE, Item("MultiPasswordInfo", device, ",\"AdditionalPasswordList\":[\"a1\",\"b2\"]"), out nRes);
                // Two passwords are refused with INVALID_DATA.
                Assert.Equal(RES_CODE.INVALID_DATA, nRes);
                // Three are accepted, even one with a space and one empty, and the device stores
                // them in order.
                string strReply = console.Ask(REQ_TYPE.CMD_SET_MULTI_PASSWORD, SUB_REQ_TYPE.NONE, Item("MultiPasswordInfo", device, ",\"AdditionalPasswordList\":[\"a 1\",\"\",\"c3\"]"), out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains("c3", strReply);
                Assert.Equal(new[] { "a 1", "", "c3" }, gw.m_Device.Passwords);
            }
        }

        [Fact]
        public void AlarmOutputSwitchedByHandAndConsolesAreTold()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                // Entry index 2 is the channel the device knows as 2, as the check below relies
                // on.
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[2]["Uuid"];
                RES_CODE nRes;
                console.Send(REQ_TYPE.CMD_ALARM_MANUAL, SUB_REQ_TYPE.NONE, Item("AlarmOutCtrl", strCamera, ",\"Status\":1"));
                // Every logged-in console receives an ALARM_OUT event naming the camera.
                Assert.Contains(strCamera, console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.ALARM_OUT, out nRes));
                Assert.Contains(2, gw.m_Device.AlarmOut);
            }
        }

        [Fact]
        public void VideoAndNetworkInfoComeFromTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                string strCamera = (string)JobTests.Connect(gw, console, device)[1]["Uuid"];
                RES_CODE nRes;
                // Profile 1's first codec lists a first resolution 320 wide.
                JArray reply = JArray.Parse(console.Ask(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_TYPE_MEDIA_INFO, Item("VideoInfo", strCamera, ",\"m_nProfile\":1"), out nRes));
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Equal(320, (int)reply[0]["m_lstCodecInfo"][0]["m_lstResolutionInfo"][0]["m_nWidth"]);
                // The network info is asked for the device's own Uuid, not a camera's.
                reply = JArray.Parse(console.Ask(REQ_TYPE.CMD_UPDATE_OBJECT, SUB_REQ_TYPE.REQ_GET_NETWORK_INFO, Item("BaseComponent", device), out nRes));
                Assert.Equal(gw.m_Device.MacAddress, (string)reply[0]["NetInfo"]["m_strMacAddress"]);
            }
        }

        [Fact]
        public void CameraDisconnectedAndConnectedAgainAtTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[3]["Uuid"];
                RES_CODE nRes;
                console.Ask(REQ_TYPE.CMD_CAMERA_DISCONNECT, SUB_REQ_TYPE.NONE, Item("MediaCtrl", strCamera), out nRes);
                // Entry 3 is device channel 3, which is now marked off.
                Assert.Contains(3, gw.m_Device.CameraOff);
                // Reconnecting uses TypeName Camera rather than MediaCtrl and clears the off list.
                console.Ask(REQ_TYPE.CMD_CAMERA_CONNECT, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"Camera\",\"Uuid\":\"" + strCamera + "\"}]", out nRes);
                Assert.Empty(gw.m_Device.CameraOff);
            }
        }

        [Fact]
        public void TalkStatusStartsTalkAtTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                RES_CODE nRes;
                // Control 1 on the camera reaches the device as "TALK 1 START".
                console.Ask(REQ_TYPE.CMD_MEDIA_TALK, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaTalkCtrl\",\"Control\":1,\"EntryList\":[{\"Uuid\":\"" + strCamera + "\"}]}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains("TALK 1 START", gw.m_Device.Received);
            }
        }

        [Fact]
        public void DashOpenWritesFramesUnderTheOutputFolder()
        {
            // A new folder name per run, so earlier output cannot satisfy the check.
            string strDir = Path.Combine(Path.GetTempPath(), "mg-dash-" + Guid.NewGuid().ToString("N"));
            // The Gateway's settings text turns on dasher output into that folder.
            using (Gateway gw = new Gateway("DASHER_OUTPUT=Y\nDASHER_OUTPUT_DIR=" + strDir + "\n"))
            using (Console console = new Console(gw.m_nPort))
            {
                // The dasher media session is opened before the device connects.
                console.OpenMediaSession(gw.m_nPort, STREAM_TYPE.MED_DASHER);
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                RES_CODE nRes;
                // The media request with StreamType 23 and a TimeList of one empty entry.
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(strCamera).Replace("\"StreamType\":1", "\"StreamType\":23,\"TimeList\":[{}]"), out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                // Frames are written to the camera's subfolder as video.mjpeg; the file is polled
                // for up to 5 s until it has content.
                string strFile = Path.Combine(strDir, strCamera, "video.mjpeg");
                for (int i = 0; i < 50 && !(File.Exists(strFile) && new FileInfo(strFile).Length > 0); i++)
                    Thread.Sleep(100);
                Assert.True(new FileInfo(strFile).Length > 0);
            }
        }

        [Fact]
        public void RequestsWithoutADeviceBehaviourAreRefused()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                foreach (REQ_TYPE nCommand in new[] { REQ_TYPE.CMD_RECORD_LIST, REQ_TYPE.CMD_DASHER_PLAY_OPEN, REQ_TYPE.CMD_DDNS_GET_STATUS, REQ_TYPE.CMD_DEFOG })
                {
                    // Each of these commands is answered with a body and BADREQUEST, with no
                    // device connected.
                    Assert.NotNull(console.Ask(nCommand, SUB_REQ_TYPE.NONE, "[]", out nRes));
                    Assert.Equal(RES_CODE.BADREQUEST, nRes);
                }
            }
        }

        /// <summary>
        /// An event names its camera in its body; the events beside motion reach the hub's handlers.
        /// </summary>
        [Fact]
        public void DeviceEventsNameTheirCamera()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[2]["Uuid"];
                // Channel 2's defocus, then camera-off, raised at the device.
                gw.m_Device.RaiseEvent(2, "DEFOCUS");
                gw.m_Device.RaiseEvent(2, "CAMERA", false);
                // Polls up to 5 s for the camera-off line.
                for (int i = 0; i < 50 && !gw.Log.Contains("CMD(CAMERA_OFF/"); i++)
                    Thread.Sleep(100);
                Assert.Contains("CMD(VIDEO_DEFOCUSED/NONE),UUID(" + strCamera, gw.Log);
                Assert.Contains("CMD(CAMERA_OFF/NONE),UUID(" + strCamera, gw.Log);
            }
        }

        [Fact]
        public void FullConfigurationImportEndsTheProcess()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                // A CfgImport with a file name but no Uuid; the gateway process exits within 20 s.
                console.Send(REQ_TYPE.CMD_CONFIG_IMPORT, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"CfgImport\",\"FileName\":\"all.cfg\"}]");
                Assert.True(gw.m_Process.WaitForExit(20000));
            }
        }
    }
}
