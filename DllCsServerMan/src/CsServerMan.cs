/*
 * Runs a network front end for clients: TCP listeners for control and media sessions on two
 * adjacent ports, plus an optional SSL pair, with each accepted request handed to Request. Request
 * handles logins, media open and close, logout and management-server settings locally, and passes
 * everything else to RequestEx. RequestEx either hands the request to the logged-in management
 * server's control session or pushes it through the DATACENTER_SERVER input. Replies come back
 * through OnResponse and OnResponseEx to the control session named by m_nSessID, and events go out
 * through OnEvent. Multicast video streams are shared per camera and profile in reference-counted
 * RtpMediaSession entries, each given an address from a configured range. StartService must run
 * before media requests, because it creates the shared dictionary and address set those paths
 * lock.
 */
using System;
using System.Collections.Generic;

using NetworkLib;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using CommonLib.Channels;
using LogLib;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Runtime.InteropServices;
using DataCenterLib;

namespace DllCsServerMan
{
    /// <summary>
    /// Registered as an ADAPTOR_SERVER manager; requests reach it from its sessions through the
    /// DeleRequest delegates on the acceptors and from other managers through inputs.
    /// </summary>
    public class CsServerMan : BaseMan
    {
        /// <summary>
        /// Supplied by the constructor and kept for the lifetime of this manager.
        /// </summary>
        private MGDataCenter m_DataCenter;
        /// <summary>
        /// Owns every acceptor and session; all lookups by session ID, session type or parent
        /// session ID go through it.
        /// </summary>
        private NetServerMan m_ServerMan      = new NetServerMan();
        /// <summary>
        /// Built in StartService as a one-shot timer (period 0); OnTimer_SendMediaCheck rearms it
        /// itself at the end of each run.
        /// </summary>
        private Timer      m_MediaCheckTimer;
        /// <summary>
        /// Set when the management server object is added or updated and reset to Guid.Empty on
        /// delete. Req_LogIn accepts a CONTROL login only when the parsed ID equals this value, and
        /// RequestEx treats Empty as "not logged in".
        /// </summary>
        private Guid m_MgmtUuid = Guid.Empty;
        /// <summary>
        /// Assigned in Req_LogIn only while m_MgmtUuid is non-empty. Req_DeleteObject does not
        /// reset it; RequestEx checks m_MgmtUuid before using it.
        /// </summary>
        private uint m_nMgmtSessID;     // the control session the management server logged in with (its UUID)

        /// <summary>
        /// Computed by GetMgOID at start and again on OBJECT_UPDATE_MULTICAST, and passed as the
        /// certificate password to CheckCertificate, InstallCertificate and StartSslServer.
        /// </summary>
        private string m_strMgOID;

        /// <summary>
        /// Shared multicast sessions keyed "{camera Uuid}_{profile}", each counting the control
        /// sessions that use it. Created in StartService and set to null in StopService; the media
        /// open, close and logout paths lock it.
        /// </summary>
        private Dictionary<string, RtpMediaSession> m_dicRtpSession;
        private AutoSearchServer m_AutoSearchServer = new AutoSearchServer();
        /// <summary>
        /// m_startIP is the configured first address; m_currentIP is the cursor that GetNextIpAddr
        /// advances and rewrites on each call.
        /// </summary>
        private string m_startIP;
        private string m_currentIP;

        /// <summary>
        /// Per-octet bounds of the multicast range. These initial values are replaced by
        /// IpValueSetting during StartService.
        /// </summary>
        int ip1start = 224;
        int ip2start = 0;
        int ip3start = 1;
        int ip4start = 1;

        int ip1end = 224;
        int ip2end = 0;
        int ip3end = 1;
        int ip4end = 254;


        /// <summary>
        /// Single port handed to every multicast client; read from MulticastPort (default 1000).
        /// </summary>
        int m_nMulticastPort;

        /// <summary>
        /// Multicast addresses currently held by a shared session; IsValidIp reserves into it and
        /// DeleteIpSet releases from it.
        /// </summary>
        HashSet<string> m_ipSet;

        //SSL 설정 관련 변수들
        private bool m_bUseSSL            = false;
        /// <summary>
        /// Host name and port copied into every login reply; the host name is the issuer CN found
        /// by InstallCertificate.
        /// </summary>
        private string m_strSSLHostName = "";
        private ushort m_nSSLPort = 0;

        /// <summary>
        /// Certificate last loaded by InstallCertificate; CheckCertificate compares a newly read
        /// file against it.
        /// </summary>
        private X509Certificate2 m_sslCertificate;
        /// <summary>
        /// Certificates are installed into and looked up from the LocalMachine Root store.
        /// </summary>
        private StoreName m_storeName = StoreName.Root;
        private StoreLocation m_storeLocation = StoreLocation.LocalMachine;

        /// <summary>
        /// Registers an ISystemInput wrapping this manager, so other managers can reach it through
        /// the manager input mechanism.
        /// </summary>
        public CsServerMan(MGDataCenter dc)
        {
            m_DataCenter = dc;
            m_nManType   = MAN_TYPE.ADAPTOR_SERVER;

            IManInput Input = new ISystemInput(this);
            AddInput(Input);
        }

        /// <summary>
        /// The finalizer calls Release, which calls StopService; that also runs when StopService
        /// was already called explicitly.
        /// </summary>
        ~CsServerMan()
        {
            Release();
        }

        public void Release()
        {
            StopService();
        }

        /// <summary>
        /// Opens the plain TCP listeners, starts the media-check timer and auto search, then
        /// prepares the multicast state. For example, MGPort 5000 gives control sessions on 5000
        /// and media sessions on 5001.
        /// </summary>
        public override int StartService()
        {
            m_nStatus = SERVICE_STATUS.STARTING;

            int nListeningPort = SystemConfig.GetValue("MGPort", (int)DEF_VALUE.DEFAULT_REMOTE_PORT);
            ConsoleAcceptor ControlAcceptor = new ConsoleAcceptor(typeof(ControlSession),
                                                                  PROTOCOL_TYPE.TCP,
                                                                  nListeningPort,
                                                                  new DeleRequest(this.Request));
            m_ServerMan.AddAcceptor(ControlAcceptor);

            // The media listener always takes the port after the control port; StartSslServer uses
            // the same layout for the SSL pair.
            ConsoleAcceptor MediaAcceptor = new ConsoleAcceptor(typeof(MediaSession),
                                                                PROTOCOL_TYPE.TCP,
                                                                (nListeningPort + 1),
                                                                new DeleRequest(this.Request));
            m_ServerMan.AddAcceptor(MediaAcceptor);

            m_ServerMan.StartListen();

            // The first check runs 10000 ms after start. Period 0 means it does not repeat on its
            // own; the callback rearms it with 5000 ms.
            m_MediaCheckTimer = new Timer(new TimerCallback(OnTimer_SendMediaCheck),
                                          this, 10000, 0);


            m_AutoSearchServer.DoWork();


            // The OID must be ready before a management-server add or update arrives, since it is
            // the certificate password.
            m_strMgOID = GetMgOID();


            // The range is read before the dictionary and set exist. The multicast branches of
            // Req_MediaOpen, Req_MediaClose and LOG_OUT_SESSION lock these objects, so those
            // branches need StartService to have reached this point.
            IpValueSetting();
            m_dicRtpSession = new Dictionary<string, RtpMediaSession>();
            
            m_ipSet = new HashSet<string>();

            return 0;
        }

