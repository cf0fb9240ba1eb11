using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataManMS;
using DataManMS.EventArgs;
using DataManMS.Structs;
using DataManMS.Enumerations;
using DataManMSLib;
using XmlLib;

/// <summary>
/// What Module1 hands the owner of a CDevice (the gateway's device side).
/// </summary>
internal enum MS_OUTPUT
{
    CONNECT,        // answer to the connection request taken by StartConnection (m_nSeqID), or a reconnect
    DISCONNECT,     // the media server is lost
    OBJECT_LIST,    // m_strXml: ObjectList of the server's cameras (MakeMsCamera)
    EVENT,          // m_strOID: object the event is about; m_nCode: EventCode
    RESPONSE,       // answer to a request slot (m_nSeqID, m_nCommand); m_nCode: ResponseCode
    TIME_ZONE,      // m_nStatus: time zone, m_nEventStatus: daylight
    VIDEO,
    METADATA,
}

internal sealed class MsOutput
{
    public MS_OUTPUT m_nKind;
    public uint m_nCnxID;
    public int m_nCode;
    public ushort m_nSeqID;
    public uint m_nCommand;
    public uint m_nResult;          // 0 success, else the XNS error of ConvertDescription
    public string m_strOID;
    public uint m_nStatus;
    public uint m_nEventStatus;
    public string m_strXml;
    public uint m_nMediaID;
    public uint m_nMediaType;
    public uint m_nCodecType;
    public uint m_nFrameType;
    public byte[] m_btFrame;
}

/// <summary>
/// The handlers OnEvent, OnResponse and TakeNextSeq hand off to: DataManMS events and replies become
/// MsOutput records for the owner of the CDevice block, replies answering the request slot that
/// carries their VNP sequence.
/// </summary>
internal static unsafe partial class Module1
{
    /// <summary>
    /// The owner's sink: the CDevice block and what Module1 hands it.
    /// </summary>
    internal static Action<IntPtr, MsOutput> OnOutput;

    private static unsafe void Emit(CDevice* t, MsOutput o)
    {
        o.m_nCnxID = GetConnectionId(t);
        Action<IntPtr, MsOutput> sink = OnOutput;
        if (sink != null)
        {
            sink((IntPtr)t, o);
        }
    }

    /// <summary>
    /// Clears a request-sequence slot (all 36 bytes).
    /// </summary>
    internal static unsafe void ClearSeqSlot(CDevice* e, ReqSeq* pSeq)
    {
        byte* p = (byte*)pSeq;
        for (int i = 0; i < sizeof(ReqSeq); i++)
        {
            p[i] = 0;
        }
    }

    private static uint Result(CDevice* t, DeviceEventArgs e, params ResponseCode[] okCodes)
    {
        return okCodes.Contains(e.ResponseCode) ? 0u : (uint)ConvertDescription(t, e.Description);
    }

    private static string DataToXml(object data)
    {
        byte[] bytes = data as byte[];
        return bytes != null ? ResponseToText(bytes) : data as string;
    }

    /// <summary>
    /// Hands a reply to the owner with the XNS sequence id and command of the slot that sent its VNP
    /// sequence; a final reply frees the slot.
    /// </summary>
    private static unsafe void Answer(CDevice* t, DeviceEventArgs e, uint nResult, string xml, bool bDone = true)
    {
        ReqSeq* pSeq = null;
        lock (DataManager.seqLock)
        {
            for (int i = 0; i < 1023 && pSeq == null; i++)
            {
                ReqSeq* p = SeqSlot(t, i);
                if (p->m_nCommand != 0 && p->m_nSeq == e.Seq)
                {
                    pSeq = p;
                }
            }
        }

        Emit(t, new MsOutput
        {
            m_nKind = MS_OUTPUT.RESPONSE,
            m_nCode = (int)e.ResponseCode,
            m_nSeqID = pSeq == null ? (ushort)0 : pSeq->m_nSeqID,
            m_nCommand = pSeq == null ? 0u : (uint)pSeq->m_nCommand,
            m_nResult = nResult,
            m_strXml = xml,
        });

        if (pSeq != null && bDone)
        {
            lock (DataManager.seqLock)
            {
                ClearSeqSlot(t, pSeq);
            }
        }
    }

