using System;
using System.Runtime.InteropServices;

using CommonLib;
using RTPLib;

namespace DllRtspServerMan
{
    internal partial class RtspSession
    {
        private AudioTranscoder m_AudioTranscoder = new AudioTranscoder();

        /// <summary>
        /// Turns the audio frame into G.711 µ-law (the PCMU track of the SDP) in place. PCM and the
        /// other G.711 law are converted directly; other codecs are first decoded to 16-bit PCM by
        /// DecoderLib (one decoder per session, made again when the codec changes).
        /// </summary>
        private void TranscodeAudio(ref AudioFrame frame)
        {
            if (frame.m_nCodecType != CODEC_TYPE.PCM && frame.m_nCodecType != CODEC_TYPE.G711_ULAW && frame.m_nCodecType != CODEC_TYPE.G711_ALAW)
            {
                if (m_pADecID == IntPtr.Zero || m_DecCodecAudio != frame.m_nCodecType)
                {
                    if (m_pADecID != IntPtr.Zero)
                        DEC_Release(m_pADecID);
                    m_pADecID = DEC_CreateAudio(AudioCodecConv(frame.m_nCodecType));
                    m_DecCodecAudio = frame.m_nCodecType;
                    if (m_pADecID == IntPtr.Zero)
                        throw new NotSupportedException("TranscodeAudio : no decoder for " + frame.m_nCodecType);
                }
                int nHz = frame.m_nCodecType == CODEC_TYPE.CODEC_AAC ? Get_AAC_SampleFrequency(frame) : frame.m_nSampling;
                frame.m_btFrame = Decode(m_pADecID, m_nBitrate, nHz, frame.m_btFrame, ref m_btTmpDecFrame);
                frame.m_nCodecType = CODEC_TYPE.PCM;
                frame.m_nSampling = nHz;
                frame.m_nBits = 16;
            }
            m_AudioTranscoder.TranscodeToG711(ref frame, CODEC_TYPE.G711_ULAW);
        }

        /// <summary>
        /// Decodes one frame into PCM through DecoderLib; the output buffer is kept between calls.
        /// </summary>
        internal static byte[] Decode(IntPtr hDec, int nKbps, int nHz, byte[] btIn, ref byte[] btTmp)
        {
            if (btTmp == null || btTmp.Length < btIn.Length * 16)
                btTmp = new byte[btIn.Length * 16];
            GCHandle hIn = GCHandle.Alloc(btIn, GCHandleType.Pinned), hOut = GCHandle.Alloc(btTmp, GCHandleType.Pinned);
            try
            {
                int nOut = btTmp.Length;
                if (DEC_DecodeAudio(hDec, nKbps, nHz, hIn.AddrOfPinnedObject(), btIn.Length, hOut.AddrOfPinnedObject(), ref nOut) != 0)
                    throw new InvalidOperationException("TranscodeAudio : decoding failed");
                byte[] btPcm = new byte[nOut];
                Buffer.BlockCopy(btTmp, 0, btPcm, 0, nOut);
                return btPcm;
            }
            finally
            {
                hIn.Free();
                hOut.Free();
            }
        }
    }
}
