using System;
using System.Collections.Generic;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// H.265 over RTP (RFC 7798): a NAL that fits one packet goes as a single NAL unit packet, a
    /// larger one as fragmentation units (type 49). 90 kHz timestamps; the marker bit ends each
    /// frame.
    /// </summary>
    public static class RtpH265Standard
    {
        public static List<byte[]> GetH265(MediaObj MedObj, ref UInt16 nSequenceNumber)
        {
            return Packetize(MedObj, ref nSequenceNumber, null);
        }

        internal static List<byte[]> Packetize(MediaObj MedObj, ref UInt16 nSequenceNumber, byte[] btExtension)
        {
            RtpBuilder rtp = new RtpBuilder(MedObj, PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H265, btExtension);
            foreach (BaseFrame frame in MedObj.m_lstFrame)
            {
                rtp.m_nTimeStamp = unchecked(frame.m_nTimeStamp * 90u);
                foreach (int[] nal in NalParser.Split(frame.m_btFrame, null))
                    AddNal(rtp, ref nSequenceNumber, frame.m_btFrame, nal[0], nal[1]);
                rtp.EndFrame();
            }
            return rtp.m_lstPacket;
        }

        private static void AddNal(RtpBuilder rtp, ref UInt16 nSequenceNumber, byte[] bt, int nOffset, int nLength)
        {
            if (nLength <= rtp.MaxPayload)
            {
                rtp.Add(ref nSequenceNumber, null, bt, nOffset, nLength);
                return;
            }

            // Payload header: the NAL's 2-byte header with type 49 (F, LayerId and TID kept);
            // FU header: S, E and the NAL type. The NAL header is not sent again.
            byte btHeader0 = (byte)((bt[nOffset] & 0x81) | (49 << 1));
            byte btHeader1 = bt[nOffset + 1];
            byte btType = (byte)((bt[nOffset] >> 1) & 0x3F);
            int nPos = nOffset + 2, nEnd = nOffset + nLength;
            while (nPos < nEnd)
            {
                int nCount = Math.Min(rtp.MaxPayload - 3, nEnd - nPos);
                byte btFuHeader = btType;
                if (nPos == nOffset + 2)
                    btFuHeader |= 0x80;
                if (nPos + nCount == nEnd)
                    btFuHeader |= 0x40;
                rtp.Add(ref nSequenceNumber, new byte[] { btHeader0, btHeader1, btFuHeader }, bt, nPos, nCount);
                nPos += nCount;
            }
        }
    }

    /// <summary>
    /// RtpH265Standard with the recording time in every packet's header extension.
    /// </summary>
    public static class RtpH265StandardRectime
    {
        public static List<byte[]> GetH265(MediaObj MedObj, ref UInt16 nSequenceNumber, UInt32 nRecTime, Int16 nTimeOffset)
        {
            return RtpH265Standard.Packetize(MedObj, ref nSequenceNumber, RtpBuilder.RecTimeExtension(nRecTime, nTimeOffset));
        }
    }
}