        /// <summary>
        /// Stops accepting connections and auto search, closes every shared multicast session, then
        /// disposes the timer and waits for it.
        /// </summary>
        public override int StopService()
        {
            m_nStatus = SERVICE_STATUS.CLOSING;

            m_ServerMan.StopListen();

            m_AutoSearchServer.RequestStop();

            // The null check lets StopService run twice: the second call (for example from the
            // finalizer) skips this block.
            if (m_dicRtpSession != null)
            {
                lock (m_dicRtpSession)
                {
                    // Each RtpMediaSession is closed before the dictionary is cleared and dropped.
                    // After this, code that locks m_dicRtpSession needs StartService to create it
                    // again.
                    foreach (KeyValuePair<string, RtpMediaSession> kvpRtpMediaSession in m_dicRtpSession)
                        if (kvpRtpMediaSession.Value != null)
                            kvpRtpMediaSession.Value.Close();
                    m_dicRtpSession.Clear();
                    m_dicRtpSession = null;
                }
            }

            try
            {
                if (m_MediaCheckTimer != null)
                {
                    // Timer.Dispose(WaitHandle) signals the handle once any running callback has
                    // finished. WaitOne caps the wait at 5 seconds, so shutdown can continue while
                    // a callback is still running.
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    m_MediaCheckTimer.Dispose(waitHandle);
                    waitHandle.WaitOne(5000, false);
                    waitHandle.Close();
                }
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, "Media Check Timer disposed");

            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[EXCEPTION] MediaCheckTimer Dispose  Fail: {0}", 
                                                ex.Message), SUB_LOG_TYPE.LOG_ERROR);
            }
            finally
            {
                // Cleared in finally so a later call skips disposal even if Dispose threw.
                m_MediaCheckTimer = null;
            }
            
            return 0;
        }

        /// <summary>
        /// Reconciles the SSL listener pair with the requested state. The control listener uses
        /// SSLPort and media uses SSLPort + 1. When bRestartSSLServer is set or SSL is off,
        /// existing SSL sessions and listeners are torn down. A new pair is created when SSL is on
        /// and either a restart was asked for or no SSL control listener exists yet. For example,
        /// useSSL=true with restart=false and a running listener changes nothing; useSSL=false only
        /// tears down.
        /// </summary>
        public void StartSslServer(bool useSSL, string FileName, string password, bool bRestartSSLServer)
        {
            int nListeningPort = SystemConfig.GetValue("SSLPort", (int)DEF_VALUE.DEFAULT_REMOTE_SSL_PORT);
            // Stored as ushort because it is sent to clients in login replies.
            m_nSSLPort = (ushort)nListeningPort;
            
            if(bRestartSSLServer || useSSL == false)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] StartSslServer - Stop SSL Server : certchanged({0}), useSSL({1})", 
                                                        bRestartSSLServer, useSSL));
                // The lookup key is session type, protocol and port, so the plain TCP acceptors on
                // MGPort are never matched here.
                ConsoleAcceptor existAcceptorSSL =
                    (ConsoleAcceptor)m_ServerMan.GetAcceptor(typeof(ControlSession),
                                                            PROTOCOL_TYPE.SSL,
                                                            nListeningPort);

                ConsoleAcceptor MediaAcceptorSSL =
                    (ConsoleAcceptor)m_ServerMan.GetAcceptor(typeof(MediaSession),
                                                            PROTOCOL_TYPE.SSL,
                                                            (nListeningPort + 1));
                
                // The media side is torn down before the control side. Each block closes only
                // sessions whose protocol is SSL, because GetSessionListWithType returns TCP and
                // SSL sessions alike.
                if(MediaAcceptorSSL != null)
                {
                    List<BaseSession> sessionlist = m_ServerMan.GetSessionListWithType(typeof(MediaSession));
                    foreach(BaseSession session in sessionlist)
                    {
                        if (session.nProtocolType == PROTOCOL_TYPE.SSL)
                        {
                            LogManager.OutputDebugString(
                                                    string.Format("MediaSession Close() Addr({0}) SessID({1}), PSessID({2}) ProtocolType({3})",
                                                     session.strAddress, session.nSessID, session.nParentSessID, session.nProtocolType),
                                                     SUB_LOG_TYPE.LOG_DEBUG);
                            session.Close();
                        }
                    }
                    // Listening stops before the acceptor is deleted so that no new SSL media
                    // session can arrive between the two steps.
                    MediaAcceptorSSL.StopListen();
                    m_ServerMan.DeleteAcceptor(typeof(MediaSession),
                                                            PROTOCOL_TYPE.SSL,
                                                            (nListeningPort + 1));
                    
                }

                if(existAcceptorSSL != null)
                {
                    List<BaseSession> sessionlist = m_ServerMan.GetSessionListWithType(typeof(ControlSession));
                    foreach(BaseSession session in sessionlist)
                    {
                        if (session.nProtocolType == PROTOCOL_TYPE.SSL)
                        {
                            LogManager.OutputDebugString(
                                                    string.Format("ControlSession Close() Addr({0}) SessID({1}), PSessID({2}) ProtocolType({3})",
                                                     session.strAddress, session.nSessID, session.nParentSessID, session.nProtocolType),
                                                     SUB_LOG_TYPE.LOG_DEBUG);
                            session.Close();
                        }
                    }
                    existAcceptorSSL.StopListen();
                    m_ServerMan.DeleteAcceptor(typeof(ControlSession),
                                                            PROTOCOL_TYPE.SSL,
                                                            nListeningPort);

                }
            }

            // The second GetAcceptor call sees the state after teardown, so after a restart the
            // acceptor is gone and both SSL listeners are always rebuilt.
            if(useSSL == true &&
               (bRestartSSLServer || m_ServerMan.GetAcceptor(typeof(ControlSession), PROTOCOL_TYPE.SSL, nListeningPort) == null))
            {

                // The certificate file and its password go to the acceptor; callers pass
                // m_strMgOID as the password.
                ConsoleAcceptor NewSslAcceptor = new ConsoleAcceptor(typeof(ControlSession),
                                                                      PROTOCOL_TYPE.SSL,
                                                                      nListeningPort,
                                                                      new DeleRequest(this.Request),
                                                                      FileName, password);
                m_ServerMan.AddAcceptor(NewSslAcceptor);

                ConsoleAcceptor MediaNewSslAcceptor = new ConsoleAcceptor(typeof(MediaSession),
                                                                    PROTOCOL_TYPE.SSL,
                                                                    (nListeningPort + 1),
                                                                    new DeleRequest(this.Request),
                                                                    FileName, password);
                m_ServerMan.AddAcceptor(MediaNewSslAcceptor);

                NewSslAcceptor.StartListen();
                MediaNewSslAcceptor.StartListen();
            }
        }

        #region [ Monitoring Log for Dev]
        /// <summary>
        /// Writes the frame counters gathered by MediaSession and ages the per-camera monitor
        /// entries of every media session. The global totals are reset after each run, so they
        /// cover one timer interval.
        /// </summary>
        private void OnTimer_SendMediaCheck(object state)
        {
            // MediaSession.g_dwCnt goes up once per run. On the 61st run it exceeds LOOP_CNT,
            // every session's endpoint is logged, and the counter returns to 0.
            const int LOOP_CNT = 60;
            bool bLocked = false;
            try
            {
                // When any frame was skipped in this interval the summary is logged to COMM;
                // otherwise it goes to the monitor log.
                if (MediaSession.g_dwSkip > 0)
                {
                    LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("!!!!!!!!!!!SKIP_Live Video Send Cnt({0}/sec), Skip Cnt({1}), InvalidSession Cnt({2}), OnSent({3})",
                                                MediaSession.g_dwTotalV, MediaSession.g_dwSkip, MediaSession.g_dwInvalidSession, MediaSession.g_dwTotalSent));
                }
                else
                {
                    LogManager.OutputDebugString(LOG_TYPE.MSG_MP_MONITOR, this, string.Format("### Monitor Send Frame TV({0}),TA({1}),Skip({2}),InvalidSession({3})",
                                                    MediaSession.g_dwTotalV, MediaSession.g_dwTotalA, MediaSession.g_dwSkip, MediaSession.g_dwInvalidSession),
                                                    DEBUG_LOG_TYPE.MSG_MP_MONITOR);
                }


                // String.Contains("") is true, so with LogCam unset every monitor entry's name
                // matches and is logged.
                string strLogCam = SystemConfig.GetValue("LogCam", "");

                // The lock holds the session list steady while it is walked. bLocked tells the
                // finally block whether an exception left it held.
                m_ServerMan.Lock();
                bLocked = true;

                MediaSession.g_dwCnt++;
                List<BaseSession> sessionlist = m_ServerMan.GetSessionListWithType(typeof(MediaSession));
                foreach (BaseSession session in sessionlist)
                {
                    string strLog = "";

                    // Expired keys are collected in a queue and removed after the foreach, because
                    // a Dictionary cannot be changed while it is being enumerated.
                    Queue<Guid> Q = new Queue<Guid>();

                    MediaSession mediaSession = (MediaSession)session;

                    if (MediaSession.g_dwCnt > LOOP_CNT)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.MSG_MP_MONITOR, this, string.Format("MediaSession PSessID({0}), SessID({1}), RemoteEndPoint({2})",
                                                mediaSession.nParentSessID, mediaSession.nSessID, mediaSession.GetRemoteIPEndPoint().ToString()),
                                                DEBUG_LOG_TYPE.MSG_MP_MONITOR);
                    }

                    bool bFlag = false;
                    strLog += string.Format("### Monitor Send Frame Sess({0})", mediaSession.nSessID);


                    lock (mediaSession.m_dicMonitorLog)
                    {
                        foreach (KeyValuePair<Guid, MonitorLog> monitorLog in mediaSession.m_dicMonitorLog)
                        {
                            if (monitorLog.Value.m_sName.Contains(strLogCam))
                            {
                                strLog += string.Format(",[N({0}),U({1}),V({2}),A({3})]",
                                                        monitorLog.Value.m_sName, monitorLog.Key, monitorLog.Value.m_nVideoCnt, monitorLog.Value.m_nAudioCnt);
                                bFlag = true;
                            }

                            // An entry with no video and no audio this interval loses one life.
                            // When m_nLife reaches 0 the entry is removed. Any traffic restores it
                            // to MonitorLog.LIFE_MAX.
                            if (monitorLog.Value.m_nVideoCnt == 0 && monitorLog.Value.m_nAudioCnt == 0)
                            {
                                if (monitorLog.Value.m_nLife > 0)
                                {
                                    --monitorLog.Value.m_nLife;
                                    if (monitorLog.Value.m_nLife <= 0)
                                    {
                                        Q.Enqueue(monitorLog.Key);
                                    }
                                }
                            }
                            else
                            {
                                monitorLog.Value.m_nLife = MonitorLog.LIFE_MAX;
                            }

                            // The counts are zeroed after each check, so the next run sees only
                            // frames counted since this one.
                            monitorLog.Value.m_nVideoCnt = 0;
                            monitorLog.Value.m_nAudioCnt = 0;

                        }
                        foreach (Guid nUUID in Q)
                        {
                            mediaSession.m_dicMonitorLog.Remove(nUUID);
                        }
                    }
                    if (bFlag)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.MSG_MP_MONITOR, this, strLog, DEBUG_LOG_TYPE.MSG_MP_MONITOR);
                    }
                }

                if (MediaSession.g_dwCnt > LOOP_CNT)
                {
                    MediaSession.g_dwCnt = 0;
                }

                // Unlocked before the static totals are reset. If an exception occurs, the reset
                // is skipped and the totals carry into the next interval.
                m_ServerMan.Unlock();
                bLocked = false;

                MediaSession.g_dwSkip = 0;
                MediaSession.g_dwTotalV = 0;
                MediaSession.g_dwTotalA = 0;
                MediaSession.g_dwTotalSent = 0;

            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                              string.Format("[EXCEPTION] OnTimer_SendMediaCheck() : {0}", ex.Message), SUB_LOG_TYPE.LOG_CRITICAL);
            }
            finally
            {
                if (bLocked)
                    m_ServerMan.Unlock();

                // Placed in finally so the check is scheduled again whether the body completed or
                // threw.
                CommUtil.RearmTimer(m_MediaCheckTimer, 5000);
            }
        }
        #endregion

        /// <summary>
        /// Adds one IViewInputSink for the offering manager's type and hands it the input right
        /// away.
        /// </summary>
        public override int AcceptInput(IManInput Input)
        {
            // 이 Manager 가 어떤 Manager 들로부터 input 을 받아들일지 설정
            IManInputSink Sink = new IViewInputSink(this, Input.ManType);
            AddInputSink(Sink);

            // Input 을 Sink 에 보낸다. - 초기설정
            // 그 이후 Input 이 변하였을 경우 Manager 가 직접 Sink 를 통해 알려준다.
            Sink.AcceptInput(Input);

            return 0;
        }

        /// <summary>
        /// Dispatches requests from client sessions and other managers by command. Commands not
        /// listed here, and the logout cases that break out of the switch, continue to RequestEx.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.SERVICE_START:
                    {
                        return StartService();
                    }
                case REQ_TYPE.SERVICE_STOP:
                    {
                        return StopService();
                    }
                case REQ_TYPE.LOG_IN:
                    {
                        return Req_LogIn(ReqObj);
                    }
                case REQ_TYPE.MEDIA_OPEN:
                    {
                        return Req_MediaOpen(ReqObj);
                    }
                case REQ_TYPE.MEDIA_CLOSE:
                    {
                        return Req_MediaClose(ReqObj);
                    }
                case REQ_TYPE.LOG_OUT_SESSION:
                    {
                        try
                        {
                            // Child sessions of the logging-out control session: RTP children are
                            // deleted from the server manager and plain media children are closed.
                            List<BaseSession> sessionList = m_ServerMan.GetSessionListWithParentSessID(ReqObj.m_nSessID);

                            foreach (BaseSession session in sessionList)
                            {
                                if (session.GetType() == typeof(RtpMediaSession))
                                {
                                    m_ServerMan.DeleteSession(session.nSessID);
                                }
                                else if (session.GetType() == typeof(MediaSession))
                                {
                                    LogManager.OutputDebugString(
                                        string.Format("LOG_OUT_SESSION_ MediaSession Close() SessID({0}), PSessID({1})",
                                                         session.nSessID, session.nParentSessID),
                                                         SUB_LOG_TYPE.LOG_DEBUG);
                                    session.Close();
                                }
                            }


                            // Releases this control session's hold on every shared multicast
                            // stream. When a stream's count reaches 0, its address is released and
                            // the session closed. A MEDIA_CLOSE built from the stored MediaID,
                            // VideoUID and AgentMID is then sent upstream through RequestEx.
                            lock (m_dicRtpSession)
                            {
                                List<string> keylist = new List<string>();
                                foreach (KeyValuePair<string, RtpMediaSession> rtpMediaSession in m_dicRtpSession)
                                {
                                    RtpMediaSession delMediaSession = rtpMediaSession.Value;

                                    if (delMediaSession.IsExistSession(ReqObj.m_nSessID))
                                    {
                                        delMediaSession.DecreaseRefCount(ReqObj.m_nSessID);

                                        if (delMediaSession.SessionCount() == 0)
                                        {
                                            LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                                string.Format("LOG_OUT_SESSION RtpMediaSession Close() SessID({0}), CamUID({1}) VideoUID({2}), MediaID({3})",
                                                ReqObj.m_nSessID, delMediaSession.CameraUID, delMediaSession.VideoUID, delMediaSession.MediaID));
                                            DeleteIpSet(delMediaSession.m_strMulticastIP);

                                            delMediaSession.Close();


                                            RequestObj CloseReq = new RequestObj(REQ_TYPE.MEDIA_CLOSE);
                                            MediaReq sRa = new MediaReq();
                                            sRa.m_nMediaID = delMediaSession.MediaID;
                                            sRa.m_nProfile = delMediaSession.VideoUID;
                                            sRa.Uuid = delMediaSession.Uuid;
                                            sRa.m_nStreamType = STREAM_TYPE.VIDEO;
                                            sRa.m_nPtclType = MEDIA_PROTOCOL_TYPE.UDP_MULTICAST;
                                            sRa.m_nAgentMID = delMediaSession.AgentMID;
                                            CloseReq.m_lstData.Add(sRa);
                                            RequestEx(ref CloseReq);

                                            // Keys are collected and removed after the loop
                                            // because the dictionary cannot be changed during
                                            // enumeration.
                                            keylist.Add(delMediaSession.VideoKey);
                                        }
                                    }
                                }

                                foreach (string key in keylist)
                                {
                                    RtpMediaSession removeRtpMediaSession = m_dicRtpSession[key];
                                    m_dicRtpSession.Remove(key);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            LogManager.OutputDebugString(LOG_TYPE.COMM, this, "Request() case  REQ_TYPE.LOG_OUT_SESSION : " + ex.Message);

                        }
                    } break;
                case REQ_TYPE.LOG_OUT_MEDIA_SESSION:
                    {
                        try
                        {
                            // Closes the single session whose ID is in the request. A missing ID
                            // is ignored.
                            BaseSession logoutSession = m_ServerMan.GetSession(ReqObj.m_nSessID);

                            if (logoutSession != null)
                                logoutSession.Close();

                        }
                        catch (Exception ex)
                        {
                            LogManager.OutputDebugString(LOG_TYPE.COMM, this, "Request() case  REQ_TYPE.LOG_OUT_MEDIA_SESSION : " + ex.Message);
                        }
                    } break;
                case REQ_TYPE.ASSIGN_SYSTEM_MANAGER:
                    {
                        return Req_AssignSystemManager(ReqObj);
                    }

                case REQ_TYPE.ADD_OBJECT:
                    {
                        return Req_AddObject(ReqObj);
                    }

                case REQ_TYPE.DELETE_OBJECT:
                    {
                        return Req_DeleteObject(ReqObj);
                    }

                case REQ_TYPE.UPDATE_OBJECT:
                    {
                        return Req_UpdateObject(ReqObj);
                    }
                case REQ_TYPE.GET_SNMP:
                    {
                        return Req_GetSnmp(ReqObj);
                    }
            }

            // Also reached by LOG_OUT_SESSION and LOG_OUT_MEDIA_SESSION, which break out of the
            // switch, so those requests go on to RequestEx after the local cleanup above.
            return RequestEx(ref ReqObj);
        }

        /// <summary>
        /// Routes a request out of this manager: back to the management server when the hub was its
        /// last requestor, otherwise into the DATACENTER_SERVER input with this manager pushed as
        /// requestor.
        /// </summary>
        public int RequestEx(ref RequestObj ReqObj)
        {
            // The hub's requests to the management server's names (MAN_SM, STATUS, DB_MAN, CONFIG_MAN ...)
            // that this manager does not serve end at the management server's session, never back in the hub.
            if (ReqObj.PeekLastManType() == MAN_TYPE.DATACENTER_SERVER)
            {
                // The hub entry is popped before a copy goes to the management server's session.
                // The caller's own ReqObj keeps only the new result code.
                MAN_TYPE nHub = MAN_TYPE.NONE;
                ReqObj.PopRequestor(ref nHub);
                ControlSession mgmtSession = (m_MgmtUuid == Guid.Empty) ? null : GetControlSession(m_nMgmtSessID);
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] CMD({0}/{1}) to the management server : {2}",
                                             ReqObj.m_nCommand, ReqObj.m_nSubCommand, mgmtSession == null ? "not logged in" : "SessID(" + m_nMgmtSessID + ")"));
                // ERR_NOTCONNECT when no management server has logged in or its session has gone.
                // Otherwise the session's OnResponse result is returned.
                int nRet = (mgmtSession == null) ? Consts.ERR_NOTCONNECT : mgmtSession.OnResponse(ReqObj.Copy());
                // Handed on, not answered: the caller finds no result data in the request when this returns.
                ReqObj.m_nResCode = (mgmtSession == null) ? RES_CODE.ERR_NOTCONNECT : RES_CODE.RC_OK_NO_DATA;
                return nRet;
            }

            IManInput Input = GetInput(MAN_TYPE.DATACENTER_SERVER);	// Get Input Pointer

            // With no data center input the requestor is not pushed and Consts.NOT_CONNECTED is
            // returned.
            if (Input == null) return Consts.NOT_CONNECTED;

            ReqObj.PushRequestor(m_nManType);			// Request 를 보내는 Manager 의 정보를 기록한다.
            return Input.Request(ref ReqObj);			// Input 을 통해서 Request 를 DataCenterServerMan 에 보낸다.
        }


        /// <summary>
        /// Delivers a reply to the control session named by m_nSessID. A missing ID, or an ID that
        /// names a media or RTP session, is logged as critical and returns ERR_NOTCONNECT.
        /// </summary>
        public override int OnResponseEx(RequestObj ResObj)
        {
            BaseSession existSession = m_ServerMan.GetSession(ResObj.m_nSessID);

            if ((existSession == null) || (existSession.GetType() != typeof(ControlSession)))
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[ERROR] ERR_NOTCONNECT - no session  [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType()),
                                SUB_LOG_TYPE.LOG_CRITICAL);
                return Consts.ERR_NOTCONNECT;
            }

            return (existSession as ControlSession).OnResponse(ResObj);
        }

        /// <summary>
        /// MEDIA_OPEN and MEDIA_CLOSE replies get local bookkeeping first; all other replies go
        /// straight to the owning control session.
        /// </summary>
        public override int OnResponse(RequestObj ResObj)
        {
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.MEDIA_OPEN:
                    {
                        return Res_MediaOpen(ResObj);
                    }
                case REQ_TYPE.MEDIA_CLOSE:
                    {
                        return Res_MediaClose(ResObj);
                    }
                default:
                    {
                        return OnResponseEx(ResObj);
                    }
            }
        }

        /// <summary>
        /// Fans an event out to control sessions. PTZ and bookmark events go only to the sessions
        /// they list. REMOTE_CONTROL goes to MP and CM clients. All other events go to every
        /// control session. The session whose ID equals m_nParam is skipped where it is checked.
        /// Always returns SUCCESS.
        /// </summary>
        public override int OnEvent(EventObj EvtObj)
        {
            switch (EvtObj.m_nCommand)
            {
                case EVENT_TYPE.PTZ:
                    {
                        // For PTZ the target session list comes from the first data item, which
                        // stays in the event that is forwarded.
                        PtzCtrl tmpPtzCtrl = (PtzCtrl)EvtObj.m_lstData[0];
                        foreach (uint nSessID in tmpPtzCtrl.m_lstSessID)
                        {
                            ControlSession ptzSession = GetControlSession(nSessID);
                            if (ptzSession != null)
                                ptzSession.OnEvent(EvtObj);
                        }
                    } break;
                case EVENT_TYPE.BOOKMARK_ADD:
                case EVENT_TYPE.BOOKMARK_DEL:
                case EVENT_TYPE.BOOKMARK_CHG:
                    {
                        // For bookmarks the last data item carries the target list. It is removed
                        // before forwarding, so receivers get only the bookmark payload.
                        BookmarkEvtSession tmpBookmarkEvtSession = (BookmarkEvtSession)EvtObj.m_lstData[EvtObj.m_lstData.Count - 1];
                        EvtObj.m_lstData.RemoveAt(EvtObj.m_lstData.Count - 1);
                        foreach (uint nSessID in tmpBookmarkEvtSession.m_lstSessID)
                        {
                            ControlSession ptzSession = GetControlSession(nSessID);
                            if (ptzSession != null)
                                ptzSession.OnEvent(EvtObj);
                        }
                    } break;
                case EVENT_TYPE.REMOTE_CONTROL:
                    {
                        List<BaseSession> remoteSessionList = m_ServerMan.GetSessionListWithType(typeof(ControlSession));
                        foreach (BaseSession remoteSession in remoteSessionList)
                        {
                            // m_nParam holds the originating session ID, compared as int, so the
                            // sender does not get its own event back.
                            if ((int)remoteSession.nSessID == EvtObj.m_nParam)
                                continue;

                            if ((remoteSession as ControlSession).nClientType == CommonLib.MODEL_TYPE.MP ||
                                (remoteSession as ControlSession).nClientType == CommonLib.MODEL_TYPE.CM)
                            {
                                (remoteSession as ControlSession).OnEvent(EvtObj);
                            }
                        }
                    } break;
                default:
                    {
                        List<BaseSession> existSessionEvent = m_ServerMan.GetSessionListWithType(typeof(ControlSession));
                        foreach (BaseSession session in existSessionEvent)
                        {
                            if ((int)session.nSessID == EvtObj.m_nParam)
                                continue;

                            (session as ControlSession).OnEvent(EvtObj);
                        }
                        break;
                    }
            }

            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// Routes a frame to the media session under the control session m_nSessID whose type
        /// matches the stream type. A miss is counted in g_dwInvalidSession for the timer report.
        /// </summary>
        public override int OnMedia(MediaObj MedObj)
        {
            MediaSession medSession = GetMediaSession(MedObj.m_nSessID, MedObj.m_nStreamType);

            if (medSession == null)
            {
                MediaSession.g_dwInvalidSession++;
                return Consts.ERR_INVALID_SESSID;
            }

            return medSession.OnMedia(MedObj);
        }


        /// <summary>
        /// Matches the exact runtime type, so a session of any other type, including derived types,
        /// gives null.
        /// </summary>
        private ControlSession GetControlSession(uint nSessID)
        {
            BaseSession existSession = m_ServerMan.GetSession(nSessID);

            if (existSession != null)
                if (existSession.GetType() == typeof(ControlSession))
                    return existSession as ControlSession;

            return null;
        }

        /// <summary>
        /// Returns the first child of the control session whose exact type is MediaSession and
        /// whose nSessType equals the requested stream type. RtpMediaSession children are skipped.
        /// </summary>
        private MediaSession GetMediaSession(uint nSessID, STREAM_TYPE nStreamType)
        {
            List<BaseSession> sessionList = m_ServerMan.GetSessionListWithParentSessID(nSessID);
            foreach (BaseSession session in sessionList)
            {
                if (session.GetType() == typeof(MediaSession))
                {
                    if ((session as MediaSession).nSessType == nStreamType)
                    {
                        return (MediaSession)session;
                    }
                }
            }

            return null;
        }


#region [Request Implementation]
        /// <summary>
        /// Authenticates a login on the session that sent it. Control sessions must present the
        /// management server UUID. Media sessions must name a parent control session at the same
        /// remote IP address. Both kinds get the session ID and SSL settings in the reply. A
        /// control session logging in with any type other than CONTROL falls through to
        /// ERR_STREAM_TYPE with no reply sent.
        /// </summary>
        private int Req_LogIn(RequestObj ReqObj)
        {
            LogInMedia tmpInfoLogInMedia = (LogInMedia)ReqObj.m_lstData[0];
            BaseSession session = m_ServerMan.GetSession(ReqObj.m_nSessID);

            if (session == null)
            {
                return Consts.NOT_CONNECTED;
            }
            if (session.GetType() == typeof(ControlSession))
            {
                if (tmpInfoLogInMedia.m_nSessType == STREAM_TYPE.CONTROL)
                {
                    Guid tmpUuid = Guid.Empty;
                    // A value that does not parse leaves tmpUuid as Guid.Empty, which is then
                    // compared like any other ID.
                    Guid.TryParse(tmpInfoLogInMedia.m_strID, out tmpUuid);

                    // login id 가 SM UUID 와 동일한지 체크
                    if (tmpUuid != m_MgmtUuid)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                                string.Format("[INFO] [LOGIN - ERR_AUTHORITY] FromClient({0}) != SMOID({1})",
                                                tmpUuid, m_MgmtUuid));

                        // The rejection still goes back on the same session with the session ID
                        // filled in, so the client learns why.
                        ReqObj.m_nResCode = RES_CODE.ERR_AUTHORITY;
                        tmpInfoLogInMedia.m_nSessID = session.nSessID;
                        return (session as ControlSession).OnResponse(ReqObj);
                    }

                    tmpInfoLogInMedia.m_nSessID = session.nSessID;
                    tmpInfoLogInMedia.m_bUseSSL = m_bUseSSL;
                    tmpInfoLogInMedia.m_nSSLPort = m_nSSLPort;
                    tmpInfoLogInMedia.m_strHostName = m_strSSLHostName;
                    // Remembers which control session belongs to the management server, so
                    // RequestEx can send hub requests to it.
                    if (m_MgmtUuid != Guid.Empty)
                        m_nMgmtSessID = session.nSessID;

                    (session as ControlSession).nSessType = tmpInfoLogInMedia.m_nSessType;
                    (session as ControlSession).nClientType = tmpInfoLogInMedia.m_nClientType;

                    LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                            string.Format("[INFO] [LOGIN - OK] FromClient({0}) Address({1}:{2}) SessID({3}) ClientType({4})",
                                            tmpUuid, session.GetRemoteIPEndPoint().Address.ToString(), session.GetConnectPort(), session.nSessID, session.nClientType));
                    return (session as ControlSession).OnResponse(ReqObj);
                }
            }
            else if (session.GetType() == typeof(MediaSession))
            {
                // The parent ID comes from the client's login data. It is accepted only if it
                // names a ControlSession and the two remote addresses are equal; the ports may
                // differ.
                BaseSession parentSession = m_ServerMan.GetSession(tmpInfoLogInMedia.m_nParentSessID);
                // The parent must be a control session of the same client (its address).
                if (!(parentSession is ControlSession) || !parentSession.GetRemoteIPEndPoint().Address.Equals(session.GetRemoteIPEndPoint().Address))
                {
                    LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                            string.Format("[INFO] [LOGIN - ERR_AUTHORITY] ParentSessID({0}) is no control session of Address({1})",
                                            tmpInfoLogInMedia.m_nParentSessID, session.GetRemoteIPEndPoint().Address.ToString()));

                    ReqObj.m_nResCode = RES_CODE.ERR_AUTHORITY;
                    tmpInfoLogInMedia.m_nSessID = session.nSessID;
                    return (session as MediaSession).OnResponse(ReqObj);
                }
                // The media session takes its client type from the parent control session, and
                // nParentSessID is set from the login so GetMediaSession can find it later.
                if(parentSession != null)
                    session.nClientType = parentSession.nClientType;
                tmpInfoLogInMedia.m_nSessID = session.nSessID;
                tmpInfoLogInMedia.m_bUseSSL = m_bUseSSL;
                tmpInfoLogInMedia.m_nSSLPort = m_nSSLPort;
                tmpInfoLogInMedia.m_strHostName = m_strSSLHostName;
                (session as MediaSession).nSessType = tmpInfoLogInMedia.m_nSessType;
                (session as MediaSession).nParentSessID = tmpInfoLogInMedia.m_nParentSessID;

                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                        string.Format("[INFO] [LOGIN - OK] ParentSessID({0}) Address({1}:{2}) SessID({3}) ClientType({4})",
                                        session.nParentSessID, session.GetRemoteIPEndPoint().Address.ToString(), session.GetConnectPort(), session.nSessID, session.nClientType));
                return (session as MediaSession).OnResponse(ReqObj);
            }

            return Consts.ERR_STREAM_TYPE;
        }

        /// <summary>
        /// Prepares a media open. Non-shared streams get the client's matching media session
        /// attached as the frame delegate and go upstream. Video requested as multicast or SSL is
        /// checked against the camera's configured protocol. Multicast video joins or creates the
        /// shared RTP stream for its camera and profile.
        /// </summary>
        private int Req_MediaOpen(RequestObj ReqObj)
        {
            MediaReq tmpInfoMedia = (MediaReq)ReqObj.m_lstData[0];

            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.BACKUP)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[INFO] Req_MediaOpen, STREAM_TYPE == BACKUP Req Message: UID({0}), Start({1}), End({2})",
                    tmpInfoMedia.Uuid, tmpInfoMedia.m_lstTime[0].m_tStart, tmpInfoMedia.m_lstTime[0].m_tEnd));
            }

            // The direct path is taken unless this is VIDEO over UDP_MULTICAST or SSL.
            if (tmpInfoMedia.m_nStreamType != STREAM_TYPE.VIDEO || (tmpInfoMedia.m_nPtclType != MEDIA_PROTOCOL_TYPE.UDP_MULTICAST && tmpInfoMedia.m_nPtclType != MEDIA_PROTOCOL_TYPE.SSL))
            {
                MediaSession mediaSession;
                // The media session used for delivery is not always the requested type: PLAYBACK
                // and AUDIO_OUT use the BACKUP session, and BIG_VIDEO uses the AUDIO session.
                if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.PLAYBACK || tmpInfoMedia.m_nStreamType == STREAM_TYPE.AUDIO_OUT)
                {
                    mediaSession = GetMediaSession(ReqObj.m_nSessID, STREAM_TYPE.BACKUP);
                }
                else if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.BIG_VIDEO)
                {
                    mediaSession = GetMediaSession(ReqObj.m_nSessID, STREAM_TYPE.AUDIO);
                }
                else
                {
                    mediaSession = GetMediaSession(ReqObj.m_nSessID, tmpInfoMedia.m_nStreamType);
                }

                if (mediaSession == null)
                {
                    LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                        string.Format("[ERROR] ERR_NOTCONNECT - no session  [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType()) +
                        string.Format(" : MID({0}/{1}), UID({2}))", tmpInfoMedia.m_nMediaID, tmpInfoMedia.m_nAgentMID, tmpInfoMedia.Uuid), SUB_LOG_TYPE.LOG_CRITICAL);
                    // With no matching media session the client is told ERR_NOTCONNECT and nothing
                    // is sent upstream.
                    ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                    return OnResponseEx(ReqObj);
                }

                // The delegate lets the upstream side push frames straight into this media
                // session. Res_MediaOpen clears it before the reply goes to the client.
                tmpInfoMedia.D_OnMedia = mediaSession.GetDeleOnMedia();
            }
            else
            {
                // UDP 요청도 필요하면 Camera 에 문의하여 얻어오도록함.
                if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO)
                {
                    // A camera select through RequestEx. The result is read back from the first
                    // data item of the same request object.
                    RequestObj ReqCamera = new RequestObj(REQ_TYPE.DATACENTER_SELECT, SUB_REQ_TYPE.OBJECT_CAMERA);

                    Camera tmpInfoCamera = new Camera(tmpInfoMedia.Uuid, tmpInfoMedia.ParentUuid);
                    ReqCamera.m_lstData.Add(tmpInfoCamera);
                    RequestEx(ref ReqCamera);

                    // The camera's configured protocol overrides the one requested, unless it is
                    // UNKNOWN. If it is neither multicast nor SSL, the request is sent upstream at
                    // the end of this branch with no delegate attached.
                    if (((Camera)ReqCamera.m_lstData[0]).m_nPtclType != MEDIA_PROTOCOL_TYPE.UNKNOWN)
                    {
                        tmpInfoMedia.m_nPtclType = ((Camera)ReqCamera.m_lstData[0]).m_nPtclType;
                    }

                    if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO && tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
                    {
                        // Keys the shared stream by camera and profile. For example, profile 2
                        // gives "<camera Uuid>_2", so every client asking for that camera and
                        // profile shares one stream.
                        string strKey = string.Format("{0}_{1}", tmpInfoMedia.Uuid, tmpInfoMedia.m_nProfile);

                        lock(m_dicRtpSession)
                        {

                            if (m_dicRtpSession.ContainsKey(strKey))
                            {
                                RtpMediaSession rtpMediaSession = m_dicRtpSession[strKey];

                                // A second viewer only adds its control session ID to the count
                                // and gets the stored address, port, delegate and IDs. OnResponse
                                // then answers it locally, and nothing goes upstream.
                                rtpMediaSession.IncreaseRefCount(ReqObj.m_nSessID);

                                tmpInfoMedia.m_strMulticastIP = rtpMediaSession.m_strMulticastIP;
                                tmpInfoMedia.m_nMulticastPort = (ushort)m_nMulticastPort;

                                tmpInfoMedia.D_OnMedia = rtpMediaSession.GetDeleOnMedia();
                                tmpInfoMedia.m_nAgentMID = rtpMediaSession.AgentMID;
                                tmpInfoMedia.m_nMediaID = rtpMediaSession.MediaID;


                                return OnResponse(ReqObj);

                            }
                            else 
                            {
                                string strMulticastIP;
                                // GetNextIpAddr advances the cursor and IsValidIp reserves the
                                // address. Addresses already in use are skipped until a free one
                                // is reserved.
                                do
                                {

                                    strMulticastIP = GetNextIpAddr();

                                } while (!IsValidIp(strMulticastIP));

                                tmpInfoMedia.m_strMulticastIP = strMulticastIP;
                                tmpInfoMedia.m_nMulticastPort = (ushort)m_nMulticastPort;

                                RtpMediaSession rtpMediaSession = new RtpMediaSession(strMulticastIP);
                                rtpMediaSession.CameraUID = tmpInfoMedia.Uuid;
                                rtpMediaSession.VideoUID = tmpInfoMedia.m_nProfile;
                               
                                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                    string.Format("[REQ2] CMD({0}) Multicast, CamUID({1}), VideoUID({2}), MulticastIP({3}, Port({4})",
                                    ReqObj.m_nCommand, tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile, tmpInfoMedia.m_strMulticastIP, tmpInfoMedia.m_nMulticastPort));
                                // The new session is stored before the request goes upstream with
                                // its reference counted. Res_MediaOpen later fills in AgentMID and
                                // MediaID from the reply.
                                m_dicRtpSession.Add(strKey, rtpMediaSession);
                                m_dicRtpSession[strKey].IncreaseRefCount(ReqObj.m_nSessID);
                                
                                tmpInfoMedia.D_OnMedia = rtpMediaSession.GetDeleOnMedia();


                            }
                        }
                    }

                    if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO && tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.SSL)
                    {
                        return RequestEx(ref ReqObj);
                    }
                }
                return RequestEx(ref ReqObj);
            }


            return RequestEx(ref ReqObj);
        }

        /// <summary>
        /// Post-processes an open reply before it goes to the client. The frame delegate is
        /// dropped, multicast IDs are saved into the shared session, and multicast or SSL video is
        /// reported to the client as VIDEO.
        /// </summary>
        private int Res_MediaOpen(RequestObj ResObj)
        {
            MediaReq tmpInfoMedia = (MediaReq)ResObj.m_lstData[0];
            tmpInfoMedia.D_OnMedia = null;

            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.BACKUP)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[INFO] Res_MediaOpen, STREAM_TYPE == BACKUP Res Message: UID({0}), Start({1}), End({2}), RES_CODE({3})", 
                    tmpInfoMedia.Uuid, tmpInfoMedia.m_lstTime[0].m_tStart, tmpInfoMedia.m_lstTime[0].m_tEnd, ResObj.m_nResCode));
            }


            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO && tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                    string.Format("[RES2] CMD({0}) Multicast, CamUID({1}), VideoUID({2}), AgentMID({3}), MediaID({4}), MulticastIP({5}), Port({6})",
                                    ResObj.m_nCommand, tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile, tmpInfoMedia.m_nAgentMID,
                                    tmpInfoMedia.m_nMediaID, tmpInfoMedia.m_strMulticastIP, tmpInfoMedia.m_nMulticastPort));
                string strKey = string.Format("{0}_{1}", tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile);
                RtpMediaSession rtpMediaSession = null;
                // Only this lookup stores AgentMID and MediaID on the shared session, so later
                // joiners and the logout close get them. A reply for a key no longer in the
                // dictionary changes nothing.
                if (m_dicRtpSession.ContainsKey(strKey))
                {
                    rtpMediaSession = m_dicRtpSession[strKey];
                }
                if (rtpMediaSession != null)
                {
                    rtpMediaSession.AgentMID = tmpInfoMedia.m_nAgentMID;
                    rtpMediaSession.MediaID = tmpInfoMedia.m_nMediaID;
                }
            }


            // For example, a reply with protocol SSL and any stream type leaves here with stream
            // type VIDEO.
            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO || tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.SSL || tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
            {
                tmpInfoMedia.m_nStreamType = STREAM_TYPE.VIDEO;
            }

            return OnResponseEx(ResObj);
        }

        /// <summary>
        /// Handles a media close. Multicast video drops one reference, and the close goes upstream
        /// only when the last viewer leaves. Other closes are forwarded, except those whose last
        /// requestor is the data center itself.
        /// </summary>
        private int Req_MediaClose(RequestObj ReqObj)
        {
            MediaReq tmpInfoMedia = (MediaReq)ReqObj.m_lstData[0];

            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.BACKUP)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[INFO] Req_MediaClose, STREAM_TYPE == BACKUP Req Message: UID({0}), MID({1})",
                    tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nMediaID));
            }


            // Same camera lookup as in Req_MediaOpen, so the close follows the camera's configured
            // protocol rather than the client's request.
            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO || tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.SSL || tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
            {
                RequestObj ReqCamera = new RequestObj(REQ_TYPE.DATACENTER_SELECT, SUB_REQ_TYPE.OBJECT_CAMERA);

                Camera tmpInfoCamera = new Camera(tmpInfoMedia.Uuid, tmpInfoMedia.ParentUuid);
                ReqCamera.m_lstData.Add(tmpInfoCamera);
                RequestEx(ref ReqCamera);

                if (((Camera)ReqCamera.m_lstData[0]).m_nPtclType != MEDIA_PROTOCOL_TYPE.UNKNOWN)
                {
                    tmpInfoMedia.m_nPtclType = ((Camera)ReqCamera.m_lstData[0]).m_nPtclType;
                }

                if (tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                        string.Format("[REQ2]CMD({0}) Multicast, CamUID({1}), VideoUID({2}), AgentMID({3}), MediaID({4}), MulticastIP({5}), Port({6})",
                                        ReqObj.m_nCommand, tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile, tmpInfoMedia.m_nAgentMID,
                                        tmpInfoMedia.m_nMediaID, tmpInfoMedia.m_strMulticastIP, tmpInfoMedia.m_nMulticastPort));
                    string strKey = string.Format("{0}_{1}", tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile);
                    lock (m_dicRtpSession)
                    {
                        RtpMediaSession rtpMediaSession = null;

                        if (m_dicRtpSession.ContainsKey(strKey))
                        {
                            rtpMediaSession = m_dicRtpSession[strKey];
                        }

                        if (rtpMediaSession != null)
                        {
                            rtpMediaSession.DecreaseRefCount(ReqObj.m_nSessID);
                            // On the last reference the address is released and the stream closed
                            // and removed. The close then continues upstream so the source stops
                            // too.
                            if (rtpMediaSession.SessionCount() == 0)
                            {
                                DeleteIpSet(rtpMediaSession.m_strMulticastIP);

                                rtpMediaSession.Close();
                                m_dicRtpSession.Remove(strKey);
                                rtpMediaSession = null;
                            }
                            else
                            {
                                // Other viewers remain, so the client is answered locally and the
                                // shared stream keeps running.
                                return OnResponse(ReqObj);
                            }
                        }
                    }

                    
                }
            }

            // A close whose last requestor is the data center is answered with SUCCESS here
            // instead of being sent back toward it.
            if (ReqObj.PeekLastManType() == MAN_TYPE.DATACENTER_SERVER)
            {
                return Consts.SUCCESS;
            }

            return RequestEx(ref ReqObj);

        }
        /// <summary>
        /// Logs multicast close replies and reports multicast or SSL video to the client as VIDEO.
        /// The reply then goes to the control session in m_nSessID.
        /// </summary>
        private int Res_MediaClose(RequestObj ResObj)
        {
            MediaReq tmpInfoMedia = (MediaReq)ResObj.m_lstData[0];

            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.BACKUP)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[INFO] Res_MediaClose, STREAM_TYPE == BACKUP Req Message: UID({0}), MID({1}), RES_CODE({2})",
                    tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nMediaID, ResObj.m_nResCode));
            }

            if (tmpInfoMedia.m_nStreamType == STREAM_TYPE.VIDEO)
            {
                if (tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST || tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.SSL)
                {
                    if(tmpInfoMedia.m_nPtclType == MEDIA_PROTOCOL_TYPE.UDP_MULTICAST)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                                string.Format("[RES2]CMD({0}) Multicast, CamUID({1}), VideoUID({2}), AgentMID({3}), MediaID({4}), MulticastIP({5}), Port({6})",
                                                ResObj.m_nCommand, tmpInfoMedia.Uuid.ToString(), tmpInfoMedia.m_nProfile, tmpInfoMedia.m_nAgentMID,
                                                tmpInfoMedia.m_nMediaID, tmpInfoMedia.m_strMulticastIP, tmpInfoMedia.m_nMulticastPort));
                    }

                    tmpInfoMedia.m_nStreamType = STREAM_TYPE.VIDEO;
                }
            }
            
            return OnResponseEx(ResObj);

        }

        /// <summary>
        /// Asks the data center for the gateway's use status and replies to the client with the
        /// result. A MediaGateway with empty IDs is sent as the object to fill, followed by the
        /// assignment info.
        /// </summary>
        private int Req_AssignSystemManager(RequestObj ReqObj)
        {
            SmAssignInfo tmpInfoAssingSm = (SmAssignInfo)ReqObj.m_lstData[0];

            try
            {
                MediaGateway tmpInfoMediaGateway = new MediaGateway(Guid.Empty, Guid.Empty);

                RequestObj ReqGetMediaGateway = new RequestObj(REQ_TYPE.DATACENTER_SELECT, SUB_REQ_TYPE.OBJECT_MEDIA_GATEWAY_USE_STATUS);
                ReqGetMediaGateway.m_lstData.Add(tmpInfoMediaGateway);
                ReqGetMediaGateway.m_lstData.Add(tmpInfoAssingSm);

                // This command is not in Request's switch, so it reaches RequestEx and goes to the
                // data center input. The int return is taken as the reply's RES_CODE.
                int ret = Request(ref ReqGetMediaGateway);

                ReqObj.m_nResCode = (RES_CODE)ret;

                // The reply carries only the first data item of the select, in place of the
                // assignment info. If anything throws, the original data and code are sent back
                // unchanged.
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(ReqGetMediaGateway.m_lstData[0]);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString("[EXCEPTION] Req_AssignSystemManager : " + ex.Message, SUB_LOG_TYPE.LOG_ERROR);
            }


            return OnResponseEx(ReqObj);
        }

        /// <summary>
        /// A management-server object is handled here without forwarding. The UUID and SSL flag are
        /// stored, the certificate is refreshed when SSL is on, and the SSL listeners are brought
        /// in line. Every other object type goes to RequestEx.
        /// </summary>
        private int Req_AddObject(RequestObj ReqObj)
        {
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER)
            {
                ManagementServer tmpInfoManagementServer = (ManagementServer)ReqObj.m_lstData[0];
                m_MgmtUuid = tmpInfoManagementServer.Uuid;
                GlobalValue.ManagementServerUuid = m_MgmtUuid;
                bool bRestart = false;

                m_AutoSearchServer.SmOid = m_MgmtUuid.ToString();
                m_bUseSSL = tmpInfoManagementServer.NetInfo.m_bUseSSL;
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] UseSSL : {0}", tmpInfoManagementServer.NetInfo.m_bUseSSL));

                if (tmpInfoManagementServer.NetInfo.m_bUseSSL == true)
                {
                    // CheckCertificate runs before InstallCertificate because install replaces
                    // m_sslCertificate. In the other order a changed file would be compared with
                    // itself.
                    if(m_sslCertificate != null)
                    {
                        bRestart = CheckCertificate(tmpInfoManagementServer.m_strCertFileName, m_strMgOID);

                    }
                    // A true from install (store certificate replaced) forces a restart even if
                    // the check said unchanged. A first-time install returns false.
                    if (InstallCertificate(tmpInfoManagementServer.m_strCertFileName, m_strMgOID))
                    {
                        bRestart = true;
                    }

                }

                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] Certificate changed : {0}", bRestart));

                // Runs whether SSL is on or off, so turning SSL off here stops any SSL listeners.
                StartSslServer(tmpInfoManagementServer.NetInfo.m_bUseSSL, 
                                    tmpInfoManagementServer.m_strCertFileName, m_strMgOID, bRestart);

                return (int)RES_CODE.SUCCESS;

            }

            return RequestEx(ref ReqObj);
        }

        /// <summary>
        /// Clearing the management server UUID blocks further CONTROL logins with a non-empty UUID
        /// and makes RequestEx report not connected. Running SSL listeners are left as they are.
        /// </summary>
        private int Req_DeleteObject(RequestObj ReqObj)
        {
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER)
            {
                m_MgmtUuid = Guid.Empty;
                GlobalValue.ManagementServerUuid = Guid.Empty;
                m_AutoSearchServer.SmOid = "";

                return (int)RES_CODE.SUCCESS;
            }

            return RequestEx(ref ReqObj);
        }

        private int Req_GetSnmp(RequestObj ReqObj)
        {
            return RequestEx(ref ReqObj);
        }

        /// <summary>
        /// Updates mirror Req_AddObject for the management server and refresh the OID on
        /// OBJECT_UPDATE_MULTICAST. Other sub-commands are forwarded. The return is always SUCCESS,
        /// whatever the forward returned.
        /// </summary>
        private int Req_UpdateObject(RequestObj ReqObj)
        {
            switch(ReqObj.m_nSubCommand)
            {
                case SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER:
                    {
                        ManagementServer tmpInfoManagementServer = (ManagementServer)ReqObj.m_lstData[0];
                        m_MgmtUuid = tmpInfoManagementServer.Uuid;
                        GlobalValue.ManagementServerUuid = m_MgmtUuid;
                        bool bRestart = false;

                        m_AutoSearchServer.SmOid = m_MgmtUuid.ToString();
                        m_bUseSSL = tmpInfoManagementServer.NetInfo.m_bUseSSL;
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] UseSSL : {0}, Res Code : {1}", tmpInfoManagementServer.NetInfo.m_bUseSSL, ReqObj.m_nResCode));

                        if (tmpInfoManagementServer.NetInfo.m_bUseSSL == true)
                        {
                            if (m_sslCertificate != null)
                            {
                                bRestart = CheckCertificate(tmpInfoManagementServer.m_strCertFileName, m_strMgOID);

                            }
                            if (InstallCertificate(tmpInfoManagementServer.m_strCertFileName, m_strMgOID))
                            {
                                bRestart = true;
                            }
                        }
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] Certificate changed : {0}", bRestart));

                        StartSslServer(tmpInfoManagementServer.NetInfo.m_bUseSSL, 
                                        tmpInfoManagementServer.m_strCertFileName, m_strMgOID, bRestart);
                    }
                    break;
                case SUB_REQ_TYPE.OBJECT_UPDATE_MULTICAST:
                    {
                        m_strMgOID = GetMgOID();
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, "CsServerMan - Media Gateway OID Update [" + m_strMgOID + "]");
                    }
                    break;
                default:
                    {
                        RequestEx(ref ReqObj);
                    }
                    break;
            }

            return (int)RES_CODE.SUCCESS;
            
        }

        /// <summary>
        /// Builds a 10-byte OID from a MAC address and turns it into a string with
        /// CommUtil.ConvertbyteOIDTostrOID. Byte 0 is 0, bytes 1-6 are the MAC and bytes 7-9 are 1,
        /// 0, 0. For example, "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E" and bytes 1-6 become 0x00,
        /// 0x1A, 0x2B, 0x3C, 0x4D, 0x5E.
        /// </summary>
        public string GetMgOID()
        {
            string sOID = "";

            // SNMP ManagedNode OID 생성
            byte[] byteOID = new byte[10];
            string fixOID  = "";


            fixOID = SystemConfig.GetValue("MacAddress", "");

            LogManager.OutputDebugString(LOG_TYPE.COMM, this, "[INFO] CsServerMan::GetMgOID() Read Success - MG MacAddress : " + fixOID);

            // With no configured MAC, the first address from CommUtil.GetMacAddressList is used.
            // If that list is empty too, fixOID stays empty and the Substring calls below throw.
            if (fixOID.Length == 0)
            {
                List<string> ListMacAddress = CommUtil.GetMacAddressList();

                if(ListMacAddress.Count > 0)
                {
                    fixOID = ListMacAddress[0];
                }

                LogManager.OutputDebugString(LOG_TYPE.COMM, this, "[INFO] CsServerMan::GetMgOID() Read Fail !!! - MG MacAddress will be : " + fixOID);
            }


            byteOID[0] = 0;

            // Colons are removed first so that the string is exactly twelve hex digits, read two
            // at a time. A value with other separators or fewer digits makes Substring or
            // Byte.Parse throw.
            fixOID = fixOID.Replace(":", "");

            byteOID[1] = Byte.Parse(fixOID.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byteOID[2] = Byte.Parse(fixOID.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byteOID[3] = Byte.Parse(fixOID.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            byteOID[4] = Byte.Parse(fixOID.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            byteOID[5] = Byte.Parse(fixOID.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
            byteOID[6] = Byte.Parse(fixOID.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);

            byteOID[7] = 1;
            byteOID[8] = 0;
            byteOID[9] = 0;

            CommUtil.ConvertbyteOIDTostrOID(ref sOID, byteOID);
            
            return sOID;
        }



        #endregion

        #region [IP Tools]

        private string GetNextIpAddr()
        {
            string[] strIp = m_currentIP.Split('.');
            int nIp1 = Convert.ToInt32(strIp[0]);
            int nIp2 = Convert.ToInt32(strIp[1]);
            int nIp3 = Convert.ToInt32(strIp[2]);
            int nIp4 = Convert.ToInt32(strIp[3]);

            nIp4 += 1;
            if (nIp4 > ip4end)
            {
                nIp3 += 1;
                nIp4 = ip4start;

            }

            if (nIp3 > ip3end)
            {
                nIp2 += 1;
                nIp3 = ip3start;
            }

            if (nIp2 > ip2end)
            {
                nIp1 += 1;
                nIp2 = ip2start;
            }

            if (nIp1 > ip1end)
            {
                nIp4 = ip4start;
                nIp3 = ip3start;
                nIp2 = ip2start;
                nIp1 = ip1start;
            }

            string strNextIp = string.Format("{0}.{1}.{2}.{3}", nIp1, nIp2, nIp3, nIp4);
            m_currentIP = strNextIp;

            return strNextIp;
        }

        /// <summary>
        /// Check-and-reserve in one locked step: true means the address was free and is now held;
        /// false means another stream holds it.
        /// </summary>
        private bool IsValidIp(string ip)
        {
            lock(m_ipSet)
            {

                if (m_ipSet.Contains(ip))
                    return false;

                m_ipSet.Add(ip);
                return true;
            }
        }

        /// <summary>
        /// Releasing an address not in the set does nothing.
        /// </summary>
        private void DeleteIpSet(string ip)
        {
            lock(m_ipSet)
            {
                m_ipSet.Remove(ip);
            }
        }


        private void IpValueSetting()
        {
            string strMulticastStart = "";
            string strMulticastEnd = "";

            strMulticastStart = SystemConfig.GetValue("MulticastStart", "224.0.0.1");
            strMulticastEnd = SystemConfig.GetValue("MulticastEnd", "224.0.0.254");
            m_nMulticastPort = SystemConfig.GetValue("MulticastPort", 1000);

            string[] strIpStart = strMulticastStart.Split('.');
            string[] strIpEnd = strMulticastEnd.Split('.');

            // Each string must have at least four dot-separated numeric parts; otherwise indexing
            // or Convert.ToInt32 throws and StartService stops here.
            ip1start = Convert.ToInt32(strIpStart[0]);
            ip2start = Convert.ToInt32(strIpStart[1]);
            ip3start = Convert.ToInt32(strIpStart[2]);
            ip4start = Convert.ToInt32(strIpStart[3]);

            ip1end = Convert.ToInt32(strIpEnd[0]);
            ip2end = Convert.ToInt32(strIpEnd[1]);
            ip3end = Convert.ToInt32(strIpEnd[2]);
            ip4end = Convert.ToInt32(strIpEnd[3]);

            if (ip1start > ip1end || ip2start > ip2end || ip3start > ip3end || ip4start > ip4end)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                    string.Format("[ERROR] MULTICAST IP SETTING ERROR !! Start{0}.{1}.{2}.{3}), End({4}.{5}.{6}.{7}) " +
                    "---- IT WILL BE SET Start(224.0.0.1) End(224.0.0.254)",
                    ip1start, ip2start, ip3start, ip4start,
                    ip1end, ip2end, ip3end, ip4end));

                ip1start = 224; ip1end = 224;
                ip2start = 0; ip2end = 0;
                ip3start = 0; ip3end = 0;
                ip4start = 1; ip4end = 254;
            }

            // The cursor starts from the configured start string in both cases, whether or not the
            // fallback bounds were applied.
            m_startIP = strMulticastStart;
            m_currentIP = m_startIP;
        }
        #endregion


        /// <summary>
        /// Returns true only when the file loads with the given password and
        /// X509Certificate.Equals, which compares issuer and serial number, says it differs from
        /// m_sslCertificate. A file that fails to load returns false.
        /// </summary>
        public bool CheckCertificate(string fileName, string password)
        {

            X509Certificate2 Cert = null;

            try
            {
                Cert = new X509Certificate2(fileName, password,
                                            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[ERROR] X509Certificate2 Exception - " + ex.Message));
            }

            if (Cert != null)
            {
                if (!m_sslCertificate.Equals(Cert))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Loads the certificate file, keeps it as m_sslCertificate, takes the issuer CN as the SSL
        /// host name and makes sure the Root store holds it. Returns true only when a different
        /// store certificate with that issuer was replaced. A fresh install, an unchanged
        /// certificate and a load failure all return false.
        /// </summary>
        public bool InstallCertificate(string fileName, string password)
        {
            X509Certificate2 Cert = null;

            try
            {
                Cert = new X509Certificate2(fileName, password,
                                            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                m_sslCertificate = Cert;

            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[ERROR] X509Certificate2 Exception - " + ex.Message));
            }

            if (Cert != null)
            {
                string issuer = Cert.Issuer;
                // The CN is taken from the issuer, not the subject. For example, "CN=gw, O=Org"
                // splits into "CN=gw" and "O=Org", and gives "gw". With no CN part the host name
                // becomes empty.
                string[] splitString = issuer.Split(',');
                string CN = "";

                foreach (string item in splitString)
                {
                    string bak = item.Trim();
                    string[] ss = bak.Split('=');
                    if (ss[0] == "CN")
                    {
                        CN = ss[1];
                        break;
                    }
                }

                m_strSSLHostName = CN;

                // The store lookup uses the CN as the issuer name, so the store certificate found
                // is matched by issuer.
                X509Certificate2 fromStoreCert = GetCertificateFromStore(CN);

                if (fromStoreCert == null)
                {
                    // Nothing matched, so the loaded certificate is added. A failure is only
                    // logged, and the method still returns false.
                    X509Store newStore = new X509Store(m_storeName, m_storeLocation);
                    try
                    {
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] InstallCertificate() Not installed"));

                        newStore.Open(OpenFlags.ReadWrite);

                        newStore.Add(Cert);
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] InstallCertificate()Install"));

                    }
                    catch (Exception ex)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[EXCEPTION] InstallCertificate() 1 : {0}", ex.Message), SUB_LOG_TYPE.LOG_ERROR);
                    }
                    finally
                    {
                        newStore.Close();
                    }

                    return false;
                }

                // A different certificate from the same issuer is removed and the new one added.
                // True is returned even if the store operation failed, since exceptions here are
                // only logged.
                if (!fromStoreCert.Equals(Cert))
                {
                    X509Store newStore = new X509Store(m_storeName, m_storeLocation);
                    try
                    {
                        newStore.Open(OpenFlags.ReadWrite);
                        newStore.Remove(fromStoreCert);
                        newStore.Add(Cert);
                    }
                    catch (Exception ex)
                    {
                        LogManager.OutputDebugString(LOG_TYPE.COMM, this, 
                                                    string.Format("[EXCEPTION] InstallCertificate() 2 : {0}", ex.Message), SUB_LOG_TYPE.LOG_ERROR);
                    }
                    finally
                    {
                        newStore.Close();
                    }

                    return true;
                }

                LogManager.OutputDebugString(LOG_TYPE.COMM, this, string.Format("[INFO] InstallCertificate() - Certificate file was not changed."));

                return false;
            }

            return false;
        }

        /// <summary>
        /// Opens the store read-only and keeps the certificates valid at DateTime.Now whose issuer
        /// name matches certName. The first match is returned, or null when there is none or an
        /// exception is thrown. The store is closed in finally on every path, including the returns
        /// inside try.
        /// </summary>
        private X509Certificate2 GetCertificateFromStore(string certName)
        {
            X509Store certStore = new X509Store(m_storeName, m_storeLocation);
            try
            {
                certStore.Open(OpenFlags.ReadOnly);
                

                X509Certificate2Collection certCollection = certStore.Certificates;
                
                X509Certificate2Collection currentCerts = certCollection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                
                X509Certificate2Collection signingCerts = currentCerts.Find(X509FindType.FindByIssuerName, certName, false);

                if(signingCerts.Count == 0)
                {
                    return null;
                }

                return signingCerts[0];
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_TYPE.COMM, this,
                                                    string.Format("[EXCEPTION] GetCertificateFromStore() : {0}", ex.Message), SUB_LOG_TYPE.LOG_ERROR);

                return null;
            }
            finally
            {
                certStore.Close();
            }

        }
    }
}
