using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;
using DataCenterLib;
using DataManMSLib;
using LogLib;
using XnsSdk;

namespace DllDeviceMan
{
    ///<summary>
    /// DeviceCenter is the core of DeviceMan: it holds one DeviceSession per connected device and
    /// carries the system's requests to the devices through the camera SDK (xns_*). The SDK answers
    /// each request later through the response callback with the request's id (XnsReqData keeps the
    /// waiting RequestObj); its video and event callbacks become MediaObj and EventObj for the
    /// system. A device's cameras are registered in the data center when it connects, each one
    /// under the device with its channel number as OID.
    ///</summary>
    public partial class DeviceCenter
    {
        private const int XNS_TIMEOUT = 3000;

        private MGDataCenter m_DataCenter;
        private DeviceMan m_DevMan;
        private MediaCenter m_MedCen;

        private Dictionary<Guid, DeviceSession> m_dicDevSess = new Dictionary<Guid, DeviceSession>();
        private Dictionary<uint, XnsReqData> m_dicReqData = new Dictionary<uint, XnsReqData>();
        // agent media id -> the SDK's media handle of the stream
        private Dictionary<uint, uint> m_dicMediaHandle = new Dictionary<uint, uint>();
        private int m_nSeqID = 0;

        // The SDK holds pointers to these; they must live as long as the SDK calls them.
        private Dele_OnResponse m_DeleOnResponse;
        private Dele_OnEvent m_DeleOnEvent;
        private Dele_OnVideo m_DeleOnVideo;
        private Dele_OnAudio m_DeleOnAudio;
        private Dele_OnLog m_DeleOnLog;

        public unsafe DeviceCenter(MGDataCenter dc, DeviceMan DevMan)
        {
            m_DataCenter = dc;
            m_DevMan = DevMan;
            m_MedCen = new MediaCenter(DevMan, this, dc);

            m_DeleOnResponse = new Dele_OnResponse(OnXnsResponse);
            m_DeleOnEvent = new Dele_OnEvent(OnXnsEvent);
            m_DeleOnVideo = new Dele_OnVideo(OnXnsVideo);
            m_DeleOnAudio = new Dele_OnAudio(OnXnsAudio);
            m_DeleOnLog = new Dele_OnLog(OnXnsLog);
            Xns.xns_initialize(Marshal.GetFunctionPointerForDelegate(m_DeleOnResponse), Marshal.GetFunctionPointerForDelegate(m_DeleOnEvent),
                               Marshal.GetFunctionPointerForDelegate(m_DeleOnVideo), Marshal.GetFunctionPointerForDelegate(m_DeleOnAudio),
                               Marshal.GetFunctionPointerForDelegate(m_DeleOnLog), XNS_TIMEOUT);
            InitMediaServer();
        }

        public uint GetNextSeqID()
        {
            return (uint)Interlocked.Increment(ref m_nSeqID);
        }

        public void Release()
        {
            DeleteAllDeviceSession();
            m_MedCen.Release();
        }

        /// <summary>
        /// Turns the delivery of device events on or off, for the device whose SDK handle is
        /// nCnxID, or for every device when it is 0.
        /// </summary>
        public void Req_CallbackEvent(bool bOn, int nCnxID)
        {
            foreach (DeviceSession pSess in GetDeviceSessionList())
            {
                if (nCnxID == 0 || pSess.m_nCnxID == (uint)nCnxID)
                    pSess.m_bEventOn = bOn;
            }
        }

        public void DeleteAllDeviceSession()
        {
            foreach (DeviceSession pSess in GetDeviceSessionList())
            {
                if (pSess is MsDeviceSession)
                    CloseMsDeviceSession((MsDeviceSession)pSess);
                else
                    Xns.xns_disconnect(pSess.m_nCnxID);
                pSess.Dispose();
            }
            lock (m_dicDevSess)
            {
                m_dicDevSess.Clear();
            }
            lock (m_dicMediaHandle)
            {
                m_dicMediaHandle.Clear();
            }
            m_MedCen.DeleteAllMediaSession();
        }

        #region Requests

        /// <summary>
        /// Connects the device (item 0) at its control address. The reply, once the device has
        /// answered, carries the device and its cameras; a device that does not answer is answered
        /// with ERR_NOTCONNECT.
        /// </summary>
        public int Req_DeviceConnect(RequestObj ReqObj)
        {
            BaseComponent pDevice = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as BaseComponent : null;
            if (pDevice == null)
            {
                ReqObj.m_nResCode = RES_CODE.INVALID_DATA;
                return m_DevMan.OnResponseEx(ReqObj);
            }

            // A device connected before is connected anew.
            DeviceSession pOld = RemoveDeviceSession(pDevice.Uuid);
            if (pOld != null)
                CloseDeviceSession(pOld);

            string strAddress;
            ushort nPort;
            pDevice.NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL, out strAddress, out nPort);
            string strPassword = pDevice.NetInfo.m_arrAdditionalPassword[0] ?? "";
            if (IsMediaServer(pDevice))
                return Req_MsDeviceConnect(ReqObj, pDevice, strAddress, nPort, strPassword);

