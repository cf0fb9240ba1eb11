using System;

namespace RTPLib
{
    /// <summary>
    /// RTP payload types the packetizers write (RFC 3551 static 0 and 26; 98 is the dynamic type
    /// the RTSP SDP announces for H.264 and for H.265). Callers also key their sequence counters
    /// by these values.
    /// </summary>
    public enum PAYLOAD_TYPE : byte
    {
        RTP_PAYLOAD_TYPE_AUDIO = 0,     // PCMU; A-law frames go out as PCMA (8)
        RTP_PAYLOAD_TYPE_MJPEG = 26,
        RTP_PAYLOAD_TYPE_H264 = 98,
        RTP_PAYLOAD_TYPE_H265 = 98,
    }

    public enum ERR_CODE
    {
        SUCCESS = 0,
    }
}
