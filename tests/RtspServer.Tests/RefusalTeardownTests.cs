using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace RtspServer.Tests
{
    /// <summary>
    /// A refusal before the close, TEARDOWN, playback over UDP, the device's search and the refresh
    /// after a codec change, against their own gateway and recorder stand-in.
    /// </summary>
    public class RefusalTeardownTests : IClassFixture<Gateway>
    {
        Gateway gw;

        public RefusalTeardownTests(Gateway fixture)
        {
            gw = fixture;
        }

        [Fact]
        public void PlayOfARangeWithoutRecordingGets701BeforeTheCloseAndTheSearchIsClosed()
        {
            // The URL names a one-minute range in which the test expects no recording, so PLAY is
            // refused instead of streamed.
            string strUrl = gw.Url("playback/" + gw.m_strCamera + "/1/20260101T010000Z-20260101T010100Z");
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                client.Ask("OPTIONS", strUrl);
                Assert.StartsWith("RTSP/1.0 200", client.Ask("DESCRIBE", strUrl, "", "secret"));
                // DESCRIBE of a playback URL opens one search at the device, and that search stays
                // open until the connection closes.
                Assert.Equal(1, gw.m_Device.OpenSearches);
                client.Ask("SETUP", strUrl + "/0", "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n", "secret");
                // A close without the reply would leave the read spinning at the end of the stream.
                var play = System.Threading.Tasks.Task.Run(() => client.Ask("PLAY", strUrl, "Session: 3\r\n", "secret"));
                // The PLAY runs on its own task, so a reply that never arrives fails the test
                // after 15 seconds instead of blocking it.
                Assert.True(play.Wait(15000), "no reply before the close");
                Assert.StartsWith("RTSP/1.0 701 Restricted Access", play.Result);
            }
            // The close releases the search the device opened, by the handle it gave.
            for (int i = 0; i < 100 && gw.m_Device.OpenSearches > 0; i++)
                Thread.Sleep(100);
            // The device releases the search only after the client has disconnected, so the loop
            // above polls up to 100 times at 100 ms, about 10 seconds, before this check.
            Assert.Equal(0, gw.m_Device.OpenSearches);
        }

        [Fact]
        public void TeardownEndsTheStreamAtTheDeviceAndKeepsTheConnection()
        {
            string strUrl = gw.Url("live/" + gw.m_strCamera + "/1");
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                client.Ask("OPTIONS", strUrl);
                client.Ask("DESCRIBE", strUrl, "", "secret");
                int nPort = Gateway.FreePort();
                // The UDP transport asks for an RTP/RTCP pair starting at a free port; if FreePort
                // returns 5000, the header reads client_port=5000-5001.
                client.Ask("SETUP", strUrl + "/0", "Transport: RTP/AVP;unicast;client_port=" + nPort + "-" + (nPort + 1) + "\r\n");
                Assert.StartsWith("RTSP/1.0 200", client.Ask("PLAY", strUrl, "Session: 3\r\n"));
                // PLAY is answered before the hub's open reaches the device.
                for (int i = 0; i < 100 && gw.m_Device.OpenStreams == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(1, gw.m_Device.OpenStreams);
                Assert.StartsWith("RTSP/1.0 200", client.Ask("TEARDOWN", strUrl, "Session: 3\r\n"));
                Assert.True(gw.StreamsClosed());
                lock (gw.m_Device.Received)
                    Assert.Contains(gw.m_Device.Received, c => c.StartsWith("CLOSE "));
                // A 200 here, after TEARDOWN, shows the connection is still served even though its
                // stream has ended.
                Assert.StartsWith("RTSP/1.0 200", client.Ask("GET_PARAMETER", strUrl, "Session: 3\r\n"));
                // A TCP SETUP whose track is no number is refused, and the gateway goes on.
                Assert.StartsWith("RTSP/1.0 400", client.Ask("SETUP", strUrl + "/trackID=0", "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n"));
                Assert.StartsWith("RTSP/1.0 200", client.Ask("GET_PARAMETER", strUrl, "Session: 3\r\n"));
            }
        }

        [Fact]
        public void CodecChangeAtTheDeviceReachesTheDescribe()
        {
            string strUrl = gw.Url("live/" + gw.m_strCamera + "/1");
            using (RtspClient client = new RtspClient(gw.m_nRtspPort))
            {
                client.Ask("OPTIONS", strUrl);
                Assert.Contains("a=framerate:5\r\n", client.Ask("DESCRIBE", strUrl, "", "secret"));
                gw.m_Device.ChangeCodec(1);
                string strSdp = "";
                // A DESCRIBE does not show the new codec straight away, so the loop repeats it up
                // to 50 times at 100 ms, about 5 seconds, until framerate 10 appears.
                for (int i = 0; i < 50 && !strSdp.Contains("a=framerate:10\r\n"); i++, Thread.Sleep(100))
                    strSdp = client.Ask("DESCRIBE", strUrl);
                Assert.Contains("a=framerate:10\r\n", strSdp);
            }
        }

        [FfprobeFact]
        public void PlaybackOverUdpSendsTheFramesToTheirTracksPort()
        {
            // The quotes are escaped twice because the JSON is passed inside the argument string
            // of the console command.
            string strCtrl = "[{\\\"TypeName\\\":\\\"MediaCtrl\\\",\\\"Uuid\\\":\\\"" + gw.m_strCamera + "\\\"}]";
            gw.Console("--wait 1 CMD_DEVICE_RECORD_START NONE " + strCtrl);
            DateTime tStart = DateTime.UtcNow;
            Thread.Sleep(3000);
            gw.Console("--wait 1 CMD_DEVICE_RECORD_STOP NONE " + strCtrl);
            // The range covers the three seconds recorded above, truncated to whole seconds in the
            // form yyyyMMddTHHmmssZ-yyyyMMddTHHmmssZ.
            string strRange = tStart.ToString("yyyyMMdd'T'HHmmss") + "Z-" + tStart.AddSeconds(3).ToString("yyyyMMdd'T'HHmmss") + "Z";
            // ffprobe sets up every track of the playback SDP, each on its own client port.
            var ffprobe = Gateway.Start("ffprobe", "-v error -rw_timeout 15000000 -probesize 32 -rtsp_transport udp -select_streams v:0 -show_entries frame=width,height -of csv -read_intervals %+#3 \"" + gw.Url("playback/" + gw.m_strCamera + "/1/" + strRange, true) + "\"");
            // A probe that hangs is killed after 30 seconds, and the check below reads whatever it
            // wrote before then.
            if (!ffprobe.WaitForExit(30000))
                ffprobe.Kill();
            // Because -read_intervals %+#3 limits the probe to three frames, exactly three 320x240
            // lines are expected.
            Assert.Equal(new[] { "frame,320,240", "frame,320,240", "frame,320,240" }, ffprobe.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray());
        }
    }
}
