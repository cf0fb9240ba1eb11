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
    /// Jobs of the hub (SystemMan) that need the device side: a console of the running gateway,
    /// the recorder stand-in behind it.
    /// </summary>
    public class HubJobTests
    {
        /// <summary>
        /// The management server registered and stored, a camera's motion reaches the consoles
        /// once per its event discard duration, alarm-in apart from it, and motion not while the camera
        /// is under PTZ.
        /// </summary>
        [Fact]
        public void MotionReachesConsolesOncePerDiscardDuration()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            using (Console watcher = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                Guid sm = Guid.NewGuid();
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT,
                            "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\",\"m_nEventDiscardDuration\":3}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                console.Send(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\"}]");
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];

                Func<bool> motion = () => watcher.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.VIDEO_MOTION, out nRes, 1500) != null;
                gw.m_Device.RaiseEvent(1, "MOTION");
                Assert.True(motion());
                // Alarm-in is counted apart from motion.
                gw.m_Device.RaiseEvent(1, "ALARM_IN");
                Assert.NotNull(watcher.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)EVENT_TYPE.ALARM_IN, out nRes, 1500));
                gw.m_Device.RaiseEvent(1, "MOTION");
                Assert.False(motion());
                Thread.Sleep(1500);
                gw.m_Device.RaiseEvent(1, "MOTION");
                Assert.True(motion());

                // Under PTZ the camera's motion is dropped.
                console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":6,\"X\":-5}]", out nRes);
                Thread.Sleep(1500);
                gw.m_Device.RaiseEvent(1, "MOTION");
                Assert.False(motion());
            }
        }

        /// <summary>
        /// With the dongle's answer (no key) the transcoder licence is off: a transcoded open is
        /// answered NOT_AVAILABLE_TRANSCODER, and the stream still opens at the device.
        /// </summary>
        [Fact]
        public void TranscodedOpenWithoutLicenceStillOpensTheStream()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                console.OpenMediaSession(gw.m_nPort);
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.Send(REQ_TYPE.CMD_UPDATE_LICENSE, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaGateway\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"Name\":\"MG\"}]");

                console.Send(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(strCamera).Replace("\"MediaID\"", "\"TranscoderProfile\":1,\"MediaID\""));
                Assert.NotNull(console.Wait(h => h.nCommand == (ushort)REQ_TYPE.MEDIA_OPEN && h.nResCode == (ushort)RES_CODE.NOT_AVAILABLE_TRANSCODER, out nRes));
                for (int i = 0; i < 50 && gw.m_Device.OpenStreams == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(1, gw.m_Device.OpenStreams);
            }
        }

        /// <summary>
        /// Objects added by a console are stored, forced or answered at once while the device
        /// side is told; a gateway's channels come back in one reply, its configuration in
        /// batches of 100; a stored camera is updated, a delete of an unknown object is refused.
        /// </summary>
        [Fact]
        public void AddedObjectsComeBackWholeAndInBatchesOf100()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                string strGateway = "{\"TypeName\":\"MediaGateway\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"Name\":\"MG\"}";
                Guid gateway = (Guid)JObject.Parse(strGateway)["Uuid"];
                StringBuilder sbObjects = new StringBuilder("[" + strGateway);
                for (int i = 0; i < 149; i++)
                    sbObjects.Append(",{\"TypeName\":\"Camera\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"ParentUuid\":\"" + gateway + "\"}");
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, sbObjects + "]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);

                string strCamera = "[{\"TypeName\":\"Camera\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"ParentUuid\":\"" + gateway + "\"}]";
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.NONE, strCamera, out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);

                Assert.Equal(151, JArray.Parse(console.Ask(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GW_CHANNELS, "[" + strGateway + "]", out nRes)).Count);
                Assert.Equal(100, JArray.Parse(console.Ask(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GET_CFG_INITILIZE, "[" + strGateway + "]", out nRes)).Count);
                Assert.Equal(RES_CODE.RES_MORE_INFO, nRes);
                Assert.Equal(51, JArray.Parse(console.Wait(h => h.nCommand == (ushort)REQ_TYPE.CMD_GET_OBJECT, out nRes)).Count);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);

                JObject camera = (JObject)JobTests.Connect(gw, console, Guid.NewGuid())[1];
                camera["Name"] = "Gate";
                console.Ask(REQ_TYPE.CMD_UPDATE_OBJECT, SUB_REQ_TYPE.NONE, new JArray(camera).ToString(), out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Contains("\"Gate\"", console.Ask(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GW_CHANNELS, "[" + strGateway + "]", out nRes));

                console.Ask(REQ_TYPE.CMD_DELETE_OBJECT, SUB_REQ_TYPE.NONE, "[" + strGateway.Replace(gateway.ToString(), Guid.NewGuid().ToString()) + "]", out nRes);
                Assert.Equal(RES_CODE.TARGET_NOT_EXIST, nRes);
                console.Ask(REQ_TYPE.CMD_DELETE_OBJECT, SUB_REQ_TYPE.NONE, "[" + strGateway + "]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                console.Ask(REQ_TYPE.CMD_DELETE_OBJECT, SUB_REQ_TYPE.NONE, "[" + strGateway + "]", out nRes);
                Assert.Equal(RES_CODE.TARGET_NOT_EXIST, nRes);
            }
        }

        /// <summary>
        /// A preset tour set by SET_PRESET_IN_GROUP goes to the next preset every N seconds and
        /// stops on another PTZ command for the camera.
        /// </summary>
        [Fact]
        public void PresetTourGoesRoundUntilAnotherPtzCommand()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":2,\"Action\":8}," +
                            "{\"TypeName\":\"PresetGroupCtrl\",\"m_CamUuid\":\"" + strCamera + "\",\"m_lstPresetIdx\":[3,5],\"m_nPresetDuration\":1}]", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Func<int> gotos = () => { lock (gw.m_Device.Received) return gw.m_Device.Received.Count(c => c.Contains("GOTO_PRESET")); };
                Thread.Sleep(2500);
                Assert.InRange(gotos(), 2, 4);
                lock (gw.m_Device.Received)
                    Assert.Equal(new[] { "3", "5", "3" }, gw.m_Device.Received.Where(c => c.Contains("GOTO_PRESET")).Select(c => c.Split(' ').Last()).Take(3).ToArray());

                console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":6,\"X\":-5}]", out nRes);
                int nGotos = gotos();
                Thread.Sleep(2500);
                Assert.Equal(nGotos, gotos());
            }
        }

        /// <summary>
        /// A tour set again with fewer presets while it stands past their end goes on from the
        /// first of them (a duration of 0 sends once).
        /// </summary>
        [Fact]
        public void PresetTourSetAgainWithFewerPresetsGoesOnFromTheFirst()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                foreach (string strPresets in new[] { "3,5", "9" })
                {
                    console.Ask(REQ_TYPE.CMD_PTZ_CONTROL, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"PtzCtrl\",\"Uuid\":\"" + strCamera + "\",\"Command\":2,\"Action\":8}," +
                                "{\"TypeName\":\"PresetGroupCtrl\",\"m_CamUuid\":\"" + strCamera + "\",\"m_lstPresetIdx\":[" + strPresets + "],\"m_nPresetDuration\":0}]", out nRes);
                    Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                    Thread.Sleep(1000);
                }
                lock (gw.m_Device.Received)
                    Assert.Equal(new[] { "3", "9" }, gw.m_Device.Received.Where(c => c.Contains("GOTO_PRESET")).Select(c => c.Split(' ').Last()).ToArray());
                Assert.False(gw.m_Process.HasExited);
            }
        }

        /// <summary>
        /// A camera's alarm out and the start of its recording reach the consoles.
        /// </summary>
        [Fact]
        public void AlarmOutAndRecordingReachConsoles()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                Func<EVENT_TYPE, string> evt = t => console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)t, out nRes, 3000);
                gw.m_Device.RaiseEvent(1, "ALARM_OUT");
                Assert.NotNull(evt(EVENT_TYPE.ALARM_OUT));
                Assert.Contains(strCamera, evt(EVENT_TYPE.GET_NOTIFY));
                console.Send(REQ_TYPE.CMD_DEVICE_RECORD_START, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaCtrl\",\"Uuid\":\"" + strCamera + "\"}]");
                Assert.NotNull(evt(EVENT_TYPE.DEVICE_RECORD));
            }
        }

        /// <summary>
        /// A talk action on a camera the device can talk to sends the Talk folder's WAV of the
        /// talk index to the device as G.711 u-law, one byte a sample.
        /// </summary>
        [Fact]
        public void TalkActionSendsTheWavToTheDeviceAsG711()
        {
            // Half a second of 16-bit PCM at 8 kHz, every sample 4096 (u-law 0xAF).
            string strTalk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Talk");
            Directory.CreateDirectory(strTalk);
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(strTalk, "0_1_test.wav"))))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                w.Write(36 + 8000);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(8000);
                for (int i = 0; i < 4000; i++)
                    w.Write((short)4096);
            }
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.Send(REQ_TYPE.CMD_TALK_ACTION, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"TalkInfo\",\"CameraUuid\":\"" + strCamera + "\",\"Index\":0}]");
                Func<byte[]> talk = () => { lock (gw.m_Device.Talk) return gw.m_Device.Talk.ContainsKey(1) ? gw.m_Device.Talk[1].SelectMany(f => f).ToArray() : new byte[0]; };
                for (int i = 0; i < 50 && talk().Length < 4000; i++)
                    Thread.Sleep(100);
                Assert.Equal(Enumerable.Repeat((byte)0xAF, 4000), talk());
            }
        }

        [Fact]
        public void MediaOpenForAnUnknownCameraIsRefused()
        {
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                console.OpenMediaSession(gw.m_nPort);
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(Guid.NewGuid().ToString()), out nRes);
                Assert.Equal(RES_CODE.RC_ENTITY_NOT_FOUND, nRes);
            }
        }

        /// <summary>
        /// A realtime stream silent for longer than MEDIA_REOPEN_TIMEOUT seconds is closed and
        /// opened again at the device by the media check (first run 10 s after the start).
        /// </summary>
        [Fact]
        public void ASilentStreamIsReopened()
        {
            using (Gateway gw = new Gateway("MEDIA_REOPEN_TIMEOUT=1\n"))
            using (Console console = new Console(gw.m_nPort))
            {
                RES_CODE nRes;
                console.OpenMediaSession(gw.m_nPort);
                string strCamera = (string)JobTests.Connect(gw, console, Guid.NewGuid())[1]["Uuid"];
                console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq(strCamera), out nRes);
                CS_MEDIA_HEADER_PACKET_EX media;
                Assert.NotNull(console.ReadFrame(out media));
                gw.m_Device.FrameInterval = 60000;

                Func<int> opens = () => { lock (gw.m_Device.Received) return gw.m_Device.Received.Count(c => c.StartsWith("OPEN")); };
                for (int i = 0; i < 150 && opens() < 2; i++)
                    Thread.Sleep(100);
                Assert.Equal(2, opens());
            }
        }
    }
}
