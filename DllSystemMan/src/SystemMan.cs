/*
 * Acts as a hub between other managers: it turns incoming requests into local handler calls or
 * forwards them, and routes their responses and events back. The constructor creates a media
 * provider and a preset-group controller, and registers one system input for each of four peer
 * manager types. Request sends each command either to a Req_ handler, to the media provider, or
 * unchanged to the DM manager through RequestEx. OnResponse and OnEvent handle a few commands at
 * once and put every other item, under a lock, on a shared queue for later handling. StartService
 * starts two worker threads and a one-shot web-server check timer, and Release stops them in turn
 * and then ends the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommonLib.IManager;
using CommonLib;

namespace DllSystemMan
{
    public partial class SystemMan : BaseMan
    {
        /// <summary>
        /// Release sets this false and then waits up to five seconds for the auto PTZ thread before
        /// aborting it.
        /// </summary>
        bool m_bAutoAbsPtzThread = false;
        Thread m_AutoAbsPtzThread = null;

        /// <summary>
        /// Same shutdown pattern as the PTZ flag: Release clears it, then joins the work thread
        /// with a five-second limit.
        /// </summary>
        bool m_bWorkThread = false;
        Thread m_WorkThread = null;

        List<AudioCapture> m_lstAudioCapture = new List<AudioCapture>();

        /// <summary>
        /// Supplied by the constructor; Request uses it to find a channel's time zone for time-list
        /// searches.
        /// </summary>
        DataCenterLib.MGDataCenter m_DataCenter = null;
        MediaProvider m_MedProvider = null;
        PresetGroupCtrlCenter m_PresetGrpCtrlCenter = null;

        LicenseManager m_LicenseManager = null;

        /// <summary>
        /// Created in StartService and fired once after m_nWebServerRestartPeriod, which is 12 ×
        /// 3,600,000 = 43,200,000 ms.
        /// </summary>
        System.Threading.Timer m_WebServerMgmtTimer = null;
        //12시간 주기로 웹서버 연결 상태 점검
        UInt32 m_nWebServerRestartPeriod = 12 * (1000 * 60 * 60);
        HashSet<Guid> m_hashPtzStartCamera = new HashSet<Guid>();
        /// <summary>
        /// Holds responses and events tagged RESPONSE or EVENT; every enqueue below locks on the
        /// queue object itself, so any reader must take the same lock.
        /// </summary>
        Queue<RecvData> m_qRecvData = new Queue<RecvData>();

        /// <summary>
        /// Status starts as SS_STOP and becomes SS_START only in StartService.
        /// </summary>
        public SystemMan(DataCenterLib.MGDataCenter dc)
            : base()
        {
            m_DataCenter = dc;

            m_nManType = MAN_TYPE.MG_MAN;
            m_nStatus = SERVICE_STATUS.SS_STOP;

            // The provider and the preset controller both get this instance, and Release later
            // tears them down.
            m_MedProvider = new MediaProvider(this, dc);
            m_PresetGrpCtrlCenter = new PresetGroupCtrlCenter(this);

            // One ISystemInput for each of DM, MD, PROXY and SM; ClearInput in Release removes
            // them again.
            AddInput(new ISystemInput(this, MAN_TYPE.DM_MAN));
            AddInput(new ISystemInput(this, MAN_TYPE.MD_MAN));
            AddInput(new ISystemInput(this, MAN_TYPE.PROXY_MAN));
            AddInput(new ISystemInput(this, MAN_TYPE.SM_MAN));
        }
        /// <summary>
        /// The finalizer calls Release without ending the process, so collecting an instance that
        /// was never explicitly stopped leaves the process running.
        /// </summary>
        ~SystemMan() { Release(false); }
        /// <summary>
        /// Shutdown runs in a fixed order: status, work thread, PTZ thread, timer, then provider
        /// and inputs. Each stage has its own try/catch, so an exception is logged and the later
        /// stages still run.
        /// </summary>
        public void Release(bool bExit = true)
        {
            m_nStatus = SERVICE_STATUS.SS_STOP;
            try 
            {
                if (m_WorkThread != null)
                {
                    m_bWorkThread = false;
                    // Join(5000) returns false after five seconds; only then is a still-living
                    // thread aborted and joined with no time limit.
                    if (!m_WorkThread.Join(5000))
                    {
                        if (m_WorkThread.IsAlive == true)
                        {
                            m_WorkThread.Abort();
                            m_WorkThread.Join();
                        }
                    }
                }
            }
            catch (Exception e) { LogLib.LogManager.OutputDebugString(string.Format("[EXCEPTION] Release : {0}\n{1}", e.Message, e.StackTrace)); }

            try 
            {
                if (m_AutoAbsPtzThread != null) 
                {
                    m_bAutoAbsPtzThread = false;
                    if (!m_AutoAbsPtzThread.Join(5000)) 
                    {
                        if (m_AutoAbsPtzThread.IsAlive == true)
                        {
                            m_AutoAbsPtzThread.Abort();
                            m_AutoAbsPtzThread.Join();
                        }
                    }
                }
            }
            catch (Exception e) { LogLib.LogManager.OutputDebugString(string.Format("[EXCEPTION] Release : {0}\n{1}", e.Message, e.StackTrace)); }

            try 
            {
                if (m_WebServerMgmtTimer != null) 
                {
                    // Dispose(WaitHandle) signals the handle once any running timer callback has
                    // finished. WaitOne therefore blocks until TimerWebServerMgmt is done before
                    // the provider and inputs are released below.
                    System.Threading.WaitHandle wait_handle = new AutoResetEvent(false);
                    m_WebServerMgmtTimer.Dispose(wait_handle);
                    wait_handle.WaitOne();
                    wait_handle.Close();
                    m_WebServerMgmtTimer = null;
                }
            }
            catch (Exception e) { LogLib.LogManager.OutputDebugString(string.Format("[EXCEPTION] Release : {0}\n{1}", e.Message, e.StackTrace)); }

            // These four calls share one try block, so an exception from m_MedProvider.Release
            // skips the preset controller, ClearInput and ClearInputSink.
            try
            {
                m_MedProvider.Release();
                m_PresetGrpCtrlCenter.Dispose();
                ClearInput();
                ClearInputSink();
            }
            catch (Exception e) { LogLib.LogManager.OutputDebugString(string.Format("[EXCEPTION] Release : {0}\n{1}", e.Message, e.StackTrace)); }

            // Release ends the process here unless called with bExit false (the finalizer), so
            // StopService and any other caller never return; anything that must be saved or
            // flushed has to happen before this line. This object's finalizer is taken off first,
            // so the exit, which runs the finalizers still pending, does not run its Release again.
            GC.SuppressFinalize(this);
            if (bExit)
                System.Environment.Exit(0);
        }

        /// <summary>
        /// Marks the service started and runs the start request directly before any thread exists.
        /// Then it launches both threads, does one web-server check and arms the timer. It returns
        /// 0 in every case.
        /// </summary>
        public override int StartService()
        {
            m_nStatus = SERVICE_STATUS.SS_START;

            // Calls the handler directly with a fresh CMD_SERVICE_START request instead of going
            // through Request, so DisplayRequestLog is not called for it.
            Req_ServiceStart(new RequestObj(REQ_TYPE.CMD_SERVICE_START));

            ThreadStart ts = new ThreadStart(ThreadWork);
            m_WorkThread = new Thread(ts);
            // The run flag is set before Start; if it were set afterwards, a thread that checks it
            // right away would see false.
            m_bWorkThread = true;
            m_WorkThread.Name = "WorkThread";
            m_WorkThread.Start();

            ThreadStart ats = new ThreadStart(ThreadGetAutoAbsPtz);
            m_AutoAbsPtzThread = new Thread(ats);
            m_bAutoAbsPtzThread = true;
            m_AutoAbsPtzThread.Name = "GetAutoAbsPtz";
            m_AutoAbsPtzThread.Start();

            // common service 의 bService를 .Net Service Name으로 사용하기 위함.
            CommonLib.CommUtil.SetServiceName("MG");

            // This runs one check synchronously at startup; the timer only covers later checks.
            CheckWebServerHTTPPort(false);
            //12시간 주기로 웹서버 연결 상태 점검
            m_WebServerMgmtTimer = new System.Threading.Timer(TimerWebServerMgmt);
            // Due time 43,200,000 ms with period 0 makes the callback run once; it does not repeat
            // unless Change is called again.
            m_WebServerMgmtTimer.Change(m_nWebServerRestartPeriod, 0);

            return 0;
        }

        public override int StopService()
        {
            Release();
            return 0;
        }

        /// <summary>
        /// Each call creates and registers a new IViewInputSink for the input's ManType. Accepting
        /// the same input twice therefore adds two sinks.
        /// </summary>
        public override int AcceptInput(IManInput Input)
        {
            IManInputSink SinkPtr = new IViewInputSink(this, Input.ManType);
            AddInputSink(SinkPtr);

            SinkPtr.AcceptInput(Input);

            return 0;
        }

        /// <summary>
        /// Logs the request, then dispatches on m_nCommand. Commands with no case reach the default
        /// and return RET_OK without being handled or forwarded.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            DisplayRequestLog(ReqObj);

            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.CMD_SERVICE_START:
                    return Req_ServiceStart(ReqObj);
                case REQ_TYPE.CMD_SERVICE_STOP:
                    return Req_ServiceStop(ReqObj);
                case REQ_TYPE.CMD_HEART_BEAT:
                    return Req_HeartBeat(ReqObj);
                case REQ_TYPE.CMD_LOGIN:
                    return Req_LogIn(ReqObj);
                case REQ_TYPE.CMD_LOGOUT:
                    return Req_LogOut(ReqObj);
                case REQ_TYPE.CMD_LOGOUT_SESSION:
                    return Req_LogOutSession(ReqObj);

                case REQ_TYPE.CMD_ADD_OBJECT:
                    // Passed by ref so the handler can replace the caller's request object with
                    // the one it returns.
                    return Req_AddObject(ref ReqObj);
                case REQ_TYPE.CMD_DELETE_OBJECT:
                    return Req_DeleteObject(ReqObj);
                case REQ_TYPE.CMD_UPDATE_OBJECT:
                    return Req_UpdateObject(ReqObj);
                case REQ_TYPE.CMD_GET_OBJECT:
                    return Req_GetObject(ref ReqObj);

                case REQ_TYPE.CMD_DEVICE_CONNECT:
                    return Req_DeviceConnect(ReqObj);
                case REQ_TYPE.CMD_DEVICE_DISCONNECT:
                    return Req_DeviceDisConnect(ReqObj);
                case REQ_TYPE.CMD_CAMERA_AUTO_SCAN:
                    return Req_DeviceAutoScan(ReqObj);
                case REQ_TYPE.CMD_CAMERA_IP_INSTALL:
                    return Req_DeviceIpInstall(ReqObj);
                case REQ_TYPE.CMD_DEVICE_RECORD_START:
                case REQ_TYPE.CMD_DEVICE_RECORD_STOP:
                    return Req_DeviceRecord(ReqObj);
                case REQ_TYPE.CMD_DEVICE_SETTING_GENERAL:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_MEDIA_OPEN:
                    return Req_MediaOpen(ref ReqObj);
                case REQ_TYPE.CMD_MEDIA_CLOSE:
                    // A close with SUBCMD_CLOSE_MAINSUB goes to the DM manager, and OnResponse
                    // handles its response at once. Any other close is handled locally.
                    if (ReqObj.m_nSubCommand != SUB_REQ_TYPE.SUBCMD_CLOSE_MAINSUB)
                        return Req_MediaClose(ReqObj);
                    else
                        return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_MEDIA_CONTROL:
                    return Req_MediaControl(ReqObj);
                case REQ_TYPE.CMD_MEDIA_TALK:
                    return Req_MediaTalk(ReqObj);

                case REQ_TYPE.CMD_STORAGE_SETTING_GENERAL:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_SEARCH_OPEN:
                    return Req_SearchAuthority(ReqObj);
                case REQ_TYPE.CMD_SEARCH_CLOSE:
                case REQ_TYPE.CMD_RECORD_LIST:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_TIMELIST_OPEN:
                    // Runs only when the first data item's exact type is SearchTime, since a
                    // GetType comparison does not match subclasses. An empty list or another type
                    // skips straight to forwarding.
                    if ((ReqObj.m_lstData.Count > 0) && (ReqObj.m_lstData[0].GetType() == typeof(CommonLib.Control.SearchTime)))
                    {
                        CommonLib.Control.SearchTime st = (CommonLib.Control.SearchTime)ReqObj.m_lstData[0];
                        // If the channel is not found, the bDST flags stay as the client sent them
                        // and the request is still forwarded.
                        CommonLib.BaseUnit bu = m_DataCenter.GetChannel(st.Uuid);
                        if (bu != null)
                        {
                            // The start and end fields must make a valid date. They are judged
                            // separately, so a range that crosses a daylight-saving change gets
                            // different bDST values.
                            DateTime tiStart = new DateTime(st.m_tStart.wYear, st.m_tStart.wMonth, st.m_tStart.wDay, st.m_tStart.wHour, st.m_tStart.wMinute, st.m_tStart.wSecond, DateTimeKind.Utc);
                            // The channel must be a BaseComponent, or this cast throws.
                            if (((CommonLib.Channels.BaseComponent)bu).m_TimeZone.IsDaylightSavingTime(tiStart))
                            {
                                st.m_tStart.bDST = 1;
                            }
                            else
                            {
                                st.m_tStart.bDST = 0;
                            }
                            DateTime tiEnd = new DateTime(st.m_tEnd.wYear, st.m_tEnd.wMonth, st.m_tEnd.wDay, st.m_tEnd.wHour, st.m_tEnd.wMinute, st.m_tEnd.wSecond, DateTimeKind.Utc);
                            if (((CommonLib.Channels.BaseComponent)bu).m_TimeZone.IsDaylightSavingTime(tiEnd))
                            {
                                st.m_tEnd.bDST = 1;
                            }
                            else
                            {
                                st.m_tEnd.bDST = 0;
                            }
                        }
                    }
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_TIMELIST_CLOSE:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_PLAY:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_PTZ_CONTROL:
                    return Req_PtzControl(ref ReqObj);

                case REQ_TYPE.CMD_SW_UPLOAD:
                    return Req_SwUpload(ReqObj);
                case REQ_TYPE.CMD_CONFIG_INITIALIZE:
                    return Req_ConfigInitialize(ReqObj);

                case REQ_TYPE.CMD_CONFIG_IMPORT:
                    return Req_ConfigImport(ReqObj);
                case REQ_TYPE.CMD_CONFIG_EXPORT:
                    return Req_ConfigExport(ReqObj);

                case REQ_TYPE.CMD_MEDIA_SERVER_CONFIG:
                    return Req_MediaServerConfig(ReqObj);

                case REQ_TYPE.CMD_VIDEO_PROFILE:
                    return Req_VideoProfile(ReqObj);
                case REQ_TYPE.CMD_DEFOG:
                    return Req_Defog(ReqObj);

                case REQ_TYPE.CMD_CAMERA_CONNECT:
                    return Req_CameraConnect(ReqObj);
                case REQ_TYPE.CMD_CAMERA_DISCONNECT:
                    return Req_CameraDisconnect(ReqObj);

                case REQ_TYPE.CMD_GET_SNMP:
                    return Req_GetSnmp(ReqObj);
                case REQ_TYPE.CMD_TALK_ACTION:
                    return Req_TalkAction(ReqObj);
                case REQ_TYPE.CMD_DSP_LOG_STATUS_RATE:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_DSP_LOG_MODIFY:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_DELETE_CHANNEL_RECORD:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                //PLAY
                case REQ_TYPE.CMD_DASHER_PLAY_OPEN:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_DASHER_PLAY_CONTROL:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_DASHER_PLAY_PAUSE_RESUME:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                case REQ_TYPE.CMD_DASHER_PLAY_CLOSE:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_UPDATE_LICENSE:
                    return Req_UpdateLicense(ref ReqObj);

                // METADATA
                case REQ_TYPE.CMD_METADATA_OPEN:
                    // Metadata requests go straight to the media provider.
                    return m_MedProvider.Req_MetadataOpen(ref ReqObj);
                case REQ_TYPE.CMD_METADATA_CLOSE:
                    return m_MedProvider.Req_MetadataClose(ReqObj);

                case REQ_TYPE.CMD_DDNS_GET_STATUS:
                case REQ_TYPE.CMD_DDNS_UPDATE_LIST:
                case REQ_TYPE.CMD_DDNS_UPDATE_SERVER:
                case REQ_TYPE.CMD_DDNS_NATPMP_GET_STATUS_LIST:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_ALARM_MANUAL:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                //Upnp
                case REQ_TYPE.CMD_UPNP_NAT_FORWARD:
                        return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                case REQ_TYPE.CMD_WEB_CONNECT_STATUS:
                    {
                        return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);
                    }
                // RTSP
                case REQ_TYPE.CMD_GET_RTSP_AUTHORITY:
                    return Req_RtspAuthority(ReqObj);
                case REQ_TYPE.CMD_UPDATE_RTSP_INFO:
                    return Req_RtspInfo(ReqObj);

                //System User
                case REQ_TYPE.CMD_SET_MULTI_PASSWORD:
                    return RequestEx(ref ReqObj, MAN_TYPE.DM_MAN);

                default: break;
            }

            return RET_CODE.RET_OK;
        }

        /// <summary>
        /// Service stop, media control, main-sub media close and heartbeat responses run Response
        /// on the caller's thread. Every other response is queued, so the caller returns without
        /// waiting for it to be processed.
        /// </summary>
        public override int OnResponse(RequestObj ResObj)
        {
            if (ResObj.m_nCommand == REQ_TYPE.CMD_SERVICE_STOP ||
                            ResObj.m_nCommand == REQ_TYPE.CMD_MEDIA_CONTROL ||
                            (ResObj.m_nCommand == REQ_TYPE.CMD_MEDIA_CLOSE && ResObj.m_nSubCommand == SUB_REQ_TYPE.SUBCMD_CLOSE_MAINSUB) ||
                            ResObj.m_nCommand == REQ_TYPE.CMD_HEART_BEAT)
            {
                Response(ResObj);
            }
            else
            {
                // The lock matches the one in OnEvent, since both enqueue onto the same queue.
                lock (m_qRecvData)
                {
                    m_qRecvData.Enqueue(new RecvData(RECV_DATA_TYPE.RESPONSE, ResObj));
                }
            }

            return RET_CODE.RET_OK;
        }

        /// <summary>
        /// Service stop and media-state events are dispatched at once; all others are queued as
        /// EVENT items.
        /// </summary>
        public override int OnEvent(EventObj EvtObj)
        {
            if (EvtObj.m_nCommand == EVENT_TYPE.CODE_SERVICE_STOP || EvtObj.m_nCommand == EVENT_TYPE.CODE_MEDIA_STATE)
            {
                Event(EvtObj);
            }
            else
            {
                lock (m_qRecvData)
                {
                    m_qRecvData.Enqueue(new RecvData(RECV_DATA_TYPE.EVENT, EvtObj));
                }
            }

            return RET_CODE.RET_OK;
        }


        /// <summary>
        /// Dispatches a response by command. Some cases return their handler's result directly, and
        /// the rest set nRet. An exception is logged and nRet is returned as it stood, which is
        /// RET_OK unless a handler had already set it.
        /// </summary>
        public int Response(RequestObj ResObj)
        {
            int nRet = RET_CODE.RET_OK;

            try 
            {
                switch (ResObj.m_nCommand)
                {
                    // Auto-scan responses share the device-connect handler.
                    case REQ_TYPE.CMD_DEVICE_CONNECT:
                    case REQ_TYPE.CMD_CAMERA_AUTO_SCAN:
                        nRet = Res_DeviceConnect(ResObj);
                        break;
                    case REQ_TYPE.CMD_DEVICE_DISCONNECT:
                        nRet = Res_DeviceDisConnect(ResObj);
                        break;
                    // No handler; the response is accepted and RET_OK is returned.
                    case REQ_TYPE.CMD_DEVICE_SETTING_GENERAL:
                        break;
                    case REQ_TYPE.CMD_DEVICE_RECORD_START:
                    case REQ_TYPE.CMD_DEVICE_RECORD_STOP:
                        nRet = Res_DeviceRecord(ResObj);
                        break;
                    case REQ_TYPE.CMD_ADD_OBJECT:
                        nRet = Res_AddObject(ResObj);
                        break;
                    case REQ_TYPE.CMD_DELETE_OBJECT:
                        {
                            // Only device, device-channel and camera-group deletes have handlers;
                            // other delete subcommands return RET_OK.
                            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.SUBCMD_DELETE_DEVICE || ResObj.m_nSubCommand == SUB_REQ_TYPE.SUBCMD_DELETE_DEVICE_CHANNEL)
                            {
                                nRet = Res_DeviceDisConnect(ResObj);
                            }
                            else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.SUBCMD_DELETE_CAMERA_GROUP)
                            {
                                nRet = Res_CameraDelete(ResObj);
                            }
                        }
                        break;
                    case REQ_TYPE.CMD_UPDATE_OBJECT:
                        nRet = Res_UpdateObject(ResObj);
                        break;
                    case REQ_TYPE.CMD_GET_OBJECT:
                        nRet = Res_GetObject(ResObj);
                        break;
                    case REQ_TYPE.CMD_MEDIA_OPEN:
                        nRet = m_MedProvider.Res_MediaOpen(ResObj);
                        break;
                    case REQ_TYPE.CMD_MEDIA_CLOSE:
                        nRet = m_MedProvider.Res_MediaClose(ResObj);
                        break;
                    case REQ_TYPE.CMD_METADATA_OPEN:
                        nRet = m_MedProvider.Res_MetadataOpen(ResObj);
                        break;
                    case REQ_TYPE.CMD_METADATA_CLOSE:
                        nRet = m_MedProvider.Res_MetadataClose(ResObj);
                        break;
                    case REQ_TYPE.CMD_MEDIA_CONTROL:
                        nRet = m_MedProvider.Res_MediaControl(ResObj);
                        break;
                    case REQ_TYPE.CMD_MEDIA_TALK:
                        // m_nParam 1 selects the talk-control handler. Otherwise the status
                        // handler runs only when PeekLastManType is not MAN_UNKNOWN, and if it is,
                        // the response is dropped with RET_OK.
                        if(ResObj.m_nParam == 1) 
                        {
                            return Res_MediaTalkControl(ResObj);
                        }
                        else if(ResObj.PeekLastManType() != MAN_TYPE.MAN_UNKNOWN) 
                        {
                            return Res_MediaTalkStatus(ResObj);
                        }
                        return RET_CODE.RET_OK;
                    case REQ_TYPE.CMD_PLAY:  
                    case REQ_TYPE.CMD_PLAY_X:
                        {
                            // Play responses are passed on only when PeekLastManType gives a known
                            // manager type; otherwise they are dropped.
                            if(ResObj.PeekLastManType() != MAN_TYPE.MAN_UNKNOWN) 
                            {
                                return OnResponseEx(ResObj);
                            }
                            return RET_CODE.RET_OK;
                        }
                    case REQ_TYPE.CMD_PTZ_CONTROL:
                        return Res_PtzControl(ResObj);                        
                    case REQ_TYPE.CMD_ALARM_MANUAL:
                        return Res_AlarmOutCtrl(ResObj);
                    case REQ_TYPE.CMD_SEARCH_OPEN:
                    case REQ_TYPE.CMD_SEARCH_CLOSE:
                    case REQ_TYPE.CMD_TIMELIST_OPEN:
                        nRet = OnResponseEx(ResObj);
                        break;
                    case REQ_TYPE.CMD_GET_RTSP_AUTHORITY:                    
                        return OnResponseEx(ResObj);
                    case REQ_TYPE.CMD_UPDATE_RTSP_INFO:
                        return OnResponseEx(ResObj);                    
                    case REQ_TYPE.CMD_DELETE_CHANNEL_RECORD:
                        {
                            // The same object is changed to CMD_DELETE_CHANNEL_RECORD_END and sent
                            // to the SM manager, so the caller sees the new command. RequestEx's
                            // result is ignored and RET_OK is returned.
                            ResObj.m_nCommand = REQ_TYPE.CMD_DELETE_CHANNEL_RECORD_END;
                            RequestEx(ref ResObj, MAN_TYPE.SM_MAN);
                        }
                        break;
                    //CMD_CAMERA_AUTO_SCAN -> CMD_DEVICE_CONNECT 에 대한 응답으로 명령이 변경되어도 처리해야 된다.
                    case REQ_TYPE.CMD_CAMERA_CONNECT:
                        nRet = Res_CameraConnect(ResObj);
                        break;
                    case REQ_TYPE.CMD_CAMERA_DISCONNECT:
                        nRet = Res_CameraDisconnect(ResObj);
                        break;
                    case REQ_TYPE.CMD_GET_SNMP:
                        nRet = Res_GetSnmp(ResObj);
                        break;
                    case REQ_TYPE.CMD_STORAGE_SETTING_GENERAL:
                        nRet = OnResponseEx(ResObj);
                        break;
                    case REQ_TYPE.CMD_MEDIA_SERVER_CONFIG:
                        {
                            nRet = Res_MediaServerConfig(ResObj);
                        }
                        break;
                    case REQ_TYPE.CMD_VIDEO_PROFILE:
                        nRet = OnResponseEx(ResObj);
                        break;
                    case REQ_TYPE.CMD_DEFOG:
                    case REQ_TYPE.CMD_VIDEO_PROFILE_GET:
                    case REQ_TYPE.CMD_BLC:
                    case REQ_TYPE.CMD_DAYNIGHT:
                        nRet = OnResponseEx(ResObj);
                        break;
                    // PLAY DASHER
                    case REQ_TYPE.CMD_DASHER_PLAY_OPEN:
                    case REQ_TYPE.CMD_DASHER_PLAY_CONTROL:
                    case REQ_TYPE.CMD_DASHER_PLAY_PAUSE_RESUME:
                    case REQ_TYPE.CMD_DASHER_PLAY_CLOSE:
                    case REQ_TYPE.CMD_UPDATE_LICENSE:
                    case REQ_TYPE.CMD_DSP_LOG_ALARM_RECORD:
                    case REQ_TYPE.CMD_DSP_LOG_MODIFY_ALARM_RECORD:
                    case REQ_TYPE.CMD_DSP_LOG_ALARM_OUT_MODIFY:
                    case REQ_TYPE.CMD_DSP_LOG_ALARM_RECORD_LIST:
                    case REQ_TYPE.CMD_DSP_LOG_STATUS_RATE:
                    case REQ_TYPE.CMD_DSP_LOG_MODIFY:
                    case REQ_TYPE.CMD_DDNS_GET_STATUS:
                    case REQ_TYPE.CMD_DDNS_UPDATE_LIST:
                    case REQ_TYPE.CMD_DDNS_UPDATE_SERVER:
                    case REQ_TYPE.CMD_DDNS_NATPMP_GET_STATUS_LIST:                
                    case REQ_TYPE.CMD_TALK_ACTION:
                    case REQ_TYPE.CMD_UPNP_REQUEST_STATUS:
                    case REQ_TYPE.CMD_SNAPSHOT:
                    case REQ_TYPE.CMD_API_RECORD:
                    case REQ_TYPE.CMD_HANWHA_TYPEA_CAMERA_USER_CREATE:
                    case REQ_TYPE.CMD_HANWHA_TYPEA_CAMERA_USER_DELETE:
                    case REQ_TYPE.CMD_HANWHA_TYPEA_CAMERA_USER_UPDATE:
                    case REQ_TYPE.CMD_HANWHA_TYPEA_CAMERA_USER_LIST_GET:
                        nRet = OnResponseEx(ResObj);
                        break;
                    case REQ_TYPE.CMD_DDNS_REGISTER_FROM_LOGIN:
                        nRet = Res_DdnsRegister(ResObj);
                        break;
                    case REQ_TYPE.CMD_SET_MULTI_PASSWORD:
                        nRet = Res_SetMultiPassword(ResObj);
                        break;
                    default:
                        // Commands without their own case still go to OnResponseEx rather than
                        // being dropped.
                        nRet = OnResponseEx(ResObj);
                        break;
                }
            }
            catch (Exception e) { LogLib.LogManager.OutputDebugString(1, this, string.Format("[EXCEPTION] Response : {0}\n{1}", e.Message, e.StackTrace)); }

            return nRet;
        }
    }
}
