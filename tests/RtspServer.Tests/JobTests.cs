/*
 * Runs the RTSP server's jobs end to end against the shared Gateway fixture: digest challenges on
 * OPTIONS, SDP from DESCRIBE for live and playback addresses, live play over interleaved TCP and
 * over UDP, and playback of a range recorded during the test. RtspClient writes the requests, and
 * ffprobe checks decoding: its CSV output must list three 320x240 frames. Assertions on the device
 * read its open stream count and the commands it received, the latter under a lock on that list.
 * Test parallelization is off for the whole assembly, so the tests run one after another against
 * the same gateway.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RtspServer.Tests
{
    /// <summary>
    /// The jobs of the RTSP server, with an RTSP client (ffprobe, or requests written here) against
    /// the running gateway and the recorder stand-in.
    /// </summary>
    public class JobTests : IClassFixture<Gateway>
    {
        Gateway gw;

        public JobTests(Gateway fixture)
        {
            gw = fixture;
        }

        [Fact]
        public void OptionsAskForDigestAndTakeOnlyTheRightPassword()
        {
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                string strUrl = gw.Url("live/" + gw.m_strCamera + "/1");
                // The first request has no Authorization, so it gets a 401 whose nonce the client
                // keeps.
                string strReply = client.Ask("OPTIONS", strUrl);
                Assert.StartsWith("RTSP/1.0 401", strReply);
                Assert.Contains("WWW-Authenticate: Digest realm=\"MediaGateway\", nonce=\"", strReply);
                // A wrong password gets 401 again, and that reply refreshes the nonce before the
                // right password is tried.
                Assert.StartsWith("RTSP/1.0 401", client.Ask("OPTIONS", strUrl, "", "wrong"));
                strReply = client.Ask("OPTIONS", strUrl, "", "secret");
                Assert.StartsWith("RTSP/1.0 200", strReply);
                Assert.Contains("Public: DESCRIBE, SETUP, TEARDOWN, PLAY, PAUSE, OPTIONS, GET_PARAMETER, SET_PARAMETER", strReply);
            }
        }

        [Fact]
        public void DescribeGivesTheCamerasSdpAndAnUnknownCameraIsNotFound()
        {
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                string strUrl = gw.Url("live/" + gw.m_strCamera + "/1");
                // This OPTIONS only fetches a nonce; its 401 reply is not checked.
                client.Ask("OPTIONS", strUrl);
                string strSdp = client.Ask("DESCRIBE", strUrl, "", "secret");
                Assert.StartsWith("RTSP/1.0 200", strSdp);
                // The video track is RTP/JPEG, payload type 26, with the request URL plus /0 as
                // its control URL.
                Assert.Contains("m=video 40848 RTP/AVP 26\r\nb=AS:10240\r\na=rtpmap:26 JPEG/90000\r\na=control:" + strUrl + "/0", strSdp);
                // The device named its codec and frame rate at login: no other video track.
                Assert.Contains("a=framerate:5\r\n", strSdp);
                Assert.DoesNotContain("H26", strSdp);
                // An unknown camera gets 404 even though the request carries no credentials.
                Assert.StartsWith("RTSP/1.0 404", client.Ask("DESCRIBE", gw.Url("live/" + Guid.NewGuid() + "/1")));
            }
        }

        [FfprobeFact]
        public void PlayOverTcpDecodesTheDevicesFramesAndClosingEndsTheStream()
        {
            // The credentials go in the URL so ffprobe answers the digest challenge itself; after
            // ffprobe exits, the device's stream must close.
            Assert.Equal(new[] { "frame,320,240", "frame,320,240", "frame,320,240" }, Ffprobe("-rtsp_transport tcp \"" + gw.Url("live/" + gw.m_strCamera + "/1", true) + "\""));
            Assert.True(gw.StreamsClosed());
            // The camera has audio: the session listened to it.
            lock (gw.m_Device.Received)
                Assert.Contains(gw.m_Device.Received, c => c.StartsWith("LISTEN ") && c.EndsWith(" START"));
        }

        [FfprobeFact]
        public void PlayOverUdpSendsToTheClientPortAndGetParameterKeepsTheSession()
        {
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                string strUrl = gw.Url("live/" + gw.m_strCamera + "/1");
                client.Ask("OPTIONS", strUrl);
                client.Ask("DESCRIBE", strUrl, "", "secret");
                int nPort = Gateway.FreePort();
                // The client ports are a free port and the one above it for RTCP; the reply must
                // echo them and add server_port.
                Assert.Contains(";client_port=" + nPort + "-" + (nPort + 1) + ";server_port=", client.Ask("SETUP", strUrl + "/0", "Transport: RTP/AVP;unicast;client_port=" + nPort + "-" + (nPort + 1) + "\r\n"));
                // ffprobe takes the RTP/JPEG the gateway sends to the client port.
                string strSdp = Path.Combine(gw.m_strDir, "udp.sdp");
                // An SDP that makes ffprobe receive RTP/JPEG payload 26 on the client port.
                File.WriteAllText(strSdp, "v=0\r\no=- 0 0 IN IP4 127.0.0.1\r\ns=-\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\nm=video " + nPort + " RTP/AVP 26\r\na=rtpmap:26 JPEG/90000\r\n");
                Process ffprobe = FfprobeStart("-protocol_whitelist file,udp,rtp \"" + strSdp + "\"");
                // Gives ffprobe a second to open the port before PLAY makes the gateway send.
                System.Threading.Thread.Sleep(1000);
                Assert.StartsWith("RTSP/1.0 200", client.Ask("PLAY", strUrl, "Session: 3\r\n"));
                Assert.Equal(new[] { "frame,320,240", "frame,320,240", "frame,320,240" }, FfprobeEnd(ffprobe));
                Assert.StartsWith("RTSP/1.0 200", client.Ask("GET_PARAMETER", strUrl, "Session: 3\r\n"));
                // GET_PARAMETER keeps the session, so the device still counts one open stream.
                Assert.Equal(1, gw.m_Device.OpenStreams);
                // Closing the RTSP connection must end the stream.
                client.Dispose();
                Assert.True(gw.StreamsClosed());
            }
        }

        [Fact]
        public void PlaybackDescribeAsksTheDevicesSearchAuthority()
        {
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                // The range runs from two minutes ago to one minute ago, in basic ISO 8601 UTC,
                // after camera and profile 1.
                string strUrl = gw.Url("playback/" + gw.m_strCamera + "/1/" + DateTime.UtcNow.AddMinutes(-2).ToString("yyyyMMdd'T'HHmmss") + "Z-" + DateTime.UtcNow.AddMinutes(-1).ToString("yyyyMMdd'T'HHmmss") + "Z");
                client.Ask("OPTIONS", strUrl);
                string strSdp = client.Ask("DESCRIBE", strUrl, "", "secret");
                Assert.StartsWith("RTSP/1.0 200", strSdp);
                Assert.Contains("a=rtpmap:26 JPEG/90000", strSdp);
                // The playback SDP also offers PCMU audio at 8000 Hz.
                Assert.Contains("a=rtpmap:0 PCMU/8000", strSdp);
                lock (gw.m_Device.Received)
                    Assert.Contains("SEARCH", gw.m_Device.Received);
            }
        }

        [FfprobeFact]
        public void PlaybackOfARecordedRangeDecodesTheRecordedFrames()
        {
            string strCtrl = "[{\\\"TypeName\\\":\\\"MediaCtrl\\\",\\\"Uuid\\\":\\\"" + gw.m_strCamera + "\\\"}]";
            gw.Console("--wait 1 CMD_DEVICE_RECORD_START NONE " + strCtrl);
            DateTime tStart = DateTime.UtcNow;
            // About three seconds of recording between the start and stop commands.
            System.Threading.Thread.Sleep(3000);
            gw.Console("--wait 1 CMD_DEVICE_RECORD_STOP NONE " + strCtrl);
            // The range covers the recording, from its start to three seconds later, to the
            // second.
            string strRange = tStart.ToString("yyyyMMdd'T'HHmmss") + "Z-" + tStart.AddSeconds(3).ToString("yyyyMMdd'T'HHmmss") + "Z";
            // The playback SDP lists every codec and the 3 s range ends before ffprobe's 5 s analysis would.
            Assert.Equal(new[] { "frame,320,240", "frame,320,240", "frame,320,240" }, Ffprobe("-probesize 32 -rtsp_transport tcp \"" + gw.Url("playback/" + gw.m_strCamera + "/1/" + strRange, true) + "\""));
            lock (gw.m_Device.Received)
                Assert.Contains(gw.m_Device.Received, c => c.StartsWith("PLAYBACK 1 " + tStart.ToString("s")));
            Assert.True(gw.StreamsClosed());
        }

        /// <summary>
        /// The size of the first three video frames ffprobe decodes ("frame,width,height").
        /// </summary>
        static string[] Ffprobe(string strInput)
        {
            return FfprobeEnd(FfprobeStart(strInput));
        }

        static Process FfprobeStart(string strInput)
        {
            // Only the first video stream is read, printing width and height per frame as CSV.
            // -read_intervals %+#3 stops after three packets from the start, and -rw_timeout gives
            // up after 15 s of stalled I/O.
            Process p = Gateway.Start("ffprobe", "-v error -rw_timeout 15000000 -select_streams v:0 -show_entries frame=width,height -of csv -read_intervals %+#3 " + strInput);
            p.StartInfo.RedirectStandardOutput = true;
            return p;
        }

        static string[] FfprobeEnd(Process p)
        {
            // Waits up to 30 seconds, then kills ffprobe; whatever it printed is still returned.
            if (!p.WaitForExit(30000))
                p.Kill();
            // One trimmed entry per non-empty line, for example "frame,320,240".
            return p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }
    }
}
