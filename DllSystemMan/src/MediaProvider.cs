/*
 * Keeps a registry of media agents, indexed by agent MID and by the media IDs of their tokens, and
 * routes media and metadata open, close and control requests, their responses, and device and
 * media events to the right agent. Opens create an agent or reuse a matching realtime one. Closes
 * of non-realtime agents delete the agent once the response arrives. A one-shot timer re-arms
 * itself every 20 seconds and sends an internal close with the reopen subcommand to realtime
 * agents that have gone quiet; Res_MediaClose then reopens them. IDs come from GetNextMediaID
 * under a lock on the registry, and Release stops the timer and the queue thread before deleting
 * the registered agents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;
using DataCenterLib;
using LogLib;

namespace DllSystemMan
{
    class MediaProvider : IDisposable
    {
        /// <summary>
        /// Sends responses (OnResponseEx), events (OnEvent, OnEventEx) and forwarded requests
        /// (RequestEx) to other managers, and is handed to every agent this class creates.
        /// </summary>
        private IBaseMan m_ISysMan;
        /// <summary>
        /// Resolves channels and entities by UUID for validation and for the data attached to
        /// responses; it is also passed to each new agent.
        /// </summary>
        private MGDataCenter m_DataCenter;
        /// <summary>
        /// Registry of every live agent; besides holding agents it is the lock object for ID
        /// allocation, agent creation and the spreading of native metadata in OnMedia.
        /// </summary>
        private MediaAgentCenter m_MediaAgentCenter = new MediaAgentCenter();
        /// <summary>
        /// Last ID handed out by GetNextMediaID; it always stays in 1..65535 after the first call.
        /// </summary>
        private uint m_nNextMediaID = 0;
        private ushort m_nNextMulticastPort = 0;
        /// <summary>
        /// Filled from SystemConfig in the constructor, as are the two port bounds below, with the
        /// field initialisers acting only until then.
        /// </summary>
        private string m_strMulticastIP = "";
        private int m_nMulticastStartPort = 1000;
        private int m_nMulticastEndPort = 2000;

        /// <summary>
        /// One-shot timer (period 0) driving OnTimer_MediaCheck; the callback re-arms it and
        /// Release disposes it.
        /// </summary>
        private Timer m_Timer = null;                                       //! Timer
        /// <summary>
        /// True from construction until Release starts; the queue thread's loops and the timer's
        /// re-arming both stop once it is false.
        /// </summary>
        private bool m_bInit = false;                                           //! 초기화 확인 변수
        /// <summary>
        /// Release waits up to 5 seconds for this thread to end before aborting it.
        /// </summary>
        private System.Threading.Thread m_MediaThread = null;             //! 시스템 관리자 스레드

        /// <summary>
        /// Work queue drained by Thread_MediaQueue; anything that enqueues must lock the queue
        /// object itself, as the consumer does.
        /// </summary>
        public Queue<MediaObj> m_lstMediaQueue = new Queue<MediaObj>();

        /// <summary>
        /// Camera UUIDs whose agents get m_bUseVAmetadata on open; OnMedia then ignores native
        /// metadata for them. Read and written under a lock on the set.
        /// </summary>
        private SortedSet<Guid> m_setUseVAMeta = new SortedSet<Guid>();

        /// <summary>
        /// Finalizer path; Release can run here after Dispose has already run, and the second pass
        /// finds the timer and thread already null.
        /// </summary>
        ~MediaProvider()
        {
            Release();
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>
        /// The timer is started here with a 10 second first delay and no period, so the first media
        /// check runs once after 10 seconds and later runs depend on the callback re-arming it.
        /// </summary>
        public MediaProvider(IBaseMan ISysMan, MGDataCenter dc)
        {
            m_ISysMan = ISysMan;
            m_DataCenter = dc;
            m_bInit = true;

            m_Timer = new Timer(OnTimer_MediaCheck, this, 10000, 0);

            m_strMulticastIP = SystemConfig.GetValue("MulticastIP", "224.0.0.1");
            m_nMulticastStartPort = SystemConfig.GetValue("MulticastStartPort", 1000);
            m_nMulticastEndPort = SystemConfig.GetValue("MulticastEndPort", 2000);
            // The ushort cast keeps only the low 16 bits, so a configured start port above 65535
            // wraps around.
            m_nNextMulticastPort = (ushort)m_nMulticastStartPort;
        }

        /// <summary>
        /// Order matters: clearing m_bInit first stops the timer callback from re-arming and lets
        /// the queue thread's loops exit, then the timer and thread are stopped, and the finally
        /// block deletes all agents even if stopping threw.
        /// </summary>
        public void Release()
        {
            try
            {
                m_bInit = false;
                if (m_Timer != null)
                {
                    // Timer.Dispose(WaitHandle) signals the handle only after every callback
                    // already queued has finished, so the infinite wait guarantees no media check
                    // runs after this point.
                    System.Threading.WaitHandle StopComplate = new System.Threading.AutoResetEvent(false);
                    m_Timer.Dispose(StopComplate);
                    StopComplate.WaitOne(Timeout.Infinite);
                    StopComplate.Close();
                }
                if (m_MediaThread != null)
                {
                    // Gives the thread 5 seconds to notice m_bInit is false; only a thread still
                    // alive after that is aborted and then joined without a limit.
                    if (!m_MediaThread.Join(5000))
                    {
                        if (m_MediaThread.IsAlive)
                        {
                            m_MediaThread.Abort();
                            m_MediaThread.Join();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(string.Format("[EXCEPTION] MediaProvider.Dispose : {0}", ex.Message));
            }
            finally
            {
                m_Timer = null;
                m_MediaThread = null;
                // Runs in finally so agents are closed and removed even when stopping the timer or
                // thread raised an exception.
                DeleteMediaAgentAll();
            }
        }

        /// <summary>
        /// Drains the queue and hands each object to OnMedia; the outer loop sleeps 1 ms between
        /// passes, and the inner loop keeps dequeuing until the queue is empty or m_bInit turns
        /// false.
        /// </summary>
        private void Thread_MediaQueue()
        {
            MediaObj MedObj = null;

            try
            {
                while (m_bInit)
                {
                    Thread.Sleep(1);
                    while (m_bInit)
                    {
                        // Only the dequeue is done under the lock; OnMedia runs outside it so
                        // producers are not blocked while a frame is processed.
                        lock(m_lstMediaQueue)
                        {
                            // Leaving here returns to the outer loop and its 1 ms sleep, so an
                            // empty queue costs one short sleep per pass rather than a busy spin.
                            if (m_lstMediaQueue.Count == 0)
                                break;
                            MedObj = m_lstMediaQueue.Dequeue();
                        }

                        if (MedObj != null)
                        {
                            OnMedia(MedObj);
                        }
                    }
                }
            }
            catch (ThreadAbortException Ex)
            {
                LogManager.OutputDebugString(string.Format("[EXCEPTION] MediaProvider.Thread_MediaQueue : {0}", Ex.Message), SUB_LOG_TYPE.SLT_ABNORMAL);
            }
            catch (Exception Ex)
            {
                LogManager.OutputDebugString(string.Format("[EXCEPTION] MediaProvider.Thread_MediaQueue : {0}", Ex.Message), SUB_LOG_TYPE.SLT_ABNORMAL);
            }
        }

        /// <summary>
        /// Advances the counter modulo 65536, skips 0, and keeps going while the candidate is an
        /// agent MID or a token media ID already in use, so each returned ID is free in both
        /// namespaces at the time of the call.
        /// </summary>
        public uint GetNextMediaID()
        {
            bool bLoop = true;

            // The same lock is held by CreateMediaAgent, which calls this method while holding it;
            // Monitor locks are re-entrant, so the nested call does not deadlock.
            lock (m_MediaAgentCenter)
            {
                while (bLoop)
                {
                    bLoop = false;

                    // Example: with the counter at 65535, (65535 + 1) % 65536 is 0, which the next
                    // line turns into 1; if 1 is taken, the loop runs again and tries 2.
                    m_nNextMediaID = ((m_nNextMediaID + 1) % 65536);
                    if (m_nNextMediaID == 0)
                        m_nNextMediaID = 1;

                    if (m_MediaAgentCenter.m_dicMediaAgentMid.ContainsKey(m_nNextMediaID) || m_MediaAgentCenter.GetMediaAgentTokenMid(m_nNextMediaID) != null)
                        bLoop = true;
                }

                return m_nNextMediaID;
            }
        }

        /// <summary>
        /// Periodic health check for realtime agents: logs each agent's tokens, skips agents whose
        /// camera is not registered or is flagged unusual, and triggers a reopen when no media has
        /// arrived for longer than MEDIA_REOPEN_TIMEOUT seconds while tokens remain.
        /// </summary>
        private void OnTimer_MediaCheck(object state)
        {
            try
            {
                // Read on every run, so a configuration change takes effect at the next check
                // without a restart; the default is 60 seconds.
                int reopenTimeIntevalTime = SystemConfig.GetValue("MEDIA_REOPEN_TIMEOUT", 60);
                LogManager.OutputDebugString(4, this, string.Format("-----OnTimer_MediaCheck Start(REOPEN TIMEOUT = {0})", reopenTimeIntevalTime), DEBUG_LOG_TYPE.DLT_DEVELOP);
                foreach (MediaAgent ma in m_MediaAgentCenter.GetMediaAgentAll())
                {
                    if (ma.m_nStreamType == STREAM_TYPE.ST_REALTIME || (ma.m_nStreamType == STREAM_TYPE.ST_REALTIME && ma.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST))
                    {
                        // Metadata agents are left out, since their traffic does not go through
                        // the media path that refreshes m_tLastMediaReceived.
                        if (!ma.m_bMetadataAgent)
                        {
                            // A tick of 0 means nothing has been received yet; the reopen test
                            // below requires a non-zero tick, so agents that never delivered media
                            // are not reopened.
                            uint nLastTick = ma.m_tLastMediaReceived;
                            uint nCurTick = Win32API.GetTickCount();

                            string logStr = "";
                            logStr += string.Format("[INFO] MediaAgent CamUID({0}), VideoProfile({1:D05}), AgentMID({2:D05}), RecvTick({3}) : MediaToken(CamUUID,VideoUID,MediaID,SessID)", ma.m_CamUuid, ma.m_nVideoProfile, ma.m_nAgentMID, nCurTick - nLastTick);
                            // The token list is shared with other threads, so it is enumerated
                            // under its own lock while the log line is built.
                            lock (ma.m_lstToken)
                            {
                                foreach (MediaToken token in ma.m_lstToken)
                                {
                                    logStr += string.Format(" ({0:D05},{1:D05},{2:D05},{3:D05})", token.m_CamUuid.ToString(), token.m_nVideoUID, token.m_nMediaID, token.m_nSessID);
                                }
                            }
                            LogManager.OutputDebugString(5, this, logStr, DEBUG_LOG_TYPE.DLT_DEVELOP);

                            Camera CmChannel = (Camera)m_DataCenter.GetChannel(ma.m_CamUuid);
                            // Cameras that are missing or lack the US_SYSTEM_REGISTERED bit are
                            // only logged; all bits of the mask must be set for the check to pass.
                            if (CmChannel == null || ((CmChannel.Status & UNIT_STATUS.US_SYSTEM_REGISTERED) != UNIT_STATUS.US_SYSTEM_REGISTERED))
                            {
                                LogManager.OutputDebugString(5, this, string.Format("-----OnTimer_MediaCheck 2 UID({0}), StreadType({1}), AgentMID({2})", ma.m_CamUuid, ma.m_nStreamType, ma.m_nAgentMID), DEBUG_LOG_TYPE.DLT_DEVELOP);
                            }
                            else if ((CmChannel.Status & UNIT_STATUS.US_PROBLEM_UNUSUAL) == UNIT_STATUS.US_PROBLEM_UNUSUAL)
                            {
                                LogManager.OutputDebugString(5, this, string.Format("-----OnTimer_MediaCheck 3 UID({0}), StreadType({1}), AgentMID({2})", ma.m_CamUuid, ma.m_nStreamType, ma.m_nAgentMID), DEBUG_LOG_TYPE.DLT_DEVELOP);
                            }
                            else if (nLastTick > 0 && Win32API.GetTickDiff(nLastTick, nCurTick) > (reopenTimeIntevalTime * 1000) && ma.GetMediaTokenCount() > 0)
                            {
                                // The close is tagged SMR_MEDIA_REOPEN; when its response reaches
                                // Res_MediaClose, that subcommand makes the agent reopen while it
                                // still has tokens.
                                RequestObj Req = new RequestObj(REQ_TYPE.RT_MEDIA_CLOSE, SUB_REQ_TYPE.SMR_MEDIA_REOPEN);
                                MediaReq req = new MediaReq();
                                req.ParentUuid = ma.m_DeviceUuid;
                                req.Uuid = ma.m_CamUuid;
                                req.m_nProfile = ma.m_nVideoProfile;
                                req.m_nAgentMID = ma.m_nAgentMID;
                                req.m_nStreamType = ma.m_nStreamType;
                                req.m_nPtclType = ma.m_nPtclType;
	                            Req.m_nSeqID = CommUtil.GetNextSeqID();
	                            Req.m_nParam = 1;	// Media Agent 내부 요청
                                Req.m_lstData.Add(req);
                                LogManager.OutputDebugString(1, this
	                                , string.Format("----- OnTimer [CMD({0}/{1}),SEQ({2}),ReqMan({3})]"
	                                , Req.m_nCommand, Req.m_nSubCommand
	                                , Req.m_nSeqID, MAN_TYPE.MT_DEVICE)
                                    + string.Format(" : MID({0}/{1}),TOKEN_NUM({2}),TIMEOUT({3})", req.m_nMediaID, req.m_nAgentMID
		                                , ma.m_lstToken.Count, (nCurTick - ma.m_tLastMediaReceived) / 1000)
                                    , DEBUG_LOG_TYPE.DLT_DEVELOP);
                                ma.Req_MediaClose(Req, true);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                LogManager.OutputDebugString(2, this, "[EXCEPTION] MediaProvider.OnTimer_CheckMedia : " + Ex.Message, SUB_LOG_TYPE.SLT_ABNORMAL);
                LogManager.OutputDebugString(2, this, "[EXCEPTION] MediaProvider.OnTimer_CheckMedia : " + Ex.StackTrace, SUB_LOG_TYPE.SLT_ABNORMAL);
            }
            finally
            {
                // The timer is created with period 0, so it fires only once per arming. Re-arming
                // it in finally keeps the check running every 20 seconds even after an exception.
                // Release disposes the timer and sets it to null, so a callback that runs after
                // that does not re-arm it.
                if (m_bInit)
                {
                    CommUtil.RearmTimer(m_Timer, 20000);
                }
            }
        }

        /// <summary>
        /// Sets or clears talk state. A non-zero media ID in the first entry flips m_bTalk on every
        /// agent's matching token; an ID of 0 makes a talk start create or reuse a realtime RTP
        /// agent with a new talk token, and a talk stop delete that camera/profile's token. Expects
        /// m_lstData[0] to be a MediaTalkCtrl with at least one entry. Always returns 0.
        /// </summary>
        public int ChangeTalkStatus(RequestObj ResObj)
        {
            MediaTalkCtrl mmCtrl = (MediaTalkCtrl)ResObj.m_lstData[0];
            if (mmCtrl != null)
            {
                if (mmCtrl.m_lstEntry[0].m_nMediaID != 0)
                {
                    foreach (MediaAgent ma in m_MediaAgentCenter.GetMediaAgentAll())
                    {
                        MediaToken token = ma.GetMediaToken(mmCtrl.m_lstEntry[0].m_nMediaID);
                        if (token != null)
                            token.m_bTalk = (mmCtrl.m_nControl == MEDIA_CONTROL.MCTRL_TALK) ? true : false;
                    }
                }
                else
                {
                    // GetMediaAgentWithVideoProfile와 같은 return null case인 경우에는 별도과정 진행
                    // 물리적인 카메라는 정보를 가지고 있으나 해당 카메라로 GetMediaAgentWithVideoProfile performance가 되지 않는 경우
                    if (mmCtrl.m_nControl == MEDIA_CONTROL.MCTRL_TALK)
                    {
                        MediaReq req = new MediaReq();
                        req.ParentUuid = mmCtrl.m_lstEntry[0].m_ParentUuid;
                        req.Uuid = mmCtrl.m_lstEntry[0].m_Uuid;
                        req.m_nProfile = mmCtrl.m_lstEntry[0].m_nProfile;
                        req.m_nStreamType = STREAM_TYPE.ST_REALTIME;
                        req.m_nPtclType = MEDIA_PROTOCOL_TYPE.MPT_RTP;
                        // Passing 0 as the agent MID lets CreateMediaAgent return an existing
                        // agent for the same camera, profile, realtime stream and RTP, so repeated
                        // talk starts share one agent.
                        MediaAgent ma = CreateMediaAgent(req, 0);

                        MediaToken token = new MediaToken();
                        token.m_nSessID = ResObj.m_nSessID;
                        token.m_DeviceUuid = mmCtrl.m_lstEntry[0].m_ParentUuid;
                        token.m_CamUuid = mmCtrl.m_lstEntry[0].m_Uuid;
                        // In this branch the entry's media ID is 0, so the talk token is stored
                        // with media ID 0; ClearTalkStatus looks tokens up by that same ID.
                        token.m_nMediaID = mmCtrl.m_lstEntry[0].m_nMediaID;
                        token.m_nVideoUID = mmCtrl.m_lstEntry[0].m_nProfile;
                        token.m_bTalk = true;
                        ma.m_lstToken.Add(token);
                    }
                    else
                    {
                        MediaAgent ma = m_MediaAgentCenter.GetMediaAgent(mmCtrl.m_lstEntry[0].m_Uuid, mmCtrl.m_lstEntry[0].m_nProfile, STREAM_TYPE.ST_REALTIME, MEDIA_PROTOCOL_TYPE.MPT_RTP);
                        if (ma != null)
                        {
                            ma.DeleteMediaToken(mmCtrl.m_lstEntry[0].m_Uuid, mmCtrl.m_lstEntry[0].m_nProfile);
                        }
                    }
                }

                // For a talk start, the camera's first ET_TALK entity is appended to
                // ResObj.m_lstData so the caller receives the audio parameters (codec, channels,
                // bits per sample, sample rate) along with the response.
                if (mmCtrl.m_nControl == MEDIA_CONTROL.MCTRL_TALK)
                {
                    // The channel lookup uses the control's own Uuid, not the first entry's camera
                    // UUID.
                    BaseChannel camChannel = (BaseChannel)m_DataCenter.GetChannel(mmCtrl.Uuid);
                    if (camChannel != null)
                    {
                        TalkEntity talkEntity = null;
                        foreach (KeyValuePair<Guid, ENTITY_TYPE> entity in camChannel.m_lstEntity)
                        {
                            if (entity.Value == ENTITY_TYPE.ET_TALK)
                            {
                                talkEntity = (TalkEntity)m_DataCenter.GetEntity(entity.Key);
                                break;
                            }
                        }

                        if (talkEntity != null)
                        {
                            LogManager.OutputDebugString(4, this, string.Format("[INFO] MediaProvider.ChangeTalkStatus : CamUuid({0}) TalkEntityUuid({1})\nTalkInfo => Codec({2}) Channel({3}) BitPerSample({4}) SampleRate({5})", camChannel.Uuid, talkEntity.Uuid, talkEntity.m_nCodec, talkEntity.m_nChannel, talkEntity.m_nBitsPerSample, talkEntity.m_nSampleRate));
                            ResObj.m_lstData.Add(talkEntity);
                        }
                        else
                        {
                            LogManager.OutputDebugString(1, this, string.Format("[ERROR] MediaProvider.ChangeTalkStatus : CamUuid({0}) TalkEntity is null", camChannel.Uuid));
                        }
                    }
                    else
                    {
                        LogManager.OutputDebugString(2, this, string.Format("[ERROR] MediaProvider.ChangeTalkStatus : camChannel(UUID={0}) == null", mmCtrl.Uuid));
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// For each agent found under the component's UUID, asks for the token with media ID 0, the
        /// ID given to talk tokens created by ChangeTalkStatus, and deletes it by camera and
        /// profile when it is marked as talking. Exceptions are logged and 0 is returned.
        /// </summary>
        public int ClearTalkStatus(BaseComponent component)
        {
            List<MediaAgent> lrtsmagent = GetMediaAgentWithDeviceUuid(component.Uuid);
            try
            {
                foreach (MediaAgent ma in lrtsmagent)
                {
                    MediaToken token = ma.GetMediaToken(0);
                    if (token != null && token.m_bTalk)
                    {
                        ma.DeleteMediaToken(token.m_CamUuid, token.m_nVideoUID);
                    }
                }
            }
            catch (Exception Ex)
            {
                LogManager.OutputDebugString(2, this, "[EXCEPTION] MediaProvider.ClearTalkStatus : " + Ex.Message, SUB_LOG_TYPE.SLT_ABNORMAL);
            }
            return 0;
        }

        /// <summary>
        /// Updates the view mode of agents whose video profile matches the edited profile: the
        /// profile's camera view mode is applied, then overridden with quarter view when the
        /// current codec's crop mode is QUARTER.
        /// </summary>
        public int ChangeCropSetting(Camera camera, VideoProfileInfo videoProfileInfo, VideoInfo videoInfo)
        {
            List<MediaAgent> lrtsmagent = GetMediaAgentWithDeviceUuid(camera.Uuid);
            try
            {
                foreach (MediaAgent ma in lrtsmagent)
                {
                    if (ma.m_nVideoProfile == videoProfileInfo.m_nProfile)
                    {
                        ma.m_nViewMode = videoProfileInfo.m_nCameraViewMode;
                        //codec에 설정된 crop 적용여부를 알기 위함
                        if (videoInfo.m_lstCodecInfo[(int)(videoInfo.m_nCurrentCodecID - 1)].m_nCropMode == (int)CROP_MODE.QUARTER)
                        {
                            ma.m_nViewMode = CAMERA_VIEW_MODE.CVM_QUARTER_VIEW;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                LogManager.OutputDebugString(2, this, "[EXCEPTION] MediaProvider.ChangeCropSetting : " + Ex.Message, SUB_LOG_TYPE.SLT_ABNORMAL);
            }
            return 0;
        }

        /// <summary>
        /// Closes everything a logging-out session holds: every token of the session on every agent
        /// becomes a close request routed through Req_MediaClose, realtime multicast closes are
        /// also sent to the comm manager, and talking tokens get a stop-talk request to the media
        /// manager. Always returns 0.
        /// </summary>
        public int Req_LogOutSession(ref RequestObj ReqObj)
        {
            foreach (MediaAgent ma in m_MediaAgentCenter.GetMediaAgentAll())
            {
                List<MediaToken> lTokens = ma.GetMediaTokenBySessID(ReqObj.m_nSessID);
                foreach (MediaToken token in lTokens)
                {
                    // Captured before the close, so the stop-talk decision uses the token's state
                    // as it was before Req_MediaClose ran.
                    bool bTalk = token.m_bTalk;
                    RequestObj Req = new RequestObj(REQ_TYPE.RT_MEDIA_CLOSE);
                    MediaReq MedReq = new MediaReq();
                    Req.m_nSessID = ReqObj.m_nSessID;
                    Req.m_nSeqID = CommUtil.GetNextSeqID();
                    MedReq.Uuid = token.m_CamUuid;
                    MedReq.m_nProfile = token.m_nVideoUID;
                    MedReq.m_nMediaID = token.m_nMediaID;
                    MedReq.m_nStreamType = token.m_nStreamType;
                    MedReq.m_nPtclType = token.m_nPtclType;
                    Req.m_lstData.Add(MedReq);

                    Req_MediaClose(Req);
                    // Only realtime multicast streams are also passed to the comm manager, after
                    // the local close.
                    if (token.m_nStreamType == STREAM_TYPE.ST_REALTIME && token.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST)
                    {
                        m_ISysMan.RequestEx(ref Req, MAN_TYPE.MT_COMM);
                    }
                    if (bTalk == true)
                    {
                        RequestObj talkReq = new RequestObj(REQ_TYPE.RT_MEDIA_TALK);
                        MediaTalkCtrl talkCtrl = new MediaTalkCtrl();
                        talkReq.m_nSessID = ReqObj.m_nSessID;
                        talkReq.m_nSeqID = CommUtil.GetNextSeqID();
                        talkCtrl.Uuid = token.m_CamUuid;
                        talkCtrl.m_lstEntry.Add(new MediaTalkCtrl.TalkEntry(token.m_CamUuid, token.m_nVideoUID, token.m_nMediaID, token.m_DeviceUuid));
                        talkCtrl.m_nControl = MEDIA_CONTROL.MCTRL_STOP_TALK;
                        talkReq.m_lstData.Add(talkCtrl);
                        m_ISysMan.RequestEx(ref talkReq, MAN_TYPE.MT_MEDIA);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Validates that the target is a camera whose parent is a unit, then either joins an
        /// existing agent (related-realtime, which needs a non-zero agent MID) or creates or reuses
        /// one. It writes the agent MID back into the request so Res_MediaOpen can find the agent.
        /// Returns -1 with no data, the response result on validation failure, and otherwise the
        /// agent's result.
        /// </summary>
        public int Req_MediaOpen(ref RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ReqObj.m_lstData[0];
            MediaAgent MAgent = null;
            BaseUnit channel = null;
            BaseUnit device = null;
            int nRet = 0;

            channel = m_DataCenter.GetChannel(SrcMedReq.Uuid);
            if (channel == null || channel.ChannelType != CHANNEL_TYPE.CT_CAMMERA)
            {
                ReqObj.m_nResCode = RES_CODE.RC_ENTITY_NOT_FOUND;
                return m_ISysMan.OnResponseEx(ReqObj);
            }

            device = (BaseUnit)m_DataCenter.GetChannel(channel.ParentUuid);
            if (device == null || device.DataType != DATA_TYPE.DTYPE_UNIT)
            {
                ReqObj.m_nResCode = RES_CODE.RC_ENTITY_NOT_FOUND;
                return m_ISysMan.OnResponseEx(ReqObj);
            }

            // The parent UUID is filled in from the data center so agents and later requests carry
            // the device UUID even when the caller omitted it.
            SrcMedReq.ParentUuid = channel.ParentUuid;

            // Related-realtime opens attach to an agent that already exists, so they get a media
            // ID for the new token but never create an agent.
            if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_RELATE_RT)
            {
                if (SrcMedReq.m_nMediaID == 0)
                {
                    SrcMedReq.m_nMediaID = GetNextMediaID();
                }

                if (SrcMedReq.m_nAgentMID == 0)
                {
                    ReqObj.m_nResCode = RES_CODE.RC_SMIL_INVALID_SETTING;
                    return m_ISysMan.OnResponseEx(ReqObj);
                }

                MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID);
                if (MAgent != null)
                {
                    nRet = MAgent.Req_MediaOpen(ref ReqObj);
                }
                else
                {
                    ReqObj.m_nResCode = RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;
                    return m_ISysMan.OnResponseEx(ReqObj);
                }
            }
            else
            {
                if (SrcMedReq.m_nMediaID == 0)
                {
                    SrcMedReq.m_nMediaID = GetNextMediaID();
                }

                // For realtime over these protocols the agent MID passed is 0, so CreateMediaAgent
                // reuses a matching agent or draws a fresh MID. For other combinations the media
                // ID becomes the new agent's MID, although CreateMediaAgent still reuses a
                // matching realtime agent first.
                if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_REALTIME && (
                         SrcMedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST ||
                         SrcMedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_RTP ||
                         SrcMedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_TCP ||
                         SrcMedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_TALK ||
                         SrcMedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_UDP))
                {
                    MAgent = CreateMediaAgent(SrcMedReq, 0);
                }
                else
                {
                    MAgent = CreateMediaAgent(SrcMedReq, SrcMedReq.m_nMediaID);
                }

                // Checked under the set's lock, the same lock OnMedia holds while reading the
                // flag.
                lock (m_setUseVAMeta)
                {
                    if (m_setUseVAMeta.Contains(SrcMedReq.Uuid))
                        MAgent.m_bUseVAmetadata = true;
                }

                SrcMedReq.m_nAgentMID = MAgent.m_nAgentMID;
                nRet = MAgent.Req_MediaOpen(ref ReqObj);
            }

            return nRet;
        }

        /// <summary>
        /// Finds the agent by the MID that Req_MediaOpen stored in the request, lets it process the
        /// response, and appends the camera channel (possibly null) to the response data. A
        /// realtime "no data" result raises ET_CAM_NO_VIDEO; any non-OK result on a non-realtime
        /// agent starts a close of that agent. Returns 0 once the agent is found.
        /// </summary>
        public int Res_MediaOpen(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ResObj.m_lstData[0];
            MediaAgent MAgent = null;
            BaseUnit channel = m_DataCenter.GetChannel(SrcMedReq.Uuid);
            if ((MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID)) == null)
            {
                ResObj.m_nResCode = RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;
                return m_ISysMan.OnResponseEx(ResObj);
            }

            MAgent.Res_MediaOpen(ResObj);
            ResObj.m_lstData.Add(channel);
            // Realtime agents are kept after a failed open, so the timer and device events can
            // reopen them; only non-realtime agents are closed here.
            if (MAgent.m_nStreamType == STREAM_TYPE.ST_REALTIME)
            {
                if (ResObj.m_nResCode == RES_CODE.RC_OK_NO_DATA)    // 무신호인 경우
                {
                    EventObj Evt = new EventObj(EVENT_TYPE.ET_CAM_NO_VIDEO);
                    Evt.m_Uuid = MAgent.m_CamUuid;
                    m_ISysMan.OnEvent(Evt);
                }
            }
            else
            {
                if (ResObj.m_nResCode != RES_CODE.RC_OK)
                {   // Media Agent 실패할 경우 , Agent 삭제 요청
                    RequestObj Req = new RequestObj(REQ_TYPE.RT_MEDIA_CLOSE);
                    Req.m_nSeqID = CommUtil.GetNextSeqID();
                    Req.m_lstData.Add(SrcMedReq);
                    MAgent.Req_MediaClose(Req, false);
                }
            }

            return 0;
        }

        /// <summary>
        /// Resolves the agent by the token's media ID. When that fails and the ID is 0, it falls
        /// back by stream type: realtime by camera/profile/protocol, thumbnail by those plus
        /// session, and related-realtime by agent MID. A non-zero ID with no owning token gets
        /// RC_MEDAI_NOT_FOUND_AGENT.
        /// </summary>
        public int Req_MediaClose(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ReqObj.m_lstData[0];
            MediaAgent MAgent = null;

            if ((MAgent = GetMediaAgentWithMediaID(SrcMedReq.m_nMediaID)) == null)
            {
                if (SrcMedReq.m_nMediaID == 0)
                {
                    if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_REALTIME)
                    {
                        MAgent = GetMediaAgentWithVideoProfile(SrcMedReq.Uuid, SrcMedReq.m_nProfile, STREAM_TYPE.ST_REALTIME, SrcMedReq.m_nPtclType);
                    }
                    else if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_THUMBNAIL)
                    {
                        MAgent = GetMediaAgentWithVideoProfile(SrcMedReq.Uuid, SrcMedReq.m_nProfile, STREAM_TYPE.ST_THUMBNAIL, SrcMedReq.m_nPtclType, ReqObj.m_nSessID);
                    }
                    else if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_RELATE_RT)
                    {
                        MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID);
                    }
                }
            }

            if (MAgent == null)
            {
                ReqObj.m_nResCode = RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;
                LogManager.OutputDebugString(1, this, string.Format("[ERROR] MediaProvider.MediaClose() MediaAgent == null UUID({0}), MID({1}) AgentMID({2})", SrcMedReq.Uuid, SrcMedReq.m_nMediaID, SrcMedReq.m_nAgentMID));
                return m_ISysMan.OnResponseEx(ReqObj);
            }

            // The request's profile is overwritten with the agent's own, so the agent always
            // receives its own profile even if the caller sent another.
            SrcMedReq.m_nProfile = MAgent.m_nVideoProfile;

            return MAgent.Req_MediaClose(ReqObj, false);
        }

        /// <summary>
        /// If the agent is gone, the response is forwarded unchanged. Otherwise the agent processes
        /// it, non-realtime agents are deleted without a close event, and a close tagged
        /// SMR_MEDIA_REOPEN is followed by a reopen on the same agent while tokens remain.
        /// </summary>
        public int Res_MediaClose(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ResObj.m_lstData[0];
            MediaAgent MAgent = null;
            int nRet = 0;

            if ((MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID)) == null)
                return m_ISysMan.OnResponseEx(ResObj);

            nRet = MAgent.Res_MediaClose(ResObj);

            if (MAgent.m_nStreamType != STREAM_TYPE.ST_REALTIME)
            {
                DeleteMediaAgent(SrcMedReq.m_nAgentMID, false);
            }

            // This completes the reopen cycle started by OnTimer_MediaCheck: close first, then
            // open again with the same MediaReq, carrying m_nParam 1 as an internal request.
            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.SMR_MEDIA_REOPEN)
            {
                if (MAgent.GetMediaTokenCount() > 0)
                {
                    RequestObj Req = new RequestObj(REQ_TYPE.RT_MEDIA_OPEN, SUB_REQ_TYPE.SMR_MEDIA_REOPEN);
                    Req.m_nSeqID = CommUtil.GetNextSeqID();
                    Req.m_nParam = 1;   // Media Agent 내부 요청
                    Req.m_lstData.Add(SrcMedReq);
                    MAgent.Req_MediaOpen(ref Req);
                }
            }

            return nRet;
        }

        /// <summary>
        /// Like Req_MediaOpen, but for video-metadata channels: the channel is appended to the
        /// request data before the agent sees it, realtime requests share an agent via MID 0, and
        /// other requests use the media ID as the agent MID.
        /// </summary>
        public int Req_MetadataOpen(ref RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ReqObj.m_lstData[0];
            MediaAgent MAgent = null;
            BaseUnit channel = m_DataCenter.GetChannel(SrcMedReq.Uuid);
            if (channel == null || channel.ChannelType != CHANNEL_TYPE.CT_VIDEO_META)
            {
                ReqObj.m_nResCode = RES_CODE.RC_ENTITY_NOT_FOUND;
                return m_ISysMan.OnResponseEx(ReqObj);
            }

            SrcMedReq.ParentUuid = channel.ParentUuid;
            ReqObj.m_lstData.Add((BaseObj)channel);

            if (SrcMedReq.m_nMediaID == 0)
            {
                SrcMedReq.m_nMediaID = GetNextMediaID();
            }

            if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_REALTIME)
            {
                MAgent = CreateMediaAgent(SrcMedReq, 0);
            }
            else
            {
                MAgent = CreateMediaAgent(SrcMedReq, SrcMedReq.m_nMediaID);
            }
            SrcMedReq.m_nAgentMID = MAgent.m_nAgentMID;
            // Set after creation, so a shared realtime agent returned by CreateMediaAgent is
            // flagged as well; the flag makes the timer skip the agent and OnMedia bypass the
            // metadata handoff.
            MAgent.m_bMetadataAgent = true;

            return MAgent.Req_MetadataOpen(ref ReqObj);
        }

        /// <summary>
        /// Mirrors Res_MediaOpen for metadata: the agent processes the response, the channel is
        /// appended, and a non-realtime agent with a non-OK result gets a metadata close. Returns 0
        /// once the agent is found.
        /// </summary>
        public int Res_MetadataOpen(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ResObj.m_lstData[0];
            MediaAgent MAgent = null;
            BaseUnit channel = m_DataCenter.GetChannel(SrcMedReq.Uuid);

            if ((MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID)) == null)
            {
                ResObj.m_nResCode = RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;
                return m_ISysMan.OnResponseEx(ResObj);
            }

            MAgent.Res_MetadataOpen(ResObj);
            ResObj.m_lstData.Add(channel);     // desginated인 경우 VMI에서 Channel정보 필요함

            if (MAgent.m_nStreamType != STREAM_TYPE.ST_REALTIME && ResObj.m_nResCode != RES_CODE.RC_OK)
            {   // Media Agent 실패할 경우 , Agent 삭제 요청
                RequestObj Req = new RequestObj(REQ_TYPE.RT_METADATA_CLOSE);
                Req.m_nSeqID = CommUtil.GetNextSeqID();
                Req.m_lstData.Add(SrcMedReq);
                MAgent.Res_MetadataClose(Req, false);
            }

            return 0;
        }

        /// <summary>
        /// Same lookup as Req_MediaClose without the related-realtime fallback, so a media ID of 0
        /// with another stream type reports the agent as not found.
        /// </summary>
        public int Req_MetadataClose(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ReqObj.m_lstData[0];
            MediaAgent MAgent = null;

            if ((MAgent = GetMediaAgentWithMediaID(SrcMedReq.m_nMediaID)) == null)
            {
                if (SrcMedReq.m_nMediaID == 0)
                {
                    if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_REALTIME)
                    {
                        MAgent = GetMediaAgentWithVideoProfile(SrcMedReq.Uuid, SrcMedReq.m_nProfile, STREAM_TYPE.ST_REALTIME, SrcMedReq.m_nPtclType);
                    }
                    else if (SrcMedReq.m_nStreamType == STREAM_TYPE.ST_THUMBNAIL)
                    {
                        MAgent = GetMediaAgentWithVideoProfile(SrcMedReq.Uuid, SrcMedReq.m_nProfile, STREAM_TYPE.ST_THUMBNAIL, SrcMedReq.m_nPtclType, ReqObj.m_nSessID);
                    }
                }
            }

            if (MAgent == null)
            {
                ReqObj.m_nResCode = RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;
                LogManager.OutputDebugString(1, this, string.Format("[ERROR] MediaProvider.Req_MetadataClose() MediaAgent == null UUID({0}), MID({1})", SrcMedReq.Uuid, SrcMedReq.m_nMediaID));
                return m_ISysMan.OnResponseEx(ReqObj);
            }

            SrcMedReq.m_nProfile = MAgent.m_nVideoProfile;

            return MAgent.Req_MetadataClose(ReqObj, false);
        }

        /// <summary>
        /// Lets the agent process the metadata close response and deletes non-realtime agents
        /// without a close event; a missing agent just forwards the response.
        /// </summary>
        public int Res_MetadataClose(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
                return -1;

            MediaReq SrcMedReq = (MediaReq)ResObj.m_lstData[0];
            MediaAgent MAgent = null;
            int nRet = 0;

            if ((MAgent = GetMediaAgent(SrcMedReq.m_nAgentMID)) == null)
                return m_ISysMan.OnResponseEx(ResObj);

            nRet = MAgent.Res_MetadataClose(ResObj);
            if (MAgent.m_nStreamType != STREAM_TYPE.ST_REALTIME)
            {
                DeleteMediaAgent(SrcMedReq.m_nAgentMID, false);
            }

            return nRet;
        }

        /// <summary>
        /// Routes a control request to the agent owning the token with this media ID; unlike the
        /// close path, a missing agent returns -1 without a response being sent.
        /// </summary>
        public int Req_MediaControl(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            MediaCtrl SrcMedCtrl = (MediaCtrl)ReqObj.m_lstData[0];
            MediaAgent MAgent = null;

            if ((MAgent = GetMediaAgentWithMediaID(SrcMedCtrl.m_nMediaID)) == null)
                return -1;

            return MAgent.Req_MediaControl(ReqObj);
        }

        /// <summary>
        /// Returns -1 with no data or no owning agent, otherwise 0 after the agent processes the
        /// response.
        /// </summary>
        public int Res_MediaControl(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
                return -1;

            MediaCtrl SrcMedCtrl = (MediaCtrl)ResObj.m_lstData[0];
            MediaAgent MAgent = null;

            // The control's media ID is a token's, as the request was looked up.
            if ((MAgent = GetMediaAgentWithMediaID(SrcMedCtrl.m_nMediaID)) == null)
                return -1;

            MAgent.Res_MediaControl(ResObj);

            return 0;
        }

        /// <summary>
        /// The event's m_nParam carries the agent MID. For a media-closed event on a non-realtime
        /// agent all tokens are dropped before the agent handles the event; realtime agents keep
        /// their tokens so they can be reopened.
        /// </summary>
        public int Evt_MediaEvent(EventObj EvtObj)
        {
            MediaAgent MAgent = GetMediaAgent((uint)EvtObj.m_nParam);
            if (MAgent == null)
                return -1;

            if (EvtObj.m_nCommand == EVENT_TYPE.ET_MEDIA_CLOSED && MAgent.m_nStreamType != STREAM_TYPE.ST_REALTIME)
            {
                MAgent.DeleteAllMediaToken();
            }

            return MAgent.Evt_MediaEvent(EvtObj);
        }

        /// <summary>
        /// Expects a MulticastInfo as the first data item; it stamps the agent's camera and device
        /// UUIDs on it, stores the multicast address and both ports on the agent, and forwards the
        /// event to the comm manager only.
        /// </summary>
        public int Evt_MulticastInfo(EventObj EvtObj)
        {
            MediaAgent MAgent = GetMediaAgent((uint)EvtObj.m_nParam);
            if (MAgent == null)
                return -1;

            MulticastInfo info = (MulticastInfo)EvtObj.m_lstData[0];
            info.Uuid = MAgent.m_CamUuid;
            info.ParentUuid = MAgent.m_DeviceUuid;

            MAgent.m_strMulticastIP = info.m_strMulticastIP;
            MAgent.m_nMulticastPort = info.m_nMulticastPort;
            MAgent.m_nMulticastPort2 = info.m_nMulticastPort2;

            return m_ISysMan.OnEventEx(EvtObj, new List<MAN_TYPE>(new MAN_TYPE[] { MAN_TYPE.MT_COMM }));
        }

        /// <summary>
        /// Restarts realtime streams that still have tokens for the cameras in the event.
        /// </summary>
        public int Evt_DeviceConnect(EventObj EvtObj)
        {
            ChangeMediaStatus(EvtObj.m_lstData, EVENT_TYPE.ET_DEVICE_CONNECT);

            return 0;
        }

        /// <summary>
        /// Closes opened realtime streams for the cameras in the event, keeping their tokens.
        /// </summary>
        public int Evt_DeviceDisConnect(EventObj EvtObj)
        {
            ChangeMediaStatus(EvtObj.m_lstData, EVENT_TYPE.ET_DEVICE_DISCONNECT);

            return 0;
        }

        /// <summary>
        /// Reopens every realtime agent of the camera that still has tokens; the request carries
        /// the agent's own identity and m_nParam 1. A null list or an agent without tokens leads to
        /// no request. Always returns 0.
        /// </summary>
        public int Evt_ChangedActivate(Guid uuid)
        {
            List<MediaAgent> maList = GetMediaAgentWithCameraUuid(uuid);
            if (maList != null)
            {
                foreach (MediaAgent ma in maList)
                {
                    if (ma != null && ma.GetMediaTokenCount() > 0 && ma.m_nStreamType == STREAM_TYPE.ST_REALTIME)
                    {
                        RequestObj Req = new RequestObj(REQ_TYPE.RT_MEDIA_OPEN, SUB_REQ_TYPE.SMR_MEDIA_REOPEN);
                        MediaReq req = new MediaReq();
                        req.ParentUuid = ma.m_DeviceUuid;
                        req.Uuid = ma.m_CamUuid;
                        req.m_nProfile = ma.m_nVideoProfile;
                        req.m_nAgentMID = ma.m_nAgentMID;
                        req.m_nStreamType = ma.m_nStreamType;
                        req.m_nPtclType = ma.m_nPtclType;
                        Req.m_nSeqID = CommUtil.GetNextSeqID();
                        Req.m_nParam = 1;   // Media Agent 내부 요청, for StatusManager.ActivateStatus()
                        Req.m_lstData.Add(req);
                        ma.Req_MediaOpen(ref Req);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// For a known channel, sends an RT_EVENT_REFRESH request carrying only that channel to the
        /// media manager; unknown UUIDs are ignored. Always returns 0.
        /// </summary>
        public int Evt_CodecChange(EventObj EvtObj)
        {
            BaseUnit channel = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if(channel != null)
            {
                RequestObj reqObj = new RequestObj(REQ_TYPE.RT_EVENT_REFRESH, default(SUB_REQ_TYPE));
                reqObj.m_lstData.Clear();
                reqObj.m_lstData.Add(channel);
                m_ISysMan.RequestEx(ref reqObj, MAN_TYPE.MT_MEDIA);
            }

	        return 0;
        }

        public int OnMetaData(EventObj EvtObj)
        {
            MediaAgent ma = null;
            foreach (VAMMetaInfo info in EvtObj.m_lstData)
            {
                BaseUnit channel = m_DataCenter.GetChannel(info.Uuid);
                if (channel == null || channel.ChannelType != CHANNEL_TYPE.CT_CAMMERA)
                {

                }
                else
                {
                    if (info.m_nMediaID == 0)
                    {
                        List<MediaAgent> maList = GetMediaAgentWithVideoProfile(channel.Uuid, STREAM_TYPE.ST_REALTIME, MEDIA_PROTOCOL_TYPE.MPT_RTP);
                        if (maList != null && maList.Count > 0)
                        {
                            foreach (MediaAgent maAgent in maList)
                            {
                                lock (maAgent)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        ma = GetMediaAgent(info.m_nMediaID);
                        if (ma != null)
                        {
                            lock (ma)
                            {
                            }
                        }
                    }


                }
            }
            return 0;
        }
        /// <summary>
        /// The metadata's media ID is used as an agent MID; only thumbnail agents qualify. Every
        /// token's session ID is added to the info so the comm manager, the only target, can tell
        /// which sessions receive it. Expects a VAMMetaInfo as the first data item.
        /// </summary>
        public int Evt_IVMetaData2(EventObj EvtObj)
        {
            VAMMetaInfo info = (VAMMetaInfo)EvtObj.m_lstData[0];

            MediaAgent ma = null;
            if ((ma = GetMediaAgent(info.m_nMediaID)) == null)
                return -1;

            if (ma.m_nStreamType != STREAM_TYPE.ST_THUMBNAIL)
                return -1;

            lock (ma.m_lstToken)
            {
                foreach (MediaToken token in ma.m_lstToken)
                {
                    info.m_lstSessID.Add(token.m_nSessID);
                }
            }

            return m_ISysMan.OnEventEx(EvtObj, new List<MAN_TYPE>(new MAN_TYPE[] { MAN_TYPE.MT_COMM }));
        }


        /// <summary>
        /// Acts only on camera channels and their realtime agents. On connect, agents with tokens
        /// are reopened with SMR_MEDIA_START; on disconnect or state change, opened agents are
        /// closed with their tokens kept, so a later connect can restore them. Other event types
        /// create no requests. Always returns 0.
        /// </summary>
        public int ChangeMediaStatus(List<BaseObj> lstUnit, EVENT_TYPE nEvtType)
        {
            foreach (BaseObj obj in lstUnit)
            {
                if (obj.DataType == DATA_TYPE.DTYPE_CHANNEL && ((BaseChannel)obj).ChannelType == CHANNEL_TYPE.CT_CAMMERA)
                {
                    // The object was just confirmed to be a camera channel, which is why the cast
                    // to Camera is taken here.
                    List<MediaAgent> maList = GetMediaAgentWithCameraUuid(((Camera)obj).Uuid);
                    if (maList != null)
                    {
                        foreach (MediaAgent ma in maList)
                        {
                            if (ma.m_nStreamType == STREAM_TYPE.ST_REALTIME)
                            {
                                RequestObj req = new RequestObj();
                                MediaReq medReq = new MediaReq();

                                medReq.ParentUuid = ma.m_DeviceUuid;
                                medReq.Uuid = ma.m_CamUuid;
                                medReq.m_nProfile = ma.m_nVideoProfile;
                                medReq.m_nAgentMID = ma.m_nAgentMID;
                                medReq.m_nStreamType = ma.m_nStreamType;
                                medReq.m_nPtclType = ma.m_nPtclType;
                                if (nEvtType == EVENT_TYPE.ET_DEVICE_CONNECT)
                                {
                                    if (ma.m_lstToken.Count > 0)
                                    {
                                        req.m_nCommand = REQ_TYPE.RT_MEDIA_OPEN;
                                        req.m_nSubCommand = SUB_REQ_TYPE.SMR_MEDIA_START;
                                        req.m_nSeqID = CommUtil.GetNextSeqID();
                                        req.m_nParam = 1;   // Media Agent 내부 요청
                                        req.m_lstData.Add(medReq);
                                        ma.Req_MediaOpen(ref req);
                                    }
                                }
                                else if (nEvtType == EVENT_TYPE.ET_DEVICE_DISCONNECT || nEvtType == EVENT_TYPE.ET_DEVICE_STATE_CHANGED)
                                {
                                    if (ma.bMediaOpened)
                                    {
                                        req.m_nCommand = REQ_TYPE.RT_MEDIA_CLOSE;
                                        req.m_nSubCommand = SUB_REQ_TYPE.SMR_MEDIA_START;
                                        req.m_nSeqID = CommUtil.GetNextSeqID();
                                        req.m_nParam = 1;   // Media Agent 내부 요청
                                        req.m_lstData.Add(medReq);
                                        ma.Req_MediaClose(req, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Entry point for received media. Native metadata frames are stored on every agent of the
        /// camera and go no further. Other objects go to the agent whose MID equals the object's
        /// media ID, after a pending native metadata item is attached to them. Returns
        /// RC_MEDAI_NOT_FOUND_AGENT as an int when no agent matches, otherwise 0.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            MediaAgent MAgent = null;

            if (MedObj.m_lstFrame.Count > 0 && MedObj.m_lstFrame[0].GetType() == typeof(MetaFrame) && ((MetaFrame)MedObj.m_lstFrame[0]).m_nMetaType == METADATA_TYPE.MTT_NATIVE)
            {
                MetaFrame frame = (MetaFrame)MedObj.m_lstFrame[0];
                MetaInfo metaInfo = new MetaInfo();
                metaInfo.m_nTimeStamp = frame.m_nTimeStamp;
                metaInfo.m_btMetaData = frame.m_btFrame;

                // The registry lock stops agents of this camera from being created or allocated
                // IDs while the metadata is spread over them.
                lock (m_MediaAgentCenter)
                {
                    List<MediaAgent> maList = GetMediaAgentWithCameraUuid(MedObj.m_Uuid);
                    if (maList != null)
                    {
                        foreach (MediaAgent ma in maList)
                        {
                            ma.m_MetaInfo = metaInfo;
                        }
                    }
                }

                return 0;
            }

            if ((MAgent = GetMediaAgent(MedObj.m_nMediaID)) == null)
                return (int)RES_CODE.RC_MEDAI_NOT_FOUND_AGENT;

            if (MAgent.m_bMetadataAgent)        // for xml metadata receive
            {
            }
            else
            {
                // A metadata-only object is stored on the agent and not forwarded, unless the
                // agent uses VA metadata, in which case it is dropped.
                if (MedObj.m_lstFrame.Count == 0 && MedObj.m_MetaInfo != null)  // for metadata receive(native)
                {
                    lock (m_setUseVAMeta)
                    {
                        if (MAgent.m_bUseVAmetadata)
                            return 0;
                    }

                    lock (MAgent)
                    {
                        MAgent.m_MetaInfo = MedObj.m_MetaInfo;
                    }

                    return 0;
                }

                // Hands the pending metadata to exactly one following object: for example,
                // metadata stored, then a video object takes it and clears the slot, so the object
                // after it carries none.
                lock (MAgent)
                {
                    if(MAgent.m_MetaInfo != null)
                    {
                        MedObj.m_MetaInfo = MAgent.m_MetaInfo;
                        MAgent.m_MetaInfo = null;
                    }
                }
            }

            // Refreshes the tick that OnTimer_MediaCheck compares against the reopen timeout.
            MAgent.m_tLastMediaReceived = Win32API.GetTickCount();
            MAgent.OnMedia(MedObj);

            if (MAgent.m_bMetadataOpened && MedObj.m_nStreamType == STREAM_TYPE.ST_THUMBNAIL)
            {
                foreach (BaseFrame frame in MedObj.m_lstFrame)
                {
                    if (frame.nMediaType == MEDIA_TYPE.MDTYPE_VIDEO && ((VideoFrame)frame).m_nFrameType == FRAME_TYPE.FT_I_FRAME)
                    {
                        VAMMetaSync Info = new VAMMetaSync();
                        Info.Uuid = MedObj.m_Uuid;
                        Info.m_nMediaID = MedObj.m_nMediaID;
                        Info.m_tRecTime = new DateTime(frame.m_tRecTime.wYear, frame.m_tRecTime.wMonth, frame.m_tRecTime.wDay, frame.m_tRecTime.wHour, frame.m_tRecTime.wMinute, frame.m_tRecTime.wSecond);
                        Info.m_nTimeStamp = frame.m_nTimeStamp;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns a matching realtime agent when one exists, otherwise registers a new one; its
        /// MID is nAgentMID when non-zero, else a freshly allocated ID. For a shared multicast
        /// agent, an empty IP or zero port is filled in from the request, while values already set
        /// are kept.
        /// </summary>
        private MediaAgent CreateMediaAgent(MediaReq MedReq, uint nAgentMID)
        {
            BaseUnit channel = m_DataCenter.GetChannel(MedReq.Uuid);

            MediaAgent MAgent = null;

            // The lookup and the add run under one lock, so a shared realtime agent is created
            // only once.
            lock (m_MediaAgentCenter)
            {
                if (MedReq.m_nStreamType == STREAM_TYPE.ST_REALTIME)
                {
                    if ((MAgent = GetMediaAgentWithVideoProfile(MedReq.Uuid, MedReq.m_nProfile, MedReq.m_nStreamType, MedReq.m_nPtclType)) != null)
                    {
                        if (MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST ||
                                MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST2)
                        {
                            if (MAgent.m_strMulticastIP == "")
                            {
                                LogManager.OutputDebugString(string.Format("[ERROR] MediaProvider.CreateMediaAgent : Multicast IP Change [{0} -> {1}]", MAgent.m_strMulticastIP, MedReq.m_strMulticastIP));
                                MAgent.m_strMulticastIP = MedReq.m_strMulticastIP;
                            }
                            if (MAgent.m_nMulticastPort == 0)
                            {
                                LogManager.OutputDebugString(string.Format("[ERROR] MediaProvider.CreateMediaAgent : Multicast Port Change [{0} -> {1}]", MAgent.m_nMulticastPort, MedReq.m_nMulticastPort));
                                MAgent.m_nMulticastPort = MedReq.m_nMulticastPort;
                            }
                        }
                        return MAgent;
                    }
                }

                // The delegate lets the agent draw IDs from the same allocator and lock as this
                // class, so token media IDs and agent MIDs do not collide.
                MAgent = new MediaAgent(m_ISysMan, m_DataCenter, new DeleGetNextMediaID(GetNextMediaID));
                // Multicast forces a realtime stream type whatever the request asked for.
                MAgent.m_nStreamType = (MedReq.m_nPtclType == MEDIA_PROTOCOL_TYPE.MPT_MULTICAST) ? STREAM_TYPE.ST_REALTIME : MedReq.m_nStreamType;
                MAgent.m_nPtclType = MedReq.m_nPtclType;
                MAgent.m_DeviceUuid = MedReq.ParentUuid;
                MAgent.m_CamUuid = MedReq.Uuid;
                MAgent.m_nVideoProfile = MedReq.m_nProfile;
                // GetNextMediaID takes the lock already held here; the re-entrant Monitor allows
                // it, and the ID is checked against the registry before the add.
                MAgent.m_nAgentMID = (nAgentMID != 0) ? nAgentMID : GetNextMediaID();
                MAgent.m_strMulticastIP = MedReq.m_strMulticastIP;
                MAgent.m_nMulticastPort = MedReq.m_nMulticastPort;
                m_MediaAgentCenter.Add(MAgent);
            }

            return MAgent;
        }

        /// <summary>
        /// Thin lookups over the registry: these overloads match by camera and stream/protocol,
        /// with or without profile and session, while GetMediaAgent matches the agent MID.
        /// </summary>
        public List<MediaAgent> GetMediaAgentWithVideoProfile(Guid camUuid, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType)
        {
            return m_MediaAgentCenter.GetMediaAgent(camUuid, nStreamType, nPtclType);
        }
        public MediaAgent GetMediaAgentWithVideoProfile(Guid camUuid, uint nVideoProfile, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType)
        {
            return m_MediaAgentCenter.GetMediaAgent(camUuid, nVideoProfile, nStreamType, nPtclType);
        }
        public MediaAgent GetMediaAgentWithVideoProfile(Guid camUuid, uint nVideoProfile, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType, uint nSessID)
        {
            return m_MediaAgentCenter.GetMediaAgent(camUuid, nVideoProfile, nStreamType, nPtclType, nSessID);
        }
        public MediaAgent GetMediaAgent(uint nAgentMID)
        {
            return m_MediaAgentCenter.GetMediaAgent(nAgentMID);
        }
        /// <summary>
        /// Looks up by a token's media ID, which differs from an agent MID except for agents
        /// created with their media ID as MID.
        /// </summary>
        private MediaAgent GetMediaAgentWithMediaID(uint nMediaID)
        {
            return m_MediaAgentCenter.GetMediaAgentTokenMid(nMediaID);
        }
        public List<MediaAgent> GetMediaAgentWithDeviceUuid(Guid deviceUuid)
        {
            return m_MediaAgentCenter.GetMediaAgentDevUuid(deviceUuid);
        }
        public List<MediaAgent> GetMediaAgentWithCameraUuid(Guid cameraUuid)
        {
            return m_MediaAgentCenter.GetMediaAgentCamUuid(cameraUuid);
        }

        /// <summary>
        /// Removes one token from whichever agent owns it; -1 when no agent holds that media ID.
        /// </summary>
        private int DeleteMediaToken(uint nMediaID)
        {
            MediaAgent MAgent = GetMediaAgentWithMediaID(nMediaID);
            if (MAgent == null)
                return -1;

            MAgent.DeleteMediaToken(nMediaID);

            return 0;
        }

        /// <summary>
        /// Unregisters the agent first, so lookups stop finding it, then, if it is opened,
        /// optionally raises ET_MEDIA_CLOSED and sends a close per token before clearing all
        /// tokens. Returns -1 when the MID was unknown.
        /// </summary>
        private int DeleteMediaAgent(uint nAgentMID, bool bNotifyEvent)
        {
            MediaAgent MAgent = m_MediaAgentCenter.GetMediaAgent(nAgentMID);
            m_MediaAgentCenter.Del(nAgentMID);

            if (MAgent == null)
                return -1;

            // 가상 Tx를 통해 수신 Rx를 하고 있는 경우 Channel에 Rx종료 Event를 보내야 함
            if (MAgent.bMediaOpened)
            {
                if (bNotifyEvent)
                {
                    MAgent.Evt_MediaEvent(EVENT_TYPE.ET_MEDIA_CLOSED);
                }

                // The tokens are copied under the list's lock and closed from the copy, so closes
                // that change the list do not break the loop or hold the lock during each close.
                MediaToken[] lstToken = null;
                lock (MAgent.m_lstToken)
                {
                    lstToken = new MediaToken[MAgent.m_lstToken.Count];
                    MAgent.m_lstToken.CopyTo(lstToken);
                }

                foreach (MediaToken token in lstToken)
                {
                    RequestObj Req = new RequestObj();
                    MediaReq MedReq = new MediaReq();

                    Req.m_nCommand = REQ_TYPE.RT_MEDIA_CLOSE;
                    Req.m_nSeqID = CommUtil.GetNextSeqID();
                    MedReq.m_nStreamType = MAgent.m_nStreamType;
                    MedReq.m_nPtclType = MAgent.m_nPtclType;
                    MedReq.m_nAgentMID = MAgent.m_nAgentMID;
                    MedReq.m_nMediaID = token.m_nMediaID;
                    MedReq.ParentUuid = MAgent.m_DeviceUuid;
                    MedReq.Uuid = MAgent.m_CamUuid;
                    MedReq.m_nProfile = MAgent.m_nVideoProfile;
                    Req.m_lstData.Add(MedReq);

                    MAgent.Req_MediaClose(Req, false);
                }
            }

            MAgent.DeleteAllMediaToken();

            return 0;
        }

        /// <summary>
        /// Deletes every agent registered under the device UUID, passing bNotifyEvent through to
        /// each deletion. Always returns 0.
        /// </summary>
        public int DeleteMediaAgentWithDeviceUuid(Guid deviceUuid, bool bNotifyEvent)
        {
            List<MediaAgent> lrtsmagent = m_MediaAgentCenter.GetMediaAgentDevUuid(deviceUuid);
            foreach (MediaAgent ma in lrtsmagent)
            {
                DeleteMediaAgent(ma.m_nAgentMID, bNotifyEvent);
            }

            return 0;
        }

        /// <summary>
        /// Like the device variant, but tolerates a null list from the camera lookup.
        /// </summary>
        public int DeleteMediaAgentWithCameraUuid(Guid cameraUuid, bool bNotifyEvent)
        {
            List<MediaAgent> lrtsmagent = m_MediaAgentCenter.GetMediaAgentCamUuid(cameraUuid);
            if (lrtsmagent != null)
            {
                foreach (MediaAgent ma in lrtsmagent)
                {
                    DeleteMediaAgent(ma.m_nAgentMID, bNotifyEvent);
                }
            }
            return 0;
        }

        /// <summary>
        /// Called from Release; entries that are null or carry MID 0 are skipped.
        /// </summary>
        public void DeleteMediaAgentAll()
        {
            List<MediaAgent> lrtsmagent = m_MediaAgentCenter.GetMediaAgentAll();
            foreach (MediaAgent MAgent in lrtsmagent)
            {
                if (MAgent != null && MAgent.m_nAgentMID != 0)
                    DeleteMediaAgent(MAgent.m_nAgentMID, false);
            }
        }

        /// <summary>
        /// Copies the gateway's transcoder enable flag and CPU and memory limits to every agent
        /// registered now; agents created afterwards are not touched by this method.
        /// </summary>
        public void UpdateTranscoderSetting(MediaGateway mediaGateway)
        {
            foreach(MediaAgent ma in m_MediaAgentCenter.GetMediaAgentAll())
            {
                ma.m_TranscoderOutParameter.m_bEnable = mediaGateway.m_bUseTranscoder;
                ma.m_TranscoderOutParameter.m_nMaxCpuUsage = mediaGateway.m_nMaxCpuUsage;
                ma.m_TranscoderOutParameter.m_nMaxMemoryUsage = mediaGateway.m_nMaxMemoryUsage;
            }
        }

        public void UpdateVaMapping(RequestObj ReqObj)
        {
        }
    }
}
