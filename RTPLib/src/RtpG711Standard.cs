using System;
using System.Collections.Generic;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// G.711 over RTP (RFC 3551): µ-law as PCMU (payload type 0), A-law as PCMA (8), 8 kHz clock
    /// from the frame's millisecond m_nTimeStamp, one byte per sample. A frame longer than one
    /// packet is split; each part's timestamp counts the samples before it. The marker bit is not
    /// set: it marks a talkspurt after silence, and the stream sends no silence gaps.
    /// </summary>
    public static class RtpG711Standard
    {
        private const byte PAYLOAD_TYPE_PCMA = 8;

        public static List<byte[]> GetG711(MediaObj MedObj, ref UInt16 nSequenceNumber)
        {
            return Packetize(MedObj, ref nSequenceNumber, null);
        }

        internal static List<byte[]> Packetize(MediaObj MedObj, ref UInt16 nSequenceNumber, byte[] btExtension)
        {
            RtpBuilder rtp = new RtpBuilder(MedObj, PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO, btExtension);
            foreach (BaseFrame frame in MedObj.m_lstFrame)
            {
                rtp.m_nPayloadType = frame.m_nCodecType == CODEC_TYPE.G711_ALAW ? PAYLOAD_TYPE_PCMA : (byte)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO;
                UInt32 nTimeStamp = unchecked(frame.m_nTimeStamp * 8u);
                for (int nOffset = 0; nOffset < frame.m_btFrame.Length; nOffset += rtp.MaxPayload)
                {
                    rtp.m_nTimeStamp = unchecked(nTimeStamp + (UInt32)nOffset);
                    rtp.Add(ref nSequenceNumber, null, frame.m_btFrame, nOffset, Math.Min(rtp.MaxPayload, frame.m_btFrame.Length - nOffset));
                }
            }
            return rtp.m_lstPacket;
        }
    }

    /// <summary>
    /// RtpG711Standard with the recording time in every packet's header extension.
    /// </summary>
    public static class RtpG711StandardRectime
    {
        public static List<byte[]> GetG711(MediaObj MedObj, ref UInt16 nSequenceNumber, UInt32 nRecTime, Int16 nTimeOffset)
        {
            return RtpG711Standard.Packetize(MedObj, ref nSequenceNumber, RtpBuilder.RecTimeExtension(nRecTime, nTimeOffset));
        }
    }
}
