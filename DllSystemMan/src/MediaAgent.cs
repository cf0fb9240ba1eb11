/*
 * Keeps the set of client media tokens attached to one camera or metadata channel, opens and
 * closes the upstream stream through the system manager, and delivers incoming media and events to
 * each token. Open requests add or refresh a token. Depending on stream type and whether the agent
 * is already open, they either answer the client at once or forward the request to the web or
 * capture manager. Close requests remove tokens, and they forward a teardown only when no token
 * remains or a real close is forced. The token list is the shared state and also the lock object;
 * media and event delivery work on a snapshot copy of it. The transcoder and dasher wrappers are
 * destroyed under m_WrapperLock when the last token closes, and Req_MediaOpen rebuilds them on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using DataCenterLib;
using LogLib;
using DllTranscoderWrapper;
using DllDasherWrapper;

namespace DllSystemMan
{
    partial class MediaAgent : IComparable<MediaAgent>
    {
        /// <summary>
        /// System manager that receives every outgoing request (RequestEx), response (OnResponseEx)
        /// and event (OnEventEx). It also provides the per-manager input sinks used for media
        /// delivery.
        /// </summary>
        IBaseMan m_ISysMan;
        /// <summary>
        /// Read once in the constructor for the gateway's transcoder settings. It is cast to
        /// DataCenter to look up camera, metadata and device channels by Uuid.
        /// </summary>
        DataCenterLib.MGDataCenter m_DataCenter;
        /// <summary>
        /// Gives a new agent media ID. It is used only when a multicast open starts on an empty
        /// token list after the agent has already served a stream.
        /// </summary>
        DeleGetNextMediaID GetNextMediaID;

        public Guid     m_CamUuid;
        public Guid     m_DeviceUuid;
        /// <summary>
        /// Copied into MediaCtrl.m_nProfile for START and STOP controls before they are forwarded.
        /// </summary>
        public uint     m_nVideoProfile;
        /// <summary>
        /// Written into MedReq.m_nAgentMID on joins to an open agent and on every close. CompareTo
        /// orders agents by this value.
        /// </summary>
        public uint     m_nAgentMID;
        /// <summary>
        /// Agent-level stream type. Only realtime agents clear m_bMediaOpened on RTSP/HTTP close
        /// events, and only dasher agents pass media to playback tokens whatever their protocol.
        /// </summary>
        public STREAM_TYPE m_nStreamType;
        /// <summary>
        /// Media goes to tokens whose protocol equals this value, or is RTP over HTTP, or is UDP
        /// multicast.
        /// </summary>
        public MEDIA_PROTOCOL_TYPE m_nPtclType;	
        /// <summary>
        /// Whether the upstream stream is considered open. Set by the first successful open.
        /// Cleared on the last or real close, by DeleteAllMediaToken, by a failed metadata open
        /// response, and by RTSP/HTTP close events on realtime agents.
        /// </summary>
        public bool     m_bMediaOpened;
        public bool     m_bMetadataOpened;
        public string   m_strMulticastIP = "";
        /// <summary>
        /// GetTickCount value stored when a realtime or metadata stream is first opened. The
        /// multicast open path reads a nonzero value on an empty token list as a reused agent.
        /// </summary>
        public uint     m_tLastMediaReceived;
        /// <summary>
        /// Multicast port stamped into requests, responses and outgoing media objects, together
        /// with m_strMulticastIP.
        /// </summary>
        public ushort   m_nMulticastPort;
        /// <summary>
        /// Second multicast port, copied only into responses for clients that join an already-open
        /// multicast agent.
        /// </summary>
        public ushort   m_nMulticastPort2;
        public MetaInfo m_MetaInfo;

        /// <summary>
        /// One MediaToken per client media ID. Every method that changes tokens or m_bMediaOpened
        /// locks this list. Monitor is reentrant, so helpers called from inside a held lock can
        /// lock it again.
        /// </summary>
        public List<MediaToken> m_lstToken = new List<MediaToken>();

        /// <summary>
        /// Transcoder. Its output comes back through the three-object OnMedia overload registered
        /// with SetDeleOnMedia.
        /// </summary>
        public DllTranscoderWrapper.Wrapper     m_Wrapper;
        /// <summary>
        /// The enable flag and the CPU and memory limits come from the media gateway settings. The
        /// profile type is overwritten by each Req_MediaOpen.
        /// </summary>
        public TranscoderOutParameter   m_TranscoderOutParameter = new TranscoderOutParameter();

        /// <summary>
        /// Receives a copy of delivered media in OnMedia(MediaObj) only while m_bDasherOutput is
        /// true.
        /// </summary>
        public DllDasherWrapper.DasherWrapper m_DasherWrapper;
        /// <summary>
        /// Recomputed on every Req_MediaOpen. It is true only when config DASHER_OUTPUT is "Y" and
        /// that open is a dasher stream, so a later open of another type turns it off.
        /// </summary>
        public bool m_bDasherOutput = false;

        public bool m_bUseVAmetadata;
        public CAMERA_VIEW_MODE m_nViewMode;

        /// <summary>
        /// Control requests that arrived while m_bRecvOpenResponse was false. The queue is emptied
        /// when the last token closes.
        /// </summary>
        Queue<RequestObj>   m_qReqData;
        public bool         m_bMetadataAgent;
        /// <summary>
        /// While false, Req_MediaControl queues requests instead of handling them. Req_MediaClose
        /// sets it back to false when the token list becomes empty.
        /// </summary>
        bool                m_bRecvOpenResponse;
        /// <summary>
        /// Held for the whole delivery loop in OnMedia(MediaObj) and while Req_MediaClose destroys
        /// the wrappers. A close therefore waits for a delivery that is already running.
        /// </summary>
        readonly object     m_WrapperLock = new object();

        /// <summary>
        /// Stores the manager, data center and ID delegate, then seeds the transcoder parameters.
        /// It builds both wrappers right away, so the first open does not have to create them.
        /// </summary>
        public MediaAgent(IBaseMan ISysMan, MGDataCenter dc, DeleGetNextMediaID _GetNextMediaID)
        {
            m_ISysMan         = ISysMan;
            m_DataCenter      = dc;
            GetNextMediaID    = _GetNextMediaID;

            if (m_qReqData == null)
            {
                m_qReqData = new Queue<RequestObj>();
            }

            // If the gateway info is null, only an error is logged, and the enable flag and
            // resource limits keep their TranscoderOutParameter defaults.
            MediaGateway MediaGwInfo = m_DataCenter.GetMediaGateway();

            if (MediaGwInfo != null)
            {
                m_TranscoderOutParameter.m_bEnable = MediaGwInfo.m_bUseTranscoder;
                m_TranscoderOutParameter.m_nMaxCpuUsage = MediaGwInfo.m_nMaxCpuUsage;
                m_TranscoderOutParameter.m_nMaxMemoryUsage = MediaGwInfo.m_nMaxMemoryUsage;
            }
            else
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("[ERROR] MediaAgent() : MediaGateway Info is null"));
            }

            // Transcoder output goes to OnMedia. Req_MediaOpen builds a new wrapper with the same
            // arguments if a previous last close set this field to null.
            m_Wrapper = new DllTranscoderWrapper.Wrapper(true, 4);
            m_Wrapper.SetDeleOnMedia(OnMedia);


            m_DasherWrapper = new DllDasherWrapper.DasherWrapper();
        }

        /// <summary>
        /// Finalizer: empties the token list and destroys any wrapper that the last close has not
        /// already destroyed.
        /// </summary>
        ~MediaAgent()
        {
            lock (m_lstToken)
            {
                m_lstToken.Clear();
            }
            if (m_Wrapper != null)
            {
                m_Wrapper.Destroy();
                m_Wrapper = null;
            }
            if ( m_DasherWrapper != null )
            {
                m_DasherWrapper.Destroy();
                m_DasherWrapper = null;
            }
        }

        #region Interface of IComparable

        /// <summary>
        /// Orders agents by m_nAgentMID, ascending. For example, this=5 and agent=3 gives 1, so
        /// this agent sorts after. Equal IDs give 0. A null argument throws on the field access.
        /// </summary>
        public int CompareTo(MediaAgent agent)
        {
            if (agent.m_nAgentMID < m_nAgentMID)
            {
                return 1;
            }
            else if (agent.m_nAgentMID > m_nAgentMID)
            {
                return -1;
            }

            return 0;
        }

        #endregion

        #region MediaToken

        /// <summary>
        /// Insert-or-update keyed by media ID, always returning 0. An existing token with the same
        /// media ID has all of its fields overwritten, including its session. The nested
        /// GetMediaToken and DeleteMediaTokenWithSessID calls lock the same list again, which is
        /// allowed because the lock is reentrant.
        /// </summary>
        private int AddMediaToken(uint nSessID, MediaReq MedReq, MAN_TYPE nReqMan)
        {
            lock (m_lstToken)
            {
                MediaToken token = GetMediaToken(MedReq.m_nMediaID);
                if (token == null)
                {
                    // A new realtime token first removes every token of the same session, so a
                    // session keeps at most one realtime token. For example, session 7 holding
                    // media 10 opens realtime media 11: token 10 is removed and token 11 is added.
                    if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME)
                    {
                        DeleteMediaTokenWithSessID(nSessID);
                    }

                    token = new MediaToken();
                    token.m_nSessID = nSessID;
                    token.m_DeviceUuid = MedReq.ParentUuid;
                    token.m_CamUuid = MedReq.Uuid;
                    token.m_nVideoUID = MedReq.m_nProfile;
                    token.m_nMediaID = MedReq.m_nMediaID;
                    token.m_nStreamType = MedReq.m_nStreamType;
                    token.m_nPtclType = MedReq.m_nPtclType;
                    token.D_OnMedia = MedReq.D_OnMedia;
                    token.m_nReqMan = nReqMan;
                    token.m_TranscoderProfileType = MedReq.m_nTranscoderProfile;
                    m_lstToken.Add(token);
                }
                else
                {
                    token.m_nSessID = nSessID;
                    token.m_DeviceUuid = MedReq.ParentUuid;
                    token.m_CamUuid = MedReq.Uuid;
                    token.m_nVideoUID = MedReq.m_nProfile;
                    token.m_nMediaID = MedReq.m_nMediaID;
                    token.m_nStreamType = MedReq.m_nStreamType;
                    token.m_nPtclType = MedReq.m_nPtclType;
                    token.D_OnMedia = MedReq.D_OnMedia;
                    token.m_nReqMan = nReqMan;
                    token.m_TranscoderProfileType = MedReq.m_nTranscoderProfile;
                }
            }

            return 0;
        }

        /// <summary>
        /// Removes the first token with this media ID and returns 0, or returns -1 if there is
        /// none. Returning right after Remove keeps the foreach from continuing over the changed
        /// list.
        /// </summary>
        public int DeleteMediaToken(uint nMediaID)
        {
            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_nMediaID == nMediaID)
                    {
                        m_lstToken.Remove(token);

                        return 0;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same removal as the media-ID overload, but matched on camera Uuid plus video profile,
        /// first match only.
        /// </summary>
        public int DeleteMediaToken(Guid uuid, uint nProfile)
        {
            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_CamUuid == uuid && token.m_nVideoUID == nProfile)
                    {
                        m_lstToken.Remove(token);

                        return 0;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Removes every token with the session ID and always returns 0, even when nothing matched.
        /// Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
        /// </summary>
        public int DeleteMediaTokenWithSessID(uint nSessID)
        {
            lock (m_lstToken)
            {
                // 현재 연동관리자에의해 생성된 MediaToken은 nSessID가 모두 0으로 들어오기 때문에
                // 0으로 들어오는 MediaToken은 모두 삭제된다. (예). StartMediaDownLoad 만들어지는 MediaToken)
                for (int ii = m_lstToken.Count - 1; ii >= 0; ii--)
                {
                    if (m_lstToken[ii].m_nSessID == nSessID)
                    {
                        m_lstToken.RemoveAt(ii);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Clears the open flag and the tokens under one lock, so no open can see an empty list
        /// while the flag is still set.
        /// </summary>
        public int DeleteAllMediaToken()
        {
            lock (m_lstToken)
            {
                m_bMediaOpened = false;
                m_lstToken.Clear();
            }

            return 0;
        }

        /// <summary>
        /// Linear search returning the first match or null. The live token is returned, so callers
        /// change it outside this lock.
        /// </summary>
        public MediaToken GetMediaToken(uint nMediaID)
        {
            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_nMediaID == nMediaID)
                        return token;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a new list filled under the lock; the list is empty when no token has the
        /// session.
        /// </summary>
        public List<MediaToken> GetMediaTokenBySessID(uint nSessID)
        {
            List<MediaToken> Tokens = new List<MediaToken>();

            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_nSessID == nSessID)
                    {
                        Tokens.Add(token);
                    }
                }
            }
            
            return Tokens;
        }

        /// <summary>
        /// Reads Count without taking the lock. Callers in this file call it while already holding
        /// the list lock.
        /// </summary>
        public int GetMediaTokenCount()
        {
            return m_lstToken.Count;
        }

        /// <summary>
        /// True when any token carries the media ID.
        /// </summary>
        private bool IsValidMediaID(uint nMediaID)
        {
            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_nMediaID == nMediaID)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        #endregion

        #region Request & Response

        /// <summary>
        /// Opens media for the MediaReq at m_lstData[0]. It returns -1 on empty data and 256 when
        /// the Uuid is not a camera channel; otherwise it returns the forwarded RequestEx result,
        /// or 0. Stream types matched by no branch below return 0 with no token and no response. A
        /// nonzero forwarded result also sends Res_MediaOpen at the end.
        /// </summary>
        public int Req_MediaOpen(ref RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
            int ret = 0;

            // DASHER_OUTPUT is read from configuration on every open, defaulting to "N".
            string str = SystemConfig.GetValue("DASHER_OUTPUT", "N");
            if (str == "Y" && MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER )
            {
                m_bDasherOutput = true;
            }
            else
            {
                m_bDasherOutput = false;
            }

            // A dasher open rebuilds the dasher wrapper if a last close destroyed it. It then sets
            // the wrapper's root directory from DASHER_OUTPUT_DIR, which defaults to empty.
            if ( m_bDasherOutput && MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER )
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("[INFO] Req_MediaOpen() : Dasher Create"));
                string output_dir =  SystemConfig.GetValue("DASHER_OUTPUT_DIR", "");
                if (m_DasherWrapper == null )
                {
                    m_DasherWrapper = new DllDasherWrapper.DasherWrapper();                
                }
                m_DasherWrapper.SetRootDirPrefix(output_dir);
            }

            m_TranscoderOutParameter.m_ProfileType = MedReq.m_nTranscoderProfile;
            bool bActivation = LicenseHandler.CheckActivation(LICENSE_CAP.LC_MOBILE_TRANSCODING);
            // A NULL transcoder profile skips all transcoder checks. Transcoding needs the
            // mobile-transcoding license, the gateway enable flag and a dasher stream. Otherwise
            // NOT_AVAILABLE_TRANSCODER is answered, and the open still continues into the
            // stream-type branches below.
            if (m_TranscoderOutParameter.m_ProfileType != TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NULL)
            {
                if (bActivation && m_TranscoderOutParameter.m_bEnable && MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER)
                {
                    if (m_Wrapper == null)
                    {
                        m_Wrapper = new Wrapper(true, 4);
                    }
                    // If the wrapper cannot fit within the configured CPU and memory limits,
                    // m_nParam is set to 1 and the open goes on. The wrapper stays in place either
                    // way.
                    if (m_Wrapper.IsAvailable(m_TranscoderOutParameter.m_nMaxCpuUsage, m_TranscoderOutParameter.m_nMaxMemoryUsage))
                    {
                        m_Wrapper.SetDeleOnMedia(OnMedia);
                    }
                    else
                    {
                        ReqObj.m_nParam = 1;
                    }
                }
                else
                {
                    ReqObj.m_nResCode = RES_CODE.NOT_AVAILABLE_TRANSCODER;
                    Res_MediaOpen(ReqObj);
                }
            }

            // Realtime open path. A missing channel or a channel that is not a camera returns 256
            // straight away, before the ret check at the end, so no response is sent from here.
            if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME)
            {
                BaseUnit pCamera = ((DataCenter)m_DataCenter).GetChannel(MedReq.Uuid);
                if (pCamera == null || pCamera.ChannelType != CHANNEL_TYPE.CHANNEL_CAM)
                {
                    return 256;
                }

                // The requesting manager is read from the top of the stack before any of the stack
                // clears below.
                MAN_TYPE ReqMan = ReqObj.PeekLastManType();

                BaseUnit pDevice = ((DataCenter)m_DataCenter).GetChannel(pCamera.ParentUuid);

                CameraEx cam = pCamera as CameraEx;
                // With profiles present, a profile index from 1 up to the count takes that
                // profile's view mode. That mode becomes VA when the current codec's crop mode is
                // 1. The codec ID is 1-based, so ID 2 reads list entry 1. Profile 0, or a profile
                // above the count, gives FULL. A camera with no profiles leaves m_nViewMode
                // unchanged.
                if (cam.GetProfileCount() > 0)
                {
                    if (MedReq.m_nProfile != 0 && MedReq.m_nProfile <= cam.GetProfileCount())
                    {
                        VideoProfileInfo cInfo = cam.GetVideoProfileInfo(MedReq.m_nProfile);
                        m_nViewMode = cInfo.m_nCameraViewMode;
                        if (cInfo.m_VideoGetInfo.m_lstCodecInfo.Count > 0 &&
                                        cInfo.m_VideoGetInfo.m_lstCodecInfo[cInfo.m_VideoGetInfo.m_nCurrentCodecID - 1].m_nCropMode == 1)
                        {
                            m_nViewMode = CAMERA_VIEW_MODE.VIEW_MODE_VA;
                        }
                    }
                    else
                    {
                        m_nViewMode = CAMERA_VIEW_MODE.VIEW_MODE_FULL;
                    }
                }

                // 채널이 Enable일 경우이다
                if ((pCamera.Status & CHANNEL_STATUS.CS_ENABLE) == CHANNEL_STATUS.CS_ENABLE)
                {
                    // 해당 에이전트가 오픈되어 있지 않은 경우
                    if (m_bMediaOpened == false || m_lstToken.Count == 0)
                    {
                        m_bMediaOpened = true;

                        // Parser and restore-streaming sub-commands never add a token. The open
                        // and close paths skip token changes for the same two sub-commands.
                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, ReqMan);
                        }

                        m_tLastMediaReceived = Win32API.GetTickCount();

                        // The PTZ capability travels in the response code. When both bits are set,
                        // IS_SUPPORT_PTZ is chosen.
                        if ((pCamera.Capability & DEVICE_CAPABILITY.DC_PTZ_SUPPORT) == DEVICE_CAPABILITY.DC_PTZ_SUPPORT)
                        {
                            ReqObj.m_nResCode = RES_CODE.IS_SUPPORT_PTZ;
                        }
                        else if ((pCamera.Capability & DEVICE_CAPABILITY.DC_PTZ_API_RESTRICTED) == DEVICE_CAPABILITY.DC_PTZ_API_RESTRICTED)
                        {
                            ReqObj.m_nResCode = RES_CODE.NOT_SUPPORT_PTZ;
                        }

                        LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("5-1-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3})", MedReq.m_nMediaID,
                                        MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        if (ReqMan != MAN_TYPE.MAN_NONE)
                        {
                            Res_MediaOpen(ReqObj);

                            // Response를 보낸뒤 요청한 곳에서 이 요청에 대해 RequestObj를 무한대로 계속 재사용하기 때문에 에러가 난다
                            // 이것을 방지하기 위해 Clear한다.
                            ReqObj.m_stkReqMan.Clear();
                        }

                        // Relabelling as RESTORE_STREAMING means that if this object passes
                        // through Req_MediaOpen again, it forwards without adding a second token.
                        ReqObj.m_nSubCommand = SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING;
                        ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                    }
                    // 해당 에이전트가 오픈되어 있는 경우
                    else
                    {
                        // Join to an already-open agent. The client gets the agent's media ID.
                        // When the stack has no manager, m_nParam is cast to MAN_TYPE and used as
                        // the token's requester.
                        MedReq.m_nAgentMID = m_nAgentMID;

                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam : ReqMan);
                        }

                        LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-2-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                    string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3})", MedReq.m_nMediaID,
                                    MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        // Client joins are answered at once without touching upstream. Parser and
                        // restore reopens go on to the web manager instead.
                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            Res_MediaOpen(ReqObj);
                        }
                        else
                        {
                            ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                        }
                    }
                }
                // 채널이 Disable일 경우이다
                else
                {
                    // Disabled channel: the token is still registered, and the response carries
                    // NOT_AVAILABLE_CHANNEL. m_bMediaOpened is not changed.
                    if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                        ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                    {
                        AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam :  ReqMan);
                    }

                    ReqObj.m_nResCode = RES_CODE.NOT_AVAILABLE_CHANNEL;

                    LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-3-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                string.Format(" : MID({0}/{1}),TOKEN_NUM({2},Res({3}),UUID({4}) ", MedReq.m_nMediaID,
                                    MedReq.m_nAgentMID, m_lstToken.Count, ReqObj.m_nResCode, MedReq.Uuid));

                    Res_MediaOpen(ReqObj);
                }
            }
            else if (MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER ||
                        MedReq.m_nStreamType == STREAM_TYPE.MED_TIMECODE ||
                        MedReq.m_nStreamType == STREAM_TYPE.MED_ANALYTICS ||
                        MedReq.m_nStreamType == STREAM_TYPE.MED_COMMAND)
            {
                // Adding the token and setting the flag under one lock keeps close paths from
                // seeing a token while the flag is still false.
                lock (m_lstToken)
                {
                    AddMediaToken(ReqObj.m_nSessID, MedReq, ReqObj.PeekLastManType());
                    m_bMediaOpened = true;
                }

                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-4-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3}),LocalStart({4}),LocalEnd({5})", MedReq.m_nMediaID,
                MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid, MedReq.m_lstTime[0].m_tStart, MedReq.m_lstTime[0].m_tEnd));

                ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }
            else if (MedReq.m_nStreamType == STREAM_TYPE.MED_PLAYBACK)
            {
                lock (m_lstToken)
                {
                    AddMediaToken(ReqObj.m_nSessID, MedReq, ReqObj.PeekLastManType());
                    m_bMediaOpened = true;
                }

                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-5-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3}),LocalStart({4}),LocalEnd({5})", MedReq.m_nMediaID,
                MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid, MedReq.m_lstTime[0].m_tStart, MedReq.m_lstTime[0].m_tEnd));

                ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }
            // UDP_MULTICAST로 들어오는 Realtime요청일 경우이다
            else if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME && MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP_MULTICAST)
            {
                BaseUnit pCamera = ((DataCenter)m_DataCenter).GetChannel(MedReq.Uuid);
                if (pCamera == null || pCamera.ChannelType != CHANNEL_TYPE.CHANNEL_CAM)
                {
                    return 256;
                }

                MAN_TYPE ReqMan = ReqObj.PeekLastManType();

                MedReq.m_strMulticastIP  = m_strMulticastIP;
                MedReq.m_nMulticastPort  = m_nMulticastPort;

                // 채널이 Enable일 경우이다
                if ((pCamera.Status & CHANNEL_STATUS.CS_ENABLE) == CHANNEL_STATUS.CS_ENABLE)
                {
                    // 해당 에이전트가 오픈되어 있지 않은 경우
                    if (m_bMediaOpened == false || m_lstToken.Count == 0)
                    {
                        m_bMediaOpened = true;

                        // An empty list with a nonzero last-received tick means this agent served
                        // a stream before, so it takes a new agent media ID. An agent whose tick
                        // is still 0 keeps its current ID.
                        if(m_lstToken.Count == 0 && m_tLastMediaReceived != 0)
                        {
                            m_nAgentMID = GetNextMediaID();
                        }
                        MedReq.m_nAgentMID = m_nAgentMID;
                        
                        
                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, ReqMan);
                        }

                        m_tLastMediaReceived = Win32API.GetTickCount();

                        if ((pCamera.Capability & DEVICE_CAPABILITY.DC_PTZ_SUPPORT) == DEVICE_CAPABILITY.DC_PTZ_SUPPORT)
                        {
                            ReqObj.m_nResCode = RES_CODE.IS_SUPPORT_PTZ;
                        }
                        else if ((pCamera.Capability & DEVICE_CAPABILITY.DC_PTZ_API_RESTRICTED) == DEVICE_CAPABILITY.DC_PTZ_API_RESTRICTED)
                        {
                            ReqObj.m_nResCode = RES_CODE.NOT_SUPPORT_PTZ;
                        }

                        LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-1-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3})", MedReq.m_nMediaID,
                                        MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        if (ReqMan != MAN_TYPE.MAN_NONE)
                        {
                            Res_MediaOpen(ReqObj);

                            // Response를 보낸뒤 요청한 곳에서 이 요청에 대해 RequestObj를 무한대로 계속 재사용하기 때문에 에러가 난다
                            // 이것을 방지하기 위해 Clear한다.
                            ReqObj.m_stkReqMan.Clear();
                        }

                        // 처음으로 멀티캐스팅 요청을 했을 경우이다.
                        // SessManager에서 Profile 정보를 얻어내기 위해 SessManager에서 오더를 받아 Capture SessMan으로 오더를 보내야 한다.
                        // 만일 카메라에서 Profile 정보를 읽어와야만 한다면 CaptureSessMan에서 해당 명령을 비동기로 수행한뒤 
                        // Timer에 의해 동등하게 수행하도록 한다.
                        // 즉 SessManager -> CaptureSessMan -> RtspMan 순으로 요청을 수행한다.
                        if (MedReq.m_nProfile == 0)
                        {
                            ReqObj.m_nCommand = REQ_TYPE.REQ_SESSION;
                            ReqObj.m_nSubCommand = SUB_REQ_TYPE.SREQ_MULTICAST_FIRST_PROFILE_INFO;

                            ReqObj.m_lstData.Add(pCamera);

                            return m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                        }
                        else
                        {
                            // With a known profile, the parent device channel is appended and the
                            // request goes to the capture manager as a restore-streaming open.
                            BaseUnit pDevice = ((DataCenter)m_DataCenter).GetChannel(pCamera.ParentUuid);

                            ReqObj.m_nSubCommand = SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING;
                            ReqObj.m_lstData.Add(pDevice);

                            ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_CAP);
                        }
                    }
                    // 해당 에이전트가 오픈되어 있는 경우
                    else
                    {
                        MedReq.m_nAgentMID = m_nAgentMID;

                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam : ReqMan);
                        }

                        LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-2-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                    string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3})", MedReq.m_nMediaID,
                                    MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        // Joining clients get the multicast IP and both ports in the response so
                        // they can attach to the existing group.
                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                        {
                            MedReq.m_strMulticastIP  = m_strMulticastIP;
                            MedReq.m_nMulticastPort  = m_nMulticastPort;
                            MedReq.m_nMulticastPort2 = m_nMulticastPort2;

                            Res_MediaOpen(ReqObj);
                        }
                        else
                        {
                            ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_CAP);
                        }
                    }
                }
                // 채널이 Disable일 경
                else
                {
                    if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                        ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
                    {
                        AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam : ReqMan);
                    }

                    ReqObj.m_nResCode = RES_CODE.NOT_AVAILABLE_CHANNEL;

                    LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-3-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                            string.Format(" : MID({0}/{1}),TOKEN_NUM({2},Res({3}),UUID({4}) ", MedReq.m_nMediaID,
                                MedReq.m_nAgentMID, m_lstToken.Count, ReqObj.m_nResCode, MedReq.Uuid));

                    Res_MediaOpen(ReqObj);
                }
            }
            // Any nonzero result from a forwarded request is reported back with whatever result
            // code the request now carries.
            if (ret != 0)
            {
                Res_MediaOpen(ReqObj);
            }

            return ret;
        }

        /// <summary>
        /// Closes a client's media. It removes the client's token or tokens, then tears down
        /// upstream when bRealClose is set or no token remains, and otherwise only answers the
        /// client. When the list ends up empty it also releases the queued controls and both
        /// wrappers. It returns -1 on empty data and 0 otherwise.
        /// </summary>
        public int Req_MediaClose(RequestObj ReqObj, bool bRealClose)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];

            MAN_TYPE ReqMan = ReqObj.PeekLastManType();

            // Monitor.Enter is used instead of lock because each branch below releases the list at
            // its own point, before sending responses or forwarding. Both branches call Exit
            // exactly once.
            Monitor.Enter(m_lstToken);

            if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_OPEN_FOR_PARSER &&
                ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_MEDIA_RESTORE_STREAMING)
            {
                // A realtime close over any of these transports removes every token of the
                // session, not only the one media ID.
                if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME &&
                    (MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_TCP ||
                     MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP_MULTICAST ||
                     MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_HTTPS ||
                     MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_HTTP ||
                     MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_UDP))
                {
                    DeleteMediaTokenWithSessID(ReqObj.m_nSessID);
                }
                else if (MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER && m_lstToken.Count > 1)
                {
                    foreach (MediaToken token in m_lstToken)
                    {
                        if (token.m_nStreamType == STREAM_TYPE.MED_PLAYBACK )
                        {
                            EventObj tEvent = new EventObj(EVENT_TYPE.EVENT_RTSP_CLOSE);
                            MediaReq tMedReq = new MediaReq();
                            tMedReq.Uuid = MedReq.Uuid;
                            tMedReq.m_nAgentMID = MedReq.m_nMediaID;
                            tMedReq.m_nMediaID = token.m_nMediaID;

                            tEvent.m_lstData.Add(tMedReq);
                            m_ISysMan.OnEventEx(tEvent, null);
                        }
                    }
                    DeleteAllMediaToken();
                }
                else
                {
                    // Parser and restore sub-commands reach no branch here, so they remove
                    // nothing.
                    DeleteMediaToken(MedReq.m_nMediaID);
                }
            }

            MedReq.m_nAgentMID = m_nAgentMID;

            // The token count is read while the list is still locked, so the decision matches the
            // removal just done.
            if (bRealClose || GetMediaTokenCount() == 0)
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_ERROR, this, string.Format("-5-1- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UUID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                m_bMediaOpened = false;

                Monitor.Exit(m_lstToken);

                bool bMulticast = false;
                if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME &&
                    MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP_MULTICAST)
                {
                    bMulticast = true;
                }

                // The client is answered only when a manager is on the stack. The forwarded copy
                // has its manager stack cleared, so the teardown does not reuse the stack of the
                // response just sent. Multicast teardown goes to the capture manager; everything
                // else goes to the web manager.
                if (ReqMan != MAN_TYPE.MAN_NONE)
                {
                    Res_MediaClose(ReqObj);
                }

                RequestObj ClonedReq = ReqObj.Copy();
                ClonedReq.m_stkReqMan.Clear();

                if (bMulticast)
                {
                    m_ISysMan.RequestEx(ref ClonedReq, MAN_TYPE.MAN_CAP);
                }
                else
                {
                    m_ISysMan.RequestEx(ref ClonedReq, MAN_TYPE.MAN_WEB);
                }
            }
            else
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("-5-2- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UUID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                Monitor.Exit(m_lstToken);

                Res_MediaClose(ReqObj);
            }

            // Checked after the lock is released. Once empty, controls queued for this stream are
            // dropped and the open-response gate is reset.
            if (m_lstToken.Count == 0)
            {
                m_bRecvOpenResponse = false;

                Monitor.Enter(m_qReqData);

                m_qReqData.Clear();

                Monitor.Exit(m_qReqData);

                // Destroying the wrappers under m_WrapperLock waits for any running
                // OnMedia(MediaObj) loop. Nulling the fields lets Req_MediaOpen rebuild them.
                lock (m_WrapperLock)
                {
                    if (m_Wrapper != null)
                    {
                        m_Wrapper.Destroy();
                        m_Wrapper = null;
                    }
                    if ( m_DasherWrapper != null )
                    {
                        m_DasherWrapper.Destroy();
                        m_DasherWrapper = null;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Logs, removes the token by media ID (the -1 result is ignored when it is already gone)
        /// and hands the response on. m_lstData must be non-empty, or the index throws.
        /// </summary>
        public int Res_MediaClose(RequestObj ResObj)
        {
            MediaReq MedReq = (MediaReq)ResObj.m_lstData[0];

            LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("-8-1- [RES] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType()) + 
                        string.Format(" : MID({0}/{1}) UUID({2}))", MedReq.m_nMediaID, MedReq.m_nAgentMID, MedReq.Uuid));

            DeleteMediaToken(MedReq.m_nMediaID);
 
            return m_ISysMan.OnResponseEx(ResObj);
        }

        /// <summary>
        /// Metadata version of the realtime open. It requires a CHANNEL_META channel and uses the
        /// METADATA parser and restore sub-commands. Dasher and timecode requests add a token and
        /// forward. Any other stream type returns 0 with nothing done.
        /// </summary>
        public int Req_MetadataOpen(ref RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
            int ret = 0;

            if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME)
            {
                BaseUnit pCamera = ((DataCenter)m_DataCenter).GetChannel(MedReq.Uuid);
                if (pCamera == null || pCamera.ChannelType != CHANNEL_TYPE.CHANNEL_META)
                {
                    return 256;
                }

                MAN_TYPE ReqMan = ReqObj.PeekLastManType();

                // 채널이 Enable일 경우이다
                if ((pCamera.Status & CHANNEL_STATUS.CS_ENABLE) == CHANNEL_STATUS.CS_ENABLE)
                {
                    // 해당 에이전트가 오픈되어 있지 않은 경우
                    if (m_bMediaOpened == false || m_lstToken.Count == 0)
                    {
                        m_bMediaOpened = true;

                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, ReqMan);
                        }

                        m_tLastMediaReceived = Win32API.GetTickCount();

                        LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("5-1-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UID({3})", MedReq.m_nMediaID,
                                        MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        if (ReqMan != MAN_TYPE.MAN_NONE)
                        {
                            Res_MetadataOpen(ReqObj);

                            // Response를 보낸뒤 요청한 곳에서 이 요청에 대해 RequestObj를 무한대로 계속 재사용하기 때문에 에러가 난다
                            // 이것을 방지하기 위해 Clear한다.
                            ReqObj.m_stkReqMan.Clear();
                        }

                        ReqObj.m_nSubCommand = SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING;
                        ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                    }
                    // 해당 에이전트가 오픈되어 있는 경우
                    else
                    {
                        MedReq.m_nAgentMID = m_nAgentMID;

                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
                        {
                            AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam : ReqMan);
                        }

                        LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-2-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                    string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UUID({3})", MedReq.m_nMediaID,
                                    MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid));

                        if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                            ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
                        {
                            Res_MetadataOpen(ReqObj);
                        }
                        else
                        {
                            ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                        }
                    }
                }
                // 채널이 Disable일 경우이다
                else
                {
                    if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                        ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
                    {
                        AddMediaToken(ReqObj.m_nSessID, MedReq, (ReqMan == MAN_TYPE.MAN_NONE) ? (MAN_TYPE)ReqObj.m_nParam : ReqMan);
                    }

                    ReqObj.m_nResCode = RES_CODE.NOT_AVAILABLE_CHANNEL;

                    LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-3-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                                string.Format(" : MID({0}/{1}),TOKEN_NUM({2},Res({3}),UUID({4}) ", MedReq.m_nMediaID,
                                    MedReq.m_nAgentMID, m_lstToken.Count, ReqObj.m_nResCode, MedReq.Uuid));

                    Res_MetadataOpen(ReqObj);
                }
            }
            else if (MedReq.m_nStreamType == STREAM_TYPE.MED_DASHER ||
                        MedReq.m_nStreamType == STREAM_TYPE.MED_TIMECODE)
            {
                lock (m_lstToken)
                {
                    AddMediaToken(ReqObj.m_nSessID, MedReq, ReqObj.PeekLastManType());
                    m_bMediaOpened = true;
                }

                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("5-4-- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),UID({3}),LocalStart({4}),LocalEnd({5})", MedReq.m_nMediaID,
                MedReq.m_nAgentMID, m_lstToken.Count, MedReq.Uuid, MedReq.m_lstTime[0].m_tStart, MedReq.m_lstTime[0].m_tEnd));

                ret = m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }

            if (ret != 0)
            {
                Res_MetadataOpen(ReqObj);
            }

            return ret;
        }

        /// <summary>
        /// Passes every response on. Any result other than OK or the three PTZ codes clears
        /// m_bMediaOpened, so the next metadata open takes the first-open path again.
        /// </summary>
        public int Res_MetadataOpen(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count > 0)
            {
                MediaReq MedReq = (MediaReq)ResObj.m_lstData[0];

                LogManager.OutputDebugString((ResObj.m_nResCode == RES_CODE.RES_OK) ? LOG_TYPE.LOG_ERROR : LOG_TYPE.LOG_DEBUG, this,
                    (string.Format("8-1-- [RES] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]", ResObj.m_nCommand, ResObj.m_nSubCommand,
                    ResObj.m_nSeqID, ResObj.PeekLastManType()) + string.Format(" : MID({0}/{1}),UUID({2})", MedReq.m_nMediaID,
                    MedReq.m_nAgentMID, MedReq.Uuid)));
            }

            switch(ResObj.m_nResCode)
            {
                case RES_CODE.RES_OK:
                case RES_CODE.IS_SUPPORT_PTZ:
                case RES_CODE.NOT_SUPPORT_PTZ:
                case RES_CODE.IS_PTZ_DROP:
                    break;
                default:
                    lock (m_lstToken)
                    {
                        m_bMediaOpened = false;
                    }
                    break;
            }

            return m_ISysMan.OnResponseEx(ResObj);
        }

        /// <summary>
        /// Metadata close: realtime removes all tokens of the session, other types remove by media
        /// ID. A teardown forwards ReqObj itself to the web manager, not a copy. Wrappers and the
        /// control queue are left untouched. Always returns 0 after the data check.
        /// </summary>
        public int Req_MetadataClose(RequestObj ReqObj, bool bRealClose)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];

            MAN_TYPE ReqMan = ReqObj.PeekLastManType();

            Monitor.Enter(m_lstToken);

            if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
            {
                if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME)
                {
                    DeleteMediaTokenWithSessID(ReqObj.m_nSessID);
                }
                else
                {
                    DeleteMediaToken(MedReq.m_nMediaID);
                }
            }

            MedReq.m_nAgentMID = m_nAgentMID;

            if (bRealClose || GetMediaTokenCount() == 0)
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_ERROR, this, string.Format("-5-1- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                m_bMediaOpened = false;

                Monitor.Exit(m_lstToken);

                if (ReqMan != MAN_TYPE.MAN_NONE)
                {
                    Res_MetadataClose(ReqObj);
                }

                m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }
            else
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("-5-2- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                Monitor.Exit(m_lstToken);

                Res_MetadataClose(ReqObj);
            }

            return 0;
        }

        /// <summary>
        /// Runs the same token removal, teardown decision and forwarding as Req_MetadataClose. The
        /// single-argument Res_MetadataClose sends the responses.
        /// </summary>
        public int Res_MetadataClose(RequestObj ReqObj, bool bRealClose)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];

            MAN_TYPE ReqMan = ReqObj.PeekLastManType();

            Monitor.Enter(m_lstToken);

            if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_OPEN_FOR_PARSER &&
                ReqObj.m_nSubCommand != SUB_REQ_TYPE.SREQ_METADATA_RESTORE_STREAMING)
            {
                if (MedReq.m_nStreamType == STREAM_TYPE.MED_REALTIME)
                {
                    DeleteMediaTokenWithSessID(ReqObj.m_nSessID);
                }
                else
                {
                    DeleteMediaToken(MedReq.m_nMediaID);
                }
            }

            MedReq.m_nAgentMID = m_nAgentMID;

            if (bRealClose || GetMediaTokenCount() == 0)
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_ERROR, this, string.Format("-5-1- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                m_bMediaOpened = false;

                Monitor.Exit(m_lstToken);

                if (ReqMan != MAN_TYPE.MAN_NONE)
                {
                    Res_MetadataClose(ReqObj);
                }

                m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }
            else
            {
                LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("-5-2- [REQ] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}),TOKEN_NUM({2},ReadClose({3}),m_bMediaOpened({4}), UID({5}))", MedReq.m_nMediaID,
                        MedReq.m_nAgentMID, m_lstToken.Count, bRealClose, m_bMediaOpened, MedReq.Uuid));

                Monitor.Exit(m_lstToken);

                Res_MetadataClose(ReqObj);
            }

            return 0;
        }

        /// <summary>
        /// Logs, drops the token by media ID and passes the response on. m_lstData must be
        /// non-empty.
        /// </summary>
        public int Res_MetadataClose(RequestObj ResObj)
        {
            MediaReq MedReq = (MediaReq)ResObj.m_lstData[0];

            LogManager.OutputDebugString(LOG_TYPE.LOG_DEBUG, this, string.Format("-8-1- [RES] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}) UID({2}))", MedReq.m_nMediaID, MedReq.m_nAgentMID, MedReq.Uuid));

            DeleteMediaToken(MedReq.m_nMediaID);

            return m_ISysMan.OnResponseEx(ResObj);
        }

        /// <summary>
        /// Counts tokens whose listen flag is set. It is called from Req_MediaControl while that
        /// method already holds the list lock.
        /// </summary>
        public uint CheckListenTokenCount()
        {
            uint nCount = 0;

            lock (m_lstToken)
            {
                foreach (MediaToken token in m_lstToken)
                {
                    if (token.m_bListen)
                    {
                        ++nCount;
                    }
                }
            }

            return nCount;
        }
        /// <summary>
        /// Handles a media control for one token. Until m_bRecvOpenResponse is true, every request
        /// is queued and 0 is returned. Afterwards, the token's stream type is copied into the
        /// control. An unknown media ID returns -1.
        /// </summary>
        public int Req_MediaControl(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaCtrl MedCtrl = (MediaCtrl)ReqObj.m_lstData[0];

            if (m_bRecvOpenResponse == false)
            {
                Monitor.Enter(m_qReqData);

                m_qReqData.Enqueue(ReqObj);

                Monitor.Exit(m_qReqData);

                if (MedCtrl.m_nControl == MEDIA_CONTROL.GET)
                {
                    LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("[ERROR] Req_MediaControl() : Not yet received media open response, Wait Request [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]", ReqObj.m_nCommand,
                    ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.m_nSessID, ReqObj.PeekLastManType()) +
                    string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}))", MedCtrl.m_nMediaID, MedCtrl.Uuid, MedCtrl.m_nControl, MedCtrl.m_nSpeed));
                }
                else
                {
                    LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this, string.Format("[ERROR] Req_MediaControl() : Not yet received media open response, Wait Request [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]", ReqObj.m_nCommand,
                    ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.m_nSessID, ReqObj.PeekLastManType()) +
                    string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}),START({4})", MedCtrl.m_nMediaID, MedCtrl.Uuid, MedCtrl.m_nControl, MedCtrl.m_nSpeed, MedCtrl.m_tStart));
                }

                return 0;
            }

            MediaToken token = null;

            if( MedCtrl == null )
            {
                return -1;
            }
            token = GetMediaToken(MedCtrl.m_nMediaID);

            if (token == null)
            {
                return -1;
            }


            MedCtrl.m_nStreamType = token.m_nStreamType;

            // START forwards only when it produces the first listener. For example, with two
            // tokens already listening, a third START makes the count 3 and is not forwarded from
            // here.
            if (MedCtrl.m_nControl == MEDIA_CONTROL.START)
            {
                MedCtrl.m_nProfile = m_nVideoProfile;

                lock (m_lstToken)
                {
                    MediaToken tempToken = GetMediaToken(MedCtrl.m_nMediaID);

                    if (tempToken == null)
                    {
                        return -1;
                    }

                    tempToken.m_bListen = true;
                    if (CheckListenTokenCount() == 1)
                    {
                        return m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                    }
                }
            }
            else if (MedCtrl.m_nControl == MEDIA_CONTROL.STOP)
            {
                MedCtrl.m_nProfile = m_nVideoProfile;

                lock (m_lstToken)
                {
                    MediaToken tempToken = GetMediaToken(MedCtrl.m_nMediaID);

                    if (tempToken == null)
                    {
                        return -1;
                    }

                    tempToken.m_bListen = false;
                    if (CheckListenTokenCount() == 0)
                    {
                        return m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
                    }
                }
            }

            // Controls not forwarded above still reach the web manager when the token is a dasher
            // stream. Otherwise 0 is returned with nothing sent.
            if (token != null && token.m_nStreamType == STREAM_TYPE.MED_DASHER )
            {
                return m_ISysMan.RequestEx(ref ReqObj, MAN_TYPE.MAN_WEB);
            }

            return 0;
        }
        

        public int Res_MediaControl(RequestObj ResObj)
        {
            return m_ISysMan.OnResponseEx(ResObj);
        }

        #endregion

        #region Event

        /// <summary>
        /// Sends one copy of the event per token. The copy's m_nParam holds that token's media ID,
        /// and it targets only the token's requesting manager. A realtime agent first marks itself
        /// closed on RTSP or HTTP close. The snapshot lets OnEventEx run without the list lock.
        /// </summary>
        public int Evt_MediaEvent(EventObj EvtObj)
        {
            MediaToken[] tOpenedMid = null;
            lock (m_lstToken)
            {
                if (m_nStreamType == STREAM_TYPE.MED_REALTIME)
                {
                    if (EvtObj.m_nCommand == EVENT_TYPE.EVENT_RTSP_CLOSE ||
                        EvtObj.m_nCommand == EVENT_TYPE.EVENT_HTTP_CLOSE)
                    {
                        m_bMediaOpened = false;
                    }
                }

                tOpenedMid = new MediaToken[m_lstToken.Count];
                m_lstToken.CopyTo(tOpenedMid);
            }

            foreach (MediaToken eachToken in tOpenedMid)
            {
                List<MAN_TYPE> lstMan = new List<MAN_TYPE>();

                EventObj tEvtObj = EvtObj.Copy();

                tEvtObj.m_nParam = (int)eachToken.m_nMediaID;
                lstMan.Add(eachToken.m_nReqMan);

                // RTSP control events get a new MediaCtrl per copy, so each receiver sees its own
                // media ID rather than the original control's.
                if (EvtObj.m_nCommand == EVENT_TYPE.EVENT_RTSP_CONTROL)
                {
                    MediaCtrl OldCtrl = (MediaCtrl)EvtObj.m_lstData[0];
                    MediaCtrl NewCtrl = new MediaCtrl();
                    NewCtrl.m_nControl = OldCtrl.m_nControl;
                    NewCtrl.Uuid = OldCtrl.Uuid;
                    NewCtrl.m_nMediaID = eachToken.m_nMediaID;
                    NewCtrl.m_nSpeed = OldCtrl.m_nSpeed;

                    tEvtObj.m_lstData.Clear();
                    tEvtObj.m_lstData.Add(NewCtrl);
                }

                m_ISysMan.OnEventEx(tEvtObj, lstMan);
            }

            return 0;
        }

        /// <summary>
        /// Builds a new event of the given type per token. Each carries the agent's camera Uuid and
        /// the token's media ID, and targets the token's manager.
        /// </summary>
        public int Evt_MediaEvent(EVENT_TYPE nType)
        {
            MediaToken[] tOpenedMid = null;

            lock (m_lstToken)
            {
                tOpenedMid = new MediaToken[m_lstToken.Count];
                m_lstToken.CopyTo(tOpenedMid);
            }

            foreach (MediaToken eachToken in tOpenedMid)
            {
                List<MAN_TYPE> lstMan = new List<MAN_TYPE>();

                EventObj tEvt        = new EventObj();
                tEvt.m_nCommand      = nType;
                tEvt.m_Uuid          = m_CamUuid;
                tEvt.m_nParam        = (int)eachToken.m_nMediaID;
                lstMan.Add(eachToken.m_nReqMan);

                m_ISysMan.OnEventEx(tEvt, lstMan);
            }

            return 0;
        }

        #endregion

        #region Media
        /// <summary>
        /// Transcoder output callback. Each token with a non-NULL transcoder profile and a matching
        /// protocol gets the object for its profile: high, mid or low. The same three objects are
        /// re-stamped for each token, so their IDs belong to the latest recipient once delivery
        /// returns. Tokens with no requesting manager get nothing.
        /// </summary>
        public int OnMedia(MediaObj MedObjHigh, MediaObj MedObjMid, MediaObj MedObjLow)
        {
            IManInputSink sink          = null;
            MAN_TYPE      nLastManType  = 0;

            MediaToken[] tOpenedMid = null;
            lock (m_lstToken)
            {
                tOpenedMid = new MediaToken[m_lstToken.Count];
                m_lstToken.CopyTo(tOpenedMid);
            }

            foreach (MediaToken tmToken in tOpenedMid)
            {
                if (tmToken.m_TranscoderProfileType != TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NULL )
                {
                    if (tmToken.m_nPtclType == m_nPtclType || tmToken.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_HTTP
                                || tmToken.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP_MULTICAST )
                    {
                        if(tmToken.m_nReqMan != MAN_TYPE.MAN_NONE)
                        {
                            // A token with its own delegate is served directly, including the
                            // multicast address. Any other token is served through its manager's
                            // input sink.
                            if(tmToken.D_OnMedia != null)
                            {
                                switch( tmToken.m_TranscoderProfileType )
                                {
                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_HIGH :
                                        MedObjHigh.m_nMediaID      = tmToken.m_nMediaID;
                                        MedObjHigh.m_nSessID       = tmToken.m_nSessID;
                                        MedObjHigh.m_nMulticastPort = m_nMulticastPort;
                                        MedObjHigh.m_strMulticastIP = m_strMulticastIP;
                                        tmToken.OnMedia(MedObjHigh);
                                        break;
                                        
                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_MID :
                                        MedObjMid.m_nMediaID      = tmToken.m_nMediaID;
                                        MedObjMid.m_nSessID       = tmToken.m_nSessID;
                                        MedObjMid.m_nMulticastPort = m_nMulticastPort;
                                        MedObjMid.m_strMulticastIP = m_strMulticastIP;
                                        tmToken.OnMedia(MedObjMid);
                                        break;

                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_LOW :
                                        MedObjLow.m_nMediaID      = tmToken.m_nMediaID;
                                        MedObjLow.m_nSessID       = tmToken.m_nSessID; 
                                        MedObjLow.m_nMulticastPort = m_nMulticastPort;
                                        MedObjLow.m_strMulticastIP = m_strMulticastIP;
                                        tmToken.OnMedia(MedObjLow);
                                        break;
                                }
                            }
                            else
                            {
                                // The sink is looked up again only when the manager changes.
                                // Tokens for WEB, WEB, CAP take two lookups. A null sink skips the
                                // token and resets the cached manager, so the next token looks up
                                // again.
                                if (nLastManType != tmToken.m_nReqMan)
                                {
                                    if ( ( sink = m_ISysMan.GetInputSink(tmToken.m_nReqMan) ) == null )
                                    {
                                        nLastManType = MAN_TYPE.MAN_NONE;
                                        continue;
                                    }

                                    nLastManType = tmToken.m_nReqMan;
                                }

                                switch(tmToken.m_TranscoderProfileType)
                                {
                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_HIGH :
                                        MedObjHigh.m_nMediaID = tmToken.m_nMediaID;
                                        MedObjHigh.m_nSessID = tmToken.m_nSessID;
                                            
                                        sink.OnMedia(MedObjHigh);
                                        break;

                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_MID :
                                        MedObjMid.m_nMediaID = tmToken.m_nMediaID;
                                        MedObjMid.m_nSessID = tmToken.m_nSessID;
                                            
                                        sink.OnMedia(MedObjMid);
                                        break;

                                    case TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_LOW :
                                        MedObjLow.m_nMediaID = tmToken.m_nMediaID;
                                        MedObjLow.m_nSessID = tmToken.m_nSessID;
                                            
                                        sink.OnMedia(MedObjLow);
                                        break;
                                }
                            }   
                        }
                    }
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Delivers one incoming media object to every eligible token. The whole loop holds
        /// m_WrapperLock. One MediaObj is re-stamped per token, so fields such as the media ID
        /// belong to the last recipient once delivery returns.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            IManInputSink sink          = null;
            MAN_TYPE      nLastManType  = 0;

            MediaToken[] tOpenedMid = null;
            lock (m_lstToken)
            {
                tOpenedMid = new MediaToken[m_lstToken.Count];
                m_lstToken.CopyTo(tOpenedMid);
            }

            // The view mode set by the last realtime open is stamped onto every object.
            MedObj.m_nViewMode = m_nViewMode;
            // Limits transcoder input to one feed per call, whatever the number of tokens that
            // need transcoding.
            bool bTranscoded = false;

            // Delivery holds the wrapper lock so the last close cannot destroy a wrapper in use.
            lock (m_WrapperLock)
            foreach (MediaToken tmToken in tOpenedMid)
            {
                // Because && binds tighter than ||, the condition reads: (dasher agent and
                // playback token) or one of the protocol matches.
                if( m_nStreamType == STREAM_TYPE.MED_DASHER && tmToken.m_nStreamType == STREAM_TYPE.MED_PLAYBACK
                    ||
                    tmToken.m_nPtclType == m_nPtclType || tmToken.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP_OVER_HTTP
                                || tmToken.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP_MULTICAST )
                {
                    if(tmToken.m_nReqMan != MAN_TYPE.MAN_NONE)
                    {
                        if(tmToken.D_OnMedia != null)
                        {
                            // Once a playback token is served, the object stays marked as playback
                            // for every later token in this loop.
                            if(tmToken.m_nStreamType == STREAM_TYPE.MED_PLAYBACK)
                            {
                                MedObj.m_nStreamType = STREAM_TYPE.MED_PLAYBACK;
                            }
                    
                            MedObj.m_nMediaID       = tmToken.m_nMediaID;
                            MedObj.m_nSessID        = tmToken.m_nSessID;
                            MedObj.m_nMulticastPort = m_nMulticastPort;
                            MedObj.m_strMulticastIP = m_strMulticastIP;

                            // Delegate tokens bypass the transcoder when it is disabled, missing
                            // or skipping, when the token is not a dasher stream, or when it asks
                            // for no profile.
                            if ( m_TranscoderOutParameter.m_bEnable == false ||
                                    m_Wrapper == null || m_Wrapper.IsSkipTranscoding() ||
                                    tmToken.m_nStreamType != STREAM_TYPE.MED_DASHER ||
                                    tmToken.m_TranscoderProfileType == TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NULL)
                            {
                                tmToken.OnMedia(MedObj);
                            }
                            else
                            {
                                // An upscale request gets the original media. Otherwise the first
                                // such token feeds the transcoder with the agent-wide profile, and
                                // its output comes back through the three-object OnMedia.
                                if (m_Wrapper.IsUpscaleTranscoding(tmToken.m_TranscoderProfileType, MedObj))
                                {
                                    tmToken.OnMedia(MedObj);
                                }
                                else if (!bTranscoded)
                                {
                                    SetAudioInfo(MedObj);
                                    m_Wrapper.InputMedia(MedObj, m_TranscoderOutParameter.m_ProfileType);
                                    bTranscoded = true;
                                }
                            }

                            // The dasher wrapper receives the object once for each delegate token
                            // served while dasher output is on.
                            if ( m_bDasherOutput && m_DasherWrapper != null )
                            {
                                m_DasherWrapper.InputMedia( MedObj );
                            }
                        }
                        else
                        {
                            // Same cached sink lookup as in the transcoder callback: the lookup is
                            // repeated only when the manager changes, and a null sink skips the
                            // token.
                            if (nLastManType != tmToken.m_nReqMan)
                            {
                                if ( ( sink = m_ISysMan.GetInputSink(tmToken.m_nReqMan) ) == null )
                                {
                                    nLastManType = MAN_TYPE.MAN_NONE;
                                    continue;
                                }

                                nLastManType = tmToken.m_nReqMan;
                            }

                            MedObj.m_nMediaID     = tmToken.m_nMediaID;
                            MedObj.m_nSessID      = tmToken.m_nSessID;

                            // Unlike the delegate path, sink delivery does not check
                            // IsSkipTranscoding. A non-dasher token or an upscale request receives
                            // the original media.
                            if ( m_TranscoderOutParameter.m_bEnable == false ||
                                    m_Wrapper == null ||
                                    tmToken.m_TranscoderProfileType == TRANSCODER_PROFILE_TYPE.TRANSCODER_PROFILE_NULL)
                            {
                                sink.OnMedia(MedObj);
                            }
                            else
                            {
                                if (tmToken.m_nStreamType != STREAM_TYPE.MED_DASHER ||
                                    m_Wrapper.IsUpscaleTranscoding(tmToken.m_TranscoderProfileType, MedObj))
                                {
                                    sink.OnMedia(MedObj);
                                }
                                else if (!bTranscoded)
                                {
                                    SetAudioInfo(MedObj);
                                    m_Wrapper.InputMedia(MedObj,m_TranscoderOutParameter.m_ProfileType);
                                    bTranscoded = true;
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Fills in bit depth, channels and sampling rate on an audio frame before it is fed to the
        /// transcoder. Only the first frame is checked, and non-audio objects return unchanged. An
        /// empty frame list throws on the index. Codecs not listed keep their values.
        /// </summary>
        void SetAudioInfo(MediaObj obj)
        {
            if ( obj.m_lstFrame[0].nMediaType != MEDIA_TYPE.MEDIA_AUDIO )
            {
                return;
            }
            AudioFrame f = (AudioFrame)obj.m_lstFrame[0];
            switch(f.m_nCodecType)
            {
                // Each listed codec is set to 16-bit mono, at 8000 Hz or 16000 Hz as written per
                // case.
                case CODEC_TYPE.CODEC_A_G711 :
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 8000;
                    break;
                case CODEC_TYPE.CODEC_A_125_G726_32K :
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 16000;
                    break;
                case CODEC_TYPE.CODEC_A_ADPCM_YM2 :
                case CODEC_TYPE.CODEC_A_IMA_ADPCM :
                case CODEC_TYPE.CODEC_A_DVI_ADPCM :
                case CODEC_TYPE.CODEC_A_728_G729 :
                case CODEC_TYPE.CODEC_A_728_G729_AL :
                case CODEC_TYPE.CODEC_A_728_G729_E :
                case CODEC_TYPE.CODEC_A_G729_718_2_6k :
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 8000;
                    break;
                case CODEC_TYPE.CODEC_A_AAC16K : 
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 16000;
                    break;
                case CODEC_TYPE.CODEC_A_123_G722M :
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 16000;
                    break;
                case CODEC_TYPE.CODEC_A_219_SIREN7_16k :
                    f.m_nBits = 16;
                    f.m_nChannel = 1;
                    f.m_nSampling = 8000;
                    break;
                // Scales the existing sampling value by 1000; 8 becomes 8000. OnMedia calls this
                // at most once per call because of bTranscoded, so one call never scales twice.
                case CODEC_TYPE.CODEC_A_UL10_PCM64 :
                    f.m_nSampling *= 1000;
                    break;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only view of the open flag, read without the list lock.
        /// </summary>
        public bool bMediaOpened
        {
            get
            {
                return m_bMediaOpened;
            }
        }

        #endregion
   }

}
