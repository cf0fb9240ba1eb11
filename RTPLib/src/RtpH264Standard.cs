using System;
using System.Collections.Generic;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// H.264 over RTP (RFC 6184, packetization mode 1): a NAL that fits one packet goes as a
    /// single NAL unit packet, a larger one as FU-A fragments. 90 kHz timestamps from the
    /// frame's millisecond m_nTimeStamp; the marker bit ends each frame.
    /// </summary>
    public static class RtpH264Standard
    {
        /// <summary>
        /// Full NAL search: every start code of the frame splits it, multi-slice frames included.
        /// </summary>
        public static List<byte[]> GetH264(MediaObj MedObj, ref UInt16 nSequenceNumber)
        {
            return Packetize(MedObj, ref nSequenceNumber, null, false);
        }

        /// <summary>
        /// Quicker search: NALs are split only up to the first slice (types 1-5), which runs to the
        /// end of the frame unscanned. Slices after it stay inside that one NAL.
        /// </summary>
        public static List<byte[]> GetH264_2(MediaObj MedObj, ref UInt16 nSequenceNumber)
        {
            return Packetize(MedObj, ref nSequenceNumber, null, true);
        }

        internal static List<byte[]> Packetize(MediaObj MedObj, ref UInt16 nSequenceNumber, byte[] btExtension, bool bQuick)
        {
            RtpBuilder rtp = new RtpBuilder(MedObj, PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H264, btExtension);
            Func<byte, bool> IsSlice = null;
            if (bQuick)
                IsSlice = btHeader => (btHeader & 0x1F) >= 1 && (btHeader & 0x1F) <= 5;

            foreach (BaseFrame frame in MedObj.m_lstFrame)
            {
                rtp.m_nTimeStamp = unchecked(frame.m_nTimeStamp * 90u);
                foreach (int[] nal in NalParser.Split(frame.m_btFrame, IsSlice))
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

            // FU indicator keeps F and NRI with type 28; FU header has S, E and the NAL type.
            // The NAL header byte itself is not sent; the receiver rebuilds it from both.
            byte btIndicator = (byte)((bt[nOffset] & 0xE0) | 28);
            byte btType = (byte)(bt[nOffset] & 0x1F);
            int nPos = nOffset + 1, nEnd = nOffset + nLength;
            while (nPos < nEnd)
            {
                int nCount = Math.Min(rtp.MaxPayload - 2, nEnd - nPos);
                byte btFuHeader = btType;
                if (nPos == nOffset + 1)
                    btFuHeader |= 0x80;
                if (nPos + nCount == nEnd)
                    btFuHeader |= 0x40;
                rtp.Add(ref nSequenceNumber, new byte[] { btIndicator, btFuHeader }, bt, nPos, nCount);
                nPos += nCount;
            }
        }
    }

    /// <summary>
    /// RtpH264Standard with the recording time in every packet's header extension
    /// (RtpBuilder.RecTimeExtension).
    /// </summary>
    public static class RtpH264StandardRectime
    {
        public static List<byte[]> GetH264(MediaObj MedObj, ref UInt16 nSequenceNumber, UInt32 nRecTime, Int16 nTimeOffset)
        {
            return RtpH264Standard.Packetize(MedObj, ref nSequenceNumber, RtpBuilder.RecTimeExtension(nRecTime, nTimeOffset), false);
        }
    }
}
