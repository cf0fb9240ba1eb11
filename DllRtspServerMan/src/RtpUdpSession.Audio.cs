/*
 * Converts one audio frame in place to G.711 µ-law before it is sent. PCM and both G.711 laws go
 * straight to m_AudioTranscoder; other codecs are first decoded to PCM by a native decoder held in
 * m_pADecID, which is reused while the codec stays the same.
 */
using System;

using CommonLib;

namespace DllRtspServerMan
{
    internal partial class RtpUdpSession
    {
        /// <summary>
        /// Turns the audio frame into G.711 µ-law in place, as RtspSession does: PCM and G.711
        /// directly, other codecs decoded to PCM by DecoderLib first.
        /// </summary>
        private void TranscodeAudio(ref AudioFrame frame)
        {
            if (frame.m_nCodecType != CODEC_TYPE.PCM && frame.m_nCodecType != CODEC_TYPE.G711_ULAW && frame.m_nCodecType != CODEC_TYPE.G711_ALAW)
            {
                // The decoder is created for the first compressed frame and recreated only when
                // the codec changes, with the old one released first.
                if (m_pADecID == IntPtr.Zero || m_DecCodecAudio != frame.m_nCodecType)
                {
                    if (m_pADecID != IntPtr.Zero)
                        DEC_Release(m_pADecID);
                    m_pADecID = DEC_CreateAudio(AudioCodecConv(frame.m_nCodecType));
                    m_DecCodecAudio = frame.m_nCodecType;
                    // If creation fails, m_pADecID stays zero, so the next frame of the same codec
                    // tries again.
                    if (m_pADecID == IntPtr.Zero)
                        throw new NotSupportedException("TranscodeAudio : no decoder for " + frame.m_nCodecType);
                }
                // AAC carries its sampling rate in its own header; other codecs use the frame's
                // m_nSampling.
                int nHz = frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_OAAC ? Get_AAC_SampleFrequency(frame) : frame.m_nSampling;
                frame.m_btFrame = RtspSession.Decode(m_pADecID, m_nBitrate, nHz, frame.m_btFrame, ref m_btTmpDecFrame);
                // After decoding, the frame is relabelled as 16-bit PCM at that rate, so
                // TranscodeToG711 treats it as raw samples.
                frame.m_nCodecType = CODEC_TYPE.PCM;
                frame.m_nSampling = nHz;
                frame.m_nBits = 16;
            }
            m_AudioTranscoder.TranscodeToG711(ref frame, CODEC_TYPE.G711_ULAW);
        }
    }
}
