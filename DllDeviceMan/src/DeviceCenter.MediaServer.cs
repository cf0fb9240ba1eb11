using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using DataCenterLib;
using DataManMS.Enumerations;
using DataManMS.Structs;
using DataManMSLib;
using LogLib;
using XmlLib;

namespace DllDeviceMan
{
    /// <summary>
    /// A media server (a Recorder of type MediaServer or VMS_MEDIASERVER): its CDevice block, through
    /// which Module1 drives it over DataManMS, and the connection request waiting for both the
    /// link (MS_OUTPUT.CONNECT) and the object list.
    /// </summary>
    unsafe class MsDeviceSession : DeviceSession
    {
        public CDevice* m_pDevice;
        public RequestObj m_ConnectReq;
        public bool m_bConnected;
        public bool m_bReconnect;       // the link was lost after the connection was answered
        public string m_strObjectList;

        public MsDeviceSession(uint nCnxID, MediaCenter MedCen, Guid uuid, string strAddress, int nPort)
            : base(nCnxID, MedCen, uuid, strAddress, nPort)
        {
            m_pDevice = CDevice.Create((int)nCnxID, strAddress, nPort, uuid.ToByteArray());
        }
    }

    public partial class DeviceCenter
    {
        // DataManMS connection ids, apart from the SDK's device handles.
        private int m_nMsCnxID = 0x40000000;

        private static bool IsMediaServer(BaseComponent pDevice)
        {
            Recorder pRecorder = pDevice as Recorder;
            return pRecorder != null && (pRecorder.RecorderType == RECORDER_TYPE.MediaServer || pRecorder.RecorderType == RECORDER_TYPE.VMS_MEDIASERVER);
        }

        /// <summary>
        /// Hands DataManMS's events, replies and frames to Module1 with the block of their connection,
        /// and Module1's outputs to OnMsOutput.
        /// </summary>
        private unsafe void InitMediaServer()
        {
            Module1.OnOutput = (d, o) => OnMsOutput(o);
            DataManager.DM.Event += (g, e) => { MsDeviceSession s = GetMsSession((uint)g); if (s != null) Module1.OnEvent(s.m_pDevice, e); };
            DataManager.DM.Response += (g, e) => { MsDeviceSession s = GetMsSession((uint)g); if (s != null) Module1.OnResponse(s.m_pDevice, e); };
            DataManager.DM.Video += (id, m) => { MsDeviceSession s = GetMsMediaSession(id); return s != null ? Module1.OnVideo(s.m_pDevice, id, m) : -1; };
            DataManager.DM.Metadata += (id, m) => { MsDeviceSession s = GetMsMediaSession(id); return s != null ? Module1.OnMetadata(s.m_pDevice, id, m) : -1; };
        }

        /// <summary>
        /// Connects the media server at its control address; answered once it is logged in and its
        /// object list has come (Res_MsDeviceConnect), or with ERR_NOTCONNECT.
        /// </summary>
        private unsafe int Req_MsDeviceConnect(RequestObj ReqObj, BaseComponent pDevice, string strAddress, ushort nPort, string strPassword)
        {
            MsDeviceSession pSess = new MsDeviceSession((uint)System.Threading.Interlocked.Increment(ref m_nMsCnxID), m_MedCen, pDevice.Uuid, strAddress, nPort);
            pSess.m_ConnectReq = ReqObj;
            lock (m_dicDevSess)
            {
                m_dicDevSess[pDevice.Uuid] = pSess;
            }
            Module1.StartConnection(pSess.m_pDevice, GetNextSeqID());
            DataManager.DM.Connect((int)pSess.m_nCnxID, strAddress, Module1.GetPort(pSess.m_pDevice), "admin", strPassword, VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ] Req_MsDeviceConnect UUID({0}) {1}:{2} CNX({3})", pDevice.Uuid, strAddress, nPort, pSess.m_nCnxID));
            return 0;
        }