    private static void AnswerPair(CDevice* t, DeviceEventArgs e, params ResponseCode[] okCodes)
    {
        Answer(t, e, Result(t, e, okCodes), DataToXml(e.Data));
    }

    private static string NvrOid(CDevice* t)
    {
        byte* oid = stackalloc byte[10];
        for (int i = 0; i < 10; i++)
        {
            oid[i] = 0;
        }
        GetNvrOid(t, oid);
        return ToHexString(oid, 10);
    }

    /// <summary>
    /// An event about the media server itself (the NVR's object id).
    /// </summary>
    private static void EmitEvent(CDevice* t, DeviceEventArgs e)
    {
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.EVENT, m_nCode = (int)e.EventCode, m_strOID = NvrOid(t), m_strXml = DataToXml(e.Data) });
    }

    /// <summary>
    /// Answers the pending connection request (if any) with success.
    /// </summary>
    private static void CompleteConnection(CDevice* t)
    {
        ushort seqId = (ushort)*ConnectionSeq(t);
        *ConnectionSeq(t) = 0;
        *Reconnecting(t) = 0;
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.CONNECT, m_nSeqID = seqId, m_nResult = 0, m_strXml = new string(AddressText(t)) });
    }

    private static void FailConnection(CDevice* t, DeviceEventArgs e)
    {
        ushort seqId = (ushort)*ConnectionSeq(t);
        *ConnectionSeq(t) = 0;
        *Initialized(t) = 0;
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.CONNECT, m_nCode = (int)e.ResponseCode, m_nSeqID = seqId, m_nResult = (uint)ConvertDescription(t, e.Description) });
    }

    private static MsDevice NvrDevice(CDevice* t)
    {
        VNP_NVR nvr = DataManager.DM.GetNVR(ConnectionId(t));
        MsDevice msDevice = new MsDevice();
        msDevice.MsUnit = new MsUnit();
        msDevice.MsUnit.Name = nvr == null ? "" : ToText(nvr.name);
        return msDevice;
    }

    private static MsCamera ToMsCamera(CDevice* t, VNP_CAMERA camera, MsDevice msDevice)
    {
        VNP_DEVICE device = DataManager.DM.GetObject(ConnectionId(t), camera.parent_p_uid) as VNP_DEVICE;
        MsCamera msCamera = MakeMsCamera(t, camera, device, msDevice, camera.activate_index, new MsCamera());
        msCamera.OID = ToHexString(MakeCameraOid(t, camera.uid));
        return msCamera;
    }

    #region Events

    // Link lost (reconnect start, storage connect failure): handled even before initialization.
    internal static unsafe void OnLinkLostEvent(CDevice* t, DeviceEventArgs e)
    {
        *Reconnecting(t) = 1;
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.DISCONNECT, m_strOID = NvrOid(t) });
    }

    // Object added, deleted or updated: one event per camera, alarm in and alarm out; a camera added
    // or deleted brings a fresh object list.
    internal static unsafe void OnObjectEvent(CDevice* t, DeviceEventArgs e)
    {
        List<VNP_BASE_UNIT> list = e.Data as List<VNP_BASE_UNIT>;
        if (list == null)
        {
            return;
        }

        MsDevice msDevice = NvrDevice(t);
        bool bListChanged = false;
        foreach (VNP_BASE_UNIT unit in list)
        {
            MsOutput o = new MsOutput { m_nKind = MS_OUTPUT.EVENT, m_nCode = (int)e.EventCode };
            if (unit.type == (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA && unit is VNP_CAMERA)
            {
                MsCamera msCamera = ToMsCamera(t, (VNP_CAMERA)unit, msDevice);
                o.m_strOID = msCamera.OID;
                o.m_nStatus = msCamera.MsUnit.Status;
                o.m_nEventStatus = msCamera.EventStatus;
                o.m_strXml = XMLSerializeManager.SerializeString(msCamera);
                bListChanged |= e.Command == (int)ControlCommand.AddObject || e.Command == (int)ControlCommand.DelObject;
            }
            else if (unit.type == (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_ALARM_IN)
            {
                // Alarm in under its camera: the camera's activate index, sub-index 1.
                VNP_CAMERA camera = DataManager.DM.GetObject(ConnectionId(t), unit.parent_p_uid) as VNP_CAMERA;
                byte[] oid = MakeCameraOid(t, unit.parent_p_uid);
                oid[0] = (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_ALARM_IN;
                oid[9] = 1;
                o.m_strOID = camera == null ? "" : ToHexString(oid);
                o.m_nStatus = unit.status;
            }
            else if (unit.type == (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_ALARM_OUT)
            {
                xns_device_event_tag ev = new xns_device_event_tag();
                SetAlarmOutEventOid(t, new VNP_DEVICE_EVENT { uid = unit.uid }, &ev);
                o.m_strOID = ToHexString(ev.oid, 10);
                o.m_nStatus = unit.status;
            }
            else
            {
                continue;
            }
            Emit(t, o);
        }

        if (bListChanged)
        {
            RequestObjectList(t);
        }
    }

    // Video info (profile) of a camera changed.
    internal static unsafe void OnVideoInfoChangeEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // System reset / restart.
    internal static unsafe void OnSystemResetOrRestartEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Service start / stop, power fail, network connect / disconnect (Data: event time).
    internal static unsafe void OnServerStateEvent(CDevice* t, DeviceEventArgs e)
    {
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.EVENT, m_nCode = (int)e.EventCode, m_strOID = NvrOid(t), m_nStatus = e.Data is int ? (uint)(int)e.Data : 0 });
    }

    // Licence of the server invalid.
    internal static unsafe void OnInvalidLicenseEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Recording disk changed.
    internal static unsafe void OnRecordDiskChangeEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Media ready (first link up): the connection request is answered.
    internal static unsafe void OnMediaReadyConnection(CDevice* t, DeviceEventArgs e) { CompleteConnection(t); }

    // Reconnected: the connection (request) comes back and the object list is fetched again.
    internal static unsafe void OnMasterServerReconnectSuccessEvent(CDevice* t, DeviceEventArgs e)
    {
        CompleteConnection(t);
        RequestObjectList(t);
    }

    // Media ready: told to the owner as an event of the server too.
    internal static unsafe void OnMediaReadyEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // System log.
    internal static unsafe void OnSystemLogEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Any other event.
    internal static unsafe void OnOtherEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Setup authority returned.
    internal static unsafe void OnSetupAuthEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Media info changed.
    internal static unsafe void OnMediaInfoChangeEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Disk added / removed.
    internal static unsafe void OnDiskAddedOrRemovedEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Disk full / failure.
    internal static unsafe void OnDiskFullOrFailureEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Disk space insufficient.
    internal static unsafe void OnInsufficientDiskSpaceEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // RAID error / rebuild failed.
    internal static unsafe void OnRAIDStatusErrorOrRebuildFailedEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // RAID status.
    internal static unsafe void OnRAIDStatusInfoEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    // Live profile of a camera changed (Data: the camera with its new live video source).
    internal static unsafe void OnProfileChangedEvent(CDevice* t, DeviceEventArgs e)
    {
        VNP_CAMERA camera = e.Data as VNP_CAMERA;
        if (camera == null)
        {
            EmitEvent(t, e);
            return;
        }
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.EVENT, m_nCode = (int)e.EventCode, m_strOID = ToHexString(MakeCameraOid(t, camera.uid)), m_nStatus = (uint)camera.live_video_source });
    }

    // NTP status.
    internal static unsafe void OnNTPStatusEvent(CDevice* t, DeviceEventArgs e) { EmitEvent(t, e); }

    #endregion

    #region Responses

    // Connection failed or closed: fails a pending connection request, else the server is lost.
    internal static unsafe void OnConnectFailedOrDisconnectResponse(CDevice* t, DeviceEventArgs e)
    {
        if (*ConnectionSeq(t) != 0)
        {
            // A close while connecting is the switch to TLS; the connection goes on.
            if (e.ResponseCode == ResponseCode.Connect_Failed)
            {
                FailConnection(t, e);
            }
            return;
        }
        *Initialized(t) = 0;
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.DISCONNECT, m_nCode = (int)e.ResponseCode, m_strOID = NvrOid(t) });
    }

    // Logged in: events are taken from now on and the object list is asked for.
    internal static unsafe void OnAuthenticateOkResponse(CDevice* t, DeviceEventArgs e, string sIP)
    {
        DataManager.WriteLine(string.Format("[{0}:{1}] Device_ms login ok", sIP, GetPort(t)));
        *Initialized(t) = 1;
        RequestObjectList(t);
    }

    // Login refused.
    internal static unsafe void OnAuthenticateFailedResponse(CDevice* t, DeviceEventArgs e) { FailConnection(t, e); }

    internal static unsafe void OnConfigImportOrExportOkResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.ConfigImport_OK, ResponseCode.ConfigExport_OK); }
    internal static unsafe void OnConfigImportOrExportFailedResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e); }
    internal static unsafe void OnChangeObjectOrSSLConfigResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.ChangeObject_OK, ResponseCode.SSLConfig_OK); }
    internal static unsafe void OnChangeVideoSettingsResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.ChangeVideoSettings_OK); }
    internal static unsafe void OnNTPOrInternetTimeResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.NTP_OK, ResponseCode.InternetTime_OK); }

    // Media open / close and recording searches.
    internal static unsafe void OnMediaOrSearchResponse(CDevice* t, DeviceEventArgs e)
    {
        AnswerPair(t, e, ResponseCode.MediaOpen_OK, ResponseCode.MediaClose_OK, ResponseCode.TimeSearch_OK, ResponseCode.DaySearch_OK, ResponseCode.EventSearch_OK);
    }

    // Object list: the server's cameras as MsCamera, in activate order; each camera's uid is kept at
    // its activate slot so a slot taken over by another camera is flagged (ChangedActivate).
    internal static unsafe void OnObjectListResponse(CDevice* t, DeviceEventArgs e)
    {
        List<VNP_BASE_UNIT> list = e.Data as List<VNP_BASE_UNIT>;
        if (list == null)
        {
            return;
        }

        ObjectList objectList = new ObjectList();
        lock (DataManager.objLock)
        {
            MsDevice msDevice = NvrDevice(t);
            List<VNP_CAMERA> cameras = list.OfType<VNP_CAMERA>().Where(c => c.type == (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA).OrderBy(c => c.activate_index).ToList();
            objectList.MsCamera = cameras.Select(c => ToMsCamera(t, c, msDevice)).ToArray();
            foreach (VNP_CAMERA camera in cameras)
            {
                ActivateUids(t)[camera.activate_index] = (int)camera.uid;
            }
        }
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.OBJECT_LIST, m_nCode = (int)e.ResponseCode, m_strXml = XMLSerializeManager.SerializeString(objectList) });
    }

    internal static unsafe void OnGetIVRuleResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.Get_IV_Rule_OK); }
    internal static unsafe void OnPresetResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.Preset_OK); }
    internal static unsafe void OnGetABSSetupAuthResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.GetABSSetupAuth_OK); }

    // Storage server auto scan (Data: the scan result XML).
    internal static unsafe void OnStorageServerAutoScanResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.StorageServerAutoScan_OK); }

    // Manual backup canceled.
    internal static unsafe void OnManualBackupCanceledResponse(CDevice* t, DeviceEventArgs e) { Answer(t, e, (uint)ConvertDescription(t, e.Description), null); }

    // In progress: the request stays pending.
    internal static unsafe void OnManualBackupInProgressResponse(CDevice* t, DeviceEventArgs e) { Answer(t, e, 0, null, false); }

    // Media info and media link belong to DataManMS's own link handling.
    internal static unsafe void OnMediaInfoResponse(CDevice* t, DeviceEventArgs e) { DataManager.WriteLine("Device_ms media info"); }

    // Camera IP install.
    internal static unsafe void OnDeviceIpInstallResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DeviceIpInstall_OK); }

    // Camera auto scan.
    internal static unsafe void OnDeviceAutoScanResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DeviceAutoScan_OK); }

    internal static unsafe void OnMediaLinkResponse(CDevice* t, DeviceEventArgs e) { DataManager.WriteLine("Device_ms media link"); }

    internal static unsafe void OnCreateOrDeleteObjectOkResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, e.ResponseCode); }
    internal static unsafe void OnCreateOrDeleteObjectFailedResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e); }

    // Monitoring info as MONITORING_SERVER_INFO.
    internal static unsafe void OnGetMonitoringInfoResponse(CDevice* t, DeviceEventArgs e)
    {
        VNPMonitoringInfo info = e.Data as VNPMonitoringInfo;
        string xml = null;
        if (info != null)
        {
            MONITORING_SERVER_INFO server = new MONITORING_SERVER_INFO();
            server.cpu = info.m_nCpu;
            server.occurenceTime = info.m_nOccurenceTime;
            server.total_memory = info.m_nTotalMenory;
            server.memory = info.m_nMenory;
            server.network_bytes_sent = info.m_nNetworkBytesSent;
            server.network_bytes_received = info.m_nNetworkBytesReceived;
            server.network_usage = info.m_nNetworkUsage;
            server.MONITORING_APP_INFO = info.m_lstMonitoringAppInfo.Select(a => new MONITORING_APP_INFO { name = a.m_strName, cpu = a.m_nCpu, virtual_bytes = a.m_nVirtualBytes, working_set_private = a.m_nWorkingSetPrivate }).ToArray();
            xml = XMLSerializeManager.SerializeString(server);
        }
        Answer(t, e, Result(t, e, ResponseCode.GetMonitoringInfo_OK), xml);
    }

    // Network drive check: the drive as NASInfo.
    internal static unsafe void OnCheckNasConnectionResponse(CDevice* t, DeviceEventArgs e)
    {
        List<VNP_BASE_UNIT> list = e.Data as List<VNP_BASE_UNIT>;
        VNP_NAS nas = list == null ? null : list.OfType<VNP_NAS>().FirstOrDefault();
        string xml = null;
        if (nas != null)
        {
            NASInfo info = new NASInfo();
            info.DiskName = ResponseToText(nas.disk_name);
            info.NASPath = ResponseToText(nas.nas_path);
            info.NASID = ResponseToText(nas.nas_id);
            info.WindowsID = ResponseToText(nas.windows_id);
            info.RetryTime = nas.retry_time;
            info.RetryCount = nas.retry_count;
            xml = XMLSerializeManager.SerializeString(info);
        }
        Answer(t, e, Result(t, e, ResponseCode.CheckNasConnection_OK), xml);
    }

    // Any reply without a conversion of its own: answered as failed with its reason.
    internal static unsafe void OnOtherResponse(CDevice* t, DeviceEventArgs e) { Answer(t, e, (uint)ConvertDescription(t, e.Description), DataToXml(e.Data)); }

    internal static unsafe void OnSystemInitializationResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.SystemInitialization_OK); }
    internal static unsafe void OnFirmwareUpgradeResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.FirmwareUpgrade_OK); }
    internal static unsafe void OnFirmwareUpgradeInProgressResponse(CDevice* t, DeviceEventArgs e) { Answer(t, e, 0, null, false); }
    internal static unsafe void OnConfigExportInProgressResponse(CDevice* t, DeviceEventArgs e) { Answer(t, e, 0, null, false); }
    internal static unsafe void OnLogSearchResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.LogSearch_OK); }
    internal static unsafe void OnDeleteLogSearchResultsResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DeleteLogSearchResults_OK); }
    internal static unsafe void OnWindowsLogonResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.WindowsLogon_OK); }
    internal static unsafe void OnTestEmailResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.TestEmail_OK); }
    internal static unsafe void OnTestDDNSResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.TestDDNS_OK); }
    internal static unsafe void OnTestFTPBackupResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.TestFTPBackup_OK); }
    internal static unsafe void OnCalculateManualBackupSizeResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.CalculateManualBackupSize_OK); }
    internal static unsafe void OnManualBackupResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.ManualBackup_OK); }
    internal static unsafe void OnCancelManualBackupResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.CancelManualBackup_OK); }
    internal static unsafe void OnDeleteRecordingFilesResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DeleteRecordingFiles_OK); }
    internal static unsafe void OnAutoDiskDistributionResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.AutoDiskDistribution_OK); }
    internal static unsafe void OnDeviceConnectionResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DeviceConnection_OK); }
    internal static unsafe void OnGetSetupAuthResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.GetSetupAuth_OK); }
    internal static unsafe void OnPTZResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.PTZ_OK); }
    internal static unsafe void OnRecordingResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.Recording_OK); }
    internal static unsafe void OnRestartDeviceResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.RestartDevice_OK); }

    // Archiving schedules and the video-analytics mapping.
    internal static unsafe void OnArchivingScheduleOrVaMappingResponse(CDevice* t, DeviceEventArgs e)
    {
        AnswerPair(t, e, ResponseCode.AddArchivingSchedule_OK, ResponseCode.UpdateArchivingSchedule_OK, ResponseCode.DeleteArchivingSchedule_OK, ResponseCode.ChangeVaMappingList_OK);
    }

    internal static unsafe void OnGetSSLConfigResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.GetSSLConfig_OK); }
    internal static unsafe void OnDiskInfoListResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.DiskInfoList_OK); }

    // The schedule list (5/12; Data: its XML).
    internal static unsafe void OnGetDashScheduleResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.GetDashSchedule_OK); }

    // Camera requests of the Execute* family (image, tracking, focus, normalized PTZ, defog, alarm-out setup).
    internal static unsafe void OnCameraRequestResponse(CDevice* t, DeviceEventArgs e) { AnswerPair(t, e, ResponseCode.CameraRequest_OK); }

    internal static unsafe void EmitTimeZone(CDevice* t, VNP_RES_TIMEZONE_INFO timeZoneInfo)
    {
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.TIME_ZONE, m_nStatus = (uint)timeZoneInfo.timezone, m_nEventStatus = timeZoneInfo.is_daylight });
    }

    #endregion

    #region Configuration

    /// <summary>
    /// Camera auto scan of the media server (command 31): the XML is an AutoScan. Returns 5 when it
    /// is not one or the request could not go out (nothing is sent), otherwise 0; OnDeviceAutoScanResponse answers it.
    /// </summary>
    internal static unsafe uint ConfigDeviceAutoScan(CDevice* e, xns_ms_config_tag* obj, ReqSeq* currentSeq, string xml)
    {
        AutoScan autoScan = XMLSerializeManager.DeserializeObject<AutoScan>(xml);
        if (autoScan == null || !DataManager.DM.RequestDeviceAutoScan(ConnectionId(e), autoScan.ScanWaitTime, *((ushort*)currentSeq)))
        {
            return 5;
        }
        return 0;
    }

    /// <summary>
    /// The hub's other configurations of the media server (get 5 / add 6 / delete 7 / set 8 with their
    /// sub-command): the XML, and the binary data after it (an SSL certificate), go to the server as
    /// they are. Returns 5 when the request could not go out, otherwise 0; the reply answers it.
    /// </summary>
    internal static unsafe uint ConfigMediaServer(CDevice* e, xns_ms_config_tag* obj, ReqSeq* currentSeq, uint command, uint subCommand, string xml, byte[] data)
    {
        byte[] body = xml == null ? null : Encoding.UTF8.GetBytes(xml);
        return DataManager.DM.RequestMediaServerConfig(ConnectionId(e), (VNPE_COMMAND_ID)command, (VNPE_SUB_COMMAND_ID)subCommand, body, data, *((ushort*)currentSeq)) ? 0u : 5u;
    }

    #endregion

    #region Media

    /// <summary>
    /// A video frame of media session mediaID (DataManager.Video) for the owner, with the XNS media,
    /// codec and frame types.
    /// </summary>
    internal static unsafe int OnVideo(CDevice* t, uint mediaID, MediaStream stream)
    {
        VideoStream video = stream as VideoStream;
        if (video == null)
        {
            return -1;
        }
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.VIDEO, m_nMediaID = mediaID, m_nMediaType = vnp2xns_MediaType(1), m_nCodecType = vnp2xns_CodecType(video.VideoFormat), m_nFrameType = vnp2xns_FrameType(video.FrameType), m_btFrame = video.GetVideoFrame() });
        return 0;
    }

    /// <summary>
    /// A metadata frame of media session mediaID (DataManager.Metadata) for the owner.
    /// </summary>
    internal static unsafe int OnMetadata(CDevice* t, uint mediaID, MediaStream stream)
    {
        MetadataStream metadata = stream as MetadataStream;
        if (metadata == null)
        {
            return -1;
        }
        Emit(t, new MsOutput { m_nKind = MS_OUTPUT.METADATA, m_nMediaID = mediaID, m_nMediaType = vnp2xns_MediaType(4), m_nCodecType = vnp2xns_MetadataType(0), m_btFrame = metadata.GetMetadataFrame() });
        return 0;
    }

    #endregion
}
