/*
 * Parses one RTSP request text into public fields that the session reads. The request line is
 * found first, then its URI path is split into segments for mode, camera, profile and options.
 * Next the headers up to the blank line are read, so a header such as Range overrides a value
 * taken from the URI. At the end, authInfo and validRequest sum up whether credentials are present
 * and whether the request is usable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using CommonLib;

namespace DllRtspServerMan
{
    /// <summary>
    /// Tracks of the SDP; each value is also the interleaved channel its RTP goes on (RTCP: +1).
    /// </summary>
    public enum TRACK_TYPE : uint
    {
        /// <summary>
        /// The values are even, so the RTCP channel (value + 1) never collides with the next track;
        /// for example, H.264 uses channels 2 and 3.
        /// </summary>
        VIDEO_JPEG = 0,
        VIDEO_H264 = 2,
        VIDEO_H265 = 4,
        AUDIO_G711 = 6,
    }

    /// <summary>
    /// One RTSP request as the session reads it. The address is
    /// rtsp://host:port/&lt;live|playback&gt;/&lt;camera uuid&gt;/&lt;profile&gt;[/option...][/&lt;track&gt;];
    /// options: IFrame, LimitNonKeyFrame, &lt;start&gt;-&lt;end&gt; (yyyyMMddTHHmmss[Z], the playback range),
    /// TrackID=n, Transcode=n, Password=pw1,pw2,pw3 (additional passwords). A "Range: clock=" header
    /// overrides the range, "Scale:" gives the speed. The reply is built into m_sReply.
    /// </summary>
    internal class RtspRequest : BaseObj
    {
        /// <summary>
        /// The pattern is not anchored, so Match finds the first request line anywhere in the
        /// buffer; the trailing \r\n means only a complete line matches.
        /// </summary>
        private static readonly Regex s_RequestLine = new Regex(@"(OPTIONS|DESCRIBE|SETUP|PLAY|PAUSE|TEARDOWN|GET_PARAMETER|SET_PARAMETER) (\S+) RTSP/1\.0\r\n");
        /// <summary>
        /// Each end needs eight date digits, a T and six time digits; a Z suffix is accepted and
        /// ignored.
        /// </summary>
        private static readonly Regex s_Range = new Regex(@"^(\d{8}T\d{6})Z?-(\d{8}T\d{6})Z?$");

        public string m_sCommand = "";
        public string m_sUri = "";
        public List<string> m_lstPrefix = new List<string>();
        public int m_nSeq = 0;
        public string m_sSession = "";
        public string m_sReply = "";
        /// <summary>
        /// Stays false when no request line is found, because the constructor then returns with
        /// every field at its default.
        /// </summary>
        public bool validRequest = false;

        // Digest answer (Authorization header)
        public bool authInfo = false;
        public string username = "";
        public string uri = "";
        public string response = "";

        // Transport header
        public bool m_bRTPOnTcp = true;
        public int m_nClientRtpPort = 0;
        public int m_nClientRtcpPort = 0;

        public Guid cameraUID = Guid.Empty;
        public uint profile = 1;

        // Playback
        public bool m_bPlayback = false;
        public SYSTEM_TIME m_tStartTime = new SYSTEM_TIME();
        public SYSTEM_TIME m_tEndTime = new SYSTEM_TIME();
        public int scale = 1;
        public int trackID = -1;
        public TRANSCODER_PROFILE_TYPE transcoderProfile = TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NONE;
        public string[] arrStrMultiPw = new string[0];
        public bool m_bLimitNonKeyFrame = false;

        /// <summary>
        /// Parses the first request in the text (anything before it, e.g. interleaved RTCP, is
        /// skipped). A session already authorised needs no credentials, so authInfo is true.
        /// </summary>
        public RtspRequest(string text, bool alreadyAuthorised)
        {
            Match line = s_RequestLine.Match(text);
            if (!line.Success)
                return;
            m_sCommand = line.Groups[1].Value;
            m_sUri = line.Groups[2].Value;
            ParseUri(m_sUri);

            // If the blank line has not arrived, nEnd is -1 and Math.Max gives an empty header
            // block, so no CSeq is read and the request is invalid.
            int nEnd = text.IndexOf("\r\n\r\n", line.Index);
            string[] arrHeader = text.Substring(line.Index + line.Length, Math.Max(0, nEnd - line.Index - line.Length)).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            bool bSeq = false;
            foreach (string strHeader in arrHeader)
            {
                // Lines without a colon are skipped; header names are matched case-insensitively,
                // and a repeated header overwrites the earlier one.
                int nColon = strHeader.IndexOf(':');
                if (nColon < 0)
                    continue;
                string strValue = strHeader.Substring(nColon + 1).Trim();
                switch (strHeader.Substring(0, nColon).Trim().ToLowerInvariant())
                {
                    case "cseq":
                        // A CSeq that is not a number leaves bSeq false and m_nSeq 0.
                        bSeq = Int32.TryParse(strValue, out m_nSeq);
                        break;
                    case "session":
                        // Only the session id is kept; for example, "12345678;timeout=60" gives
                        // "12345678".
                        m_sSession = strValue.Split(';')[0];
                        break;
                    case "authorization":
                        ParseDigest(strValue);
                        break;
                    case "transport":
                        ParseTransport(strValue);
                        break;
                    case "range":
                        // Only clock= ranges are read; other range forms such as npt= leave the
                        // range from the URI unchanged.
                        if (strValue.StartsWith("clock=", StringComparison.OrdinalIgnoreCase))
                            ParseRange(strValue.Substring(6));
                        break;
                    case "scale":
                        double dScale;
                        if (Double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dScale))
                            scale = (int)Math.Round(dScale);
                        break;
                }
            }

            // All three digest fields must be non-empty; realm and nonce are not needed for this
            // flag.
            authInfo = alreadyAuthorised || (username != "" && uri != "" && response != "");
            // Requests on a stream must name its camera.
            bool bCamera = m_sCommand != "DESCRIBE" && m_sCommand != "SETUP" && m_sCommand != "PLAY" || cameraUID != Guid.Empty;
            validRequest = bSeq && bCamera;
        }

        private void ParseUri(string strUri)
        {
            string strPath = strUri;
            int nScheme = strPath.IndexOf("://");
            if (nScheme >= 0)
            {
                int nPath = strPath.IndexOf('/', nScheme + 3);
                strPath = nPath < 0 ? "" : strPath.Substring(nPath);
            }
            m_lstPrefix.AddRange(strPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

            if (m_lstPrefix.Count > 0)
                m_bPlayback = String.Compare(m_lstPrefix[0], "playback", true) == 0;
            if (m_lstPrefix.Count > 1)
                Guid.TryParse(m_lstPrefix[1], out cameraUID);
            if (m_lstPrefix.Count > 2)
                UInt32.TryParse(m_lstPrefix[2], out profile);

            // Options start at the fourth segment and may come in any order.
            for (int nIndex = 3; nIndex < m_lstPrefix.Count; nIndex++)
            {
                string strOption = m_lstPrefix[nIndex];
                int nEqual = strOption.IndexOf('=');
                string strKey = nEqual < 0 ? strOption : strOption.Substring(0, nEqual);
                // Only the value is unescaped; the key is compared case-insensitively.
                string strValue = nEqual < 0 ? "" : Uri.UnescapeDataString(strOption.Substring(nEqual + 1));
                switch (strKey.ToLowerInvariant())
                {
                    case "limitnonkeyframe":
                        m_bLimitNonKeyFrame = true;
                        break;
                    case "trackid":
                        // A value that is not a number sets trackID to 0, not -1.
                        Int32.TryParse(strValue, out trackID);
                        break;
                    case "transcode":
                        UInt32 nProfile;
                        if (UInt32.TryParse(strValue, out nProfile))
                            transcoderProfile = (TRANSCODER_PROFILE_TYPE)nProfile;
                        break;
                    case "password":
                        arrStrMultiPw = strValue.Split(',');
                        break;
                    default:
                        // Any other segment is tried as a start-end range; a segment that does not
                        // match the range pattern changes nothing.
                        ParseRange(strOption);
                        break;
                }
            }
        }

        private void ParseDigest(string strValue)
        {
            // Other schemes leave the digest fields empty, so authInfo is false unless the session
            // is already authorised.
            if (!strValue.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
                return;
            foreach (Match m in Regex.Matches(strValue.Substring(7), "(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|([^,\\s]*))"))
            {
                // Group 2 holds a quoted value, which may contain commas; group 3 holds a bare
                // value.
                string strField = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                switch (m.Groups[1].Value.ToLowerInvariant())
                {
                    case "username": username = strField; break;
                    case "uri": uri = strField; break;
                    case "response": response = strField; break;
                }
            }
        }

        /// <summary>
        /// RTP/AVP/TCP (or interleaved=) is interleaved on this connection; otherwise UDP to
        /// client_port=rtp-rtcp.
        /// </summary>
        private void ParseTransport(string strValue)
        {
            // Anything else, such as plain RTP/AVP without interleaved=, means UDP to the client's
            // ports.
            m_bRTPOnTcp = strValue.IndexOf("RTP/AVP/TCP", StringComparison.OrdinalIgnoreCase) >= 0 || strValue.IndexOf("interleaved=", StringComparison.OrdinalIgnoreCase) >= 0;
            Match m = Regex.Match(strValue, @"client_port=(\d+)(?:-(\d+))?");
            if (m.Success)
            {
                m_nClientRtpPort = Int32.Parse(m.Groups[1].Value);
                // With only one port given, RTCP is taken as the next one; for example,
                // client_port=5000 gives 5000 and 5001.
                m_nClientRtcpPort = m.Groups[2].Success ? Int32.Parse(m.Groups[2].Value) : m_nClientRtpPort + 1;
            }
        }

        private void ParseRange(string strValue)
        {
            Match m = s_Range.Match(strValue);
            if (!m.Success)
                return;
            m_tStartTime = ToSystemTime(m.Groups[1].Value);
            m_tEndTime = ToSystemTime(m.Groups[2].Value);
        }

        private static SYSTEM_TIME ToSystemTime(string strTime)
        {
            DateTime t = DateTime.ParseExact(strTime, "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            // The precision is whole seconds, so milliseconds are always 0.
            return new SYSTEM_TIME(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, 0);
        }
    }
}
