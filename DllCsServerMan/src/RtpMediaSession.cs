/*
 * Sends encoded media frames to a multicast group as RTP over UDP. The constructor opens a socket
 * that joins the group and reads a config flag that picks one of two H.264 packetizers.
 * GetDeleOnMedia hands out OnMedia as a callback. Each call checks the first frame's media type
 * and codec, has a codec-specific packetizer turn the object into RTP buffers, and sends them:
 * video goes to the object's multicast port, and audio, after the transcoder, goes to that port
 * plus two. Video and audio keep separate sequence counters that are passed by ref across calls,
 * and subscribing session IDs are tracked in a set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using NetworkLib;
using CommonLib;
using IManager = CommonLib.IManager;
using LogLib;
using DataCenterLib;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Security.Cryptography;

using RTPLib;

namespace DllCsServerMan
{
    class RtpMediaSession : BaseSession
    {
        /// <summary>
        /// Largest buffer OnMedia will send. Longer buffers are logged and skipped, so no datagram
        /// from OnMedia exceeds this many bytes.
        /// </summary>
        private static readonly int nUdpPackSize = 1456;

        private CommonLib.IManager.DeleOnMedia D_OnMedia = null;

        /// <summary>
        /// Both counters start at 1 in the constructor. The packetizers advance them through ref,
        /// so numbering continues from frame to frame instead of restarting on each call.
        /// </summary>
        private UInt16 m_nSequenceNumberVideo = 0;
        private UInt16 m_nSequenceNumberAudio = 0;

        private UInt32 m_nAgentMID = 0;
        private UInt32 m_nMediaID = 0;
        private UInt32 m_nVideoUID = 0;
        /// <summary>
        /// Set to 1 only when the NALFullySearch config value is exactly "Y". Then H.264 goes
        /// through GetH264; otherwise it goes through GetH264_2.
        /// </summary>
        private UInt32 m_nNalFullySearch = 0;

        public String m_strMulticastIP = "";
        /// <summary>
        /// IsNeedFrameDrop reads this list while holding a lock on the list itself.
        /// </summary>
        private List<UInt32> m_lstDropMID = new List<uint>();

        private Guid m_nCameraUID = Guid.Empty;

        private AudioTranscoder m_AudioTranscoder = new AudioTranscoder();
        /// <summary>
        /// A set, so adding the same session ID twice does not raise the count.
        /// </summary>
        private SortedSet<UInt32> m_sessSet = new SortedSet<UInt32>();

        public RtpMediaSession(String ipAddress)
        {
            m_nPtclType = PROTOCOL_TYPE.PTC_UDP;
            m_nSessType = 2;
            m_strMulticastIP = ipAddress;
            m_strAddress = ipAddress;
            m_nSequenceNumberAudio = 1;
            m_nSequenceNumberVideo = 1;

            // InitSecket only builds a socket while m_Sock is null. A later call from
            // GetDeleOnMedia therefore rebuilds only if socket construction itself failed here.
            InitSecket();

            String SystemConfig_NALFullySearch = SystemConfig.GetValue("NALFullySearch", "Y");

            if(SystemConfig_NALFullySearch == "Y")
            {
                m_nNalFullySearch = 1;
            }
        }

        /// <summary>
        /// Creates a UDP socket with TTL 127 and joins the group in m_strMulticastIP. m_bConnected
        /// is set only after the join succeeds. The send buffer is 512*1024*64 = 33,554,432 bytes.
        /// An unparsable address or any option failure is caught and logged, leaving m_bConnected
        /// unset.
        /// </summary>
        private void InitSecket()
        {
            if (m_Sock == null)
            {
                try {
                    m_Sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);

                    m_Sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 127);
                    m_Sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(m_strMulticastIP)));

                    m_bConnected = true;

                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 512 * 1024 * 64);
                } catch (Exception e) {
                    LogManager.OutputDebugString(LOG_TYPE.SETTING, this, String.Format("[EXCEPTION] Set Multicast Socket failed : {0}", e));
                }
            }
        }

        /// <summary>
        /// Always false: this session only sends, so received data is never treated as a complete
        /// packet.
        /// </summary>
        protected override bool IsDoneRecvPacket(RecvPacket packet)
        {
            return false;
        }

        public override void OnConnected(int nErrCode, Object state)
        {
            // Sets both socket buffer sizes to 65,536 bytes when the connection is reported.
            base.nSendSockBufferSize = 65536 * 1;
            base.nRecvSockBufferSize = 65536 * 1;
        }

        public override void OnDisConnected()
        {

        }

        public override void OnReceived(RecvPacket packet)
        {
        }

        public override void OnSent(SendPacket packet)
        {
            // OnMedia creates a new SendPacket for every buffer, so each one is disposed here once
            // its send completes.
            packet.Dispose();
        }

        public override void OnBlockSendBuffer()
        {
            Console.WriteLine(String.Format("OnBlockSendBuffer() : {0}", m_SendQueue.Count));
        }

        public int OnResponse(RequestObj ResObj)
        {

            return (int)CommonLib.RESULT.SUCCESS;
        }

        /// <summary>
        /// Only the first frame decides the media type and codec, but each packetizer receives the
        /// whole MediaObj. An unknown video codec returns FAILED, as does a media type that is
        /// neither video nor audio, because lstBuffer stays null. Any exception, including one from
        /// an empty frame list, is logged, and the method still returns SUCCESS.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            try
            {
                EndPoint endp = null;

                BaseFrame pFrame = MedObj.m_lstFrame[0];
                List<byte[]> lstBuffer = null;

                if (pFrame.nMediaType == MEDIA_TYPE.VIDEO)
                {
                    endp = new IPEndPoint(IPAddress.Parse(m_strMulticastIP), MedObj.m_nMulticastPort);

                    if (pFrame.m_nCodecType == CODEC_TYPE.H264)
                    {
                        if (m_nNalFullySearch == 1)
                        {
                            lstBuffer = RtpH264Standard.GetH264(MedObj, ref m_nSequenceNumberVideo);
                        }
                        else
                        {
                            lstBuffer = RtpH264Standard.GetH264_2(MedObj, ref m_nSequenceNumberVideo);
                        }
                    }
                    else if (pFrame.m_nCodecType == CODEC_TYPE.H265)
                    {
                        lstBuffer = RtpH265Standard.GetH265(MedObj, ref m_nSequenceNumberVideo);
                    }
                    else if (pFrame.m_nCodecType == CODEC_TYPE.MJPEG)
                    {
                        lstBuffer = RtpMJpegStandard.GetMJPEG(MedObj, ref m_nSequenceNumberVideo);
                    }
                    else
                    {
                        return (int)RESULT.FAILED;
                    }
                }
                else if (pFrame.nMediaType == MEDIA_TYPE.AUDIO)
                {
                    // A failed cast or transcode is only logged, and the frame is still packetized
                    // and sent.
                    try
                    {
                        AudioFrame Af = (AudioFrame)pFrame;
                        m_AudioTranscoder.TranscodeToG711(ref Af);
                    }
                    catch (Exception e)
                    {
                        LogManager.OutputDebugString(String.Format("[EXCEPTION] RtspSession.OnMedia - Transcoding() : {0}", e.Message));
                        LogManager.OutputDebugString(String.Format("[EXCEPTION] RtspSession.OnMedia - Transcoding() : {0}", e.StackTrace));
                    }

                    // Audio uses the video port plus two; for example, with m_nMulticastPort 5000,
                    // video goes to 5000 and audio to 5002.
                    endp = new IPEndPoint(IPAddress.Parse(m_strMulticastIP), MedObj.m_nMulticastPort + 2);
                    lstBuffer = RtpG711Standard.GetG711(MedObj, ref m_nSequenceNumberAudio);
                }

                if (lstBuffer == null)
                {
                    return (int)RESULT.FAILED;
                }

                if (lstBuffer.Count > 0 && endp != null)
                {
                    foreach (byte[] bBuffer in lstBuffer)
                    {
                        // A 1500-byte buffer would fail this check and be logged instead of sent.
                        // The remaining buffers of the same frame are still sent.
                        if (bBuffer.Length <= nUdpPackSize)
                        {
                            SendPacket oPacket = new SendPacket(m_Sock, bBuffer, endp);
                            BeginSend(oPacket, true);
                        }
                        else
                        {
                            LogManager.OutputDebugString(String.Format("[ERROR] RtspSession.OnMedia : SKIP Pkt, Pkt Size({0}) > UDP Size, UID({1}) CODEC TYPE({2})", bBuffer.Length, MedObj.m_Uuid.ToString(), pFrame.m_nCodecType));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(String.Format("[EXCEPTION] MulticastSession.OnMedia : {0}", e.Message), SUB_LOG_TYPE.SERVERMAN);
                LogManager.OutputDebugString(String.Format("[EXCEPTION] MulticastSession.OnMedia : {0}", e.StackTrace), SUB_LOG_TYPE.SERVERMAN);
            }

            return (int)RESULT.SUCCESS;
        }

        /// <summary>
        /// The state must be a SendPacket; any other object makes the cast throw before anything is
        /// sent.
        /// </summary>
        public void SendData(Object state)
        {
            SendPacket packet = (SendPacket) state;

            BeginSend(packet, true);
        }

        #region UDPÀü¼Û½Ã frame drop Ã³¸®
        /// <summary>
        /// Linear scan of the drop list under its lock; it returns true on the first matching ID.
        /// </summary>
        private bool IsNeedFrameDrop(uint nUID)
        {
            lock(m_lstDropMID)
            {
                foreach (uint nMID in m_lstDropMID)
                {
                    if (nUID == nMID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// The setter stores the enum as a uint, and the getter keeps only the low 16 bits before
        /// converting it back. The constructor's value of 2 goes through this path.
        /// </summary>
        public CommonLib.STREAM_TYPE nSessType { set { m_nSessType = (uint)value; } get { return (STREAM_TYPE)((ushort)m_nSessType); } }
           
        /// <summary>
        /// Builds the OnMedia delegate on the first call and returns the same instance afterwards.
        /// That first call also gives InitSecket another chance when no socket exists.
        /// </summary>
        public CommonLib.IManager.DeleOnMedia GetDeleOnMedia()
        {
            if (D_OnMedia == null)
            {
                D_OnMedia = new CommonLib.IManager.DeleOnMedia(OnMedia);
                InitSecket();
            }
            return D_OnMedia;
        }
        
        /// <summary>
        /// Adding an ID that is already present leaves the count unchanged; the log then shows, for
        /// example, Count(2)-&gt;(2).
        /// </summary>
        public void IncreaseRefCount(uint SessID)
        {
            lock (this)
            {
                int befCount = m_sessSet.Count;
                int afterCount = 0;

                m_sessSet.Add(SessID);

                afterCount = m_sessSet.Count;
                String debugStr = String.Format("RtpMediaSession.IncreaseRefCount({0}) Count({1})->({2}), CamUID({3}), VideoUID({4}), AgentMID({5}), MediaID({6}), NalFullySearch({7})", SessID, befCount, afterCount, m_nCameraUID, m_nVideoUID, m_nAgentMID, m_nMediaID, m_nNalFullySearch);
                LogManager.OutputDebugString(LOG_TYPE.SETTING, this, debugStr);
            }
        }

        /// <summary>
        /// Removing an ID that is not present leaves the count unchanged and is not an error.
        /// </summary>
        public void DecreaseRefCount(uint SessID)
        {
            lock (this)
            {
                int befCount = m_sessSet.Count;
                int afterCount = 0;

                m_sessSet.Remove(SessID);

                afterCount = m_sessSet.Count;
                String debugStr = String.Format("RtpMediaSession.DecreaseRefCount({0}) Count({1})->({2}), CamUID({3}), VideoUID({4}), AgentMID({5}), MediaID({6}), NalFullySearch({7})", SessID, befCount, afterCount, m_nCameraUID, m_nVideoUID, m_nAgentMID, m_nMediaID, m_nNalFullySearch);
                LogManager.OutputDebugString(LOG_TYPE.SETTING, this, debugStr);
            }
        }

        public UInt32 AgentMID { get { return m_nAgentMID; } set { m_nAgentMID = value; } }
        public UInt32 MediaID { get { return m_nMediaID; } set { m_nMediaID = value; } }

        public Guid CameraUID { get { return m_nCameraUID; } set { m_nCameraUID = value; } }
        public UInt32 VideoUID { get { return m_nVideoUID; } set { m_nVideoUID = value; } }

        /// <summary>
        /// Combines the camera GUID and video UID with an underscore; for example, video UID 3
        /// gives "&lt;guid&gt;_3".
        /// </summary>
        public string VideoKey { get { return string.Format("{0}_{1}", m_nCameraUID, m_nVideoUID); } }
        /// <summary>
        /// Locks the set itself while reading its size.
        /// </summary>
        public int SessionCount() {
            lock (m_sessSet) {
                return m_sessSet.Count;
            }
        }
        public bool IsExistSession(UInt32 nSessID) {
            lock (m_sessSet) {
                return m_sessSet.Contains(nSessID);
            }
        }
    }
}
