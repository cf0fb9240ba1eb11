/*
 * Tests of a media server's cameras as seen through the gateway: one checks that a camera update
 * reaches the console as a server state event with no video loss, the other that two opened
 * cameras deliver H264 frames stamped with the server's shifted clock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using VnpServer;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// A media server's cameras as the server reports them: an update of a camera that stays up, and
    /// the frames of two open cameras.
    /// </summary>
    public class MediaServerCameraTests
    {
        [Fact]
        public void CameraUpdateReachesTheConsoleWithoutVideoLoss()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                // Index 2 is the second camera in the registration reply.
                string strCamera = (string)MediaServerTests.Register(console, ms, Guid.NewGuid())[2]["Uuid"];
                RES_CODE nRes;
                bool bLoss = false;
                ms.UpdateCamera(12, "Lobby");
                // The predicate runs on every header up to the match: bLoss records any VIDEO_LOSS
                // seen along the way, and "|| true" keeps the test going so only a
                // RES_MEDIA_SERVER_STATE event with nParam 4 ends the wait.
                Assert.Contains(strCamera, console.Wait(h => h.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT && ((bLoss |= h.nCommand == (ushort)EVENT_TYPE.VIDEO_LOSS) || true) && h.nCommand == (ushort)EVENT_TYPE.RES_MEDIA_SERVER_STATE && h.nParam == 4, out nRes, 15000));
                Assert.False(bLoss);
            }
        }

        [Fact]
        public void FramesOfTwoCamerasCarryTheServersCodecAndTime()
        {
            // The server's clock runs ten days behind, which the recording-time check below
            // expects within a day either way.
            using (VnpStandIn ms = new VnpStandIn { ClockOffset = TimeSpan.FromDays(-10) })
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                JArray reply = MediaServerTests.Register(console, ms, Guid.NewGuid());
                console.OpenMediaSession(gw.m_nPort);
                Dictionary<Guid, CS_MEDIA_HEADER_PACKET_EX> first = new Dictionary<Guid, CS_MEDIA_HEADER_PACKET_EX>();
                RES_CODE nRes;
                for (uint i = 1; i <= 2; i++)
                {
                    // Opens cameras 1 and 2, each with its index as MediaID.
                    console.Ask(REQ_TYPE.MEDIA_OPEN, SUB_REQ_TYPE.NONE, JobTests.MediaReq((string)reply[(int)i]["Uuid"], i), out nRes, 30000);
                    Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                }
                CS_MEDIA_HEADER_PACKET_EX media;
                // Reads at most 100 frames, stopping once both cameras have shown a video frame or
                // when ReadFrame returns null; only the first video header per uuid is kept.
                for (int i = 0; i < 100 && first.Count < 2 && console.ReadFrame(out media, 15000) != null; i++)
                    if (media.nMediaType == MEDIA_TYPE.VIDEO && !first.ContainsKey(media.uuid))
                        first[media.uuid] = media;
                Assert.Equal(2, first.Count);
                foreach (CS_MEDIA_HEADER_PACKET_EX frame in first.Values)
                {
                    Assert.Equal(CODEC_TYPE.H264, frame.nCodecType);
                    Assert.InRange(frame.tRecTime.ToDateTime(), DateTime.UtcNow.AddDays(-11), DateTime.UtcNow.AddDays(-9));
                }
            }
        }
    }
}
