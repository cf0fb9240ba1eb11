using System;
using System.Collections.Generic;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// Builds the RTP packets (RFC 3550) of one media object: 12-byte header, optional recording
    /// time extension, payload header (prefix) and payload. Each packet takes the caller's sequence
    /// number and advances it; 65535 wraps to 0.
    /// </summary>
    internal class RtpBuilder
    {
        /// <summary>
        /// Whole RTP packet, header included; stays under the callers' 1456-byte UDP limit.
        /// </summary>
        public const int MAX_PACKET_SIZE = 1400;

        /// <summary>
        /// Header extension profile of the recording time (see RecTimeExtension).
        /// </summary>
        public const UInt16 RECTIME_EXT_PROFILE = 0x5254;

        public List<byte[]> m_lstPacket = new List<byte[]>();
        public byte m_nPayloadType;
        public UInt32 m_nTimeStamp;
        private UInt32 m_nSSRC;
        private byte[] m_btExtension;
        private int m_nFrameStart = 0;

        public RtpBuilder(MediaObj MedObj, PAYLOAD_TYPE nPayloadType, byte[] btExtension)
        {
            m_nPayloadType = (byte)nPayloadType;
            // One SSRC per media ID, so it stays the same across frames and substituted images.
            m_nSSRC = MedObj.m_nMediaID ^ 0x4D475254;
            m_btExtension = btExtension;
        }

        /// <summary>
        /// Room for payload header plus payload in one packet.
        /// </summary>
        public int MaxPayload
        {
            get { return MAX_PACKET_SIZE - 12 - (m_btExtension == null ? 0 : m_btExtension.Length); }
        }

        public void Add(ref UInt16 nSequenceNumber, byte[] btPrefix, byte[] btSrc, int nOffset, int nCount)
        {
            int nExt = m_btExtension == null ? 0 : m_btExtension.Length;
            int nPrefix = btPrefix == null ? 0 : btPrefix.Length;
            byte[] btPacket = new byte[12 + nExt + nPrefix + nCount];

            btPacket[0] = (byte)(nExt > 0 ? 0x90 : 0x80);     // V=2, X when the extension follows
            btPacket[1] = m_nPayloadType;
            PutUInt16(btPacket, 2, nSequenceNumber);
            PutUInt32(btPacket, 4, m_nTimeStamp);
            PutUInt32(btPacket, 8, m_nSSRC);
            if (nExt > 0)
                Buffer.BlockCopy(m_btExtension, 0, btPacket, 12, nExt);
            if (nPrefix > 0)
                Buffer.BlockCopy(btPrefix, 0, btPacket, 12 + nExt, nPrefix);
            Buffer.BlockCopy(btSrc, nOffset, btPacket, 12 + nExt + nPrefix, nCount);

            m_lstPacket.Add(btPacket);
            nSequenceNumber++;
        }

        /// <summary>
        /// Sets the marker bit on the last packet added since the previous call (the end of a
        /// video frame).
        /// </summary>
        public void EndFrame()
        {
            if (m_lstPacket.Count > m_nFrameStart)
                m_lstPacket[m_lstPacket.Count - 1][1] |= 0x80;
            m_nFrameStart = m_lstPacket.Count;
        }

        /// <summary>
        /// Header extension carrying the recording time: profile RECTIME_EXT_PROFILE, length 2
        /// words, then time_t (UTC seconds, 32 bits), the local offset from UTC in minutes (signed
        /// 16 bits) and 16 zero bits; all big-endian.
        /// </summary>
        public static byte[] RecTimeExtension(UInt32 nRecTime, Int16 nTimeOffset)
        {
            byte[] btExt = new byte[12];
            PutUInt16(btExt, 0, RECTIME_EXT_PROFILE);
            PutUInt16(btExt, 2, 2);
            PutUInt32(btExt, 4, nRecTime);
            PutUInt16(btExt, 8, (UInt16)nTimeOffset);
            return btExt;
        }

        public static void PutUInt16(byte[] bt, int nIndex, UInt16 nValue)
        {
            bt[nIndex] = (byte)(nValue >> 8);
            bt[nIndex + 1] = (byte)nValue;
        }

        public static void PutUInt32(byte[] bt, int nIndex, UInt32 nValue)
        {
            PutUInt16(bt, nIndex, (UInt16)(nValue >> 16));
            PutUInt16(bt, nIndex + 2, (UInt16)nValue);
        }
    }
}