        /// <summary>
        /// Passes the MediaServerConfig (item 0) to Module1 under a request slot; answered with the
        /// server's reply, or at once when Module1 refuses it.
        /// </summary>
        public unsafe int Req_MediaServerConfig(RequestObj ReqObj)
        {
            MediaServerConfig Config = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as MediaServerConfig : null;
            MsDeviceSession pSess = Config != null ? GetDeviceSession(Config.Uuid) as MsDeviceSession : null;
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            uint nSeqID = AddReqData((uint)REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, ReqObj);
            ReqSeq* pSeq = Module1.GetCurrentSeq(pSess.m_pDevice, DataManager.DM.Sequence, (uint)REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, (ushort)nSeqID, pSess.m_nCnxID, 0, null);
            uint nRes = 5;
            switch ((VNPE_COMMAND_ID)Config.m_nMsCommand)
            {
                case VNPE_COMMAND_ID.CMD_AUTO_SCAN:
                    nRes = Module1.ConfigDeviceAutoScan(pSess.m_pDevice, null, pSeq, Config.m_strXmlData);
                    break;
                case VNPE_COMMAND_ID.CMD_IP_INSTALL:
                    nRes = Module1.ConfigDeviceIpInstall(pSess.m_pDevice, null, pSeq, Config.m_strXmlData);
                    break;
                case VNPE_COMMAND_ID.CMD_GET_MONITORING_INFO:
                    nRes = Module1.ConfigGetMonitoringInfo(pSess.m_pDevice, null, pSeq, Config.m_strXmlData);
                    break;
                case VNPE_COMMAND_ID.CMD_NAS_CONNECTION_CHECK:
                    nRes = Module1.ConfigCheckNasConnection(pSess.m_pDevice, null, pSeq, Config.m_strXmlData);
                    break;
                // The hub's pushes (SET_MS_CONFIG, UPDATE_MS_CONFIG, COMMON_RECORDING_SERVER_CONFIG):
                // settings, SSL with its certificate, schedules and holidays; of the gets only the schedule list.
                case VNPE_COMMAND_ID.CMD_GET_OBJECT:
                    if (Config.m_nMsSubCommand == (uint)VNPE_SUB_COMMAND_ID.VNPE_SUB_GET_DASH_SCHEDULE)
                        goto case VNPE_COMMAND_ID.VNPE_COMMAND_SET;
                    break;
                case VNPE_COMMAND_ID.CMD_ADD_OBJECT:
                case VNPE_COMMAND_ID.CMD_DELETE_OBJECT:
                case VNPE_COMMAND_ID.VNPE_COMMAND_SET:
                    nRes = Module1.ConfigMediaServer(pSess.m_pDevice, null, pSeq, Config.m_nMsCommand, Config.m_nMsSubCommand, Config.m_strXmlData, Config.m_btMsBinaryData);
                    break;
            }
            if (nRes == 0)
                return 0;
            lock (DataManager.seqLock)
            {
                Module1.ClearSeqSlot(pSess.m_pDevice, pSeq);
            }
            TakeReqData((ushort)nSeqID);
            ReqObj.m_nResCode = RES_CODE.RES_FAILED;
            return m_DevMan.OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Opens the live stream of a media-server camera (its OID as the object list gave it);
        /// answered at once with the stream DataManMS starts.
        /// </summary>
        private unsafe int Req_MsMediaOpen(RequestObj ReqObj, MsDeviceSession pSess, string strOID)
        {
            MediaReq MedReq = (MediaReq)ReqObj.m_lstData[0];
            byte* oid = stackalloc byte[10];
            Module1.HexToOid(strOID, oid);
            uint hMedia = DataManager.DM.RequestMediaOpen((int)pSess.m_nCnxID, Module1.GetCameraUid(pSess.m_pDevice, oid), MedReq.m_nProfile, (int)MediaType.PRIMARY, DataManager.DM.Sequence);
            if (hMedia != 0)
            {
                m_MedCen.AddMediaSession(MedReq, hMedia);
                lock (m_dicMediaHandle)
                {
                    m_dicMediaHandle[MedReq.m_nAgentMID] = hMedia;
                }
            }
            ReqObj.m_nResCode = hMedia != 0 ? RES_CODE.RES_SUCCESS : RES_CODE.ERR_NOTCONNECT;
            return m_DevMan.OnResponseEx(ReqObj);
        }

        #region Module1 outputs

        private unsafe void OnMsOutput(MsOutput o)
        {
            MsDeviceSession pSess = GetMsSession(o.m_nCnxID);
            if (pSess == null)
                return;
            try
            {
                switch (o.m_nKind)
                {
                    case MS_OUTPUT.CONNECT:
                        if (o.m_nResult != 0)
                        {
                            Res_MsDeviceConnect(pSess, false);
                            return;
                        }
                        pSess.m_bConnected = true;
                        if (pSess.m_bReconnect && pSess.m_ConnectReq == null)
                            Res_MsReconnect(pSess);
                        else
                            Res_MsDeviceConnect(pSess, true);
                        break;
                    case MS_OUTPUT.OBJECT_LIST:
                        pSess.m_strObjectList = o.m_strXml;
                        Res_MsDeviceConnect(pSess, true);
                        break;
                    case MS_OUTPUT.DISCONNECT:
                        pSess.m_bConnected = false;
                        BaseUnit pDevice = m_DataCenter.GetChannel(pSess.m_Uuid);
                        if (pDevice == null || pSess.m_ConnectReq != null)
                            return;
                        pSess.m_bReconnect = true;
                        pDevice.Status = ENTITY_STATUS.NO_STATUS;
                        EventObj DisEvt = new EventObj(EVENT_TYPE.DEVICE_DISCONNECTED);
                        DisEvt.m_Uuid = pDevice.Uuid;
                        DisEvt.m_lstData.Add(pDevice);
                        m_DevMan.OnEvent(DisEvt);
                        break;
                    case MS_OUTPUT.EVENT:
                        Evt_MsObject(pSess, o);
                        break;
                    case MS_OUTPUT.RESPONSE:
                        XnsReqData ReqData = TakeReqData(o.m_nSeqID);
                        if (ReqData == null)
                            return;
                        MediaServerConfig Config = (MediaServerConfig)ReqData.m_ReqObj.m_lstData[0];
                        Config.m_strXmlData = o.m_strXml ?? "";
                        ReqData.m_ReqObj.m_nResCode = o.m_nResult == 0 ? RES_CODE.RES_SUCCESS : RES_CODE.RES_FAILED;
                        m_DevMan.OnResponseEx(ReqData.m_ReqObj);
                        break;
                    case MS_OUTPUT.VIDEO:
                        MediaSession pMedia = m_MedCen.GetMediaSession(o.m_nMediaID, STREAM_TYPE.ST_REALTIME);
                        // The frame comes after its MEDIA_VIDEO_HEADER, which gives its size, codec and recording time.
                        int nHeader = Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER));
                        if (pMedia == null || o.m_btFrame == null || o.m_btFrame.Length < nHeader)
                            return;
                        VideoFrame frame = new VideoFrame();
                        frame.m_btFrame = new byte[o.m_btFrame.Length - nHeader];
                        Array.Copy(o.m_btFrame, nHeader, frame.m_btFrame, 0, frame.m_btFrame.Length);
                        frame.m_nWidth = BitConverter.ToUInt16(o.m_btFrame, 4);
                        frame.m_nHeight = BitConverter.ToUInt16(o.m_btFrame, 6);
                        // Module1 gives the header's codec as its flag; the server's codec 1 is H.264, others are not known here.
                        frame.m_nCodecType = o.m_nCodecType == Module1.vnp2xns_CodecType(1) ? CODEC_TYPE.H264 : CODEC_TYPE.NONE;
                        frame.m_nFrameType = o.m_nFrameType == Module1.vnp2xns_FrameType(1) ? FRAME_TYPE.FRAME_TYPE_I : FRAME_TYPE.FRAME_TYPE_P;
                        frame.m_nSequence = ++pMedia.m_nVideoSequence;
                        DateTime tFrame = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToInt64(o.m_btFrame, 12)).AddMilliseconds(BitConverter.ToUInt32(o.m_btFrame, 20));
                        frame.m_tRecTime = ToSystemTime(TimeZoneInfo.ConvertTimeFromUtc(tFrame, pMedia.m_TzInfo.GetTimeZoneInfo()));
                        MediaObj MedObj = new MediaObj();
                        MedObj.m_Uuid = pMedia.m_Uuid;
                        MedObj.m_nMediaID = pMedia.m_nMediaID;
                        MedObj.m_nStreamType = pMedia.m_nStreamType;
                        MedObj.m_lstFrame.Add(frame);
                        m_DevMan.OnMedia(MedObj);
                        break;
                    case MS_OUTPUT.METADATA:
                        // As native metadata of the camera; the hub hands it on with the camera's next frame.
                        MediaSession pMetaMedia = m_MedCen.GetMediaSession(o.m_nMediaID, STREAM_TYPE.ST_REALTIME);
                        int nMetaHeader = Marshal.SizeOf(typeof(MEDIA_METADATA_HEADER));
                        if (pMetaMedia == null || o.m_btFrame == null || o.m_btFrame.Length <= nMetaHeader)
                            return;
                        MetaFrame meta = new MetaFrame();
                        meta.m_nMetaType = METADATA_TYPE.MTT_NATIVE;
                        meta.m_btFrame = new byte[o.m_btFrame.Length - nMetaHeader];
                        Array.Copy(o.m_btFrame, nMetaHeader, meta.m_btFrame, 0, meta.m_btFrame.Length);
                        meta.m_nTimeStamp = (uint)Environment.TickCount;
                        MediaObj MetaObj = new MediaObj();
                        MetaObj.m_Uuid = pMetaMedia.m_Uuid;
                        MetaObj.m_nMediaID = pMetaMedia.m_nMediaID;
                        MetaObj.m_nStreamType = pMetaMedia.m_nStreamType;
                        MetaObj.m_lstFrame.Add(meta);
                        m_DevMan.OnMedia(MetaObj);
                        break;
                }
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(LOG_TYPE.ERROR, this, string.Format("[EXCEPTION] OnMsOutput : {0}\n{1}", e.Message, e.StackTrace));
            }
        }

        /// <summary>
        /// Answers the waiting connection request: a failure at once; a success once the link is up and
        /// the object list has come, with the device and its cameras (one per MsCamera, the OID as the
        /// list gives it, those registered before kept) as Res_DeviceConnect does.
        /// </summary>
        private void Res_MsDeviceConnect(MsDeviceSession pSess, bool bOK)
        {
            RequestObj ReqObj;
            lock (pSess)
            {
                ReqObj = pSess.m_ConnectReq;
                if (ReqObj == null || (bOK && (!pSess.m_bConnected || pSess.m_strObjectList == null)))
                    return;
                pSess.m_ConnectReq = null;
            }
            BaseComponent pDevice = (BaseComponent)ReqObj.m_lstData[0];
            if (!bOK)
            {
                if (RemoveDeviceSession(pDevice.Uuid) == pSess)
                    CloseDeviceSession(pSess);
                pDevice.Status = ENTITY_STATUS.NO_STATUS;
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                m_DevMan.OnResponseEx(ReqObj);
                return;
            }

            ReqObj.m_lstData.RemoveRange(1, ReqObj.m_lstData.Count - 1);
            StoreMsDevice(pSess, pDevice, ReqObj.m_lstData);

            ReqObj.m_nResCode = RES_CODE.RES_SUCCESS;
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[RES] Res_MsDeviceConnect UUID({0}) : {1} camera(s)", pDevice.Uuid, ReqObj.m_lstData.Count - 1));
            EventObj EvtObj = new EventObj(EVENT_TYPE.DEVICE_CONNECTED);
            EvtObj.m_Uuid = pDevice.Uuid;
            EvtObj.m_lstData = new List<BaseObj>(ReqObj.m_lstData);
            m_DevMan.OnResponseEx(ReqObj);
            m_DevMan.OnEvent(EvtObj);
        }

        /// <summary>
        /// The link of a connected media server is back (DataManMS reconnected it): the device is
        /// connected again and told as at its connection, with its cameras.
        /// </summary>
        private void Res_MsReconnect(MsDeviceSession pSess)
        {
            BaseComponent pDevice = m_DataCenter.GetChannel(pSess.m_Uuid) as BaseComponent;
            if (pDevice == null || pSess.m_strObjectList == null)
                return;
            pSess.m_bReconnect = false;
            EventObj EvtObj = new EventObj(EVENT_TYPE.DEVICE_CONNECTED);
            EvtObj.m_Uuid = pDevice.Uuid;
            EvtObj.m_lstData.Add(pDevice);
            StoreMsDevice(pSess, pDevice, EvtObj.m_lstData);
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[EVT] Res_MsReconnect UUID({0}) : {1} camera(s)", pDevice.Uuid, EvtObj.m_lstData.Count - 1));
            m_DevMan.OnEvent(EvtObj);
        }

        /// <summary>
        /// Marks the device connected in the data center and its cameras (one per MsCamera of the
        /// object list, the OID as the list gives it, those registered before kept, connected as the
        /// server reports them: bit 1 of MakeMsCamera's status), added to lstData.
        /// </summary>
        private void StoreMsDevice(MsDeviceSession pSess, BaseComponent pDevice, List<BaseObj> lstData)
        {
            pDevice.Status = ENTITY_STATUS.CONNECTED;
            BaseUnit pUnit = pDevice;
            if (m_DataCenter.GetChannel(pDevice.Uuid) == null)
                m_DataCenter.AddChannel(ref pUnit);
            else
                m_DataCenter.UpdateChannel(pUnit);

            ObjectList list = XMLSerializeManager.DeserializeObject<ObjectList>(pSess.m_strObjectList);
            foreach (DataManMS.MsCamera msCamera in list.MsCamera ?? new DataManMS.MsCamera[0])
            {
                BaseUnit pCamera = m_DataCenter.GetChannel(msCamera.OID, pDevice.Uuid);
                if (pCamera == null)
                {
                    pCamera = new CameraEx(Guid.NewGuid(), pDevice.Uuid);
                    pCamera.Name = msCamera.MsUnit.Name;
                    pCamera.m_lstTempParam[TEMP_PARAM_KEY.OID] = msCamera.OID;
                    m_DataCenter.AddChannel(ref pCamera);
                }
                pCamera.Status = (msCamera.MsUnit.Status & 1) != 0 ? pCamera.Status | ENTITY_STATUS.CONNECTED : pCamera.Status & ~ENTITY_STATUS.CONNECTED;
                pCamera.Disable = false;
                m_DataCenter.UpdateChannel(pCamera);
                lstData.Add(pCamera);
            }
            pSess.m_bEventOn = true;
        }

        /// <summary>
        /// An event of the server as OnXnsEvent gives it. Of a camera (object event): its link lost or
        /// back (bit 1 of MakeMsCamera's status against the stored camera) as video loss or its release,
        /// motion (a camera whose event kind, the low word of EventStatus, is 1) and an
        /// alarm in turned on (object type 06, sub-index 1, of the camera at the same activate index);
        /// their ends are not passed on; any other report of a camera (its update) as the server's
        /// RES_MEDIA_SERVER_STATE; each carries the camera. Of the server itself (any other event code):
        /// RES_MEDIA_SERVER_STATE with the device, the EventCode as its parameter.
        /// </summary>
        private void Evt_MsObject(MsDeviceSession pSess, MsOutput o)
        {
            if (!pSess.m_bEventOn || o.m_strOID == null)
                return;
            EventObj EvtObj = new EventObj();
            EvtObj.m_ParentUuid = pSess.m_Uuid;
            EvtObj.m_tDeviceEvent = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (o.m_nCode != (int)EventCode.ObjectEvent && o.m_nCode != (int)EventCode.ProfileChanged)
            {
                BaseUnit pDevice = m_DataCenter.GetChannel(pSess.m_Uuid);
                if (pDevice == null)
                    return;
                EvtObj.m_nCommand = EVENT_TYPE.RES_MEDIA_SERVER_STATE;
                EvtObj.m_Uuid = pDevice.Uuid;
                EvtObj.m_nParam = o.m_nCode;
                EvtObj.m_lstData.Add(pDevice);
                m_DevMan.OnEvent(EvtObj);
                return;
            }
            string strOID = o.m_strOID;
            BaseUnit pCamera = strOID.Length == 20 ? m_DataCenter.GetChannel("04" + strOID.Substring(2, 16) + "00", pSess.m_Uuid) : null;
            if (pCamera == null)
                return;
            bool bConnected = (o.m_nStatus & 1) != 0;
            if (strOID.StartsWith("04") && o.m_nCode == (int)EventCode.ObjectEvent && bConnected != ((pCamera.Status & ENTITY_STATUS.CONNECTED) != 0))
            {
                pCamera.Status = bConnected ? pCamera.Status | ENTITY_STATUS.CONNECTED : pCamera.Status & ~ENTITY_STATUS.CONNECTED;
                m_DataCenter.UpdateChannel(pCamera);
                EvtObj.m_nCommand = bConnected ? EVENT_TYPE.DEVICE_DETECT_NO_VIDEO_RELEASE : EVENT_TYPE.VIDEO_LOSS;
            }
            else if (strOID.StartsWith("04") && (o.m_nEventStatus & 0xFFFF) == 1)
                EvtObj.m_nCommand = EVENT_TYPE.VIDEO_MOTION;
            else if (strOID.StartsWith("06") && o.m_nStatus != 0)
                EvtObj.m_nCommand = EVENT_TYPE.ALARM_IN;
            else if (strOID.StartsWith("04") && o.m_nCode == (int)EventCode.ObjectEvent)
                EvtObj.m_nCommand = EVENT_TYPE.RES_MEDIA_SERVER_STATE;
            else
                return;
            // The event names its camera as the hub's own events do: the unit in its data.
            EvtObj.m_lstData.Add(pCamera);
            EvtObj.m_Uuid = pCamera.Uuid;
            EvtObj.m_nParam = EvtObj.m_nCommand == EVENT_TYPE.RES_MEDIA_SERVER_STATE ? o.m_nCode : Convert.ToInt32(strOID.Substring(16, 2), 16);
            m_DevMan.OnEvent(EvtObj);
        }

        #endregion

        #region Helpers

        private MsDeviceSession GetMsSession(uint nCnxID)
        {
            return GetDeviceSessionByCnxID(nCnxID) as MsDeviceSession;
        }

        private MsDeviceSession GetMsMediaSession(uint hMedia)
        {
            MediaSession pMedia = m_MedCen.GetMediaSession(hMedia, STREAM_TYPE.ST_REALTIME);
            BaseUnit pCamera = pMedia != null ? m_DataCenter.GetChannel(pMedia.m_Uuid) : null;
            return pCamera != null ? GetDeviceSession(pCamera.ParentUuid) as MsDeviceSession : null;
        }

        /// <summary>
        /// The waiting configuration request whose id a request slot carried (16 bits of it); a reply
        /// that answered no slot carries 0.
        /// </summary>
        private XnsReqData TakeReqData(ushort nSeqID)
        {
            lock (m_dicReqData)
            {
                XnsReqData ReqData = m_dicReqData.Values.FirstOrDefault(r => nSeqID != 0 && r.m_nXnsCmd == (uint)REQ_TYPE.CMD_MEDIA_SERVER_CONFIG && (ushort)r.m_nSeqID == nSeqID);
                if (ReqData != null)
                    m_dicReqData.Remove(ReqData.m_nSeqID);
                return ReqData;
            }
        }

        /// <summary>
        /// Ends the DataManMS link of a media server that has left the table and frees its block.
        /// </summary>
        private unsafe void CloseMsDeviceSession(MsDeviceSession pSess)
        {
            Module1.DisconnectDevice(pSess.m_pDevice);
            CDevice.Free(pSess.m_pDevice);
            pSess.m_pDevice = null;
        }

        #endregion
    }
}
