/*
 * Serves one RTSP client connection. It frames incoming text requests, checks Digest credentials
 * through the request delegate, and answers OPTIONS, DESCRIBE, SETUP, PLAY, GET_PARAMETER and
 * TEARDOWN. Playback DESCRIBE and media opening are asynchronous: the session sends a request
 * through D_Request, keeps the RTSP request in rtspReq, and replies later from OnResponse when the
 * result comes back. Over TCP, media frames reach OnMedia, which filters or replaces them,
 * packetizes them into RTP with per-track sequence numbers and sends them interleaved on the RTSP
 * socket. For UDP transport they go to an RtpUdpSession instead. SETUP must come before PLAY
 * because it fixes the transport and client ports that opening media relies on.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using CommonLib;
using IManager = CommonLib.IManager;
using CommonLib.IManager;

using CommonLib.Control;
using RTPLib;
using NetworkLib;
using System.Reflection;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using LogLib;

namespace DllRtspServerMan
{
    /// <summary>
    /// Represent a Rtsp session established with a client.
    /// </summary>
    internal partial class RtspSession : NetworkLib.BaseSession
    {
        #region Variable
        /// <summary>
        /// Digest realm sent in every 401 challenge and passed with the nonce to the authority
        /// check, so both sides hash against the same values.
        /// </summary>
        private string realm;
        /// <summary>
        /// Random per-session nonce from CreateNonce; it stays fixed for the lifetime of the
        /// connection.
        /// </summary>
        private string nonce;
        private List<String> url;
        /// <summary>
        /// Set by DESCRIBE when a URL path segment reads "IFrame"; OnMedia then drops non-intra
        /// H.264/H.265 frames and throttles JPEG.
        /// </summary>
        private bool iFrame;
        /// <summary>
        /// Recording time of the last JPEG frame sent while throttling; only its wSecond field is
        /// compared, to let one frame per second through.
        /// </summary>
        private SYSTEM_TIME lastSendTime;
        /// <summary>
        /// MediaID
        /// </summary>
        private uint nAgentMID;
        /// <summary>
        /// CameraUUID
        /// </summary>
        private Guid CamUuid;
        /// <summary>
        /// Video profile number taken from the DESCRIBE URL; used again when opening, closing and
        /// controlling media.
        /// </summary>
        private uint nVideoUID;
        /// <summary>
        /// Starts as LIVE and becomes MEDIA after a playback DESCRIBE; MEDIA enables the playback
        /// branches in OnMedia and the authority release on disconnect.
        /// </summary>
        private STREAM_TYPE m_nStreamType = STREAM_TYPE.STREAM_TYPE_LIVE;
        /// <summary>
        /// MediaID
        /// </summary>
        private uint nMediaID;
        private bool m_bMediaClosed = false;   // the media was closed since it was last opened
        private int nTrackID;       //for TrackID
        /// <summary>
        /// Set from the DESCRIBE request; it decides how PLAY is handled and whether OnResponseEx
        /// flushes the send queue before a reply.
        /// </summary>
        private bool bPlayback;     //for PlayBack
        ///For PlayBack
        private RtspRequest rtspReq;

        /// <summary>
        /// Last RTP sequence number per track
        /// </summary>
        Dictionary<ushort, ushort> m_dicSequenceNumber = new Dictionary<ushort, ushort>();

        // Get Control Data
        BaseChannel cameraObj;
        /// <summary>
        /// Device of the opened camera, filled from the media-open response; its time zone converts
        /// recording times for playback packets, and OnMedia drops playback frames while it is
        /// null.
        /// </summary>
        BaseComponent deviceObj;

        /// <summary>
        /// Filled from the media-open response; TryGetSupportSpeed needs playbackVideoEntity for
        /// the speed capability mask.
        /// </summary>
        LiveVideoEntity liveVideoEntity;
        PlaybackVideoEntity playbackVideoEntity;

        /// <summary>
        /// Native codec entry points from DecoderLib.dll, called with the C calling convention; the
        /// encode and decode calls return the output length through the ref parameter.
        /// </summary>
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_CreateAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DEC_CreateAudio(Int32 nDecType);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_Release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DEC_Release(IntPtr hDecID);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_DecodeAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DEC_DecodeAudio(IntPtr hDecID, int nKbps, int nHz, IntPtr pInBuf, int nInLength, IntPtr pOutBuf, ref int pnOutLength);
        [DllImport("DecoderLib.dll", EntryPoint = "DEC_EncodeAudio", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DEC_EncodeAudio(IntPtr hDecID, IntPtr pInBuf, int nInLength, IntPtr pOutBuf, ref int pnOutLength);

        /// <summary>
        /// True until a SETUP names the audio track; OnMedia drops audio frames while true, and the
        /// UDP session is told the inverse.
        /// </summary>
        private bool audioOff = true;
        /// <summary>
        /// Current playback scale. Any value other than 1 makes OnMedia pass only intra frames.
        /// </summary>
        private int nSpeed = 1;
        IntPtr m_pAEncID = IntPtr.Zero;
        private IntPtr m_pADecID = IntPtr.Zero;
        private CODEC_TYPE m_DecCodecAudio;
        private int m_nBitrate;
        /// <summary>
        /// G711U
        /// </summary>
        private byte[] m_btTmpDecFrame; // G711U
        /// <summary>
        /// G711A
        /// </summary>
        private byte[] m_btTmpEncFrame; //G711A
        /// <summary>
        /// Codec of the last video frame that was packetized; OnBlockSendBuffer picks its drop rule
        /// from it.
        /// </summary>
        private CODEC_TYPE m_nVideoCodec;
        /// <summary>
        /// When set, H.264/H.265 frames are dropped until the next intra frame, so the client never
        /// decodes from a missing reference.
        /// </summary>
        private bool m_bSkip = false;
        /// <summary>
        /// Set on a playback PLAY; switches packetizing to the RTP variants that carry recording
        /// time and time-zone offset.
        /// </summary>
        private bool m_bSendRectime = false;
        /// <summary>
        /// Random start sequence numbers announced in the PLAY reply's RTP-Info; they seed
        /// m_dicSequenceNumber only the first time each track key is used.
        /// </summary>
        private ushort m_nFirstVideoSeqID = 0;
        private ushort m_nFirstAudioSeqID = 0;
        /// <summary>
        /// Server UDP ports announced in the SETUP reply; RTCP is always RTP plus one.
        /// </summary>
        private int m_nRtpPort = 0;
        private int m_nRtcpPort = 0;
        /// <summary>
        /// Client ports from the most recent SETUP of a video track; the RTP port is handed to
        /// RtpUdpSession on open.
        /// </summary>
        private int m_nClientVideoRtpPort = 0;
        private int m_nClientVideoRtcpPort = 0;
        // The client's RTP port of each video track it set up (TRACK_TYPE -> port).
        private Dictionary<uint, int> m_dicClientVideoRtpPort = new Dictionary<uint, int>();
        /// <summary>
        /// Client ports from the SETUP of the audio track.
        /// </summary>
        private int m_nClientAudioRtpPort = 0;
        private int m_nClientAudioRtcpPort = 0;
        /// <summary>
        /// Transport of the last SETUP; Req_MediaOpen chooses interleaved TCP or an RtpUdpSession
        /// from it.
        /// </summary>
        private bool m_bRTPOnTcp = true;
        /// <summary>
        /// Becomes true after one successful authority check, after which requests skip
        /// authentication; cleared by Req_ReleaseAuthority.
        /// </summary>
        private bool m_bGetAuthority = false;
        /// <summary>
        /// Copied from the PLAY request; enables HD replacement and intra-only sending for large
        /// frames in OnMedia and the UDP session.
        /// </summary>
        private bool m_bLimitNonKeyFrame = false;
        /// <summary>
        /// Created only for UDP transport in Req_MediaOpen; closed by Req_MediaClose.
        /// </summary>
        private RtpUdpSession m_RtpUdpSession = null;

        /// <summary>
        /// Cached media callback handed out by GetDeleOnMedia or GetDeleUdpOnMedia.
        /// </summary>
        private DeleOnMedia D_OnMedia;
        /// <summary>
        /// Delegate through which every control request goes out; its integer result is used
        /// directly by GetAuthority and isValidUrl.
        /// </summary>
        private DeleRequest D_Request;

		#endregion

        #region Constructors
		/// <summary>
		/// Create an instance of RtspSession for an accepted client socket
		/// </summary>
        /// <param name="_Request">Delegate used to send requests</param>
        /// <param name="Sock">Socket to client</param>
        public RtspSession(DeleRequest _Request, Socket Sock)
        {
            m_Sock = Sock;
            D_Request = _Request;
            // The nonce is made once here, so every 401 challenge and authority check on this
            // connection uses the same value.
            nonce = CreateNonce();
            realm = "MediaGateway";
            url = new List<String>();
            iFrame = false;

            this.m_RemoteEP = Sock.RemoteEndPoint;

            // Caps the send queue; OnMedia compares the queued count against this before adding
            // H.264/H.265 frames.
            m_nMaxQueueCount = 512;

            // Server RTP port from configuration, 4520 when unset, giving RTCP 4521.
            m_nRtpPort = SystemConfig.GetValue("RtpUdpPort", 4520);
            m_nRtcpPort = m_nRtpPort + 1;
        }

        /// <summary>
        /// Builds a nonce from 16 random bytes. BitConverter.ToString writes them as uppercase hex
        /// pairs joined by dashes, and removing the dashes leaves 32 hex characters.
        /// </summary>
        private static string CreateNonce()
        {
            byte[] btNonce = new byte[16];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(btNonce);
            }
            return BitConverter.ToString(btNonce).Replace("-", "");
        }
        #endregion // End of Constructors

        #region Override of BaseServer.BaseSession

        /// <summary>
        /// Specify the framing of network packet. You will need to calculate 
        /// the length of packet according to it type in this method
        /// </summary>
        /// <param name="packet">Packet to calculate its length, through buffers/// is byte[] array of packet</param>
        /// <remarks>
        /// The minimum size of packet you recieved in packet is 1 byte. If byte
        /// stream, your server lost this packet, or your client lost previous packet
        /// </remarks>
        protected override bool IsDoneRecvPacket(NetworkLib.RecvPacket packet)
        {
            // Nothing received
            if (packet.RecvLength == 0)
                return false;

            // Less than 4 bytes are received
            if (packet.RecvLength < 4)
                return false;

            // A request ends with an empty line, so the last four received bytes being CR LF CR LF
            // marks the end of an RTSP header block; the whole received length becomes the packet.
            if (packet.Buffer[packet.RecvLength - 4].Equals(0x0d) && packet.Buffer[packet.RecvLength - 3].Equals(0x0a) &&
                packet.Buffer[packet.RecvLength - 2].Equals(0x0d) && packet.Buffer[packet.RecvLength - 1].Equals(0x0a))
            {
                // PacketLength covers everything received, so anything after the blank line that
                // arrived in the same read stays in this packet.
                packet.PacketLength = packet.RecvLength;
                return true;
            }

            // Less than 8 bytes are received
            if (packet.RecvLength < 8)
                return false;

            // A second terminator: eight trailing zero bytes also complete a packet.
            if (packet.Buffer[packet.RecvLength - 8].Equals(0x00) && packet.Buffer[packet.RecvLength - 7].Equals(0x00) &&
                packet.Buffer[packet.RecvLength - 6].Equals(0x00) && packet.Buffer[packet.RecvLength - 5].Equals(0x00) &&
                packet.Buffer[packet.RecvLength - 4].Equals(0x00) && packet.Buffer[packet.RecvLength - 3].Equals(0x00) &&
                packet.Buffer[packet.RecvLength - 2].Equals(0x00) && packet.Buffer[packet.RecvLength - 1].Equals(0x00))
            {
                packet.PacketLength = packet.RecvLength;
                return true;
            }

            // Neither terminator seen yet, so the framework keeps receiving into the same packet.
            return false;
        }

        /// <summary>
        /// Event handler when client is connected. It runs as the thread of clientsocket. You can do the own
        /// operation on this handler.
        /// </summary>
        /// <param name="nErrCode">Error Code 
        /// ErrorCode.SOCKET_OPERATION_SUCCESS : Operate successfully
        /// ErrorCode.OS_SOCKET_ERROR : Socket error in operating system</param>
        /// <param name="state">State data specified when client connecting</param>
        public override void OnConnected(int nErrCode, object state)
        {
            // 64 KiB socket buffers for both directions, set as soon as the client connects.
            int add = 65536;// 64*1024;

            this.nSendSockBufferSize = add;
            this.nRecvSockBufferSize = add;
        }

        /// <summary>
        /// Event handler when client is disconnected
        /// </summary>
        public override void OnDisConnected()
        {
            // Ends any open stream. For playback sessions it also releases the authority held on
            // the camera and clears the cached authorization.
            Req_MediaClose();
            if (m_nStreamType == STREAM_TYPE.STREAM_TYPE_MEDIA)
                Req_ReleaseAuthority();
        }

        /// <summary>
        /// Event handler when a packet is received. You should implement your logic
        /// </summary>
        /// <param name="packet">The received packet</param>
        public override void OnReceived(NetworkLib.RecvPacket packet)
        {
            //If the Interleved packet comes, it is ignored.
            if (packet.Buffer[packet.RecvLength - 4].Equals(0xe6) && packet.Buffer[packet.RecvLength - 3].Equals(0x1e) &&
                packet.Buffer[packet.RecvLength - 2].Equals(0x00) && packet.Buffer[packet.RecvLength - 1].Equals(0x00))
                return;

            // Handle request
            string strRtspRequest = System.Text.Encoding.UTF8.GetString(packet.Buffer);
            // The parser receives the authorization state so it can treat credentials accordingly
            // once the session is authorized.
            RtspRequest rtspRequest = new RtspRequest(strRtspRequest, m_bGetAuthority);

            // Level-1 log gives a one-line summary; level 5 dumps the full request text between
            // markers.
            LogManager.OutputDebugString(1, this, String.Format("RTSP REQUEST CMD({0}) URI({1}) Valid({2}) ExistAuthInfo({3})",
                rtspRequest.m_sCommand, rtspRequest.m_sUri, rtspRequest.validRequest, rtspRequest.authInfo));

            LogManager.OutputDebugString(5, this, String.Format("-----Request from {0}:{1} -----", ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));
            LogManager.OutputDebugString(5, this, strRtspRequest);
            LogManager.OutputDebugString(5, this, String.Format("-----Request from {0}:{1} -----", ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));

            // Check the validity of the request
            if (!rtspRequest.validRequest)
            {
                // Any request the parser rejects is answered 404, whatever the command.
                ReplayError(rtspRequest, 404, "Not Found");
                return;
            }

            //Check the authorization.
            if (!m_bGetAuthority)
            {
                // Until one check succeeds, every request must carry credentials, and GetAuthority
                // verifies them against this session's realm and nonce.
                if (!rtspRequest.authInfo || !GetAuthority(rtspRequest))
                {
                    // The 401 carries the Digest challenge, so the client can retry with
                    // credentials.
                    ReplayError(rtspRequest, 401, "Unauthorized");
                    // A refused PLAY also closes media; the close flag makes this harmless if
                    // nothing was open.
                    if (rtspRequest.m_sCommand == "PLAY")
                        Req_MediaClose();

                    return;
                }
            }

            // Commands not listed here, such as PAUSE or SET_PARAMETER, get no reply even though
            // OPTIONS advertises them.
            switch (rtspRequest.m_sCommand)
            {
                case "OPTIONS":
                    ReplayOption(rtspRequest);
                    break;

                case "DESCRIBE":
                    // isValidUrl returns the delegate's raw result, and only 0 counts as a known
                    // camera and profile.
                    if (isValidUrl(rtspRequest) != 0)
                    {
                        ReplayError(rtspRequest, 404, "Not Found");
                        break;
                    }

                    // Camera, profile and playback flag are kept from DESCRIBE; later SETUP and
                    // PLAY open media for them.
                    this.CamUuid = rtspRequest.cameraUID;
                    this.nVideoUID = rtspRequest.profile;
                    this.bPlayback = rtspRequest.m_bPlayback;
                    // Playback replies asynchronously. Req_SearchAuthority sends the search, and
                    // OnResponse answers the DESCRIBE when the result arrives.
                    if (this.bPlayback)
                    {
                        m_nStreamType = STREAM_TYPE.STREAM_TYPE_MEDIA;
                        Req_SearchAuthority(rtspRequest);
                    }
                    else
                    {
                        // Live camera info is fetched synchronously; the delegate fills
                        // req.m_lstData[0] with the camera object that the cast below expects.
                        RequestObj req = new RequestObj(REQ_TYPE.DC_REQ_GET, SUB_REQ_TYPE.SREQ_GET_INFO);
                        req.m_lstData.Add(new BaseUnit(rtspRequest.cameraUID, Guid.Empty, CHANNEL_TYPE.CAMERA));
                        req.m_nSessID = m_nSessID;

                        D_Request(ref req);

                        DataCenterLib.CameraEx cam = (DataCenterLib.CameraEx)req.m_lstData[0];
                        // Profile details supply the codec and frame rate that ReplayDescribe
                        // writes into the SDP.
                        VideoProfileInfo profile = cam.GetVideoProfileInfo(rtspRequest.profile);

                        ReplayDescribe(rtspRequest, cam, profile);
                    }

                    break;

                case "SETUP":
                    // Over TCP the last path segment names the interleaved channel: a track number.
                    int nInterleaved;
                    // Only TCP needs the numeric segment, because ReplaySetup builds the
                    // interleaved channel pair from it; UDP setups skip this check.
                    if (rtspRequest.m_bRTPOnTcp && !Int32.TryParse(rtspRequest.m_lstPrefix[rtspRequest.m_lstPrefix.Count - 1], out nInterleaved))
                    {
                        ReplayError(rtspRequest, 400, "Bad Request");
                        break;
                    }
                    ReplaySetup(rtspRequest);
                    break;

                case "PLAY":
                    // Playback packets carry recording time from the first PLAY onward.
                    if (this.bPlayback)
                        m_bSendRectime = true;

                    if (this.bPlayback)
                    {
                        // A nonzero media ID means playback is already open. The reply goes out at
                        // once and Req_MediaControl sends only the speed or seek changes, compared
                        // against the previous request still in rtspReq; only then is rtspReq
                        // replaced.
                        if (this.nMediaID > 0)
                        {
                            ReplayPlay(rtspRequest);
                            Req_MediaControl(rtspRequest);

                            this.rtspReq = rtspRequest;
                        }
                        else
                        {
                            // Not opened yet: rtspReq must be set before the open, because
                            // Req_MediaOpen and the later OnResponse reply both use it.
                            this.rtspReq = rtspRequest;
                            Req_MediaOpen(rtspRequest);
                        }
                    }
                    else
                    {
                        // Live PLAY always opens media; the PLAY reply is sent from OnResponse
                        // once the open result arrives.
                        this.rtspReq = rtspRequest;
                        Req_MediaOpen(rtspRequest);
                    }
                    break;
                case "GET_PARAMETER":
                    // Answered with a bare 200, which also works as a keep-alive.
                    ReplayGetParameter(rtspRequest);
                    break;

                case "TEARDOWN":
                    // The stream ends at the device as on a disconnect; the connection stays.
                    Req_MediaClose();
                    // The TEARDOWN reply reuses the plain 200 built for GET_PARAMETER.
                    ReplayGetParameter(rtspRequest);
                    break;
            }
        }

        /// <summary>
        /// Builds an error reply for any status code. The CSeqValue placeholder is filled with the
        /// request's sequence number so the client can match the reply.
        /// </summary>
        public void ReplayError(RtspRequest rtspRequest, Int32 errCode, String errName)
        {
            RequestObj resObj = new RequestObj();

            // Formatted with the en-US culture so day and month names stay English whatever the
            // server's locale.
            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            rtspRequest.m_sReply = "RTSP/1.0 " + errCode + " " + errName + "\r\n" +
                                    "CSeq: CSeqValue\r\n" +
                                    "Date: " + formattedDate + "\r\n" +
                                    "Expires: " + formattedDate + "\r\n" +
                                    "Cache-Control: must-revalidate\r\n";

            // Only 401 carries the Digest challenge. The realm and nonce are this session's, the
            // same ones GetAuthority later sends for verification.
            if (errCode == 401)
            {
                rtspRequest.m_sReply = rtspRequest.m_sReply +
                                        "WWW-Authenticate: Digest realm=\"" + realm + "\", nonce=\"" + nonce + "\"\r\n";
            }

            // The blank line ends the header block; error replies have no body.
            rtspRequest.m_sReply = rtspRequest.m_sReply + "\r\n";
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));

            resObj.m_lstData.Add(rtspRequest);

            OnResponseEx(resObj);
        }

        /// <summary>
        /// Replies to OPTIONS with the list of methods the server announces.
        /// </summary>
        public void ReplayOption(RtspRequest rtspRequest)
        {
            RequestObj resObj = new RequestObj();

            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            rtspRequest.m_sReply = "RTSP/1.0 200 OK\r\n" + "CSeq: CSeqValue\r\n" + "Date: " + formattedDate + "\r\n" +
                                    "Expires: " + formattedDate + "\r\n" + "Cache-Control: must-revalidate\r\n" +
                                    "Public: DESCRIBE, SETUP, TEARDOWN, PLAY, PAUSE, OPTIONS, GET_PARAMETER, SET_PARAMETER\r\n\r\n";
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));

            resObj.m_lstData.Add(rtspRequest);

            OnResponseEx(resObj);
        }

        /// <summary>
        /// Sends the SDP description of the requested stream
        /// </summary>
        /// <param name="rtspRequest"></param>
        /// <param name="camChannel"></param>
        /// <param name="videoProfileInfo"></param>
        public void ReplayDescribe(RtspRequest rtspRequest, Camera camChannel, VideoProfileInfo videoProfileInfo)
        {
            // Header and SDP body are built separately, so Content-Length can be filled in from
            // the body's length after it is complete.
            RequestObj resObj = new RequestObj();

            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            // Default frame rates used when no profile is known or for the codecs the profile does
            // not use.
            string strJpegFPS = "5.0", strH264FPS = "20.0", strH265FPS = "20.0";

            CODEC_TYPE codecType = CODEC_TYPE.NONE;
            if (videoProfileInfo != null)
            {
                codecType = videoProfileInfo.m_nVideoCodec;
                // The cap is in thousandths of a frame, so 30000 gives 30 and prints "30", while
                // 12500 prints "12.5".
                float fFrame = videoProfileInfo.m_nFrameRateCap / 1000.0f;
                if (codecType == CODEC_TYPE.CODEC_JPEG)
                    strJpegFPS = String.Format("{0}", fFrame);
                else if (codecType == CODEC_TYPE.CODEC_H264)
                    strH264FPS = String.Format("{0}", fFrame);
                else if (codecType == CODEC_TYPE.CODEC_H265)
                    strH265FPS = String.Format("{0}", fFrame);
            }

            // CSeqValue and LengthValue are placeholders replaced once the SDP body is finished.
            rtspRequest.m_sReply = "RTSP/1.0 200 OK\r\n" + "CSeq: CSeqValue\r\n" + "Date: " + formattedDate + "\r\n" +
                                    "Expires: " + formattedDate + "\r\n" + "Content-Base: " +
                                    rtspRequest.m_sUri + "\r\nContent-Type: application/sdp\r\nContent-Length: LengthValue\r\n" +
                                    "x-Accept-Retransmit: our-retransmit\r\nx-Accept-Dynamic-Rate: 1\r\nCache-Control: must-revalidate\r\n\r\n";

            // Session-level SDP lines. The a=control base is the request URI, and each media
            // section appends a track number to it.
            String strDescription = "v=0\r\no=- 0 0 IN IP4 203.0.113.25\r\ns=Media Presentation\r\ni=quavilor\r\nc=IN IP4 0.0.0.0\r\n" +
                                    "b=AS:5192\r\nt=0 0\r\na=control:" + rtspRequest.m_sUri + "\r\na=range:npt=now-\r\n";

            // Each media section's control URL ends in a TRACK_TYPE number. SETUP sends that
            // number back as its last path segment, and ReplaySetup uses it to tell audio from
            // video.
            string strJpegUri = "m=video 40848 RTP/AVP 26\r\n" + "b=AS:10240\r\n" + "a=rtpmap:26 JPEG/90000\r\n" + "a=control:" + rtspRequest.m_sUri + "/" + (int)TRACK_TYPE.VIDEO_JPEG + "\r\n" + "a=cliprect:0,0,176,320\r\n" + "a=framesize:26 320-176\r\n" + "a=framerate:" + strJpegFPS + "\r\n";
            string strH264Uri = "m=video 40850 RTP/AVP 98\r\n" + "b=AS:5120\r\n" + "a=rtpmap:98 H264/90000\r\n" + "a=control:" + rtspRequest.m_sUri + "/" + (int)TRACK_TYPE.VIDEO_H264 + "\r\n" + "a=cliprect:0,0,240,320\r\n" + "a=framesize:98 320-240\r\n" + "a=framerate:" + strH264FPS + "\r\n";
            string strH265Uri = "m=video 40456 RTP/AVP 98\r\n" + "b=AS:1024\r\n" + "a=rtpmap:98 H265/90000\r\n" + "a=control:" + rtspRequest.m_sUri + "/" + (int)TRACK_TYPE.VIDEO_H265 + "\r\n" + "a=cliprect:0,0,600,800\r\n" + "a=framesize:98 800-600\r\n" + "a=framerate:" + strH265FPS + "\r\n";
            string strAudioUri = "m=audio 40852 RTP/AVP 0\r\n" + "b=AS:64\r\n" + "a=rtpmap:0 PCMU/8000\r\n" + "a=control:" + rtspRequest.m_sUri + "/" + (int)TRACK_TYPE.AUDIO_G711 + "\r\n" + "a=recvonly\r\n";

            if (rtspRequest.m_bPlayback)
            {
                //If playback, information on all codecs is sent regardless of camera settings.
                strDescription += strJpegUri + strH264Uri + strH265Uri;
                strDescription += strAudioUri;
            }
            else
            {
                // Live streams advertise only the profile's codec. When the codec is unknown,
                // including when the profile is null, all three video sections are sent.
                if (codecType == CODEC_TYPE.CODEC_JPEG)
                {
                    strDescription += strJpegUri;
                }
                else if (codecType == CODEC_TYPE.CODEC_H264)
                {
                    strDescription += strH264Uri;
                }
                else if (codecType == CODEC_TYPE.CODEC_H265)
                {
                    strDescription += strH265Uri;
                }
                else
                {
                    strDescription += strJpegUri + strH264Uri + strH265Uri;
                }

                // Audio is offered when the camera has audio on, or when no camera object was
                // given, as in the playback reply from OnResponse.
                if (camChannel == null || camChannel.m_bAudioOn == true)
                    strDescription += strAudioUri;
            }

            rtspRequest.m_sReply += strDescription;
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));
            // The Length property counts the characters of the SDP body; the header value is that
            // count.
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("LengthValue", Convert.ToString(strDescription.Length));

            resObj.m_lstData.Add(rtspRequest);

            // Path segments from the fourth onward are searched for "IFrame" in any letter case.
            // The first match switches this session to intra-only sending, and the flag is never
            // cleared.
            for (int nIndex = 3; nIndex < rtspRequest.m_lstPrefix.Count; nIndex++)
            {
                if (String.Compare(rtspRequest.m_lstPrefix[nIndex], "IFrame", true) == 0)
                {
                    this.iFrame = true;
                    break;
                }
            }

            OnResponseEx(resObj);
        }

        /// <summary>
        /// Answers SETUP with the transport actually used and records which track the client set up
        /// and where it receives it.
        /// </summary>
        public void ReplaySetup(RtspRequest rtspRequest)
        {
            RequestObj resObj = new RequestObj();

            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            // The session ID is the fixed value 3 for every connection, with a 60-second timeout.
            rtspRequest.m_sReply = "RTSP/1.0 200 OK\r\n" + "CSeq: CSeqValue\r\n" + "Date: " + formattedDate + "\r\n" + "Expires: " +
                                    formattedDate + "\r\n" + "Session: SessionValue;timeout=60\r\n" + "Cache-Control: must-revalidate\r\n";

            if (rtspRequest.m_bRTPOnTcp)
            {
                // The interleaved channel pair is taken from the last path segment: N for RTP and
                // N+1 for RTCP (a SETUP whose segment is not numeric was refused before).
                rtspRequest.m_sReply += "Transport: RTP/AVP/TCP;unicast" + ";interleaved=" +
                                             Convert.ToString(Convert.ToInt32(rtspRequest.m_lstPrefix[rtspRequest.m_lstPrefix.Count - 1]))
                                             + "-" + Convert.ToString(Convert.ToInt32(rtspRequest.m_lstPrefix[rtspRequest.m_lstPrefix.Count - 1]) + 1) + "\r\n";
            }
            else
            {
                // UDP echoes the client's ports and gives the server's configured pair, for
                // example client_port=5000-5001;server_port=4520-4521.
                rtspRequest.m_sReply += "Transport: RTP/AVP;unicast" + ";client_port=" + rtspRequest.m_nClientRtpPort.ToString()
                                                                + "-" + rtspRequest.m_nClientRtcpPort.ToString()
                                                                + ";server_port=" + this.m_nRtpPort + "-" + this.m_nRtcpPort
                                                                + "\r\n";
            }

            rtspRequest.m_sReply += "\r\n";
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));
            //Set RTP Session ID
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("SessionValue", "3");

            // The last path segment is the TRACK_TYPE number from the DESCRIBE control URL; a
            // segment that is not a number records no ports.
            uint nTrackID = 0;
            if (UInt32.TryParse(rtspRequest.m_lstPrefix[rtspRequest.m_lstPrefix.Count - 1], out nTrackID) == true)
            {
                if (nTrackID == (uint)TRACK_TYPE.AUDIO_G711)
                {
                    // Setting up the audio track is what turns audio on for this session.
                    this.audioOff = false;
                    m_nClientAudioRtpPort = rtspRequest.m_nClientRtpPort;
                    m_nClientAudioRtcpPort = rtspRequest.m_nClientRtcpPort;
                }
                else
                {
                    m_nClientVideoRtpPort = rtspRequest.m_nClientRtpPort;
                    m_nClientVideoRtcpPort = rtspRequest.m_nClientRtcpPort;
                    // Every video track the client set up is kept by track number, so the UDP
                    // session can address each one; the single fields keep only the last.
                    m_dicClientVideoRtpPort[nTrackID] = rtspRequest.m_nClientRtpPort;
                }
            }

            // The last SETUP's transport decides how media is opened on PLAY.
            m_bRTPOnTcp = rtspRequest.m_bRTPOnTcp;

            resObj.m_lstData.Add(rtspRequest);

            OnResponseEx(resObj);
        }

        /// <summary>
        /// Builds a bare 200 reply; used for GET_PARAMETER and TEARDOWN.
        /// </summary>
        public void ReplayGetParameter(RtspRequest rtspRequest)
        {
            RequestObj resObj = new RequestObj();

            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            rtspRequest.m_sReply = "RTSP/1.0 200 OK\r\n" + "CSeq: CSeqValue\r\n" + "Date: " + formattedDate + "\r\n" +
                                    "Expires: " + formattedDate + "\r\n" + "Cache-Control: must-revalidate\r\n\r\n";
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("SessionValue", rtspRequest.m_sSession);

            resObj.m_lstData.Add(rtspRequest);

            OnResponseEx(resObj);
        }

        /// <summary>
        /// Builds the PLAY reply. A non-200 code keeps the 200 status line and reports the code in
        /// an Additional-Info header instead.
        /// </summary>
        public void ReplayPlay(RtspRequest rtspRequest, int errCode = 200, string errName = "OK")
        {
            RequestObj resObj = new RequestObj();

            String formattedDate = DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy ", new CultureInfo("en-US", false).DateTimeFormat) + "GMT";

            Random rand = new Random();
            // Both start values fall in 0..32766. They are announced here and become the first RTP
            // sequence numbers in OnMedia, but only for tracks that have not sent any packets yet.
            m_nFirstVideoSeqID = (ushort)rand.Next(32767);
            m_nFirstAudioSeqID = (ushort)rand.Next(32767);

            // RTP-Info tells the client the starting sequence number of the video and audio
            // tracks.
            rtspRequest.m_sReply = "RTSP/1.0 200 OK\r\n" + "CSeq: CSeqValue\r\n" + "Date: " + formattedDate + "\r\n" + 
                                   "Expires: " + formattedDate + "\r\n" + "Session: SessionValue\r\n" + "Cache-Control: must-revalidate\r\n" +
                                   "RTP-Info: url=" + rtspRequest.m_sUri + "/trackID=v;seq=" + m_nFirstVideoSeqID + ",url=" +
                                   rtspRequest.m_sUri + "/trackID=a;seq=" + m_nFirstAudioSeqID + "\r\n";

            if (errCode != 200)
            {
                // Used for a media-open result of 1, for example
                // "TC-RES=720;Message=Exceeded-Transcoding-Usage".
                rtspRequest.m_sReply += "Additional-Info: TC-RES=" + errCode.ToString() + ";Message=" + errName + "\r\n";
            }

            rtspRequest.m_sReply += "\r\n";
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("CSeqValue", Convert.ToString(rtspRequest.m_nSeq));
            rtspRequest.m_sReply = rtspRequest.m_sReply.Replace("SessionValue", rtspRequest.m_sSession);

            resObj.m_lstData.Add(rtspRequest);

            this.OnResponseEx(resObj);
        }

        public override void OnSent(SendPacket packet)
        {
        }

        /// <summary>
        /// Called when the client falls behind. It rebuilds the send queue under its lock, keeping
        /// only packets chosen by the current video codec. For any codec other than JPEG, H.264 or
        /// H.265 the queue is left empty.
        /// </summary>
        public override void OnBlockSendBuffer()
        {
            LogManager.OutputDebugString(String.Format("OnBlockSendBuffer() SessID({0}), SendQueueCount({1}), RemoteEP({2}:{3})", m_nSessID, m_SendQueue.Count, ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));
            lock (m_SendQueue)
            {
                // Snapshot then clear, so the filters below decide which packets go back in, in
                // their original order.
                SendPacket[] SendPacketList = m_SendQueue.ToArray();
                m_SendQueue.Clear();

                if (m_nVideoCodec == CODEC_TYPE.CODEC_JPEG)
                {
                    // I Frame marking
                    List<int> lstIFrame = new List<int>();
                    // Byte 4 of a media buffer is the first byte of its first RTP packet, just
                    // after the four-byte interleaved prefix that OnMedia writes; the filters
                    // classify buffers by that byte.
                    for (int i = 0; i < SendPacketList.Length; i++)
                        if (SendPacketList[i].Buffer[4] == (0x80 + 0x1A))    //RTP JPEG I Frame index marking
                            lstIFrame.Add(i);

                    // With at least two marked buffers the queue splits into three regions: up to
                    // the first marked one, between the first and last, and from the last one on.
                    // Each region drops a different set of byte values.
                    if (lstIFrame.Count > 1)
                    {
                        // 직전 I Frame이전 B,P Frame 폐기
                        for (int i = 0; i < SendPacketList.Length; i++)
                        {
                            // Up to and including the first marked index, only buffers whose byte
                            // 4 is 0x80 are dropped, so the first marked buffer itself is kept.
                            if (lstIFrame[0] >= i)  // Before I Frame
                            {
                                if (SendPacketList[i].Buffer[4] != 0x80)       //RTP JPEG I Frame 아닌경우
                                    m_SendQueue.Enqueue(SendPacketList[i]);
                            }
                            else if (lstIFrame[lstIFrame.Count - 1] <= i)       // After latest I Frame
                            {
                                // From the last marked index on, buffers with byte 4 of 0x1A, 0x9A
                                // or 0x80 are dropped, so the last marked buffer is removed as
                                // well.
                                if (SendPacketList[i].Buffer[4] != (0x00 + 0x1A) && SendPacketList[i].Buffer[4] != (0x80 + 0x1A) && SendPacketList[i].Buffer[4] != 0x80)           //토막난 I Frame 폐기
                                    m_SendQueue.Enqueue(SendPacketList[i]);
                            }
                            else    // Between B,P Frame
                            {
                                if (SendPacketList[i].Buffer[4] != (0x80 + 0x1A) && SendPacketList[i].Buffer[4] != 0x80)           //토막난 I Frame 폐기
                                    m_SendQueue.Enqueue(SendPacketList[i]);
                            }
                        }
                    }
                    else
                    {
                        // With zero or one marked buffer, only buffers whose byte 4 is 0x80 are
                        // dropped.
                        for (int i = 0; i < SendPacketList.Length; i++)
                        {
                            if (SendPacketList[i].Buffer[4] != 0x80)       //RTP JPEG I Frame 아닌경우
                                m_SendQueue.Enqueue(SendPacketList[i]);
                        }
                    }
                }
                else if (m_nVideoCodec == CODEC_TYPE.CODEC_H264)
                {
                    // H.264: until a buffer with byte 4 of 0xE2 has been seen, only 0x80 buffers
                    // are kept. That 0xE2 buffer is itself dropped, and afterwards 0x62 and 0xE2
                    // buffers are dropped and everything else kept. For example, 0x80, 0x62, 0xE2,
                    // 0x80, 0x62 keeps the first 0x80 and the second 0x80.
                    bool bArrivedIFrame = false;
                    for (int i = 0; i < SendPacketList.Length; i++)
                    {
                        if (!bArrivedIFrame)
                        {
                            if (SendPacketList[i].Buffer[4] == 0x80)
                                m_SendQueue.Enqueue(SendPacketList[i]);
                        }
                        else
                        {
                            if (SendPacketList[i].Buffer[4] != 0x62 &&
                                SendPacketList[i].Buffer[4] != 0xE2)
                                m_SendQueue.Enqueue(SendPacketList[i]);
                        }

                        if (SendPacketList[i].Buffer[4] == 0xE2)
                            bArrivedIFrame = true;
                    }
                }
                else if (m_nVideoCodec == CODEC_TYPE.CODEC_H265)
                {
                    bool bArrivedIFrame = false;
                    for (int i = 0; i < SendPacketList.Length; i++)
                    {
                        if (!bArrivedIFrame)
                        {
                            if (SendPacketList[i].Buffer[4] == 0x80)
                                m_SendQueue.Enqueue(SendPacketList[i]);
                        }
                        else
                        {
                            if (SendPacketList[i].Buffer[4] != 0x62 &&
                                SendPacketList[i].Buffer[4] != 0xE2)
                                m_SendQueue.Enqueue(SendPacketList[i]);
                        }

                        // H.265 uses the same rule as H.264, except that the switch happens on a
                        // buffer with byte 4 of 0xE0.
                        if (SendPacketList[i].Buffer[4] == 0xE0)
                            bArrivedIFrame = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a built RTSP reply. The reply text travels as the RtspRequest in m_lstData[0], and
        /// a media-open result is ignored here.
        /// </summary>
        public int OnResponseEx(RequestObj ResObj)
        {
            Byte[] btSend = null;
            NetworkLib.SendPacket packet = null;
            
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.MC_REQ_MEDIAOPEN:
                    return (int)ERR_CODE.SUCCESS;

                default:
                    {
                        if (ResObj.m_lstData.Count > 0)
                        {
                            RtspRequest rtspRequest = (RtspRequest)ResObj.m_lstData[0];

                            // In playback, every reply first flushes queued media so the client
                            // gets the answer ahead of stale frames. If anything was dropped,
                            // m_bSkip holds back H.264/H.265 until the next intra frame.
                            if (this.bPlayback)
                            {
                                lock (m_SendQueue)
                                {
                                    if (m_SendQueue.Count > 0)
                                        m_bSkip = true;
                                    m_SendQueue.Clear();
                                    LogManager.OutputDebugString(String.Format("OnResponseEx() : SendQueue Clear - SessID({0}), SendQueueCount({1}), RemoteEP({2}:{3}), ", m_nSessID, m_SendQueue.Count, ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));
                                }
                            }

                            LogManager.OutputDebugString(1, this, String.Format("RTSP RESPONSE CMD({0}) URI({1})", rtspRequest.m_sCommand, rtspRequest.m_sUri));
                            LogManager.OutputDebugString(5, this, String.Format("-----Response to {0}:{1} -----", ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));
                            LogManager.OutputDebugString(5, this, rtspRequest.m_sReply);
                            LogManager.OutputDebugString(5, this, String.Format("-----Response to {0}:{1} -----", ((IPEndPoint)m_RemoteEP).Address.ToString(), ((IPEndPoint)m_RemoteEP).Port));

                            // The reply text is sent as UTF-8 on the RTSP socket.
                            btSend = System.Text.Encoding.UTF8.GetBytes(rtspRequest.m_sReply);

                            packet = new NetworkLib.SendPacket(m_Sock, btSend);
                            BeginSend(packet, true);
                        }
                    }
                    break;
            }

            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Events are accepted and ignored.
        /// </summary>
        public int OnEvent(EventObj EvtObj)
        {
            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Replaces the frame with a JPEG notice image
        /// </summary>
        public int ChangeImage(ref MediaObj MedObj, ref BaseFrame frame, byte[] btImage)
        {
            // The new MediaObj keeps only the media and session IDs; its frame list holds just the
            // replacement image.
            MediaObj MedOrg = new MediaObj();
            MedOrg.m_nMediaID = MedObj.m_nMediaID;
            MedOrg.m_nSessID = MedObj.m_nSessID;
            MedOrg.m_lstFrame.Clear();

            VideoFrame rgb = new CommonLib.VideoFrame();
            rgb.m_nTimeStamp = ((VideoFrame)frame).m_nTimeStamp;
            rgb.m_tRecTime = ((VideoFrame)frame).m_tRecTime;
            rgb.m_nCodecType = CODEC_TYPE.CODEC_JPEG;
            rgb.m_nFrameType = FRAME_TYPE.FRAME_TYPE_INTRA;

            rgb.m_btFrame = btImage;
            MedOrg.m_lstFrame.Add(rgb);

            MedObj = MedOrg;
            frame = rgb;
            return 0;
        }

        private static byte[] hdImageArray;
        private static byte[] endFrameImageArray;
        private static byte[] notSupportCodecImageArray;
        /// <summary>
        /// Loads the three notice images once per process from an "image" folder beside this
        /// assembly. Each file has its own try block, so one missing file does not stop the others;
        /// a file that fails to load leaves its array null and is logged.
        /// </summary>
        static RtspSession()
        {
            // Location is the full path of the loaded assembly file.
            string currentFilePath = Assembly.GetExecutingAssembly().Location;
            // Cuts the path at the last directory separator, which gives the assembly's directory.
            string exeDirectory = currentFilePath.Remove(currentFilePath.LastIndexOf(Path.DirectorySeparatorChar));
            {
                try
                {
                    FileStream fs = new FileStream(exeDirectory + "\\image\\HD_MSG.jpg", FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    hdImageArray = br.ReadBytes((int)fs.Length);
                    br.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString("Error : " + ex.ToString());
                }
            }

            {
                try
                {
                    FileStream fs = new FileStream(exeDirectory + "\\image\\EndFrame_MSG.jpg", FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    endFrameImageArray = br.ReadBytes((int)fs.Length);
                    br.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString("Error : " + ex.ToString());
                }
            }

            {
                try
                {
                    FileStream fs = new FileStream(exeDirectory + "\\image\\NotSupportCodec_MSG.jpg", FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    notSupportCodecImageArray = br.ReadBytes((int)fs.Length);
                    br.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString("Error : " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Entry point for media frames over TCP. Video is optionally replaced by a notice image,
        /// filtered by playback speed, the intra-only settings and one-per-second JPEG pacing, then
        /// packetized and framed. Audio is transcoded to G.711U if needed. Frames are dropped while
        /// the H.264/H.265 stream waits for an intra frame or the send queue is too full. All
        /// exceptions are logged and the method still returns success.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            try
            {
                // Only the first frame of the MediaObj decides the media type, codec and
                // filtering; the RTP builders get the whole MediaObj.
                BaseFrame frame = MedObj.m_lstFrame[0];
                List<byte[]> btList = null;
                List<byte[]> btSendList = new List<byte[]>();

                if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_VIDEO)    //Video
                {
                    // Codecs the packetizers cannot handle are shown to the client as the "not
                    // supported" JPEG image.
                    if (frame.m_nCodecType != CODEC_TYPE.CODEC_JPEG &&
                        frame.m_nCodecType != CODEC_TYPE.CODEC_H264 &&
                        frame.m_nCodecType != CODEC_TYPE.CODEC_H265)
                    {
                        ChangeImage(ref MedObj, ref frame, notSupportCodecImageArray);
                    }

                    // Above 1920x1080 pixels (2,073,600), with the non-key-frame limit on, the HD
                    // notice image replaces the frame; for example 2560x1440 is 3,686,400 pixels
                    // and is replaced.
                    if (m_bLimitNonKeyFrame && (((VideoFrame)frame).m_nWidth * ((VideoFrame)frame).m_nHeight) > (1920 * 1080))
                    {
                        ChangeImage(ref MedObj, ref frame, hdImageArray);
                    }

                    // Playback-only rules, applied once PLAY has stored a request.
                    if (this.rtspReq != null && m_nStreamType == STREAM_TYPE.STREAM_TYPE_MEDIA)
                    {
                        if (this.nSpeed != 1)
                        {
                            // At any speed other than 1, only intra frames pass. JPEG is further
                            // cut to one frame per recording second.
                            if (((VideoFrame)frame).m_nFrameType != FRAME_TYPE.FRAME_TYPE_INTRA)
                                return (int)ERR_CODE.SUCCESS;

                            if (frame.m_nCodecType == CODEC_TYPE.CODEC_JPEG)
                            {
                                if (lastSendTime.wSecond == frame.m_tRecTime.wSecond)
                                    return (int)ERR_CODE.SUCCESS;
                                else
                                    lastSendTime = frame.m_tRecTime;
                            }
                        }

                        // Frames recorded after the requested end time are replaced by the
                        // end-of-recording image.
                        if (rtspReq.m_tEndTime < frame.m_tRecTime)
                        {
                            ChangeImage(ref MedObj, ref frame, endFrameImageArray);
                        }
                    }

                    bool bHDImage = false;
                    // More than 640x480 (307,200 pixels) counts as HD here; 1280x720 (921,600)
                    // does, 640x480 itself does not.
                    if ((((VideoFrame)frame).m_nWidth * ((VideoFrame)frame).m_nHeight) > (640 * 480))
                        bHDImage = true;

                    // In intra-only mode, predicted H.264/H.265 frames are dropped; JPEG frames
                    // pass on to the pacing check below.
                    if ((iFrame || (m_bLimitNonKeyFrame && bHDImage)) && ((VideoFrame)frame).m_nFrameType != FRAME_TYPE.FRAME_TYPE_INTRA)
                    {
                        if (frame.m_nCodecType == CODEC_TYPE.CODEC_H264 ||
                            frame.m_nCodecType == CODEC_TYPE.CODEC_H265)
                            return (int)ERR_CODE.SUCCESS;
                    }

                    // 1초에 1개 Frame만 Sending.
                    if ((iFrame || (m_bLimitNonKeyFrame && bHDImage))
                            && ((VideoFrame)frame).m_nFrameType == FRAME_TYPE.FRAME_TYPE_INTRA
                            && frame.m_nCodecType == CODEC_TYPE.CODEC_JPEG)
                    {
                        // Live JPEG pacing: a frame whose recording second equals the last sent
                        // one is dropped. After 12:00:05, another frame at 12:00:05 is skipped and
                        // one at 12:00:06 is sent and becomes the new reference.
                        if (this.m_nStreamType != STREAM_TYPE.STREAM_TYPE_MEDIA)
                        {
                            if (lastSendTime.wSecond == frame.m_tRecTime.wSecond)
                                return (int)ERR_CODE.SUCCESS;
                            else
                                lastSendTime = frame.m_tRecTime;
                        }
                    }

                    if (frame.m_nCodecType == CODEC_TYPE.CODEC_H264)
                    {
                        m_nVideoCodec = CODEC_TYPE.CODEC_H264;
                        // Sequence numbers are kept per codec under fixed keys (JPEG 0, H.264 1,
                        // H.265 2, audio 3) and seeded from the PLAY reply on first use.
                        if (m_dicSequenceNumber.ContainsKey(1) == false)
                            m_dicSequenceNumber[1] = m_nFirstVideoSeqID;

                        ushort sequence_number = m_dicSequenceNumber[1];
                        // Playback packets carry the recording time as a time_t in the device's
                        // time zone plus an offset equal to the negated bias.
                        if (m_bSendRectime)
                        {
                            // Without the device from the open response there is no time zone, so
                            // the frame is dropped.
                            if (deviceObj == null)
                                return (int)ERR_CODE.SUCCESS;

                            uint sendTimetime = deviceObj.m_TimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 timeOffset = (Int16)(-1 * deviceObj.m_TimeZone.GetBias());
                            btList = RTPLib.RtpH264StandardRectime.GetH264(MedObj, ref sequence_number, sendTimetime, timeOffset);
                        }
                        else
                        {
                            btList = RTPLib.RtpH264Standard.GetH264(MedObj, ref sequence_number);
                        }
                        // The builder advanced the sequence number by the packets it made; storing
                        // it keeps the next frame contiguous.
                        m_dicSequenceNumber[1] = sequence_number;

                        // Each RTP packet gains a four-byte interleaved prefix: '$', a channel
                        // byte and a two-byte length, so the buffer is the packet total plus 4 per
                        // packet.
                        int bufferSize = 0;
                        foreach (var item in btList)
                            bufferSize += item.Length + 4;

                        byte[] buffer = new byte[bufferSize];
                        int index = 0;
                        for (int i = 0; i < btList.Count; i++)
                        {
                            buffer[index] = 0x24; //36
                            // H.264 goes out on interleaved channel 2.
                            buffer[index + 1] = 2;
                            // BitConverter gives host-order bytes, so on a little-endian host
                            // bSize[1] is the high byte. The length is written high byte first and
                            // only its low 16 bits are kept; for example 1400 (0x0578) becomes
                            // 0x05, 0x78.
                            byte[] bSize = BitConverter.GetBytes(btList[i].Length);
                            buffer[index + 2] = bSize[1];
                            buffer[index + 3] = bSize[0];
                            Buffer.BlockCopy(btList[i], 0, buffer, index + 4, btList[i].Length);
                            index += btList[i].Length + 4;
                        }
                        // All packets of one frame go out as a single send buffer.
                        btSendList.Add(buffer);
                    }
                    else if (frame.m_nCodecType == CODEC_TYPE.CODEC_H265)
                    {
                        m_nVideoCodec = frame.m_nCodecType;
                        if (m_dicSequenceNumber.ContainsKey(2) == false)
                            m_dicSequenceNumber[2] = m_nFirstVideoSeqID;

                        ushort sequence_number = m_dicSequenceNumber[2];

                        if (m_bSendRectime)
                        {
                            if (deviceObj == null)
                                return (int)ERR_CODE.SUCCESS;

                            uint sendTimetime = deviceObj.m_TimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 timeOffset = (Int16)(-1 * deviceObj.m_TimeZone.GetBias());
                            btList = RTPLib.RtpH265StandardRectime.GetH265(MedObj, ref sequence_number, sendTimetime, timeOffset);
                        }
                        else
                        {
                            btList = RTPLib.RtpH265Standard.GetH265(MedObj, ref sequence_number);
                        }

                        m_dicSequenceNumber[2] = sequence_number;

                        int bufferSize = 0;
                        foreach (var item in btList)
                            bufferSize += item.Length + 4;

                        byte[] buffer = new byte[bufferSize];
                        int index = 0;
                        for (int i = 0; i < btList.Count; i++)
                        {
                            buffer[index] = 0x24; //36
                            // H.265 goes out on interleaved channel 4.
                            buffer[index + 1] = 4;
                            byte[] bSize = BitConverter.GetBytes(btList[i].Length);
                            buffer[index + 2] = bSize[1];
                            buffer[index + 3] = bSize[0];
                            Buffer.BlockCopy(btList[i], 0, buffer, index + 4, btList[i].Length);
                            index += btList[i].Length + 4;
                        }
                        btSendList.Add(buffer);
                    }
                    else if (frame.m_nCodecType == CODEC_TYPE.CODEC_JPEG)
                    {
                        m_nVideoCodec = CODEC_TYPE.CODEC_JPEG;
                        if (m_dicSequenceNumber.ContainsKey(0) == false)
                            m_dicSequenceNumber[0] = m_nFirstVideoSeqID;

                        ushort sequence_number = m_dicSequenceNumber[0];

                        if (m_bSendRectime)
                        {
                            if (deviceObj == null)
                                return (int)ERR_CODE.SUCCESS;

                            uint sendTimetime = deviceObj.m_TimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                            Int16 timeOffset = (Int16)(-1 * deviceObj.m_TimeZone.GetBias());
                            btList = RTPLib.RtpMJpegStandardRectime.GetMJPEG(MedObj, ref sequence_number, sendTimetime, timeOffset);
                        }
                        else
                            btList = RTPLib.RtpMJpegStandard.GetMJPEG(MedObj, ref sequence_number);

                        m_dicSequenceNumber[0] = sequence_number;

                        int bufferSize = 0;
                        foreach (var item in btList)
                            bufferSize += item.Length + 4;

                        byte[] buffer = new byte[bufferSize];
                        int index = 0;
                        for (int i = 0; i < btList.Count; i++)
                        {
                            buffer[index] = 0x24; //36
                            // JPEG goes out on interleaved channel 0.
                            buffer[index + 1] = 0;
                            byte[] bSize = BitConverter.GetBytes(btList[i].Length);
                            buffer[index + 2] = bSize[1];
                            buffer[index + 3] = bSize[0];
                            Buffer.BlockCopy(btList[i], 0, buffer, index + 4, btList[i].Length);
                            index += btList[i].Length + 4;
                        }
                        btSendList.Add(buffer);
                    }
                }
                else if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_AUDIO)   //Audio
                {
                    // Audio is dropped until a SETUP for the audio track has enabled it.
                    if (this.audioOff)
                        return (int)ERR_CODE.SUCCESS;

                    // Any audio codec other than G.711U is transcoded in place before packetizing.
                    // If transcoding throws, the error is logged and the frame is still packetized
                    // as it stands.
                    if (frame.m_nCodecType != CODEC_TYPE.CODEC_G711U)
                    {
                        try
                        {
                            AudioFrame audioFrame = (AudioFrame)frame;
                            TranscodeAudio(ref audioFrame);
                        }
                        catch (Exception e)
                        {
                            LogManager.OutputDebugString("[EXCEPTION] RtspSession.OnMedia - Transcoding() : " + e.Message);
                            LogManager.OutputDebugString("[EXCEPTION] RtspSession.OnMedia - Transcoding() : " + e.StackTrace);
                        }
                    }

                    if (m_dicSequenceNumber.ContainsKey(3) == false)
                        m_dicSequenceNumber[3] = m_nFirstAudioSeqID;
                        

                    ushort sequence_number = m_dicSequenceNumber[3];
                    if (m_bSendRectime)
                    {
                        if(deviceObj == null)
                            return (int)ERR_CODE.SUCCESS;

                        uint sendTimetime = deviceObj.m_TimeZone.ConvertSystemTimeToTimeT(MedObj.m_lstFrame[0].m_tRecTime);
                        Int16 timeOffset = (Int16)(-1 * deviceObj.m_TimeZone.GetBias());
                        btList = RTPLib.RtpG711StandardRectime.GetG711(MedObj, ref sequence_number, sendTimetime, timeOffset);
                    }
                    else
                    {
                        btList = RTPLib.RtpG711Standard.GetG711(MedObj, ref sequence_number);
                    }
                    

                    m_dicSequenceNumber[3] = sequence_number;

                    int bufferSize = 0;
                    foreach (var item in btList)
                        bufferSize += item.Length + 4;

                    byte[] buffer = new byte[bufferSize];
                    int index = 0;
                    for (int i = 0; i < btList.Count; i++)
                    {
                        buffer[index] = 0x24; //36
                        // Audio goes out on interleaved channel 6.
                        buffer[index + 1] = 6;
                        byte[] bSize = BitConverter.GetBytes(btList[i].Length);
                        buffer[index + 2] = bSize[1];
                        buffer[index + 3] = bSize[0];
                        Buffer.BlockCopy(btList[i], 0, buffer, index + 4, btList[i].Length);

                        index += btList[i].Length + 4;
                    }
                    btSendList.Add(buffer);
                }

                // btList stays null when no packetizer ran, for example for a media type that is
                // neither video nor audio, and nothing is sent.
                if (btList == null)
                    return (int)ERR_CODE.SUCCESS;

                if (btList.Count == 0)
                    return (int)ERR_CODE.SUCCESS;

                if (frame.nMediaType == MEDIA_TYPE.MEDIA_TYPE_VIDEO)
                {
                    if (m_nVideoCodec == CODEC_TYPE.CODEC_H264 ||
                        m_nVideoCodec == CODEC_TYPE.CODEC_H265)
                    {
                        // After a queue flush, H.264/H.265 frames are held back until an intra
                        // frame arrives; that frame clears the flag and is sent.
                        if (m_bSkip)
                        {
                            if (((VideoFrame)frame).m_nFrameType == FRAME_TYPE.FRAME_TYPE_INTRA)
                            {
                                m_bSkip = false;
                                LogManager.OutputDebugString(1, this, String.Format("[INFO] RtspSession::OnMedia - H.264 IFrame, Set bSkip False ~~!"));
                            }
                            else
                            {
                                return (int)ERR_CODE.SUCCESS;
                            }
                        }

                        int nSendQueueSize = 0;
                        lock (m_SendQueue)
                            nSendQueueSize = m_SendQueue.Count;

                        // Backpressure: if the room left in the queue is smaller than this frame's
                        // packet count, the queue is filtered, skipping starts and the frame is
                        // dropped. With 512 allowed, 500 queued and 20 packets, 12 < 20 triggers
                        // it.
                        if ((m_nMaxQueueCount - nSendQueueSize) < btList.Count)
                        {
                            LogManager.OutputDebugString(1, this, String.Format("[WARN] RtspSession::OnMedia - H.264 OnBlockSendBuffer QueueSize({0}), ImageSIze({1}), Set bSkip true", nSendQueueSize, btList.Count));
                            OnBlockSendBuffer();// when slow, clear buffer(skip sending)
                            m_bSkip = true;

                            return (int)ERR_CODE.SUCCESS;
                        }
                    }
                }

                foreach (byte[] item in btSendList)
                {
                    NetworkLib.SendPacket sendPacket = new NetworkLib.SendPacket(m_Sock, item);
                    // Media is queued with the second argument false, while RTSP replies use true.
                    BeginSend(sendPacket, false);
                }
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString("[EXCEPTION] RtspSession.OnMedia : " + e.Message);
            }

            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Accepts a packet and only returns success.
        /// </summary>
        private int SendEx(NetworkLib.SendPacket packet)
        {
            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Maps an AAC sampling-frequency index to Hz, for example 4 to 44100 and 11 to 8000.
        /// Indexes outside 0..12 return 0.
        /// </summary>
        int Get_AAC_SampleFrequency(AudioFrame frame)
        {
            switch (frame.m_nSampling)
            {
                case 0:
                    return 96000;
                case 1:
                    return 88200;
                case 2:
                    return 64000;
                case 3:
                    return 48000;
                case 4:
                    return 44100;
                case 5:
                    return 32000;
                case 6:
                    return 24000;
                case 7:
                    return 22050;
                case 8:
                    return 16000;
                case 9:
                    return 12000;
                case 10:
                    return 11025;
                case 11:
                    return 8000;
                case 12:
                    return 7350;
            }
            return 0;
        }

        /// <summary>
        /// 실시간 요청하기 전에 권한을 확인함.
        /// </summary>
        /// <param name="rtspRequest"></param>
        /// <returns></returns>
        bool GetAuthority(RtspRequest rtspRequest)
        {
            if (!this.m_bGetAuthority)
            {
                RequestObj req = new RequestObj(REQ_TYPE.DC_CM_RTSP_AUTHORITY_GET);
                req.m_nSeqID = CommUtil.GetNextSeqID();
                RtspAuthority auth = new RtspAuthority();
                auth.command = rtspRequest.m_sCommand;
                auth.nonce = nonce;
                auth.uri = rtspRequest.uri;
                auth.realm = realm;
                auth.username = rtspRequest.username;
                auth.response = rtspRequest.response;
                req.m_lstData.Add(auth);
                int nRet = D_Request(ref req);
                if (nRet == (int)RES_CODE.SUCCESS)//RTSP_Server_CPP에서 Success변환전 전역에서 Success만 검사함.
                    this.m_bGetAuthority = true;
                else
                    this.m_bGetAuthority = false;
            }

            return this.m_bGetAuthority;
        }
        //실시간 요청하기 전에 rtsp url이 유효한지 확인함.
        int isValidUrl(RtspRequest rtspRequest)
        {   
            RequestObj req = new RequestObj((REQ_TYPE)CommonLib.REQ_TYPE.DC_CM_CHECK_RTSPINFO);
            RtspInfo rtspInfo = new RtspInfo();
            rtspInfo.cameraUuid = rtspRequest.cameraUID;
            rtspInfo.videoUID = rtspRequest.profile;
            req.m_lstData.Add(rtspInfo);
            return D_Request(ref req);  
        }

        /// <summary>
        /// Turns a requested scale into one the camera supports, using the playback entity's
        /// speed-capability mask. It returns false and leaves the speed unchanged when the camera
        /// or entity is not known yet.
        /// </summary>
        private bool TryGetSupportSpeed(int reqSpeed, out int supportSpeed)      
        {
            supportSpeed = reqSpeed;

            if (this.cameraObj != null && this.playbackVideoEntity != null)
            {
                int ControlData = reqSpeed;
                // Zero or positive requests are matched against forward speeds, negative ones
                // against reverse speeds.
                int reverse = ControlData < 0 ? 0 : 1;

                List<int> lstSupportCapabilityData = new List<int>();
                if(reverse != 0)
                {
                    // Bits 0x01 to 0x80 of the mask give forward speeds equal to the bit value: 1,
                    // 2, 4 and so on up to 128.
                    for (int i = 0x01; i <= 0x80; i = i << 1)
                    {
                        if(((int)this.playbackVideoEntity.m_nSpeedCap & i) == i)
                            lstSupportCapabilityData.Add(i);
                    }
                }
                else
                {
                    // Bits 0x100 to 0x8000 give reverse speeds: shifting right by 8 and negating
                    // yields -1, -2 and so on up to -128.
                    for (int i = 0x0100; i <= (0x0100 << 7); i = i << 1)
                    {
                        if (((int)this.playbackVideoEntity.m_nSpeedCap & i) == i)
                            lstSupportCapabilityData.Add((i >> 8) * -1);
                    }   
                }
                        
                bool bInSupportCapability = false;
                foreach (var speedTmp in lstSupportCapabilityData)
                {
                    if(ControlData == speedTmp)
                    {
                        bInSupportCapability = true;
                        break;
                    }
                }
                        
                if(bInSupportCapability == false)
                {
                    bool bRetRec = false;
                    foreach (var speedTmp in lstSupportCapabilityData)
                    {
                        // With no exact match, the first supported speed for which integer
                        // division gives 1 is chosen, meaning one above half the request up to the
                        // request itself. Request 3 with {1,2,4} gives 3/1=3, then 3/2=1, so 2;
                        // request -3 with {-2} gives -2.
                        if(ControlData / speedTmp == 1)
                        {
                            int requestSpeed = reqSpeed;
                            supportSpeed = speedTmp;
                            bRetRec = true;

                            LogManager.OutputDebugString(String.Format("[ERROR] Not Support Speed Value, Recommend Support Value [{0} -> {1}]", requestSpeed, supportSpeed));
                            break;
                        }
                    }

                    if (bRetRec == false)
                    {
                        int requestSpeed = reqSpeed;
                        // No supported speed is close enough, or none is listed at all, so normal
                        // speed 1 is used.
                        supportSpeed = 1;
                        LogManager.OutputDebugString(String.Format("[ERROR] Not Support Speed Range, Recommend Support Value [{0} -> {1}]", requestSpeed, supportSpeed));
                    }
                }
                    
                return true;
            }
            else
            {
                LogManager.OutputDebugString(String.Format("[ERROR] Camera[null? => {0}] or playbackEntity[null? => {1}] is null", cameraObj == null, playbackVideoEntity == null));
            }
            
            return false;
        }

        /// <summary>
        /// Sends playback changes while media is already open. A new scale sends a PLAY at that
        /// speed, and a new start time sends a SET to seek. Each is compared against the stored
        /// rtspReq, which is updated so the same change is not sent twice.
        /// </summary>
        public void Req_MediaControl(RtspRequest rtspRequest)
        {
            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIACONT);
            RequestObj req2 = new RequestObj(REQ_TYPE.MC_REQ_MEDIACONT);
            MediaCtrl mcp = new MediaCtrl();
            req.m_nSeqID = CommUtil.GetNextSeqID();

            mcp.m_nMediaID = nMediaID;
            mcp.Uuid = rtspRequest.cameraUID;
            mcp.m_nProfile = rtspRequest.profile;

            int supportSpeed = 0;
            // The requested scale is first reduced to a supported one; if that cannot be checked,
            // the request's own scale is used.
            if (TryGetSupportSpeed(rtspRequest.scale, out supportSpeed))
                rtspRequest.scale = supportSpeed;

            if (rtspReq.scale != rtspRequest.scale)
            {
                mcp.m_nControl = MEDIA_CONTROL.PLAY;
                mcp.m_nSpeed = rtspRequest.scale;

                rtspReq.scale = rtspRequest.scale;

                req.m_nSessID = m_nSessID;
                req.m_lstData.Add(mcp);

                if (D_Request != null)
                    D_Request(ref req);

                // nSpeed drives OnMedia's rule of sending only intra frames when the speed is not
                // 1.
                this.nSpeed = rtspRequest.scale;
            }

            // Only hour, minute and second of the start time are compared, so a new start with the
            // same clock time and a different date sends no seek.
            if (rtspReq.m_tStartTime.wHour != rtspRequest.m_tStartTime.wHour ||
                rtspReq.m_tStartTime.wMinute != rtspRequest.m_tStartTime.wMinute ||
                rtspReq.m_tStartTime.wSecond != rtspRequest.m_tStartTime.wSecond)
            {
                mcp.m_nControl = MEDIA_CONTROL.SET;
                mcp.m_tStart = rtspRequest.m_tStartTime;
                rtspReq.m_tStartTime = rtspRequest.m_tStartTime;
                rtspReq.m_tEndTime = rtspRequest.m_tEndTime;

                req2.m_nSessID = m_nSessID;
                req2.m_lstData.Add(mcp);

                if (D_Request != null)
                    D_Request(ref req2);
            }
        }

        /// <summary>
        /// Starts playback at normal speed from the first requested time range. The media request
        /// must carry at least one time range, which Req_MediaOpen adds for playback.
        /// </summary>
        public void Req_MediaStart(MediaReq medReq)
        {
            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIACONT);
            MediaCtrl mcp = new MediaCtrl();
            req.m_nSeqID = CommUtil.GetNextSeqID();

            mcp.m_nMediaID = medReq.m_nMediaID;
            mcp.Uuid = medReq.Uuid;
            mcp.ParentUuid = medReq.ParentUuid;
            mcp.m_nProfile = medReq.m_nProfile;
            mcp.m_nTrackID = medReq.m_nTrackID;
            mcp.m_tStart = medReq.m_lstTime[0].m_tStart;
            mcp.m_nControl = MEDIA_CONTROL.PLAY;
            mcp.m_nSpeed = 1;

            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(mcp);

            if (D_Request != null)
                D_Request(ref req);
        }

        /// <summary>
        /// Starts listening on the camera for the opened media. A live request carries no time
        /// range, so the start time is the default value.
        /// </summary>
        public void Req_ListenStart(MediaReq medReq)
        {
            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIACONT);
            MediaCtrl mcp = new MediaCtrl();
            req.m_nSeqID = CommUtil.GetNextSeqID();

            mcp.m_nMediaID = medReq.m_nMediaID;
            mcp.Uuid = medReq.Uuid;
            mcp.ParentUuid = medReq.ParentUuid;
            mcp.m_nProfile = medReq.m_nProfile;
            mcp.m_nTrackID = medReq.m_nTrackID;
            if (medReq.m_lstTime.Count > 0)
            {
                mcp.m_tStart = medReq.m_lstTime[0].m_tStart;
            }
            else
            {
                mcp.m_tStart = default(SYSTEM_TIME);
            }
            
            mcp.m_nControl = MEDIA_CONTROL.LISTEN_START;
            mcp.m_nSpeed = 1;

            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(mcp);

            if (D_Request != null)
                D_Request(ref req);
        }

        /// <summary>
        /// Stops listening using the stored media and camera state; cameraObj must be set, which
        /// Req_MediaClose checks before calling.
        /// </summary>
        public void Req_ListenStop()
        {
            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIACONT);
            MediaCtrl mcp = new MediaCtrl();
            req.m_nSeqID = CommUtil.GetNextSeqID();

            mcp.m_nMediaID = nMediaID;
            mcp.Uuid = CamUuid;
            mcp.ParentUuid = cameraObj.ParentUuid;
            mcp.m_nProfile = nVideoUID;
            mcp.m_nTrackID = nTrackID;
            mcp.m_nControl = MEDIA_CONTROL.LISTEN_STOP;
            mcp.m_nSpeed = 1;

            req.m_nSessID = m_nSessID;
            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(mcp);

            if (D_Request != null)
                D_Request(ref req);
        }

        /// <summary>
        /// Requests a media stream for the camera and profile chosen at DESCRIBE, with media ID 0
        /// to ask for a new one. The result arrives in OnResponse, which sends the PLAY reply.
        /// </summary>
        public void Req_MediaOpen(RtspRequest rtspRequest)
        {
            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIAOPEN);
            MediaReq mreq = new MediaReq();
            req.m_nSeqID = CommUtil.GetNextSeqID();

            mreq.Uuid = CamUuid;
            mreq.m_nProfile = nVideoUID;
            mreq.m_nMediaID = 0;
            // Reopening re-arms the close guard, so the next close or disconnect sends a close
            // again.
            m_bMediaClosed = false;
            if (this.bPlayback)
            {
                // Only playback passes the requested transcoder profile; live asks for none.
                mreq.m_nTranscoderProfile = rtspRequest.transcoderProfile;
            }
            else
                mreq.m_nTranscoderProfile = TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NONE;
            mreq.m_nStreamType = m_nStreamType;
            mreq.m_nTrackID = rtspRequest.trackID;
            mreq.m_bPause = false;

            // Taken from this PLAY request, so each PLAY can change the limit.
            this.m_bLimitNonKeyFrame = rtspRequest.m_bLimitNonKeyFrame;

            if (m_bRTPOnTcp)
            {
                mreq.m_nPtclType = MEDIA_PROTOCOL_TYPE.MEDIA_PROTOCOL_RTSPONTCP;
            }
            else
            {
                mreq.m_nPtclType = MEDIA_PROTOCOL_TYPE.MEDIA_PROTOCOL_RTSPONUDP;

                // UDP: a session is built toward the client's address with the server RTP port and
                // the client ports from SETUP. Its callback replaces OnMedia as the receiver of
                // this stream's frames.
                m_RtpUdpSession = new RtpUdpSession(((IPEndPoint)m_Sock.RemoteEndPoint).Address.ToString(),
                                            m_nRtpPort,
                                            m_nClientVideoRtpPort,
                                            m_nClientAudioRtpPort);

                mreq.D_OnMedia = m_RtpUdpSession.GetDeleOnMedia();

                // The UDP session gets the same audio switch, per-track video ports and key-frame
                // limit that OnMedia would use over TCP.
                m_RtpUdpSession.SetAudioEnable(!this.audioOff);
                m_RtpUdpSession.SetClientVideoRtpPorts(m_dicClientVideoRtpPort);
                m_RtpUdpSession.SetLimitNonKeyFrame(this.m_bLimitNonKeyFrame);
            }

            
            if (this.bPlayback)
            {
                // Playback passes the requested time range and keeps it, with the scale, as the
                // baseline for later Req_MediaControl comparisons.
                MediaReq.TimeInfo info = new MediaReq.TimeInfo();
                info.m_tStart = rtspRequest.m_tStartTime;
                info.m_tEnd = rtspRequest.m_tEndTime;
                mreq.m_lstTime.Add(info);
                rtspReq.m_tStartTime = rtspRequest.m_tStartTime;
                rtspReq.m_tEndTime = rtspRequest.m_tEndTime;
                rtspReq.scale = rtspRequest.scale;
            }

            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(mreq);

            if (D_Request != null)
                D_Request(ref req);
        }

        public void Req_MediaClose()
        {
            // Once per open: a disconnect after a TEARDOWN does not close it again.
            if (m_bMediaClosed)
                return;
            m_bMediaClosed = true;

            // Listening is stopped first, only for cameras with the listen capability; cameraObj
            // is known only after a successful open response.
            if (cameraObj != null && (cameraObj.Capability & ENTITY_CAPABILITY.DEV_CAP_LISTEN) == ENTITY_CAPABILITY.DEV_CAP_LISTEN)
            {
                Req_ListenStop();
            }

            RequestObj req = new RequestObj(REQ_TYPE.MC_REQ_MEDIACLOSE);
            req.m_nSeqID = CommUtil.GetNextSeqID();

            MediaReq mreq = new MediaReq();
            mreq.Uuid = CamUuid;
            mreq.m_nProfile = nVideoUID;
            mreq.m_nMediaID = nMediaID;
            mreq.m_nStreamType = m_nStreamType;
            // The close names the stream by camera, profile and media ID; track -1 and the TCP
            // protocol value are sent whatever transport was used.
            mreq.m_nTrackID = -1;
            mreq.m_bPause = false;
            mreq.m_nPtclType = MEDIA_PROTOCOL_TYPE.MEDIA_PROTOCOL_RTSPONTCP;

            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(mreq);

            // The UDP session is closed before the close request goes out.
            if (this.m_RtpUdpSession != null)
                this.m_RtpUdpSession.Close();

            if (D_Request != null)
                D_Request(ref req);

        }

        /// <summary>
        /// Starts the playback authority search for the camera, sending any additional passwords
        /// from the request and skipping empty ones. rtspReq is stored first because OnResponse
        /// answers this DESCRIBE from it.
        /// </summary>
        public void Req_SearchAuthority(RtspRequest rtspRequest)
        {
            rtspReq = rtspRequest;
            RequestObj req = new RequestObj(REQ_TYPE.DC_CM_AUTHORITY_GET, SUB_REQ_TYPE.DC_CM_SEARCH_AUTH);
            req.m_nSeqID = CommUtil.GetNextSeqID();

            SearchAuthority sAut = new SearchAuthority();
            sAut.Uuid = CamUuid;
            foreach (string item in rtspRequest.arrStrMultiPw)
            {
                if (!String.IsNullOrEmpty(item))
                {
                    sAut.m_MultiPasswordInfo.AdditionalPasswordList.Add(item);
                }
            }

            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(sAut);

            if (D_Request != null)
                D_Request(ref req);
        }
        /// <summary>
        /// Gives back the playback authority for the camera. The cached authorization is cleared
        /// first, so any later request must authenticate again.
        /// </summary>
        public void Req_ReleaseAuthority()
        {
            this.m_bGetAuthority = false;

            RequestObj req = new RequestObj(REQ_TYPE.DC_CM_AUTHORITY_GET, SUB_REQ_TYPE.DC_CM_RELEASE_AUTH);
            req.m_nSeqID = CommUtil.GetNextSeqID();

            SearchAuthority sAut = new SearchAuthority();
            sAut.Uuid = CamUuid;
            req.m_nSessID = m_nSessID;
            req.m_lstData.Add(sAut);

            if (D_Request != null)
                D_Request(ref req);
        }
        /// <summary>
        /// Maps an audio codec to the numeric ID used for it. Several codecs share an ID, such as
        /// G711U and G722 at 0x1000 or ULAW and DLAW at 0x1006, and any codec not listed gives 0.
        /// </summary>
        public int AudioCodecConv(CODEC_TYPE nCodecType)
        {
            switch (nCodecType)
            {
                case CODEC_TYPE.CODEC_G711U:      return 0x1000;
                case CODEC_TYPE.CODEC_G722_8B64K: return 0x1000;

                case CODEC_TYPE.CODEC_AAC:        return 0x1001;
                case CODEC_TYPE.CODEC_ADPCM:      return 0x1002;
                case CODEC_TYPE.CODEC_AMR:        return 0x1003;
                case CODEC_TYPE.CODEC_MPEG2:      return 0x1004;

                case CODEC_TYPE.CODEC_ALAW_PCM:   return 0x1005;
                case CODEC_TYPE.CODEC_ULAW_PCM:   return 0x1006;
                case CODEC_TYPE.CODEC_DLAW_PCM:   return 0x1006;
                case CODEC_TYPE.CODEC_G726_8B16K: return 0x1007;
                case CODEC_TYPE.CODEC_G726_8B24K: return 0x1008;
                case CODEC_TYPE.CODEC_G726_8B32K: return 0x1009;
                case CODEC_TYPE.CODEC_G726_8B40K: return 0x100A;

                case CODEC_TYPE.CODEC_DADPCM:     return 0x100D;
            }
            return 0;
        }

        /// <summary>
        /// Receives asynchronous results for requests this session sent and sends the deferred RTSP
        /// replies. A media-open result completes PLAY, and an authority result completes a
        /// playback DESCRIBE; other commands are ignored.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.MC_REQ_MEDIAOPEN:
                    {
                        MediaReq mctRes = (MediaReq)ResObj.m_lstData[0];

                        if (ResObj.m_nResCode == RES_CODE.SUCCESS)
                        {
                            // Parameter 0 or 255 gives a plain 200 PLAY reply. Parameter 1 gives a
                            // 200 reply flagged with 720; any other value sends no PLAY reply.
                            if (ResObj.m_nParam == 0 || ResObj.m_nParam == 255)
                            {
                                ReplayPlay(rtspReq);
                            }
                            else if (ResObj.m_nParam == 1)
                            {
                                ReplayPlay(rtspReq, 720, "Exceeded-Transcoding-Usage");
                            }

                            // Playback streams are explicitly started after opening, at normal
                            // speed from the requested start.
                            if (mctRes.m_nStreamType == STREAM_TYPE.STREAM_TYPE_MEDIA)
                                Req_MediaStart(mctRes);
                        }
                        else
                        {
                            // A failed open is answered 701 and the connection is closed.
                            ReplayError(rtspReq, 701, "Restricted Access");
                            Close();
                        }
                        
                        // The IDs are stored whether the open succeeded or not; a nonzero media ID
                        // makes later playback PLAYs use Req_MediaControl instead of reopening.
                        this.nAgentMID = mctRes.m_nAgentMID;
                        this.nMediaID = mctRes.m_nMediaID;
                        this.nTrackID = mctRes.m_nTrackID;

                        // The response carries the device, camera channel and video entities
                        // alongside the media request, and each is picked out by its data type.
                        foreach (var item in ResObj.m_lstData)
                        {
                            if(item.DataType == DATA_TYPE.DEVICE)
                            {
                                deviceObj = (BaseComponent)item;
                            }
                            else if (item.DataType == DATA_TYPE.CHANNEL)
                            {
                                cameraObj = (BaseChannel)item;
                            }
                            else if (item.DataType == DATA_TYPE.ENTITY)
                            {
                                BaseEntity ent = (BaseEntity)item;
                                if (ent.Type == ENTITY_TYPE.LiveVideo)
                                {
                                    liveVideoEntity = (LiveVideoEntity)item;
                                }
                                else if (ent.Type == ENTITY_TYPE.PlaybackVideo)
                                {
                                    playbackVideoEntity = (PlaybackVideoEntity)item;
                                }
                            }
                        }

                        // A UDP playback session needs the device time zone and the end time to
                        // stamp recording times and spot the end of the recording itself.
                        if (m_bRTPOnTcp == false && m_bSendRectime && deviceObj != null)
                        {
                            m_RtpUdpSession.SetPlaybackInfo(deviceObj.m_TimeZone, rtspReq.m_tEndTime);
                        }

                        // Listening starts only for cameras with the listen capability; otherwise
                        // the reason is logged.
                        if (cameraObj != null && (cameraObj.Capability & ENTITY_CAPABILITY.DEV_CAP_LISTEN) == ENTITY_CAPABILITY.DEV_CAP_LISTEN)
                        {
                            Req_ListenStart(mctRes);
                        }
                        else
                        {
                            LogManager.OutputDebugString(1, this, String.Format("[ERROR] OnResponse : CMD({0}/{1}) Seq({2}) SessID({3}) - CameraObj null?({4}) Contain Listen Cap({5})"
                                , ResObj.m_nCommand
                                , ResObj.m_nSubCommand
                                , ResObj.m_nSeqID
                                , ResObj.m_nSessID
                                , (cameraObj == null) ? true : false
                                , (cameraObj == null) ? 0x00 : (cameraObj.Capability & ENTITY_CAPABILITY.DEV_CAP_LISTEN)));
                        }
                    }
                    break;
                case REQ_TYPE.DC_CM_AUTHORITY_GET:
                    // A missing or wrong additional password is answered 730 so the client can
                    // resend the DESCRIBE with more passwords.
                    if (ResObj.m_nResCode == RES_CODE.FAIL_PROTOCOL_INVALID_MULTIPASSWORD)
                    {
                        ReplayError(rtspReq, 730, "Additional Password Required");
                    }
                    else if (ResObj.m_nResCode != RES_CODE.SUCCESS)
                    {
                        ReplayError(rtspReq, 701, "Restricted Access");
                    }
                    else
                    {
                        // On success the playback DESCRIBE is answered with no camera or profile,
                        // so every codec and the audio track are advertised.
                        ReplayDescribe(rtspReq, null, null);
                    }
                    break;
                default:
                    break;
            }
            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Accepts a raw packet and only returns success.
        /// </summary>
        public int SendPacket(byte[] btPacket)
        {
            return (int)ERR_CODE.SUCCESS;
        }

        /// <summary>
        /// Exposes the stream type as a read-write property.
        /// </summary>
        public STREAM_TYPE nSessType
        {
            get { return m_nStreamType; }
            set { m_nStreamType = value; }
        }

        # endregion // End of Methods

        /// <summary>
        /// Creates the OnMedia callback on first use and caches it, so later calls return the same
        /// delegate.
        /// </summary>
        public DeleOnMedia GetDeleOnMedia()
        {
            if(D_OnMedia == null)
                D_OnMedia = new DeleOnMedia(OnMedia);

            return D_OnMedia;
        }

        /// <summary>
        /// When a UDP session exists, its callback replaces the cached delegate, so later
        /// GetDeleOnMedia calls also return the UDP one. Otherwise the current cached delegate,
        /// which may be null, is returned.
        /// </summary>
        public DeleOnMedia GetDeleUdpOnMedia()
        {
            if(m_RtpUdpSession != null)
                D_OnMedia = m_RtpUdpSession.GetDeleOnMedia();

            return D_OnMedia;
        }
    }
}
