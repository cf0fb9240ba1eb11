/*
 * Each test starts its own Gateway and one or two Consoles connected to its port, drives them with
 * requests, and checks both the reply codes and what gw.m_Device received or counts. Connect
 * registers a device at gw.m_Device's port and hands back the parsed reply, and MediaReq builds
 * the body for opening and closing streams. WaitFor polls for effects of requests sent without
 * waiting for a reply. The assembly attribute makes xUnit run every test in this assembly one at a
 * time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceMan.Tests
{
    /// <summary>
    /// The jobs of the device manager: a console of the running gateway drives the recorder
    /// stand-in through the hub and DeviceMan.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Registers a device whose control port is gw.m_Device.Port and returns the reply as a
        /// JSON array; callers take cameras from index 1 on, since the first test checks that every
        /// element after the first carries the device's uuid as ParentUuid.
        /// </summary>
        internal static JArray Connect(Gateway gw, Console console, Guid device)
        {
            RES_CODE nRes;
            string strReply = console.Ask(REQ_TYPE.CMD_DEVICE_CONNECT, SUB_REQ_TYPE.REGISTER, Gateway.DeviceJson(device, gw.m_Device.Port), out nRes);
            // The assertion fails the calling test here, so callers never see a failed connect's
            // reply.
            Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
            return JArray.Parse(strReply);
        }

        /// <summary>
        /// Builds the one-element MediaReq array used by MEDIA_OPEN (MediaID 0) and MEDIA_CLOSE
        /// (the id the open returned); for example MediaReq(cam, 7) ends in "\"MediaID\":7}]". The
        /// uuid is concatenated as it is, without JSON escaping.
        /// </summary>
        internal static string MediaReq(string strCamera, uint nMediaID = 0)
        {
            return "[{\"TypeName\":\"MediaReq\",\"Uuid\":\"" + strCamera + "\",\"StreamType\":1,\"Profile\":1,\"ProtocolType\":0,\"MediaID\":" + nMediaID + "}]";
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls at most 100 times with 100 ms sleeps, so it gives up after about 10 s without
            // failing; callers assert the condition themselves afterwards.
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void DeviceAddStoresItsCamerasAndASilentDeviceFails()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            using (Console watcher = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                JArray reply = Connect(gw, console, device);
                // Five entries: the first, then four with the device's uuid as ParentUuid.
                Assert.Equal(5, reply.Count);
                Assert.All(reply.Skip(1), cam => Assert.Equal(device.ToString(), (string)cam["ParentUuid"]));
                // The other console is told that the device connected.
                RES_CODE nEvt;
                // The watcher console sent nothing, so the DEVICE_CONNECTED event it sees comes
                // from the first console's connect.
                string strEvent = watcher.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.DEVICE_CONNECTED, out nEvt);
                Assert.Contains(device.ToString(), strEvent);

                // A device that takes the connection but never answers.
                TcpListener silent = new TcpListener(System.Net.IPAddress.Loopback, 0);
                // Port 0 lets the system choose a free port, and LocalEndpoint gives the chosen
                // port only after Start.
                silent.Start();
                RES_CODE nRes;
                console.Ask(REQ_TYPE.CMD_DEVICE_CONNECT, SUB_REQ_TYPE.REGISTER, Gateway.DeviceJson(Guid.NewGuid(), ((System.Net.IPEndPoint)silent.LocalEndpoint).Port), out nRes);
                // The listener accepts the TCP connection but never speaks, so the connect ends
                // with ERR_NOTCONNECT instead of a reply.
                Assert.Equal(RES_CODE.ERR_NOTCONNECT, nRes);
                silent.Stop();
            }
        }

        [Fact]
        public void DisconnectAndDeleteTakeTheDeviceAway()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                Guid device = Guid.NewGuid();
                console.OpenMediaSession(gw.m_nPort);
                string strCamera = (string)Connect(gw, console, device)[1]["Uuid"];
                // After this disconnect the camera is no longer known, so opening it gives
                // RC_ENTITY_NOT_FOUND, not a channel error.
                console.Ask(REQ_TYPE.CMD_DEVICE_DISCONNECT, SUB_REQ_TYPE.DEVICE_RECONNECT, "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + device + "\"}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera), out nRes);
                Assert.Equal(RES_CODE.RC_ENTITY_NOT_FOUND, nRes);

                // Connecting the same device uuid again; the camera uuid is read afresh from the
                // new reply.
                strCamera = (string)Connect(gw, console, device)[1]["Uuid"];
                // Disconnected on request (once the hub has taken the connect), its cameras open no stream.
                console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.DEVICE_CONNECTED, out nRes);
                // Send does not wait for a reply, so completion is detected by polling the gateway
                // log for the DEVICE_DISCONNECTED entry.
                console.Send(REQ_TYPE.CMD_UPDATE_OBJECT, SUB_REQ_TYPE.REQ_DISCONNECT_DEVICE, "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + device + "\",\"Disable\":true}]");
                WaitFor(() => gw.Log.Contains("CMD(DEVICE_DISCONNECTED/"));
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera), out nRes);
                // NOT_AVAILABLE_CHANNEL, unlike RC_ENTITY_NOT_FOUND above, shows the camera is
                // still known but its device is disabled.
                Assert.Equal(RES_CODE.NOT_AVAILABLE_CHANNEL, nRes);
                console.Send(REQ_TYPE.CMD_DELETE_OBJECT, SUB_REQ_TYPE.DEVICE_DELETE, "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + device + "\"}]");
                // Two LOGIN commands at the device, one per Connect, plus a DELETE in the log; the
                // 500 ms sleep then gives the delete time to take effect.
                WaitFor(() => gw.m_Device.Received.Count(c => c.StartsWith("LOGIN")) == 2 && gw.Log.Contains("DELETE"));
                Thread.Sleep(500);
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera), out nRes);
                Assert.Equal(RES_CODE.RC_ENTITY_NOT_FOUND, nRes);
            }
        }

        [Fact]
        public void LiveVideoReachesTwoConsolesFromOneDeviceStream()
        {
            using (Gateway gw = new Gateway())
            using (Console first = new Console(gw.m_nPort))
            using (Console second = new Console(gw.m_nPort))
            {
                // This test opens the camera at index 2 rather than 1.
                string strCamera = (string)Connect(gw, first, Guid.NewGuid())[2]["Uuid"];
                RES_CODE nRes;
                uint[] mediaID = new uint[2];
                int i = 0;
                foreach (Console console in new[] { first, second })
                {
                    // Each console needs its own media session before MEDIA_OPEN, and keeps the
                    // MediaID from its reply for the later close.
                    console.OpenMediaSession(gw.m_nPort);
                    mediaID[i++] = (uint)JArray.Parse(console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera), out nRes))[0]["MediaID"];
                    CS_MEDIA_HEADER_PACKET_EX media;
                    byte[] btFrame = console.ReadFrame(out media);
                    Assert.NotNull(btFrame);
                    Assert.Equal(strCamera, media.uuid.ToString());
                    Assert.Equal(CODEC_TYPE.MJPEG, media.nCodecType);
                    // The frame bytes decode as an image, and its width must be 320.
                    using (Image picture = Image.FromStream(new MemoryStream(btFrame)))
                        Assert.Equal(320, picture.Width);
                }
                // Both consoles are served from a single device stream, so OpenStreams stays at 1.
                Assert.Equal(1, gw.m_Device.OpenStreams);

                first.Ask(REQ_TYPE.MEDIA_CLOSE, SUB_REQ_TYPE.NONE, MediaReq(strCamera, mediaID[0]), out nRes);
                // The second console still watches, so the first close leaves the device stream
                // open.
                Assert.Equal(1, gw.m_Device.OpenStreams);
                second.Ask(REQ_TYPE.MEDIA_CLOSE, SUB_REQ_TYPE.NONE, MediaReq(strCamera, mediaID[1]), out nRes);
                // After the last close the count falls to 0, polled because the device may close
                // the stream later.
                WaitFor(() => gw.m_Device.OpenStreams == 0);
                Assert.Equal(0, gw.m_Device.OpenStreams);
            }
        }

        [Fact]
        public void ListeningConsoleGetsTheCamerasAudioUntilTheLastStop()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                string strCamera = (string)Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.OpenMediaSession(gw.m_nPort);
                RES_CODE nRes;
                uint nMediaID = (uint)JArray.Parse(console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera), out nRes))[0]["MediaID"];
                // An unclosed prefix: the Control value and "}]" are appended per request.
                string strCtrl = "[{\"TypeName\":\"MediaCtrl\",\"Uuid\":\"" + strCamera + "\",\"MediaID\":" + nMediaID + ",\"Control\":";
                console.Ask(REQ_TYPE.CMD_MEDIA_CONTROL, SUB_REQ_TYPE.NONE, strCtrl + (int)MEDIA_CONTROL.START + "}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                CS_MEDIA_HEADER_PACKET_EX media = new CS_MEDIA_HEADER_PACKET_EX();
                // Reads at most 20 frames until an audio header arrives; if none does, the codec
                // check below fails on the last header read.
                for (int i = 0; i < 20 && media.nMediaType != MEDIA_TYPE.AUDIO; i++)
                    console.ReadFrame(out media);
                Assert.Equal(CODEC_TYPE.G711_ULAW, media.nCodecType);
                console.Ask(REQ_TYPE.CMD_MEDIA_CONTROL, SUB_REQ_TYPE.NONE, strCtrl + (int)MEDIA_CONTROL.STOP + "}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                // The device must have received a LISTEN command ending in " STOP".
                Assert.Contains(gw.m_Device.Received, c => c.StartsWith("LISTEN ") && c.EndsWith(" STOP"));
            }
        }

        [Fact]
        public void PtzRecordingAndSearchesReachTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Guid device = Guid.NewGuid();
                string strCamera = (string)Connect(gw, console, device)[1]["Uuid"];
                RES_CODE nRes;
                // Only the reply code and the device's "PTZ 1 PTZ" command prefix are checked.
                console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":6,\"X\":-5}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains(gw.m_Device.Received, c => c.StartsWith("PTZ 1 PTZ"));

                string strCtrl = "[{\"TypeName\":\"MediaCtrl\",\"Uuid\":\"" + strCamera + "\"}]";
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_START, SUB_REQ_TYPE.NONE, strCtrl, out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Thread.Sleep(2100);
                console.Ask(REQ_TYPE.CMD_DEVICE_RECORD_STOP, SUB_REQ_TYPE.NONE, strCtrl, out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);

                JArray search = JArray.Parse(console.Ask(REQ_TYPE.CMD_SEARCH_OPEN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"SearchAuthority\",\"Uuid\":\"" + device + "\"}]", out nRes));
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                DateTime t = DateTime.UtcNow;
                // Doubled braces are literal braces in string.Format; the search window runs from
                // one hour before to one hour after now in UTC, each bound taken from one shifted
                // DateTime so day changes stay consistent; at 10:30 UTC the hours are 9 and 11.
                string strTime = "{{\"wYear\":{0},\"wMonth\":{1},\"wDay\":{2},\"wHour\":{3}}}";
                JArray list = JArray.Parse(console.Ask(REQ_TYPE.CMD_TIMELIST_OPEN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"SearchTime\",\"Uuid\":\"" + device + "\",\"CamUuidList\":[\"" + strCamera + "\"],\"StartTime\":" +
                    string.Format(strTime, t.AddHours(-1).Year, t.AddHours(-1).Month, t.AddHours(-1).Day, t.AddHours(-1).Hour) + ",\"EndTime\":" + string.Format(strTime, t.AddHours(1).Year, t.AddHours(1).Month, t.AddHours(1).Day, t.AddHours(1).Hour) + "}]", out nRes));
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains(gw.m_Device.Received, c => c.StartsWith("TIMELIST 1 "));
                // Exactly one recording must be listed for the camera.
                JToken rec = Assert.Single(list[0]["RecDataList"]);
                // Rebuilds a DateTime from the reply's separate fields, to whole seconds.
                Func<JToken, DateTime> time = r => new DateTime((int)r["wYear"], (int)r["wMonth"], (int)r["wDay"], (int)r["wHour"], (int)r["wMinute"], (int)r["wSecond"]);
                Assert.InRange((time(rec["EndTime"]) - time(rec["StartTime"])).TotalSeconds, 1, 4);
                Assert.Equal(DateTime.UtcNow.Year, (int)rec["StartTime"]["wYear"]);
            }
        }

        [Fact]
        public void PlaybackOfARangeWithoutRecordingIsRefused()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                // A console takes playback on its backup media session.
                console.OpenMediaSession(gw.m_nPort, STREAM_TYPE.BACKUP);
                string strCamera = (string)Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                RES_CODE nRes;
                string strTime = "{\"wYear\":2026,\"wMonth\":1,\"wDay\":1,\"wHour\":1,\"wMinute\":";
                // Replace turns the live request (StreamType 1) into StreamType 4 with a
                // one-minute TimeList from minute 0 to minute 1, which the device receives as the
                // PLAYBACK command checked below.
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, MediaReq(strCamera).Replace("\"StreamType\":1", "\"StreamType\":4,\"TimeList\":[{\"StartTime\":" + strTime + "0},\"EndTime\":" + strTime + "1}}]"), out nRes);
                Assert.Equal(RES_CODE.RES_FAILED, nRes);
                Assert.Contains(gw.m_Device.Received, c => c == "PLAYBACK 1 2026-01-01T01:00:00 2026-01-01T01:01:00");
                // The refused playback must leave no device stream open.
                Assert.Equal(0, gw.m_Device.OpenStreams);
            }
        }

        [Fact]
        public void VideoLossReachesTheConsoles()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                Connect(gw, console, Guid.NewGuid());
                // The device raises VIDEO_LOSS on its channel 2; the console only needs to receive
                // the event.
                gw.m_Device.RaiseEvent(2, "VIDEO_LOSS");
                RES_CODE nRes;
                Assert.NotNull(console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.VIDEO_LOSS, out nRes));
            }
        }

        [Fact]
        public void AutoScanRunsThreeTimesFourSecondsApartAndReportsTheDevice()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                // Sent without waiting, since the scan's effects are read from the device's probes
                // and the gateway log.
                console.Send(REQ_TYPE.CMD_CAMERA_AUTO_SCAN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"DeviceIpScan\",\"ScanWaitTime\":3}]");
                WaitFor(() => gw.m_Device.Probes.Count == 3);
                // After the third probe, 1.5 s more must pass without a fourth.
                Thread.Sleep(1500);
                Assert.Equal(3, gw.m_Device.Probes.Count);
                // The gap between the second and third probes must be between 3.9 and 6 seconds.
                Assert.InRange((gw.m_Device.Probes[2] - gw.m_Device.Probes[1]).TotalSeconds, 3.9, 6);
                // Each of the three scans logs one line reporting one device found.
                Assert.Equal(3, gw.Log.Split('\n').Count(l => l.Contains("Req_DeviceAutoScan : 1 device(s) found")));
            }
        }
    }
}
