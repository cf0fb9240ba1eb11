/*
 * Sends one client's media over UDP as RTP. OnMedia is handed out as an IManager.DeleOnMedia
 * delegate by GetDeleOnMedia. It takes each MediaObj, filters or replaces its first frame,
 * packetizes it with the RTP helper for its codec and queues each packet through
 * BaseSession.BeginSend to the client's video or audio port. State set through the public setters
 * decides which frames pass and which packetizer runs: stream type, playback end time and device
 * time zone, audio enable, per-track ports and key-frame limiting. Sequence numbers persist per
 * payload type across calls, and a skip flag set when the send queue is too full holds H.264/H.265
 * back until the next I-frame. A set of session IDs records which sessions share this sender, and
 * three JPEG images loaded once per process stand in for frames that cannot or should not be sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Reflection;

using CommonLib;
using IManager = CommonLib.IManager;
using NetworkLib;
using RTPLib;
using LogLib;

namespace DllRtspServerMan
{
    internal partial class RtpUdpSession : BaseSession
    {
        #region Binary Data
        /// <summary>
        /// Native DecoderLib.dll entry points called with the cdecl convention; the IntPtr returned
        /// by DEC_CreateAudio is the hDecID the other calls take, and the decode and encode calls
        /// report their output size through the ref length.
        /// </summary>
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_CreateAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DEC_CreateAudio(Int32 nDecType);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_Release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DEC_Release(IntPtr hDecID);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_DecodeAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DEC_DecodeAudio(IntPtr hDecID, Int32 nKbps, Int32 nHz, IntPtr pInBuf, Int32 nInLength, IntPtr pOutBuf, ref Int32 pnOutLength);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_EncodeAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DEC_EncodeAudio(IntPtr hDecID, IntPtr pInBuf, Int32 nInLength, IntPtr pOutBuf, ref Int32 pnOutLength);
        #endregion 

        #region IManager delegate
        /// <summary>
        /// Created lazily by GetDeleOnMedia and returned on every later call, so all callers share
        /// one delegate bound to OnMedia.
        /// </summary>
        private IManager.DeleOnMedia D_OnMedia = null;
        #endregion 

        private STREAM_TYPE m_nStreamType = STREAM_TYPE.STREAM_TYPE_VIDEO;

        private UInt32 m_nAgentMID = 0;
        private UInt32 m_nMediaID = 0;

        private UInt32 m_nCameraUID = 0;
        private UInt32 m_nVideoUID = 0;

        /// <summary>
        /// IDs of the sessions sharing this sender; being a set, adding the same ID twice counts it
        /// once.
        /// </summary>
        private SortedSet<UInt32> m_sessSet = new SortedSet<uint>();

        /// <summary>
        /// Media IDs that IsNeedFrameDrop reports as to be dropped; it reads them under a lock on
        /// this list.
        /// </summary>
        private List<UInt32> m_lstDropMID = new List<UInt32>();

        /// <summary>
        /// Largest RTP packet, in bytes, that OnMedia sends; bigger packets are logged and not
        /// sent.
        /// </summary>
        private static readonly int nUdpPackSize = 1456;

        /// <summary>
        /// Next RTP sequence number per payload type (H.264, H.265, MJPEG, audio), seeded on first
        /// use from m_nFirstVideoSeqID or m_nFirstAudioSeqID, so each payload type counts on its
        /// own.
        /// </summary>
        private Dictionary<UInt16, UInt16> m_dicSequenceNumber = new Dictionary<UInt16, UInt16>();
        private UInt16 m_nFirstVideoSeqID = 0;
        private UInt16 m_nFirstAudioSeqID = 0;

        /// <summary>
        /// Local port the UDP socket binds to; m_nClientVideoRtpPort is the video destination used
        /// when the frame's track has no entry in m_dicClientVideoRtpPort.
        /// </summary>
        private int m_nRtpPort = 0;
        private int m_nClientVideoRtpPort = 0;
        // The client's RTP port of each video track it set up; a frame goes to its codec's track.
        private Dictionary<uint, int> m_dicClientVideoRtpPort = new Dictionary<uint, int>();
        private int m_nClientAudioRtpPort = 0;

        /// <summary>
        /// When true, H.264/H.265 frames other than I-frames are dropped and MJPEG I-frames are
        /// throttled, as under key-frame limiting but for any resolution.
        /// </summary>
        private bool iFrame = false;
        /// <summary>
        /// Recording time of the last MJPEG frame let through by the throttles in OnMedia; only its
        /// wSecond field is compared.
        /// </summary>
        private SYSTEM_TIME lastSendTime;

        /// <summary>
        /// JPEG images loaded by the static constructor, shown in place of frames too large under
        /// key-frame limiting, frames past the playback end and unsupported video codecs; an array
        /// stays null if its file failed to load.
        /// </summary>
        private static byte[] hdImageArray;
        private static byte[] endFrameImageArray;
        private static byte[] notSupportCodecImageArray;

        private IntPtr m_pADecID = IntPtr.Zero;
        private IntPtr m_pAEncID = IntPtr.Zero;
        private CODEC_TYPE m_DecCodecAudio = CODEC_TYPE.CODEC_TYPE_INVALID;
        private Int32 m_nBitrate = 0;
        private byte[] m_btTmpDecFrame;
        private byte[] m_btTmpEncFrame;

        /// <summary>
        /// Codec of the most recent video frame packetized; the queue check in OnMedia reads it.
        /// </summary>
        private CODEC_TYPE m_nVideoCodec = CODEC_TYPE.CODEC_TYPE_INVALID;

        private AudioTranscoder m_AudioTranscoder = new AudioTranscoder();

        /// <summary>
        /// Set when the send queue could not take a whole H.264/H.265 frame; while set, video
        /// frames other than I-frames are not sent, and the next I-frame clears it.
        /// </summary>
        private bool m_bSkip = false;

        /// <summary>
        /// Set by SetPlaybackInfo; when true the Rectime packetizers are used and a frame is
        /// dropped if no device time zone is known.
        /// </summary>
        private bool m_bSendRectime = false;

        /// <summary>
        /// During playback, frames recorded after this time are replaced with the end-frame image.
        /// </summary>
        private SYSTEM_TIME m_PlaybackEndTime;

        private TimeZoneInfo2 m_DevTimeZone = null;

        /// <summary>
        /// When true, frames over 1920×1080 pixels are replaced with the HD image and frames over
        /// 640×480 are limited to I-frames.
        /// </summary>
        private bool m_bLimitNonKeyFrame = false;

        /// <summary>
        /// Audio frames are dropped until SetAudioEnable(true) clears this.
        /// </summary>
        private bool audioOff = true;

        /// <summary>
        /// Playback speed; during playback any value other than 1 lets only I-frames through.
        /// </summary>
        private int nSpeed = 1;

        /// <summary>
        /// Loads the three JPEGs from the "image" folder beside this assembly's file, cutting the
        /// assembly path at its last directory separator. Each load has its own try block, so a
        /// missing file leaves only that array null and is logged.
        /// </summary>
        static RtpUdpSession()
        {
            String root = Assembly.GetExecutingAssembly().Location;
            int nIndex = root.LastIndexOf(Path.DirectorySeparatorChar);
            String binPath = root.Remove(nIndex);
            try
            {
                FileStream fStreamPic1 = new FileStream(binPath + "\\image\\HD_MSG.jpg", FileMode.Open);
                BinaryReader binaryPic1 = new BinaryReader(fStreamPic1);
                hdImageArray = binaryPic1.ReadBytes((int)fStreamPic1.Length);
                binaryPic1.Close();
                fStreamPic1.Close();
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString("Error : " + ex.ToString());
            }
            
            try
            {
                FileStream fStreamPic1 = new FileStream(binPath + "\\image\\EndFrame_MSG.jpg", FileMode.Open);
                BinaryReader binaryPic1 = new BinaryReader(fStreamPic1);
                endFrameImageArray = binaryPic1.ReadBytes((int)fStreamPic1.Length);
                binaryPic1.Close();
                fStreamPic1.Close();
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString("Error : " + ex.ToString());
            }

            try
            {
                FileStream fStreamPic1 = new FileStream(binPath + "\\image\\NotSupportCodec_MSG.jpg", FileMode.Open);
                BinaryReader binaryPic1 = new BinaryReader(fStreamPic1);
                notSupportCodecImageArray = binaryPic1.ReadBytes((int)fStreamPic1.Length);
                binaryPic1.Close();
                fStreamPic1.Close();
            }
            catch (Exception ex)
            {
                 LogManager.OutputDebugString("Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Sets the protocol to UDP and the stream type to live video, then opens and binds the
        /// socket at once; the stream type can be changed later through nStreamType.
        /// </summary>
        public RtpUdpSession(string ipAddress, Int32 rtpPort, Int32 clientVideoRtpPort, Int32 clientAudioRtpPort)
        {
        	m_nPtclType = PROTOCOL_TYPE.PTCL_TYPE_UDP;
            m_nStreamType = STREAM_TYPE.STREAM_TYPE_VIDEO;
            m_strAddress = ipAddress;
            m_nRtpPort = rtpPort;
            m_nClientVideoRtpPort = clientVideoRtpPort;
			m_nClientAudioRtpPort = clientAudioRtpPort;

			InitSecket();
        }

        /// <summary>
        /// Binds a UDP socket on every local address at m_nRtpPort, with address reuse and a send
        /// buffer of 1024*32*1024 = 33,554,432 bytes. It does nothing if a socket already exists,
        /// and m_bConnected is set only after Bind succeeds; a failure is only logged.
        /// </summary>
        private void InitSecket()
        {
            if (m_Sock == null)
            {
                try
                {
                    IPEndPoint ipLocal = new IPEndPoint(IPAddress.Any, m_nRtpPort);
                    m_Sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 1024 * 32 * 1024);
                    m_Sock.Bind(ipLocal);

                    m_bConnected = true;
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, String.Format("[EXCEPTION] Set Multicast Socket failed : {0}", ex));
                }
            }
        }

        protected  override bool IsDoneRecvPacket(RecvPacket packet)
        {
            return false;
        }

        public override void OnConnected(int nErrCode, object state)
        {
            // Sets the base session's send and receive buffer sizes to 64 KiB (65,536 bytes) each.
            this.nSendSockBufferSize = 1024 * 64;
            this.nRecvSockBufferSize = 1024 * 64;
        }

        public override void OnDisConnected()
        {

        }

        public override void OnReceived(RecvPacket packet)
        {
            
        }

        public override void OnSent(SendPacket packet)
        {
            // OnMedia gives every SendPacket to BeginSend, and the packet is disposed here once
            // the base session reports it sent.
            packet.Dispose();
        }

        public override void OnBlockSendBuffer()
        {
            Console.WriteLine(String.Format("OnBlockSendBuffer() : {0}", m_SendQueue.Count));
        }

        #region Manager Interface
        public int OnResponse(RequestObj ResObj)
        {
            return 0;
        }

        /// <summary>
        /// Returns -1 when a frame is dropped by a filter, lacks a device time zone or yields a
        /// null packet list, and 0 otherwise, including frames held back by the queue check and any
        /// exception, which is caught and logged. Only the first frame of MedObj is examined. Image
        /// substitution runs before the other filters, so the replacement image is what the
        /// key-frame filters and the packetizer see.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            try
            {
				EndPoint ep = null;
                BaseFrame frame = MedObj.m_lstFrame[0];
                List<byte[]> lstPacket = null;

                #region Packtization to RTP
                if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_VIDEO)
                        {
                    // Any other codec becomes the not-supported image, an MJPEG I-frame, so from
                    // here on the frame is H.264, H.265 or MJPEG.
                    if (frame.m_nCodecType != CODEC_TYPE.CODEC_TYPE_MJPEG &&
                        frame.m_nCodecType != CODEC_TYPE.CODEC_TYPE_H264 &&
                        frame.m_nCodecType != CODEC_TYPE.CODEC_TYPE_H265)
                    {
                        ChangeImage(ref MedObj, ref frame, notSupportCodecImageArray);
                    }

                    if (m_bLimitNonKeyFrame)
                    {
                        // 1920*1080 = 2,073,600 pixels; a 2560×1440 frame (3,686,400) is replaced,
                        // a 1920×1080 one is not.
                        if ( ((VideoFrame)frame).m_nWidth * ((VideoFrame)frame).m_nHeight > (1080 * 1920))
                        {
                            ChangeImage(ref MedObj, ref frame, hdImageArray);
                        }
                    }

                    if ((m_nStreamType == STREAM_TYPE.STREAM_TYPE_PLAYBACK ||  //if playback,   
                        m_nStreamType == STREAM_TYPE.STREAM_TYPE_SNAPSHOT_PLAYBACK) )
                    {
                        // At fast playback only I-frames go out, and an MJPEG I-frame is skipped
                        // when its wSecond equals that of the last one sent; e.g. I-frames
                        // recorded at 10:00:05.2 and 10:00:05.8 both have wSecond 5, so the second
                        // returns -1.
                        if (nSpeed != 1) //1 frame per 1 second
                        {
                           
                            if (((VideoFrame)frame).m_nFrameType != FRAME_TYPE.VIDEO_FRAME_TYPE_I)//if not iframe return
                            {
                                return -1;
                            }

                            if (frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_MJPEG) //jpeg parser has bug, so need to repair
                            {
                                if (this.lastSendTime.wSecond == frame.m_tRecTime.wSecond) //the past and current frame is same time, return;
                                {
                                    return -1;
                                }
                                else
                                {
                                    this.lastSendTime = frame.m_tRecTime;
                                }
                            } 
                        }

                        // A frame recorded after the playback end is swapped for the end-frame
                        // image, whatever the speed, before the key-frame filters below run.
                        if (m_PlaybackEndTime < frame.m_tRecTime) //if session time is over, make endframe image 
                        {
                            ChangeImage(ref MedObj, ref frame, endFrameImageArray);
                        }

                    }

                    // 640*480 = 307,200 pixels; e.g. 1280×720 (921,600) sets the flag, while
                    // 640×480 itself does not.
                    bool bResolutionFlag = false; //640*480
                    if ( ((VideoFrame)frame).m_nWidth * ((VideoFrame)frame).m_nHeight > (640 * 480) )
                    {
                        bResolutionFlag = true;
                    }

                   // The & evaluates both bools and is true only when both are, so limiting
                   // applies only to frames over 640×480, while iFrame applies at any size. Only
                   // H.264/H.265 non-I-frames are dropped here; MJPEG frames pass.
                   if (iFrame || (m_bLimitNonKeyFrame & bResolutionFlag))
                    {
                        if (((VideoFrame)frame).m_nFrameType != FRAME_TYPE.VIDEO_FRAME_TYPE_I)
                        {
                            if (frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H264 || frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H265)
                            {
                                 return -1;
                            }
                        }
                    }
                   // Under the same condition, MJPEG I-frames are throttled to one per changed
                   // wSecond, sharing lastSendTime with the fast-playback throttle; snapshot
                   // playback is included because only STREAM_TYPE_PLAYBACK is excluded.
                   if (iFrame || (m_bLimitNonKeyFrame & bResolutionFlag))
                   {
                       if (((VideoFrame)frame).m_nFrameType == FRAME_TYPE.VIDEO_FRAME_TYPE_I && frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_MJPEG 
                           && m_nStreamType != STREAM_TYPE.STREAM_TYPE_PLAYBACK)
                        {
                            if (this.lastSendTime.wSecond == frame.m_tRecTime.wSecond)
                            {
                                return -1;
                            }
                            else
                            {
                                this.lastSendTime = frame.m_tRecTime;
                            }
                        } 
                    }
                    // The port of the frame's codec's track (the codec is final here); the last
                    // video SETUP's port when that track was not set up.
                    int nPort;
                    // H.264 and H.265 map to their own tracks, and everything else, which can only
                    // be MJPEG here, maps to the JPEG track. E.g. if only the H.265 track has a
                    // port, say 6000, an H.265 frame goes to 6000 and an H.264 frame falls back to
                    // m_nClientVideoRtpPort.
                    TRACK_TYPE nTrack = frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H264 ? TRACK_TYPE.VIDEO_H264 : frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H265 ? TRACK_TYPE.VIDEO_H265 : TRACK_TYPE.VIDEO_JPEG;
					ep = new IPEndPoint(IPAddress.Parse(m_strAddress), m_dicClientVideoRtpPort.TryGetValue((uint)nTrack, out nPort) ? nPort : m_nClientVideoRtpPort);

                     // Each codec branch seeds its payload type's counter on first use, passes it
                     // by ref to the packetizer and stores back whatever value the packetizer
                     // leaves, so the next frame continues that sequence.
                     if (frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H264)
                    {
                        m_nVideoCodec = CODEC_TYPE.CODEC_TYPE_H264;

						if (m_dicSequenceNumber.ContainsKey((UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H264) == false)
                        {
                            m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H264] = m_nFirstVideoSeqID;
                        }

                        UInt16 nSequenceNumber = m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H264];
                        // The Rectime packetizer also gets the recording time as returned by
                        // ConvertSystemTimeToTimeT and the negated GetBias value cast to Int16;
                        // with no time zone set the frame is dropped with -1.
                        if (m_bSendRectime)
                        {
                            if (m_DevTimeZone == null)
                                return -1;
                            UInt32 devTime = m_DevTimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 nBias = (Int16)(-1 * m_DevTimeZone.GetBias());
                            lstPacket = RtpH264StandardRectime.GetH264(MedObj, ref nSequenceNumber, devTime, nBias);
                        }
                        else
                        {
                            lstPacket = RtpH264Standard.GetH264(MedObj, ref nSequenceNumber);
                        }
                        m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H264] = nSequenceNumber;
                    }
                    else if (frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_H265)
                    {
                        m_nVideoCodec = frame.m_nCodecType;

						if (m_dicSequenceNumber.ContainsKey((UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H265) == false)
                        {
                            m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H265] = m_nFirstVideoSeqID;
                        }

                        UInt16 nSequenceNumber = m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H265];
                        if (m_bSendRectime)
                        {
                            if (m_DevTimeZone == null)
                                return -1;
                            UInt32 devTime = m_DevTimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 nBias = (Int16)(-1 * m_DevTimeZone.GetBias());
                           lstPacket = RtpH265StandardRectime.GetH265(MedObj, ref nSequenceNumber, devTime, nBias);
                        }
                        else
                        {
                            lstPacket = RtpH265Standard.GetH265(MedObj, ref nSequenceNumber);
                        }
                        m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_H265] = nSequenceNumber;
                    }
                    else if (frame.m_nCodecType == CODEC_TYPE.CODEC_TYPE_MJPEG)
                    {
                        m_nVideoCodec = CODEC_TYPE.CODEC_TYPE_MJPEG;

						if (m_dicSequenceNumber.ContainsKey ((UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_MJPEG) == false)
                        {
                            m_dicSequenceNumber [(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_MJPEG] = m_nFirstVideoSeqID;
                        }

                        UInt16 nSequenceNumber = m_dicSequenceNumber [(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_MJPEG];
                        if (m_bSendRectime)
                        {
                            if (m_DevTimeZone == null)
                                return -1;
                            UInt32 devTime = m_DevTimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 nBias = (Int16)(-1 * m_DevTimeZone.GetBias());
                            lstPacket = RtpMJpegStandardRectime.GetMJPEG(MedObj, ref nSequenceNumber, devTime, nBias);
                        }
                        else
                        {
                             lstPacket = RtpMJpegStandard.GetMJPEG(MedObj, ref nSequenceNumber);
                        }
                        m_dicSequenceNumber [(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_MJPEG] = nSequenceNumber;
                    }
                }
				else if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_AUDIO)
				{
                    // Audio stays off until SetAudioEnable(true), because audioOff starts as true.
                    if (audioOff == true)
                    {
                        return -1;
                    }

					// Audio always goes to the single audio port; there is no per-track lookup as
					// for video.
					ep = new IPEndPoint(IPAddress.Parse(m_strAddress), m_nClientAudioRtpPort);

					// Anything but G.711 A-law goes through TranscodeAudio first; a transcoding
					// exception is logged and packetization still goes ahead with the G.711
					// packetizers.
					if (frame.m_nCodecType != CODEC_TYPE.CODEC_TYPE_G711A)
					{
						try
						{
							AudioFrame audioFrame = (AudioFrame)frame;

							TranscodeAudio(ref audioFrame);
						}
						catch (Exception ex)
						{
							LogManager.OutputDebugString("[EXCEPTION] RtspSession.OnMedia - Transcoding() : " + ex.Message);
							LogManager.OutputDebugString("[EXCEPTION] RtspSession.OnMedia - Transcoding() : " + ex.StackTrace);
						}
					}

					// The audio counter is seeded from m_nFirstAudioSeqID and follows the same ref
					// pattern as the video branches.
					if (m_dicSequenceNumber.ContainsKey((UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO) == false)
					{
						m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO] = m_nFirstAudioSeqID;
					}
					UInt16 nSequenceNumber = m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO];
                    if (m_bSendRectime)
                    {
                        if (m_DevTimeZone == null)
                            return -1;
                        UInt32 devTime = m_DevTimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                        Int16 nBias = (Int16)(-1 * m_DevTimeZone.GetBias());
                        lstPacket = RtpG711StandardRectime.GetG711(MedObj, ref nSequenceNumber, devTime, nBias);
                    }
                    else
                    {
                        lstPacket = RtpG711Standard.GetG711(MedObj, ref nSequenceNumber);
                    }
					m_dicSequenceNumber[(UInt16)PAYLOAD_TYPE.RTP_PAYLOAD_TYPE_AUDIO] = nSequenceNumber;
				}

                // A null list, from a media type that is neither video nor audio or from a
                // packetizer, returns -1; an empty list returns 0 with nothing sent.
                if (lstPacket == null)
                    return -1;
				if (lstPacket.Count == 0)
                    return 0;
                #endregion

                #region Queue Empty Check
                if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_VIDEO)
                {
                    // m_nVideoCodec was just set to the current frame's codec, so this check
                    // covers only H.264/H.265 frames.
                    if (m_nVideoCodec == CODEC_TYPE.CODEC_TYPE_H264 ||
                        m_nVideoCodec == CODEC_TYPE.CODEC_TYPE_H265)
                    {
                        // Frames arriving while skipping were already packetized above, so the
                        // stored sequence number already counts their packets although none are
                        // sent.
                        if (m_bSkip == true)
                        {
                            if (((VideoFrame)frame).m_nFrameType != FRAME_TYPE.VIDEO_FRAME_TYPE_I)
                            {
                                return 0;
                            }
                            else
                            {
                                m_bSkip = false;

                                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, String.Format(
                                    "[INFO] RtpUdpSession::OnMedia - H.264 IFrame, Set bSkip False ~~!"));
                            }
                        }
                        //Queue Empty Check
                        //  - Since H264 has streaming packet, 
                        //    If all streaming packet drop, then error will occur
                        //  - So if base on H264 streaming, must prevent streaming packet from 
                        //     erasing the other media packet.
                        Int32 nSendBufferCount = 0;
                        lock (m_SendQueue)
                        {
                            nSendBufferCount = m_SendQueue.Count;
                        }
                        // The frame is sent only if all its packets fit in the free queue slots;
                        // e.g. with m_nMaxQueueCount 1000, 990 queued and a 20-packet frame, 10 <
                        // 20, so the frame is dropped, m_bSkip is set and 0 is returned.
                        if (m_nMaxQueueCount - nSendBufferCount < lstPacket.Count)
                        {
                            LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, String.Format(
                                "[WARN] RtpUdpSession::OnMedia - H.264 OnBlockSendBuffer QueueSize({0}), ImageSIze({1}), Set bSkip true",
                                nSendBufferCount, lstPacket.Count));

                            OnBlockSendBuffer();

                            m_bSkip = true;
                            return 0;
                        }
                    }

                }
                #endregion

                // Each packet of at most 1456 bytes is queued on its own SendPacket addressed to
                // ep; a larger one is logged and skipped, and the rest of the frame still goes
                // out.
                for (int i = 0; i < lstPacket.Count; ++i)
                {
                    if (lstPacket[i].Length <= RtpUdpSession.nUdpPackSize)
                    {
                        SendPacket sendPacket = new SendPacket(m_Sock, lstPacket[i], ep);
                            base.BeginSend(sendPacket, false);
                    }
                    else
                    {
						LogManager.OutputDebugString(String.Format("[ERROR] RtpUdpSession.OnMedia : SKIP Pkt, Pkt Size({0}) > UDP Size, UID({1}) CODEC TYPE({2})",
							lstPacket[i].Length, MedObj.m_Uuid.ToString (), frame.m_nCodecType));
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString("[EXCEPTION] RtpUdpSession.OnMedia : " + ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Casts state to SendPacket, so an object of any other type throws InvalidCastException.
        /// </summary>
        public void SendData(object state)
        {
            SendPacket sendPacket = (SendPacket)state;
			base.BeginSend(sendPacket, false);
        }

        /// <summary>
        /// Linear search of the drop list under its lock; true if nUID is in it.
        /// </summary>
        private bool IsNeedFrameDrop(UInt32 nUID)
        {
            lock (m_lstDropMID)
            {
                foreach (UInt32 nDropMID in m_lstDropMID)
                {
                    if (nUID == nDropMID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region public method
        public STREAM_TYPE nStreamType
        {
            get { return m_nStreamType; }
            set { m_nStreamType = value; }
        }

        /// <summary>
        /// The first call creates the delegate and runs InitSecket again, which opens a socket only
        /// if m_Sock is null; later calls return the same delegate.
        /// </summary>
        public IManager.DeleOnMedia GetDeleOnMedia()
        {
            if (D_OnMedia == null)
            {
                D_OnMedia = new IManager.DeleOnMedia(OnMedia);
                InitSecket();
            }

            return D_OnMedia;
        }

        /// <summary>
        /// Adds SessID and logs the count before and after; for an ID already present both counts
        /// match.
        /// </summary>
        public void IncreaseRefCount(UInt32 SessID)
        {
            lock (this)
            {
                int nCountBefore = m_sessSet.Count;
                int nCountAfter = 0;

                m_sessSet.Add(SessID);

                nCountAfter = m_sessSet.Count;

                String strLog = String.Format("RtpUdpSession.IncreaseRefCount({0}) Count({1})->({2}), CamUID({3}), VideoUID({4}), AgentMID({5}), MediaID({6})",
                    SessID, nCountBefore, nCountAfter, m_nCameraUID, m_nVideoUID, m_nAgentMID, m_nMediaID);
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, strLog);
            }
        }

        /// <summary>
        /// Removing an ID not in the set leaves the count unchanged, and the log then shows equal
        /// counts.
        /// </summary>
        public void DecreaseRefCount(UInt32 SessID)
        {
            lock (this)
            {
                int nCountBefore = m_sessSet.Count;
                int nCountAfter = 0;

                m_sessSet.Remove(SessID);

                nCountAfter = m_sessSet.Count;

                String strLog = String.Format("RtpUdpSession.DecreaseRefCount({0}) Count({1})->({2}), CamUID({3}), VideoUID({4}), AgentMID({5}), MediaID({6})",
                    SessID, nCountBefore, nCountAfter, m_nCameraUID, m_nVideoUID, m_nAgentMID, m_nMediaID);
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, strLog);
            }
        }

        public UInt32 AgentMID
        {
            get { return m_nAgentMID; }
            set { m_nAgentMID = value; }
        }

        public UInt32 MediaID
        {
            get { return m_nMediaID; }
            set { m_nMediaID = value; }
        }

        public UInt32 CameraUID
        {
            get { return m_nCameraUID; }
            set { m_nCameraUID = value; }
        }

        public UInt32 VideoUID
        {
            get { return m_nVideoUID; }
            set { m_nVideoUID = value; }
        }

        public String VideoKey
        {
            // E.g. CameraUID 12 and VideoUID 3 give "12_3".
            get { return String.Format("{0}_{1}", m_nCameraUID, m_nVideoUID); }
        }

        public int SessionCount()
        {
            lock (m_sessSet)
            {
                return m_sessSet.Count;
            }
        }

        public bool IsExistSession(UInt32 nSessID)
        {
            lock (m_sessSet)
            {
                return m_sessSet.Contains(nSessID);
            }
        }

        /// <summary>
        /// Replaces the caller's MedObj and frame, both by ref, with a new MediaObj holding one
        /// MJPEG I-frame whose data is btImage. Only the media ID, session ID, timestamp and
        /// recording time are carried over, and the new frame refers to the same array the caller
        /// passed. Always returns 0.
        /// </summary>
        public int ChangeImage(ref MediaObj MedObj, ref BaseFrame frame, byte[] btImage)
        {
            MediaObj mediaObj = new MediaObj();
            mediaObj.m_nMediaID = MedObj.m_nMediaID;
            mediaObj.m_nSessID = MedObj.m_nSessID;
            mediaObj.m_lstFrame.Clear();
            VideoFrame frameFake = new VideoFrame();
            ((BaseFrame)frameFake).m_nTimeStamp = ((BaseFrame)(VideoFrame)frame).m_nTimeStamp;
            ((BaseFrame)frameFake).m_tRecTime = ((BaseFrame)(VideoFrame)frame).m_tRecTime;
            ((BaseFrame)frameFake).m_nCodecType = CODEC_TYPE.CODEC_TYPE_MJPEG;
            ((VideoFrame)frameFake).m_nFrameType = FRAME_TYPE.VIDEO_FRAME_TYPE_I;
            ((BaseFrame)frameFake).m_btFrame = btImage;
            mediaObj.m_lstFrame.Add(frameFake);
            MedObj = mediaObj;
            frame = frameFake;
            return 0;
        }

        /// <summary>
        /// Maps an audio codec to a fixed integer code; μ-law and A-law share one value, as do
        /// G.726-32 and G.726-24, and unlisted codecs give 0.
        /// </summary>
        public int AudioCodecConv(CODEC_TYPE nCodecType)
		{
            switch (nCodecType)
            {
                case CODEC_TYPE.CODEC_TYPE_ULAW:
                    return 4096;
                case CODEC_TYPE.CODEC_TYPE_ALAW:
                    return 4096;
                case CODEC_TYPE.CODEC_TYPE_OAAC:
                    return 4109;
                case CODEC_TYPE.CODEC_TYPE_EAC4:
                    return 4106;
                case CODEC_TYPE.CODEC_TYPE_EAC3:
                    return 4105;
                case CODEC_TYPE.CODEC_TYPE_AC3:
                    return 4104;
                case CODEC_TYPE.CODEC_TYPE_G726_32:
                    return 4102;
                case CODEC_TYPE.CODEC_TYPE_G726_40:
                    return 4103;
                case CODEC_TYPE.CODEC_TYPE_G726_24:
                    return 4102;
                case CODEC_TYPE.CODEC_TYPE_G726_16:
                    return 4101;
                case CODEC_TYPE.CODEC_TYPE_G723:
                    return 4100;
                case CODEC_TYPE.CODEC_TYPE_G722:
                    return 4099;
                case CODEC_TYPE.CODEC_TYPE_G729:
                    return 4098;
                case CODEC_TYPE.CODEC_TYPE_ADPCM:
                    return 4097;
                default:
                    return 0;
            }
		}

		/// <summary>
		/// Turns the standard AAC sampling-frequency index (0–12) in m_nSampling into Hz, e.g. 3
		/// gives 48000 and 11 gives 8000; any other index gives 0.
		/// </summary>
		private int Get_AAC_SampleFrequency(AudioFrame frame)
		{
			switch(frame.m_nSampling)
			{
				case 0: return 96000;
				case 1: return 88200;
				case 2: return 64000;
				case 3: return 48000;
				case 4: return 44100;
				case 5: return 32000;
				case 6: return 24000;
				case 7: return 22050;
				case 8: return 16000;
				case 9: return 12000;
				case 10: return 11025;
				case 11: return 8000;
				case 12: return 7350;
				default: return 0;
			}
		}

        /// <summary>
        /// Switches OnMedia to the Rectime packetizers and records the device time zone and
        /// playback end time; frames handled before this call use the plain packetizers.
        /// </summary>
        public void SetPlaybackInfo (TimeZoneInfo2 devTimeZone, SYSTEM_TIME playbackEndTime)
        {
            m_bSendRectime = true;

            m_DevTimeZone = devTimeZone;

            m_PlaybackEndTime = playbackEndTime;
        }

		public void SetAudioEnable (bool audioEnable)
		{
			if (audioEnable == true) {
				audioOff = false;
			} else {
				audioOff = true;
			}
		}

        /// <summary>
        /// Keeps the caller's dictionary itself, not a copy, so later changes the caller makes to
        /// it change where OnMedia sends video; keys are TRACK_TYPE values cast to uint.
        /// </summary>
        public void SetClientVideoRtpPorts(Dictionary<uint, int> dicPort)
        {
            m_dicClientVideoRtpPort = dicPort;
        }

        /// <summary>
        /// True turns on the size-based image replacement and the key-frame limiting in OnMedia.
        /// </summary>
        public void SetLimitNonKeyFrame(bool bSendWholeMedia)
        {
            m_bLimitNonKeyFrame = bSendWholeMedia;
        }

        #endregion
        
    }
}