            uint nSeqID = AddReqData(Xns.XNS_CMD_CONNECT, ReqObj);
            uint hDevice = Xns.xns_connect(nSeqID, strAddress, nPort, "admin", strPassword);
            DeviceSession pSess = new DeviceSession(hDevice, m_MedCen, pDevice.Uuid, strAddress, nPort);
            lock (m_dicDevSess)
            {
                m_dicDevSess[pDevice.Uuid] = pSess;
            }
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ] Req_DeviceConnect UUID({0}) {1}:{2} CNX({3})", pDevice.Uuid, strAddress, nPort, hDevice));
            return 0;
        }

        /// <summary>
        /// Disconnects the device (item 0) and closes its streams; a delete also takes the device
        /// and its cameras out of the data center. Answered at once.
        /// </summary>
        public int Req_DeviceDisConnect(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
                return -1;

            Guid DeviceUuid = ReqObj.m_lstData[0].Uuid;
            DeviceSession pSess = RemoveDeviceSession(DeviceUuid);
            if (pSess != null)
                CloseDeviceSession(pSess);

            if (ReqObj.m_nCommand == REQ_TYPE.DELETE_OBJECT)
            {
                m_DataCenter.DeleteObjectStatusByParant(DeviceUuid);
                m_DataCenter.DeleteChannelWithSubChannels(DeviceUuid);
            }

            ReqObj.m_nResCode = pSess != null ? RES_CODE.RES_SUCCESS : RES_CODE.TARGET_NOT_EXIST;
            return m_DevMan.OnResponseEx(ReqObj);
        }

        /// <summary>
        /// A camera found by a scan and registered before (item 0) is taken out again.
        /// </summary>
        public int Req_CameraDelete(RequestObj ReqObj)
        {
            Guid CameraUuid = ReqObj.m_lstData[0].Uuid;
            foreach (MediaSession pMedia in m_MedCen.GetMediaSessionList(CameraUuid))
                m_MedCen.CloseMediaSession(pMedia.m_nMediaID);
            m_DataCenter.DeleteChannelWithEntity(CameraUuid);
            return m_DevMan.OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Sends the discovery datagram (to DeviceScanAddress:DeviceScanPort) and reports the
        /// devices that answer within m_nScanWaitTime tenths of a second to the system as found
        /// devices (DATA_UPDATE / UPDATE_MEDIA_STATE, m_nParam2 Discovery), one DeviceIpInstall each.
        /// </summary>
        public void Req_DeviceAutoScan(RequestObj ReqObj)
        {
            DeviceIpScan scan = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as DeviceIpScan : null;
            uint nWait = scan != null ? scan.m_nScanWaitTime : 10;
            string strAddress = SystemConfig.GetValue("DeviceScanAddress", "255.255.255.255");
            int nPort = int.Parse(SystemConfig.GetValue("DeviceScanPort", "4602"));

            EventObj EvtObj = new EventObj(EVENT_TYPE.DATA_UPDATE, SUB_EVENT_TYPE.UPDATE_MEDIA_STATE);
            EvtObj.m_nParam2 = (int)EDataTransType.Discovery;
            foreach (string strFound in Xns.xns_search_device(strAddress, nPort, (int)nWait * 100))
            {
                DeviceIpInstall found = new DeviceIpInstall();
                found.m_strDeviceName = Xns.Field(strFound, "name") ?? "";
                found.m_strModelName = Xns.Field(strFound, "model") ?? "";
                found.m_strMacAddress = Xns.Field(strFound, "mac") ?? "";
                found.m_strIPAddress = Xns.Field(strFound, "ip") ?? "";
                ushort.TryParse(Xns.Field(strFound, "port"), out found.m_nPort);
                EvtObj.m_lstData.Add(found);
            }
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[INFO] Req_DeviceAutoScan : {0} device(s) found", EvtObj.m_lstData.Count));
            m_DevMan.OnEvent(EvtObj);
        }

        /// <summary>
        /// Opens the camera's stream (MediaReq, item 0) at its device; answered when the device has.
        /// A playback opens the recordings of its time range (m_lstTime[0], UTC).
        /// </summary>
        public int Req_MediaOpen(RequestObj ReqObj)
        {
            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
            uint nChannel;
            string strOID;
            MsDeviceSession pMsSess = GetMsCameraDevice(MedReq.Uuid, out strOID);
            if (pMsSess != null)
                return Req_MsMediaOpen(ReqObj, pMsSess, strOID);
            DeviceSession pSess = GetCameraDevice(MedReq.Uuid, out nChannel);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            if (MedReq.m_nStreamType == STREAM_TYPE.MED_PLAYBACK && MedReq.m_lstTime.Count > 0)
            {
                DateTime tFrom = ToDateTime(MedReq.m_lstTime[0].m_tStart), tTo = ToDateTime(MedReq.m_lstTime[0].m_tEnd);
                return Send(ReqObj, Xns.XNS_CMD_OPEN_MEDIA, nSeqID => Xns.xns_open_playback(nSeqID, pSess.m_nCnxID, nChannel, tFrom, tTo));
            }
            return Send(ReqObj, Xns.XNS_CMD_OPEN_MEDIA, nSeqID => Xns.xns_open_media(nSeqID, pSess.m_nCnxID, nChannel, MedReq.m_nProfile));
        }

        /// <summary>
        /// Stops the stream of the agent media id at the device.
        /// </summary>
        public int Req_MediaClose(RequestObj ReqObj)
        {
            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
            uint hMedia;
            MediaSession pMedia = m_MedCen.GetMediaSession(MedReq.m_nAgentMID);
            string strOID;
            MsDeviceSession pMsSess = pMedia != null ? GetMsCameraDevice(pMedia.m_Uuid, out strOID) : null;
            m_MedCen.DeleteMediaSession(MedReq.m_nAgentMID);
            lock (m_dicMediaHandle)
            {
                if (m_dicMediaHandle.TryGetValue(MedReq.m_nAgentMID, out hMedia))
                    m_dicMediaHandle.Remove(MedReq.m_nAgentMID);
            }
            if (hMedia == 0)
            {
                ReqObj.m_nResCode = RES_CODE.TARGET_NOT_EXIST;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            if (pMsSess != null)
            {
                DataManager.DM.RequestMediaClose((int)pMsSess.m_nCnxID, hMedia, DataManager.DM.Sequence);
                ReqObj.m_nResCode = RES_CODE.RES_SUCCESS;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            return Send(ReqObj, Xns.XNS_CMD_CLOSE_MEDIA, nSeqID => Xns.xns_close_media(nSeqID, hMedia));
        }

        /// <summary>
        /// Starts or stops the audio of the camera's stream of the control's type and profile at the
        /// device (MediaCtrl, item 0: START or STOP); a live stream's audio then comes as its frames.
        /// Other controls are refused.
        /// </summary>
        public int Req_MediaControl(RequestObj ReqObj)
        {
            MediaCtrl Ctrl = (MediaCtrl)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = GetCameraDevice(Ctrl.Uuid, out nChannel);
            MediaSession pMedia = m_MedCen.GetMediaSessionList(Ctrl.Uuid).Find(m => m.m_nStreamType == Ctrl.m_nStreamType && m.m_nVideoProfile == Ctrl.m_nProfile);
            if (Ctrl.m_nControl != MEDIA_CONTROL.START && Ctrl.m_nControl != MEDIA_CONTROL.STOP)
                ReqObj.m_nResCode = RES_CODE.BADREQUEST;
            else if (pSess == null || pSess is MsDeviceSession || pMedia == null)
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
            else
                return Send(ReqObj, Xns.XNS_CMD_LISTEN, nSeqID => Xns.xns_listen(nSeqID, pMedia.m_nSessID, Ctrl.m_nControl == MEDIA_CONTROL.START));
            return m_DevMan.OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Sends the PTZ command (PtzCtrl) to the camera: "command action x y z speed [preset]" (a preset tour's preset: m_lstItem[0]).
        /// </summary>
        public int Req_PtzControl(RequestObj ReqObj)
        {
            PtzCtrl ptz = (PtzCtrl)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = GetCameraDevice(ptz.Uuid, out nChannel);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            string strCommand = string.Format("{0} {1} {2} {3} {4} {5}{6}", ptz.m_nCommand, ptz.m_nAction, ptz.m_nX, ptz.m_nY, ptz.m_nZ, ptz.m_nSpeed, ptz.m_lstItem.Count > 0 ? " " + ptz.m_lstItem[0].m_nIndex : "");
            return Send(ReqObj, Xns.XNS_CMD_PTZ, nSeqID => Xns.xns_ptz(nSeqID, pSess.m_nCnxID, nChannel, strCommand));
        }

        /// <summary>
        /// Starts or stops recording on the camera (MediaCtrl).
        /// </summary>
        public int Req_DeviceRecord(RequestObj ReqObj)
        {
            MediaCtrl Ctrl = (MediaCtrl)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = GetCameraDevice(Ctrl.Uuid, out nChannel);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            bool bStart = ReqObj.m_nCommand == REQ_TYPE.CMD_DEVICE_RECORD_START;
            return Send(ReqObj, Xns.XNS_CMD_RECORD, nSeqID => Xns.xns_record(nSeqID, pSess.m_nCnxID, nChannel, bStart));
        }

        /// <summary>
        /// Opens a search session on the device (SearchAuthority; its Uuid is the device) for the
        /// requesting session; the reply carries the device's search handle in m_nCnxID2.
        /// </summary>
        public int Req_SearchOpen(RequestObj ReqObj)
        {
            SearchAuthority SearchAU = (SearchAuthority)ReqObj.m_lstData[0];
            DeviceSession pSess = GetDeviceSession(SearchAU.Uuid);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            return Send(ReqObj, Xns.XNS_CMD_SEARCH_OPEN, nSeqID => Xns.xns_search_open(nSeqID, pSess.m_nCnxID));
        }

        /// <summary>
        /// Closes the requesting session's search session on the device.
        /// </summary>
        public int Req_SearchClose(RequestObj ReqObj)
        {
            SearchAuthority SearchAU = (SearchAuthority)ReqObj.m_lstData[0];
            DeviceSession pSess = GetDeviceSession(SearchAU.Uuid);
            SearchToken token = pSess != null ? pSess.GetSearchTokenBySessID(ReqObj.m_nSessID) : null;
            if (token == null)
            {
                ReqObj.m_nResCode = RES_CODE.TARGET_NOT_EXIST;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            pSess.DeleteSearchToken(token.m_nCnxID);
            return Send(ReqObj, Xns.XNS_CMD_SEARCH_CLOSE, nSeqID => Xns.xns_search_close(nSeqID, pSess.m_nCnxID, token.m_nCnxID));
        }

        /// <summary>
        /// Asks the device for the recordings of the SearchTime's first camera between its start
        /// and end (UTC); the reply lists them in m_lstRecData.
        /// </summary>
        public int Req_TimeList(RequestObj ReqObj)
        {
            SearchTime st = (SearchTime)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = st.m_lstCamUuid.Count > 0 ? GetCameraDevice(st.m_lstCamUuid[0], out nChannel) : GetCameraDevice(st.Uuid, out nChannel);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            DateTime tFrom = ToDateTime(st.m_tStart), tTo = ToDateTime(st.m_tEnd);
            return Send(ReqObj, Xns.XNS_CMD_TIMELIST, nSeqID => Xns.xns_timelist(nSeqID, pSess.m_nCnxID, nChannel, tFrom, tTo));
        }

        /// <summary>
        /// Starts or stops talk (MediaTalkCtrl, item 0: START or MCTRL_TALK, else stop) on the camera
        /// of its first entry; answered when the device has.
        /// </summary>
        public int Req_TalkControl(RequestObj ReqObj)
        {
            MediaTalkCtrl Ctrl = (MediaTalkCtrl)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = GetCameraDevice(Ctrl.m_lstEntry[0].m_Uuid, out nChannel);
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            bool bStart = Ctrl.m_nControl == MEDIA_CONTROL.START || Ctrl.m_nControl == MEDIA_CONTROL.MCTRL_TALK;
            return Send(ReqObj, Xns.XNS_CMD_TALK, nSeqID => Xns.xns_talk(nSeqID, pSess.m_nCnxID, nChannel, bStart));
        }

        /// <summary>
        /// Passes a talk frame (MediaTalkCtrl, item 0: the G.711 bytes) to the camera of its first
        /// entry; not answered.
        /// </summary>
        public unsafe int Req_TalkData(RequestObj ReqObj)
        {
            MediaTalkCtrl Ctrl = (MediaTalkCtrl)ReqObj.m_lstData[0];
            uint nChannel;
            DeviceSession pSess = GetCameraDevice(Ctrl.m_lstEntry[0].m_Uuid, out nChannel);
            if (pSess == null || Ctrl.m_btFrameData == null || Ctrl.m_btFrameData.Length == 0)
                return -1;
            fixed (byte* pData = Ctrl.m_btFrameData)
            {
                xns_audio_header2_tag header = new xns_audio_header2_tag { nCodecType = Xns.XNS_CODEC_G711U, nSampleRate = 8000, nTimeStamp = (uint)Environment.TickCount, nDataSize = Ctrl.m_btFrameData.Length, pData = pData };
                return Xns.xns_send_audio(pSess.m_nCnxID, nChannel, &header);
            }
        }

        #endregion

        #region SDK callbacks

        private unsafe int OnXnsResponse(xns_request_tag* request)
        {
            XnsReqData ReqData;
            lock (m_dicReqData)
            {
                if (!m_dicReqData.TryGetValue(request->nRequestID, out ReqData))
                    return 0;
                m_dicReqData.Remove(request->nRequestID);
            }
            RequestObj ReqObj = ReqData.m_ReqObj;
            string strText = request->nDataSize > 0 ? new string(request->pData, 0, request->nDataSize, Encoding.ASCII) : "";
            bool bOK = request->nResult == Xns.XNS_OK;
            try
            {
                switch (ReqData.m_nXnsCmd)
                {
                    case Xns.XNS_CMD_CONNECT:
                        // A connection test ends its own link; it registers nothing.
                        if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESP_TEST_DEV_CONNECTION)
                        {
                            Xns.xns_disconnect(request->hDevice);
                            break;
                        }
                        return Res_DeviceConnect(ReqObj, request->hDevice, bOK, strText);
                    case Xns.XNS_CMD_OPEN_MEDIA:
                        if (bOK)
                        {
                            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
                            m_MedCen.AddMediaSession(MedReq, request->nParam);
                            lock (m_dicMediaHandle)
                            {
                                m_dicMediaHandle[MedReq.m_nAgentMID] = request->nParam;
                            }
                            // A playback's requester stamps the recording times in the device's time zone.
                            if (MedReq.m_nStreamType == STREAM_TYPE.MED_PLAYBACK)
                                ReqObj.m_lstData.Add(m_DataCenter.GetChannel(MedReq.ParentUuid));
                        }
                        break;
                    case Xns.XNS_CMD_SEARCH_OPEN:
                        if (bOK)
                        {
                            SearchAuthority SearchAU = (SearchAuthority)ReqObj.m_lstData[0];
                            DeviceSession pSess = GetDeviceSession(SearchAU.Uuid);
                            if (pSess != null)
                                pSess.AddSearchToken(new SearchToken(request->nParam, ReqObj.m_nSessID));
                            SearchAU.m_nCnxID2 = request->nParam;
                        }
                        break;
                    case Xns.XNS_CMD_TIMELIST:
                        if (bOK)
                        {
                            SearchTime st = (SearchTime)ReqObj.m_lstData[0];
                            Guid CamUuid = st.m_lstCamUuid.Count > 0 ? st.m_lstCamUuid[0] : st.Uuid;
                            st.m_lstRecData.Clear();
                            foreach (string strRec in strText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                // channel,start,end (UTC)
                                string[] rec = strRec.Split(',');
                                SearchTime.Record record = new SearchTime.Record();
                                record.m_CamUuid = CamUuid;
                                record.m_nRecType = RECORD_TYPE.RECORD_TYPE_MANUAL;
                                record.m_tStart = ToSystemTime(DateTime.Parse(rec[1]));
                                record.m_tEnd = ToSystemTime(DateTime.Parse(rec[2]));
                                st.m_lstRecData.Add(record);
                            }
                        }
                        break;
                    default:
                        if (bOK)
                            Res_DeviceSetting(ReqObj, ReqData.m_nXnsCmd, request->nParam, strText);
                        break;
                }
                // An export not done is RES_FAILED, the one failure the console server reads as
                // no file.
                ReqObj.m_nResCode = bOK ? RES_CODE.RES_SUCCESS : request->nResult == Xns.XNS_ERR_DEVICE || ReqData.m_nXnsCmd == Xns.XNS_CMD_CONFIG_EXPORT ? RES_CODE.RES_FAILED : RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(LOG_TYPE.ERROR, this, string.Format("[EXCEPTION] OnXnsResponse : {0}\n{1}", e.Message, e.StackTrace));
                return -1;
            }
        }

        /// <summary>
        /// The device has answered the connect: on success its cameras (one per channel, those
        /// registered before are kept) are registered connected and the system is told
        /// (DEVICE_CONNECTED) after the reply.
        /// </summary>
        private int Res_DeviceConnect(RequestObj ReqObj, uint hDevice, bool bOK, string strText)
        {
            BaseComponent pDevice = (BaseComponent)ReqObj.m_lstData[0];
            if (!bOK)
            {
                DeviceSession pSess = GetDeviceSession(pDevice.Uuid);
                if (pSess != null && pSess.m_nCnxID == hDevice)
                    RemoveDeviceSession(pDevice.Uuid);
                pDevice.Status = ENTITY_STATUS.NO_STATUS;
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                LogManager.OutputDebugString(LOG_TYPE.ERROR, this, string.Format("[RES] Res_DeviceConnect UUID({0}) : the device does not answer", pDevice.Uuid));
                return m_DevMan.OnResponseEx(ReqObj);
            }

            pDevice.NetInfo.m_strMacAddress = Xns.Field(strText, "mac") ?? "";
            pDevice.NetInfo.m_strModelName = Xns.Field(strText, "model") ?? "";
            pDevice.m_TimeZone = new TimeZoneInfo2(FindTimeZone(Xns.Field(strText, "tz")));
            pDevice.Status = ENTITY_STATUS.CONNECTED;
            BaseUnit pUnit = pDevice;
            if (m_DataCenter.GetChannel(pDevice.Uuid) == null)
                m_DataCenter.AddChannel(ref pUnit);
            else
                m_DataCenter.UpdateChannel(pUnit);

            ReqObj.m_lstData.RemoveRange(1, ReqObj.m_lstData.Count - 1);
            uint nChannels = uint.Parse(Xns.Field(strText, "channels") ?? "0");
            string[] arrTalk = (Xns.Field(strText, "talk") ?? "").Split(',');
            string[] arrAudio = (Xns.Field(strText, "audio") ?? "").Split(',');
            string strCodec = Xns.Field(strText, "codec");
            uint nFrameRate = uint.Parse(Xns.Field(strText, "fps") ?? "0");
            for (uint nChannel = 1; nChannel <= nChannels; nChannel++)
            {
                BaseUnit pCamera = m_DataCenter.GetChannel(nChannel.ToString(), pDevice.Uuid);
                if (pCamera == null)
                {
                    pCamera = new CameraEx(Guid.NewGuid(), pDevice.Uuid);
                    pCamera.Name = string.Format("{0} CH{1}", pDevice.Name, nChannel);
                    pCamera.m_lstTempParam[TEMP_PARAM_KEY.OID] = nChannel.ToString();
                    m_DataCenter.AddChannel(ref pCamera);
                }
                pCamera.Status |= ENTITY_STATUS.CONNECTED;
                pCamera.Disable = false;
                // A camera with audio can be listened to.
                if (Array.IndexOf(arrAudio, nChannel.ToString()) >= 0 && pCamera is Camera)
                {
                    pCamera.Capability |= ENTITY_CAPABILITY.DEV_CAP_LISTEN;
                    ((Camera)pCamera).m_bAudioOn = true;
                }
                // The device streams its channels in one codec at its frame rate: profile 1.
                if (pCamera is CameraEx && strCodec != null)
                    ((CameraEx)pCamera).SetVideoProfileInfo(1, new VideoProfileInfo { m_nProfile = 1, m_nVideoCodec = strCodec == "JPEG" ? CODEC_TYPE.MJPEG : CODEC_TYPE.H264, m_nFrameRateCap = 1000 * nFrameRate });
                m_DataCenter.UpdateChannel(pCamera);
                // A camera the device can talk to gets its talk entity (G.711 u-law, 8 kHz).
                if (Array.IndexOf(arrTalk, nChannel.ToString()) >= 0 && !pCamera.m_lstEntity.ContainsValue(ENTITY_TYPE.TALK))
                {
                    BaseEntity pTalk = new TalkEntity(Guid.NewGuid(), pCamera.Uuid) { m_nCodec = CODEC_TYPE.G711_ULAW, m_nSampleRate = 8000, m_nBitsPerSample = 16, m_nChannel = 1, m_nFrameSize = 320 };
                    m_DataCenter.AddEntity(ref pTalk);
                }
                ReqObj.m_lstData.Add(pCamera);
            }

            DeviceSession pDevSess = GetDeviceSession(pDevice.Uuid);
            if (pDevSess != null)
                pDevSess.m_bEventOn = true;

            ReqObj.m_nResCode = RES_CODE.RES_SUCCESS;
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[RES] Res_DeviceConnect UUID({0}) : {1} camera(s)", pDevice.Uuid, nChannels));
            EventObj EvtObj = new EventObj(EVENT_TYPE.DEVICE_CONNECTED);
            EvtObj.m_Uuid = pDevice.Uuid;
            EvtObj.m_lstData = new List<BaseObj>(ReqObj.m_lstData);
            int ret = m_DevMan.OnResponseEx(ReqObj);
            m_DevMan.OnEvent(EvtObj);
            return ret;
        }

        private unsafe int OnXnsEvent(xns_event_tag* eventInfo)
        {
            DeviceSession pSess = GetDeviceSessionByCnxID(eventInfo->hDevice);
            if (pSess == null)
                return 0;

            if (eventInfo->nEventType == Xns.XNS_EVENT_DISCONNECTED)
            {
                // The link dropped: the device is told disconnected and its streams are gone.
                RemoveDeviceSession(pSess.m_Uuid);
                CloseDeviceSession(pSess);
                return OnDeviceDisconnected(pSess.m_Uuid);
            }

            if (!pSess.m_bEventOn)
                return 0;
            BaseUnit pCamera = m_DataCenter.GetChannel(eventInfo->nChannel.ToString(), pSess.m_Uuid);
            if (pCamera == null)
                return 0;

            EventObj EvtObj = new EventObj();
            switch (eventInfo->nEventType)
            {
                case Xns.XNS_EVENT_MOTION:
                    EvtObj.m_nCommand = EVENT_TYPE.VIDEO_MOTION;
                    break;
                case Xns.XNS_EVENT_ALARM_IN:
                    EvtObj.m_nCommand = EVENT_TYPE.ALARM_IN;
                    break;
                case Xns.XNS_EVENT_VIDEO_LOSS:
                    EvtObj.m_nCommand = eventInfo->nStatus != 0 ? EVENT_TYPE.VIDEO_LOSS : EVENT_TYPE.DEVICE_DETECT_NO_VIDEO_RELEASE;
                    break;
                case Xns.XNS_EVENT_ALARM_OUT:
                    EvtObj.m_nCommand = eventInfo->nStatus != 0 ? EVENT_TYPE.ALARM_OUT : EVENT_TYPE.ALARM_OUT_OFF;
                    break;
                case Xns.XNS_EVENT_RECORD:
                    EvtObj.m_nCommand = eventInfo->nStatus != 0 ? EVENT_TYPE.DEVICE_RECORD : EVENT_TYPE.DEVICE_RECORD_STOP;
                    break;
                case Xns.XNS_EVENT_DEFOCUS:
                    EvtObj.m_nCommand = EVENT_TYPE.VIDEO_DEFOCUSED;
                    break;
                case Xns.XNS_EVENT_FOG:
                    EvtObj.m_nCommand = EVENT_TYPE.FOG_DETECTED;
                    break;
                case Xns.XNS_EVENT_AUDIO:
                    EvtObj.m_nCommand = EVENT_TYPE.AUDIO_DETECTED;
                    break;
                case Xns.XNS_EVENT_AUDIO_ANALYTICS:
                    EvtObj.m_nCommand = EVENT_TYPE.AUDIO_ANALYTICS_OCCUR;
                    break;
                case Xns.XNS_EVENT_IV:
                    EvtObj.m_nCommand = EVENT_TYPE.IV_DETECTED;
                    break;
                case Xns.XNS_EVENT_CAMERA:
                    EvtObj.m_nCommand = eventInfo->nStatus != 0 ? EVENT_TYPE.CAMERA_ON : EVENT_TYPE.CAMERA_OFF;
                    break;
                case Xns.XNS_EVENT_CODEC:
                    EvtObj.m_nCommand = EVENT_TYPE.MEDIA_CODEC_CHANGED;
                    break;
                case Xns.XNS_EVENT_PTZ_POSITION:
                    EvtObj.m_nCommand = EVENT_TYPE.PTZ_POSITION;
                    break;
                case Xns.XNS_EVENT_PTZ_PRESET:
                    EvtObj.m_nCommand = EVENT_TYPE.PTZ_PRESET;
                    break;
                default:
                    return 0;
            }
            // Motion, alarm-in and the detections end without an event of their own.
            if (eventInfo->nStatus == 0 && (eventInfo->nEventType <= Xns.XNS_EVENT_ALARM_IN || (eventInfo->nEventType >= Xns.XNS_EVENT_DEFOCUS && eventInfo->nEventType <= Xns.XNS_EVENT_IV)))
                return 0;
            // The event names its camera as the hub's own events do: the unit in its data.
            EvtObj.m_lstData.Add(pCamera);
            EvtObj.m_Uuid = pCamera.Uuid;
            EvtObj.m_ParentUuid = pSess.m_Uuid;
            EvtObj.m_nParam = eventInfo->nEventType == Xns.XNS_EVENT_PTZ_POSITION || eventInfo->nEventType == Xns.XNS_EVENT_PTZ_PRESET ? (int)eventInfo->nStatus : (int)eventInfo->nChannel;
            EvtObj.m_tDeviceEvent = eventInfo->tTime;
            return m_DevMan.OnEvent(EvtObj);
        }

        /// <summary>
        /// A frame of a live, playback or DASH stream: checked for its sequence and handed to the system
        /// as the agent's media of that stream type (a recorded frame with its recording time).
        /// </summary>
        private unsafe int OnXnsVideo(uint handle, xns_video_header2_tag* videoHeader)
        {
            MediaSession pMedia = m_MedCen.GetMediaSession(handle, STREAM_TYPE.ST_REALTIME) ?? m_MedCen.GetMediaSession(handle, STREAM_TYPE.MED_PLAYBACK) ?? m_MedCen.GetMediaSession(handle, STREAM_TYPE.MED_DASHER);
            if (pMedia == null)
                return 0;
            if (!pMedia.IsValidFrameSequence(videoHeader->nFrameType, videoHeader->nGOPSize, videoHeader->nPGroupCount, videoHeader->nSequence))
            {
                m_MedCen.m_nVideoSkipCnt++;
                return 0;
            }
            m_MedCen.m_nVideoCnt++;

            VideoFrame frame = new VideoFrame();
            frame.m_btFrame = new byte[videoHeader->nDataSize];
            Marshal.Copy((IntPtr)videoHeader->pData, frame.m_btFrame, 0, videoHeader->nDataSize);
            frame.m_nCodecType = videoHeader->nCodecType == Xns.XNS_CODEC_JPEG ? CODEC_TYPE.MJPEG : CODEC_TYPE.H264;
            frame.m_nFrameType = videoHeader->nFrameType == Xns.XNS_FRAME_I ? FRAME_TYPE.FRAME_TYPE_I : FRAME_TYPE.FRAME_TYPE_P;
            frame.m_nWidth = videoHeader->nWidth;
            frame.m_nHeight = videoHeader->nHeight;
            frame.m_nSequence = ++pMedia.m_nVideoSequence;
            frame.m_nTimeStamp = videoHeader->nTimeStamp;
            DateTime tFrame = videoHeader->tRecTime != 0 ? DateTimeOffset.FromUnixTimeMilliseconds(videoHeader->tRecTime).UtcDateTime : DateTime.UtcNow;
            frame.m_tRecTime = ToSystemTime(TimeZoneInfo.ConvertTimeFromUtc(tFrame, pMedia.m_TzInfo.GetTimeZoneInfo()));
            pMedia.m_nFrameWidth = videoHeader->nWidth;
            pMedia.m_nFrameHeight = videoHeader->nHeight;

            return OnMediaFrame(pMedia, frame);
        }

        /// <summary>
        /// An audio frame (G.711 u-law) of a listened live stream: handed to the system as the
        /// stream's audio.
        /// </summary>
        private unsafe int OnXnsAudio(uint handle, xns_audio_header2_tag* audioHeader)
        {
            MediaSession pMedia = m_MedCen.GetMediaSession(handle, STREAM_TYPE.ST_REALTIME);
            if (pMedia == null)
                return 0;
            m_MedCen.m_nAudioCnt++;

            AudioFrame frame = new AudioFrame();
            frame.m_btFrame = new byte[audioHeader->nDataSize];
            Marshal.Copy((IntPtr)audioHeader->pData, frame.m_btFrame, 0, audioHeader->nDataSize);
            frame.m_nCodecType = CODEC_TYPE.G711_ULAW;
            frame.m_nSampling = (int)audioHeader->nSampleRate;
            frame.m_nSequence = ++pMedia.m_nAudioSequence;
            frame.m_nTimeStamp = audioHeader->nTimeStamp;
            frame.m_tRecTime = ToSystemTime(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, pMedia.m_TzInfo.GetTimeZoneInfo()));

            return OnMediaFrame(pMedia, frame);
        }

        private unsafe int OnXnsLog(uint level, sbyte* category, sbyte* message)
        {
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[XNS] {0} : {1}", new string(category), new string(message)));
            return 0;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Hands a frame to the system as the media of the session's stream.
        /// </summary>
        private int OnMediaFrame(MediaSession pMedia, BaseFrame frame)
        {
            MediaObj MedObj = new MediaObj();
            MedObj.m_Uuid = pMedia.m_Uuid;
            MedObj.m_nMediaID = pMedia.m_nMediaID;
            MedObj.m_nStreamType = pMedia.m_nStreamType;
            MedObj.m_lstFrame.Add(frame);
            return m_DevMan.OnMedia(MedObj);
        }

        /// <summary>
        /// The system is told that the device (its link dropped, or disconnected on request) and
        /// its cameras are disconnected.
        /// </summary>
        private int OnDeviceDisconnected(Guid DeviceUuid)
        {
            BaseUnit pDevice = m_DataCenter.GetChannel(DeviceUuid);
            if (pDevice == null)
                return 0;
            pDevice.Status = ENTITY_STATUS.NO_STATUS;
            EventObj DisEvt = new EventObj(EVENT_TYPE.DEVICE_DISCONNECTED);
            DisEvt.m_Uuid = pDevice.Uuid;
            DisEvt.m_lstData.Add(pDevice);
            // The hub takes the cameras' state from the event: a camera not connected opens no
            // stream.
            List<BaseUnit> lstChannel = new List<BaseUnit>();
            m_DataCenter.GetSubChannels(DeviceUuid, ref lstChannel);
            foreach (BaseUnit pChannel in lstChannel)
            {
                pChannel.Status &= ~ENTITY_STATUS.CONNECTED;
                DisEvt.m_lstData.Add(pChannel);
            }
            return m_DevMan.OnEvent(DisEvt);
        }

        private uint AddReqData(uint nXnsCmd, RequestObj ReqObj)
        {
            XnsReqData ReqData = new XnsReqData();
            ReqData.m_nSeqID = GetNextSeqID();
            ReqData.m_nXnsCmd = nXnsCmd;
            ReqData.m_ReqObj = ReqObj;
            lock (m_dicReqData)
            {
                m_dicReqData[ReqData.m_nSeqID] = ReqData;
            }
            return ReqData.m_nSeqID;
        }

        /// <summary>
        /// Sends an SDK request under a new request id; one that cannot be sent is answered with
        /// ERR_NOTCONNECT at once.
        /// </summary>
        private int Send(RequestObj ReqObj, uint nXnsCmd, Func<uint, int> Call)
        {
            uint nSeqID = AddReqData(nXnsCmd, ReqObj);
            if (Call(nSeqID) == Xns.XNS_OK)
                return 0;
            lock (m_dicReqData)
            {
                m_dicReqData.Remove(nSeqID);
            }
            ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
            return m_DevMan.OnResponseEx(ReqObj);
        }

        private List<DeviceSession> GetDeviceSessionList()
        {
            lock (m_dicDevSess)
            {
                return new List<DeviceSession>(m_dicDevSess.Values);
            }
        }

        private DeviceSession GetDeviceSession(Guid DeviceUuid)
        {
            DeviceSession pSess;
            lock (m_dicDevSess)
            {
                m_dicDevSess.TryGetValue(DeviceUuid, out pSess);
            }
            return pSess;
        }

        private DeviceSession GetDeviceSessionByCnxID(uint nCnxID)
        {
            return GetDeviceSessionList().Find(s => s.m_nCnxID == nCnxID);
        }

        private DeviceSession RemoveDeviceSession(Guid DeviceUuid)
        {
            DeviceSession pSess;
            lock (m_dicDevSess)
            {
                if (m_dicDevSess.TryGetValue(DeviceUuid, out pSess))
                    m_dicDevSess.Remove(DeviceUuid);
            }
            return pSess;
        }

        /// <summary>
        /// Ends the SDK link of a session that has left the table and forgets its streams.
        /// </summary>
        private void CloseDeviceSession(DeviceSession pSess)
        {
            if (pSess is MsDeviceSession)
                CloseMsDeviceSession((MsDeviceSession)pSess);
            else
                Xns.xns_disconnect(pSess.m_nCnxID);
            List<BaseUnit> lstChannel = new List<BaseUnit>();
            m_DataCenter.GetSubChannels(pSess.m_Uuid, ref lstChannel);
            foreach (BaseUnit pChannel in lstChannel)
            {
                foreach (MediaSession pMedia in m_MedCen.GetMediaSessionList(pChannel.Uuid))
                {
                    m_MedCen.DeleteMediaSession(pMedia.m_nMediaID);
                    lock (m_dicMediaHandle)
                    {
                        m_dicMediaHandle.Remove(pMedia.m_nMediaID);
                    }
                }
            }
            pSess.Dispose();
        }

        /// <summary>
        /// The connected device a camera belongs to, and the camera's channel on it; null when the
        /// camera or its device is not known or not connected.
        /// </summary>
        private DeviceSession GetCameraDevice(Guid CameraUuid, out uint nChannel)
        {
            nChannel = 0;
            BaseUnit pCamera = m_DataCenter.GetChannel(CameraUuid);
            string strOID;
            if (pCamera == null || !pCamera.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID) || !uint.TryParse(strOID, out nChannel))
                return null;
            return GetDeviceSession(pCamera.ParentUuid);
        }

        /// <summary>
        /// The connected media server a camera belongs to, and the camera's OID on it; null for a
        /// camera of another device.
        /// </summary>
        private MsDeviceSession GetMsCameraDevice(Guid CameraUuid, out string strOID)
        {
            strOID = null;
            BaseUnit pCamera = m_DataCenter.GetChannel(CameraUuid);
            if (pCamera == null || !pCamera.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID))
                return null;
            return GetDeviceSession(pCamera.ParentUuid) as MsDeviceSession;
        }

        private static TimeZoneInfo FindTimeZone(string strID)
        {
            try
            {
                return strID == null || strID == "UTC" ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(strID);
            }
            catch (TimeZoneNotFoundException)
            {
                return TimeZoneInfo.Utc;
            }
        }

        private static DateTime ToDateTime(SYSTEM_TIME t)
        {
            return new DateTime(t.wYear, t.wMonth, t.wDay, t.wHour, t.wMinute, t.wSecond, DateTimeKind.Utc);
        }

        private static SYSTEM_TIME ToSystemTime(DateTime t)
        {
            SYSTEM_TIME st = new SYSTEM_TIME();
            st.wYear = (ushort)t.Year;
            st.wMonth = (ushort)t.Month;
            st.wDay = (ushort)t.Day;
            st.wHour = (ushort)t.Hour;
            st.wMinute = (ushort)t.Minute;
            st.wSecond = (ushort)t.Second;
            return st;
        }

        #endregion
    }
}
