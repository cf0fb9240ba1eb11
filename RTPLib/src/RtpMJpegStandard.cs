using System;
using System.Collections.Generic;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// JPEG over RTP (RFC 2435). The frame's JFIF markers give the size, the sampling (type 0 for
    /// 4:2:2, type 1 for 4:2:0; +64 with a restart interval) and the quantization tables, sent
    /// in-band with Q=255 in the first packet. The payload is the entropy-coded scan up to EOI.
    /// Frames RFC 2435 cannot carry (not baseline, not 3 components 2x1/2x2,1x1,1x1) give no
    /// packets.
    /// </summary>
    public static class RtpMJpegStandard
    {
        public static List<byte[]> GetMJPEG(MediaObj MedObj, ref UInt16 nSequenceNumber)
        {
            return Packetize(MedObj, ref nSequenceNumber, null);
        }

        internal static List<byte[]> Packetize(MediaObj MedObj, ref UInt16 nSequenceNumber, byte[] btExtension)
        {
            RtpBuilder rtp = new RtpBuilder(MedObj, PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_MJPEG, btExtension);
            foreach (BaseFrame frame in MedObj.m_lstFrame)
            {
                rtp.m_nTimeStamp = unchecked(frame.m_nTimeStamp * 90u);
                AddJpeg(rtp, ref nSequenceNumber, frame.m_btFrame);
                rtp.EndFrame();
            }
            return rtp.m_lstPacket;
        }

        private static void AddJpeg(RtpBuilder rtp, ref UInt16 nSequenceNumber, byte[] bt)
        {
            if (bt.Length < 4 || bt[0] != 0xFF || bt[1] != 0xD8)
                return;

            byte[][] btTables = new byte[4][];
            int nWidth = 0, nHeight = 0, nType = -1, nRestart = 0, nScan = -1;
            int i = 2;
            while (nScan < 0 && i + 4 <= bt.Length && bt[i] == 0xFF)
            {
                byte btMarker = bt[i + 1];
                if (btMarker == 0xFF)   // fill byte
                {
                    i++;
                    continue;
                }
                int nLength = (bt[i + 2] << 8) | bt[i + 3];
                int p = i + 4, nSegEnd = i + 2 + nLength;
                switch (btMarker)
                {
                    case 0xDB:  // DQT: one or more tables, Pq/Tq then 64 or 128 bytes each
                        while (p < nSegEnd)
                        {
                            int nSize = (bt[p] >> 4) == 1 ? 128 : 64;
                            btTables[bt[p] & 0x03] = Sub(bt, p + 1, nSize);
                            p += 1 + nSize;
                        }
                        break;
                    case 0xC0:  // SOF0 / SOF1: P, Y, X, Nf, then per component Ci, HiVi, Tqi
                    case 0xC1:
                        nHeight = (bt[p + 1] << 8) | bt[p + 2];
                        nWidth = (bt[p + 3] << 8) | bt[p + 4];
                        if (bt[p + 5] == 3 && bt[p + 10] == 0x11 && bt[p + 13] == 0x11)
                            nType = bt[p + 7] == 0x21 ? 0 : (bt[p + 7] == 0x22 ? 1 : -1);
                        break;
                    case 0xDD:  // DRI
                        nRestart = (bt[p] << 8) | bt[p + 1];
                        break;
                    case 0xDA:  // SOS: the scan follows its header
                        nScan = nSegEnd;
                        break;
                }
                i = nSegEnd;
            }
            if (nType < 0 || nScan < 0 || nScan > bt.Length)
                return;

            int nEnd = bt.Length;
            if (nEnd - nScan >= 2 && bt[nEnd - 2] == 0xFF && bt[nEnd - 1] == 0xD9)
                nEnd -= 2;

            // Quantization table header: MBZ, precision bit per table (1 = 16-bit), length.
            List<byte> lstQuant = new List<byte>();
            byte btPrecision = 0;
            int nTable = 0;
            foreach (byte[] btTable in btTables)
            {
                if (btTable == null)
                    continue;
                if (btTable.Length == 128)
                    btPrecision |= (byte)(1 << nTable);
                lstQuant.AddRange(btTable);
                nTable++;
            }
            lstQuant.InsertRange(0, new byte[] { 0, btPrecision, (byte)(lstQuant.Count >> 8), (byte)lstQuant.Count });

            int nOffset = 0, nData = nEnd - nScan;
            while (nOffset < nData)
            {
                // Main header: type-specific, 24-bit fragment offset, type, Q, width/8, height/8;
                // then the restart marker header (F=L=1, count 0x3FFF) and, first, the tables.
                List<byte> lstPrefix = new List<byte> { 0, (byte)(nOffset >> 16), (byte)(nOffset >> 8), (byte)nOffset,
                    (byte)(nRestart > 0 ? nType + 64 : nType), 255, (byte)(nWidth >> 3), (byte)(nHeight >> 3) };
                if (nRestart > 0)
                    lstPrefix.AddRange(new byte[] { (byte)(nRestart >> 8), (byte)nRestart, 0xFF, 0xFF });
                if (nOffset == 0)
                    lstPrefix.AddRange(lstQuant);

                int nCount = Math.Min(rtp.MaxPayload - lstPrefix.Count, nData - nOffset);
                rtp.Add(ref nSequenceNumber, lstPrefix.ToArray(), bt, nScan + nOffset, nCount);
                nOffset += nCount;
            }
        }

        private static byte[] Sub(byte[] bt, int nOffset, int nCount)
        {
            byte[] btSub = new byte[nCount];
            Buffer.BlockCopy(bt, nOffset, btSub, 0, nCount);
            return btSub;
        }
    }

    /// <summary>
    /// RtpMJpegStandard with the recording time in every packet's header extension.
    /// </summary>
    public static class RtpMJpegStandardRectime
    {
        public static List<byte[]> GetMJPEG(MediaObj MedObj, ref UInt16 nSequenceNumber, UInt32 nRecTime, Int16 nTimeOffset)
        {
            return RtpMJpegStandard.Packetize(MedObj, ref nSequenceNumber, RtpBuilder.RecTimeExtension(nRecTime, nTimeOffset));
        }
    }
}
