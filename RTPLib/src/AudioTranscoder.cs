using System;

using CommonLib;

namespace RTPLib
{
    /// <summary>
    /// Turns an audio frame into G.711 in place (the callers packetize the same object after):
    /// linear PCM (16-bit little-endian signed, or 8-bit unsigned; any channels and rate) is mixed
    /// to mono, brought to 8 kHz and encoded; µ-law and A-law are converted into each other.
    /// Other codecs need a decoder this library lacks: NotSupportedException (the callers log it
    /// and send the frame as it is).
    /// </summary>
    public class AudioTranscoder
    {
        private const int G711_SAMPLING = 8000;

        public void TranscodeToG711(ref AudioFrame frame, CODEC_TYPE nTarget = CODEC_TYPE.G711_ULAW)
        {
            if (frame.m_nCodecType == nTarget)
                return;

            byte[] btSrc = frame.m_btFrame;
            int[] nSamples;
            if (frame.m_nCodecType == CODEC_TYPE.G711_ULAW || frame.m_nCodecType == CODEC_TYPE.G711_ALAW)
            {
                nSamples = new int[btSrc.Length];
                for (int i = 0; i < btSrc.Length; i++)
                    nSamples[i] = frame.m_nCodecType == CODEC_TYPE.G711_ULAW ? MuLawDecode(btSrc[i]) : ALawDecode(btSrc[i]);
            }
            else if (frame.m_nCodecType == CODEC_TYPE.PCM)
            {
                nSamples = ToMono8k(btSrc, frame.m_nBits, Math.Max(1, frame.m_nChannel), frame.m_nSampling);
            }
            else
            {
                throw new NotSupportedException(String.Format("TranscodeToG711 : no decoder for {0}", frame.m_nCodecType));
            }

            byte[] btDst = new byte[nSamples.Length];
            for (int i = 0; i < nSamples.Length; i++)
                btDst[i] = nTarget == CODEC_TYPE.G711_ALAW ? ALawEncode(nSamples[i]) : MuLawEncode(nSamples[i]);

            frame.m_btFrame = btDst;
            frame.m_nCodecType = nTarget == CODEC_TYPE.G711_ALAW ? CODEC_TYPE.G711_ALAW : CODEC_TYPE.G711_ULAW;
            frame.m_nChannel = 1;
            frame.m_nSampling = G711_SAMPLING;
            frame.m_nBits = 8;
        }

        /// <summary>
        /// Averages the channels of each sample, then each output sample averages the input
        /// samples of its 1/8000 s (a box filter against aliasing when the rate drops).
        /// </summary>
        private static int[] ToMono8k(byte[] bt, int nBits, int nChannel, int nSampling)
        {
            int nBytes = nBits == 8 ? 1 : 2;
            int nIn = bt.Length / (nBytes * nChannel);
            int[] nMono = new int[nIn];
            for (int i = 0; i < nIn; i++)
            {
                int nSum = 0;
                for (int c = 0; c < nChannel; c++)
                {
                    int p = (i * nChannel + c) * nBytes;
                    nSum += nBytes == 1 ? (bt[p] - 128) << 8 : (Int16)(bt[p] | (bt[p + 1] << 8));
                }
                nMono[i] = nSum / nChannel;
            }

            int nOut = (int)((long)nIn * G711_SAMPLING / nSampling);
            int[] nResult = new int[nOut];
            for (int j = 0; j < nOut; j++)
            {
                int a = (int)((long)j * nSampling / G711_SAMPLING);
                int b = Math.Max(a + 1, (int)((long)(j + 1) * nSampling / G711_SAMPLING));
                long nSum = 0;
                for (int k = a; k < b; k++)
                    nSum += nMono[Math.Min(k, nIn - 1)];
                nResult[j] = (int)(nSum / (b - a));
            }
            return nResult;
        }

        // G.711 µ-law: bias 0x84, clip 32635, 8 segments of 16 steps, bits inverted.
        private static byte MuLawEncode(int nPcm)
        {
            int nSign = (nPcm >> 8) & 0x80;
            if (nSign != 0)
                nPcm = -nPcm;
            nPcm = Math.Min(nPcm, 32635) + 0x84;
            int nExp = 7;
            for (int nMask = 0x4000; (nPcm & nMask) == 0 && nExp > 0; nExp--, nMask >>= 1)
                ;
            int nMantissa = (nPcm >> (nExp + 3)) & 0x0F;
            return (byte)~(nSign | (nExp << 4) | nMantissa);
        }

        private static int MuLawDecode(byte btCode)
        {
            int u = ~btCode & 0xFF;
            int t = (((u & 0x0F) << 3) + 0x84) << ((u & 0x70) >> 4);
            return (u & 0x80) != 0 ? 0x84 - t : t - 0x84;
        }

        // G.711 A-law on the 13-bit magnitude: 8 segments, even bits inverted (xor 0x55).
        private static byte ALawEncode(int nPcm)
        {
            int nMask = 0xD5;
            nPcm >>= 3;
            if (nPcm < 0)
            {
                nMask = 0x55;
                nPcm = -nPcm - 1;
            }
            int nSeg = 0;
            while (nSeg < 8 && nPcm >= (0x20 << nSeg))
                nSeg++;
            if (nSeg >= 8)
                return (byte)(0x7F ^ nMask);
            int nValue = (nSeg << 4) | ((nSeg < 2 ? nPcm >> 1 : nPcm >> nSeg) & 0x0F);
            return (byte)(nValue ^ nMask);
        }

        private static int ALawDecode(byte btCode)
        {
            int a = btCode ^ 0x55;
            int t = (a & 0x0F) << 4;
            int nSeg = (a & 0x70) >> 4;
            t = nSeg == 0 ? t + 8 : (t + 0x108) << (nSeg - 1);
            return (a & 0x80) != 0 ? t : -t;
        }
    }
}
