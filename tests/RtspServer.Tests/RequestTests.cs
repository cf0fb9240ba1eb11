/*
 * Feeds hand-written RTSP requests to RtspRequest and checks the fields it parses. The address
 * gives camera, profile, playback range and options; the headers give transport, Range, Scale,
 * Session, CSeq and digest fields. The tests also check when a request counts as valid. Parse
 * builds a request line, headers and a blank line followed by two NUL characters, and passes
 * whether the connection is already authorised.
 */
using System;
using DllRtspServerMan;
using Xunit;

namespace RtspServer.Tests
{
    /// <summary>
    /// The request parser's rules: address, transport, range and scale, digest fields, validity.
    /// </summary>
    public class RequestTests
    {
        const string Cam = "3684e7ef-0abe-4e7b-bf5c-2beadbbcade8";

        static RtspRequest Parse(string strLine, string strHeaders = "CSeq: 7\r\n", bool bAuthorised = false)
        {
            return new RtspRequest(strLine + " RTSP/1.0\r\n" + strHeaders + "\r\n\0\0", bAuthorised);
        }

        [Fact]
        public void AddressNamesCameraProfileRangeAndOptions()
        {
            // Path segments after the host: playback, camera, profile 2, IFrame, range,
            // LimitNonKeyFrame, TrackID=3, Transcode=2, Password=a,b and a trailing 6.
            RtspRequest r = Parse("PLAY rtsp://h:1/playback/" + Cam + "/2/IFrame/20261214T063000Z-20261214T064500Z/LimitNonKeyFrame/TrackID=3/Transcode=2/Password=a,b/6");
            Assert.True(r.validRequest && r.m_bPlayback && r.m_bLimitNonKeyFrame);
            Assert.Equal(new Guid(Cam), r.cameraUID);
            Assert.Equal(2u, r.profile);
            // m_lstPrefix keeps the path segments in order, so index 3 is the one after playback,
            // camera and profile.
            Assert.Equal("IFrame", r.m_lstPrefix[3]);
            Assert.Equal("6", r.m_lstPrefix[r.m_lstPrefix.Count - 1]);
            Assert.Equal(new DateTime(2026, 12, 14, 6, 30, 0), r.m_tStartTime.ToDateTime());
            Assert.Equal(new DateTime(2026, 12, 14, 6, 45, 0), r.m_tEndTime.ToDateTime());
            Assert.Equal(3, r.trackID);
            // Transcode=2 maps to the low transcoder profile.
            Assert.Equal(CommonLib.TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_LOW, r.transcoderProfile);
            // A comma in Password yields several passwords.
            Assert.Equal(new[] { "a", "b" }, r.arrStrMultiPw);
            Assert.False(Parse("DESCRIBE rtsp://h:1/live/" + Cam).m_bPlayback);
        }

        [Fact]
        public void TransportIsInterleavedOrUdpToTheClientPorts()
        {
            RtspRequest tcp = Parse("SETUP rtsp://h/live/" + Cam + "/1/0", "CSeq: 3\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n");
            Assert.True(tcp.m_bRTPOnTcp);
            RtspRequest udp = Parse("SETUP rtsp://h/live/" + Cam + "/1/0", "CSeq: 3\r\nTransport: RTP/AVP;unicast;client_port=5000-5001\r\n");
            Assert.False(udp.m_bRTPOnTcp);
            // client_port=5000-5001 splits into the RTP and the RTCP port.
            Assert.Equal(5000, udp.m_nClientRtpPort);
            Assert.Equal(5001, udp.m_nClientRtcpPort);
        }

        [Fact]
        public void RangeHeaderOverridesTheAddressAndScaleIsRounded()
        {
            // The address range has no Z suffix, and the Range header's clock= value replaces its
            // start with 07:00.
            RtspRequest r = Parse("PLAY rtsp://h/playback/" + Cam + "/1/20261214T063000-20261214T064500", "CSeq: 4\r\nSession: 3;timeout=60\r\nRange: clock=20261214T070000Z-20261214T071000Z\r\nScale: -2.0\r\n");
            Assert.Equal(new DateTime(2026, 12, 14, 7, 0, 0), r.m_tStartTime.ToDateTime());
            // -2.0 is read as the integer -2.
            Assert.Equal(-2, r.scale);
            // Parameters after the semicolon in Session are dropped.
            Assert.Equal("3", r.m_sSession);
            Assert.Equal(4, r.m_nSeq);
        }

        [Fact]
        public void DigestFieldsAreReadAndIncompleteOnesAreNoCredentials()
        {
            RtspRequest r = Parse("DESCRIBE rtsp://h/live/" + Cam + "/1", "CSeq: 2\r\nAuthorization: Digest username=\"admin\", realm=\"MediaGateway\", nonce=\"AB\", uri=\"rtsp://h/live/x\", response=\"0f1e\"\r\n");
            Assert.True(r.authInfo);
            Assert.Equal("admin", r.username);
            Assert.Equal("rtsp://h/live/x", r.uri);
            Assert.Equal("0f1e", r.response);
            // Username and uri without realm, nonce and response leave authInfo false.
            Assert.False(Parse("OPTIONS *", "CSeq: 1\r\nAuthorization: Digest username=\"admin\", uri=\"*\"\r\n").authInfo);
            // An already authorised connection counts as having credentials without any header.
            Assert.True(Parse("OPTIONS *", "CSeq: 1\r\n", true).authInfo);
        }

        [Fact]
        public void RequestNeedsCSeqAndAStreamRequestItsCamera()
        {
            Assert.True(Parse("OPTIONS *").validRequest);
            // A request with no CSeq header is invalid.
            Assert.False(Parse("OPTIONS *", "").validRequest);
            // A stream address whose camera segment is not a GUID is invalid.
            Assert.False(Parse("DESCRIBE rtsp://h/live/not-a-camera/1").validRequest);
            Assert.False(new RtspRequest("HELLO\r\n\r\n", false).validRequest);
            // Interleaved RTCP in front of the request is skipped.
            Assert.Equal("GET_PARAMETER", new RtspRequest("$\u0001\u0000\u0004abcdGET_PARAMETER rtsp://h/live/" + Cam + "/1 RTSP/1.0\r\nCSeq: 9\r\n\r\n", true).m_sCommand);
        }
    }
}
