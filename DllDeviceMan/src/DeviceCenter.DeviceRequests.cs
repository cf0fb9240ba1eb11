using System;
using System.IO;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using DataCenterLib;
using LogLib;
using XnsSdk;

namespace DllDeviceMan
{
    /// <summary>
    /// The device's settings and the cameras' state, done at the device through the camera SDK:
    /// configuration export and import, firmware, a channel's recordings deleted, passwords, alarm
    /// outputs, video info, a camera connected or disconnected, the device's network.
    /// </summary>
    public partial class DeviceCenter
    {
        /// <summary>
        /// A setting of the device item 0 names (itself or one of its cameras): CfgExport (written to
        /// its m_strFileName), CfgImport and SwUpgrade (the file at m_strFileName to the device),
        /// CMD_DELETE_CHANNEL_RECORD (a camera), MultiPasswordInfo (three passwords), AlarmOutCtrl
        /// (a camera's output, on when m_nStatus is not 0). Answered when the device has.
        /// </summary>
        public int Req_DeviceSetting(RequestObj ReqObj)
        {
            BaseObj data = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] : null;
            uint nChannel = 0;
            DeviceSession pSess = data == null ? null : GetDeviceSession(data.Uuid) ?? GetCameraDevice(data.Uuid, out nChannel);
            if (pSess == null || pSess is MsDeviceSession)
            {
                // An export not done is RES_FAILED, the one failure the console server reads as
                // no file.
                ReqObj.m_nResCode = ReqObj.m_nCommand == REQ_TYPE.CMD_CONFIG_EXPORT ? RES_CODE.RES_FAILED : RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            CfgExport file = data as CfgExport;
            string strFile = file != null ? file.m_strFileName : null;
            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.CMD_CONFIG_EXPORT:
                    if (!(data is CfgExport)) break;
                    return Send(ReqObj, Xns.XNS_CMD_CONFIG_EXPORT, nSeqID => Xns.xns_config_export(nSeqID, pSess.m_nCnxID));
                case REQ_TYPE.CMD_CONFIG_IMPORT:
                case REQ_TYPE.CMD_SW_UPLOAD:
                    // No file, or an empty one: none sent (FileSize 0), or an empty file kept.
                    // Firmware without IsSendFile takes the file sent before.
                    SwUpgrade firmware = data as SwUpgrade;
                    byte[] btFile = file == null || string.IsNullOrEmpty(strFile) || !File.Exists(strFile) || (file.m_nFileSize == 0 && (firmware == null || firmware.m_bIsSendFile)) ? null : File.ReadAllBytes(strFile);
                    if (btFile == null || btFile.Length == 0)
                    {
                        ReqObj.m_nResCode = RES_CODE.RES_NO_FILE;
                        return m_DevMan.OnResponseEx(ReqObj);
                    }
                    file.m_nFileSize = (uint)btFile.Length;
                    if (ReqObj.m_nCommand == REQ_TYPE.CMD_CONFIG_IMPORT)
                        return Send(ReqObj, Xns.XNS_CMD_CONFIG_IMPORT, nSeqID => Xns.xns_config_import(nSeqID, pSess.m_nCnxID, btFile));
                    return Send(ReqObj, Xns.XNS_CMD_UPGRADE, nSeqID => Xns.xns_upgrade(nSeqID, pSess.m_nCnxID, file.FileName, btFile));
                case REQ_TYPE.CMD_DELETE_CHANNEL_RECORD:
                    if (nChannel == 0) break;
                    return Send(ReqObj, Xns.XNS_CMD_DELETE_RECORD, nSeqID => Xns.xns_delete_record(nSeqID, pSess.m_nCnxID, nChannel));
                case REQ_TYPE.CMD_SET_MULTI_PASSWORD:
                    // The hub stores three passwords of the reply.
                    MultiPasswordInfo pw = data as MultiPasswordInfo;
                    if (pw == null || nChannel != 0 || pw.AdditionalPasswordList == null || pw.AdditionalPasswordList.Count < 3)
                        break;
                    return Send(ReqObj, Xns.XNS_CMD_PASSWORD, nSeqID => Xns.xns_set_password(nSeqID, pSess.m_nCnxID, pw.AdditionalPasswordList.GetRange(0, 3).ToArray()));
                case REQ_TYPE.CMD_ALARM_MANUAL:
                    AlarmOutCtrl alarm = data as AlarmOutCtrl;
                    if (alarm == null || nChannel == 0) break;
                    return Send(ReqObj, Xns.XNS_CMD_ALARM_OUT, nSeqID => Xns.xns_alarm_out(nSeqID, pSess.m_nCnxID, nChannel, alarm.m_nStatus != 0));
            }
            ReqObj.m_nResCode = RES_CODE.INVALID_DATA;
            return m_DevMan.OnResponseEx(ReqObj);
        }

        /// <summary>
        /// The video settings of a camera's profile: item 0 a VideoInfo (camera, profile), else a
        /// camera, whose profile 1 is asked for in a VideoInfo added to the reply. The reply's
        /// VideoInfo carries the device's codec, resolution and frame rate as its one codec.
        /// </summary>
        public int Req_VideoInfo(RequestObj ReqObj)
        {
            VideoInfo info = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as VideoInfo : null;
            if (info == null && ReqObj.m_lstData.Count > 0)
                ReqObj.m_lstData.Add(info = new VideoInfo { Uuid = ReqObj.m_lstData[0].Uuid, ParentUuid = ReqObj.m_lstData[0].ParentUuid, m_nProfile = 1 });
            uint nChannel = 0;
            DeviceSession pSess = info != null ? GetCameraDevice(info.Uuid, out nChannel) : null;
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            return Send(ReqObj, Xns.XNS_CMD_VIDEO_INFO, nSeqID => Xns.xns_video_info(nSeqID, pSess.m_nCnxID, nChannel, info.m_nProfile));
        }

        /// <summary>
        /// Connects or disconnects the camera of item 0 at its device: CMD_CAMERA_CONNECT, or
        /// CMD_CAMERA_DISCONNECT, or CMD_UPDATE_OBJECT by the camera's Disable. The reply's camera
        /// carries its state (CONNECTED, or NO_STATUS and disabled); the other items go back as sent.
        /// </summary>
        public int Req_CameraConnect(RequestObj ReqObj)
        {
            BaseUnit pCamera = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as BaseUnit : null;
            uint nChannel = 0;
            DeviceSession pSess = pCamera != null ? GetCameraDevice(pCamera.Uuid, out nChannel) : null;
            if (pSess == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            bool bOn = ReqObj.m_nCommand == REQ_TYPE.CMD_CAMERA_CONNECT || (ReqObj.m_nCommand == REQ_TYPE.CMD_UPDATE_OBJECT && !pCamera.Disable);
            if (!bOn)
            {
                foreach (MediaSession pMedia in m_MedCen.GetMediaSessionList(pCamera.Uuid))
                    m_MedCen.DeleteMediaSession(pMedia.m_nMediaID);
            }
            return Send(ReqObj, Xns.XNS_CMD_CAMERA, nSeqID => Xns.xns_camera(nSeqID, pSess.m_nCnxID, nChannel, bOn));
        }

        /// <summary>
        /// CMD_UPDATE_OBJECT of a device (item 0), the reply under its RESP_ sub: the network info
        /// (the device's address, port and MAC into its NetInfo), a network test (the device
        /// answers), a connection test (a link of its own to the NetInfo given, ended again), or
        /// the device connected again (Disable false) or disconnected.
        /// </summary>
        public int Req_DeviceUpdate(RequestObj ReqObj)
        {
            BaseComponent pDevice = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] as BaseComponent : null;
            if (pDevice != null && ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESP_TEST_DEV_CONNECTION)
            {
                string strAddress;
                ushort nPort;
                pDevice.NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL, out strAddress, out nPort);
                Xns.xns_connect(AddReqData(Xns.XNS_CMD_CONNECT, ReqObj), strAddress, nPort, "admin", pDevice.NetInfo.m_arrAdditionalPassword[0] ?? "");
                return 0;
            }
            if (pDevice != null && ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESP_DISCONNECT_DEVICE)
            {
                if (!pDevice.Disable)
                    return Req_DeviceConnect(ReqObj);
                DeviceSession pOld = RemoveDeviceSession(pDevice.Uuid);
                if (pOld != null)
                    CloseDeviceSession(pOld);
                pDevice.Status = ENTITY_STATUS.NO_STATUS;
                ReqObj.m_nResCode = pOld != null ? RES_CODE.RES_SUCCESS : RES_CODE.TARGET_NOT_EXIST;
                int ret = m_DevMan.OnResponseEx(ReqObj);
                if (pOld != null)
                    OnDeviceDisconnected(pDevice.Uuid);
                return ret;
            }
            DeviceSession pSess = pDevice != null ? GetDeviceSession(pDevice.Uuid) : null;
            if (pSess == null || pSess is MsDeviceSession)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_NOTCONNECT;
                return m_DevMan.OnResponseEx(ReqObj);
            }
            return Send(ReqObj, Xns.XNS_CMD_NETWORK_INFO, nSeqID => Xns.xns_network_info(nSeqID, pSess.m_nCnxID));
        }

        /// <summary>
        /// The device's answer to a request of this file, put into the reply's data.
        /// </summary>
        private void Res_DeviceSetting(RequestObj ReqObj, uint nXnsCmd, uint nParam, string strText)
        {
            BaseObj data = ReqObj.m_lstData[0];
            switch (nXnsCmd)
            {
                case Xns.XNS_CMD_CONFIG_EXPORT:
                    CfgExport export = (CfgExport)data;
                    if (string.IsNullOrEmpty(export.m_strFileName))
                        export.m_strFileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(export.FileName == "" ? data.Uuid + ".cfg" : export.FileName));
                    byte[] btConfig = Convert.FromBase64String(strText);
                    File.WriteAllBytes(export.m_strFileName, btConfig);
                    export.m_nFileSize = (uint)btConfig.Length;
                    break;
                case Xns.XNS_CMD_UPGRADE:
                    SwUpgrade upgrade = (SwUpgrade)data;
                    upgrade.m_nProgress = (int)(100L * nParam / Math.Max(1, upgrade.m_nFileSize));
                    break;
                case Xns.XNS_CMD_DELETE_RECORD:
                    LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[RES] CMD_DELETE_CHANNEL_RECORD UUID({0}) : {1} recording(s) deleted", data.Uuid, nParam));
                    break;
                case Xns.XNS_CMD_VIDEO_INFO:
                    VideoInfo info = (VideoInfo)ReqObj.m_lstData.FindLast(d => d is VideoInfo);
                    CodecInfo codec = new CodecInfo { m_nCodecID = 1, m_CodecType = Xns.Field(strText, "codec") == "JPEG" ? CODEC_TYPE.MJPEG : CODEC_TYPE.H264, m_nResolutionCount = 1, m_nResolutionValue = 1, m_nFrameRateCount = 1, m_nFrameRateValue = 1 };
                    codec.m_lstResolutionInfo.Add(new ResolutionInfo { m_nWidth = int.Parse(Xns.Field(strText, "width")), m_nHeight = int.Parse(Xns.Field(strText, "height")) });
                    codec.m_lstFrameRateInfo.Add(ushort.Parse(Xns.Field(strText, "fps")));
                    info.m_lstCodecInfo = new System.Collections.Generic.List<CodecInfo> { codec };
                    info.m_nCodecCount = 1;
                    info.m_nCurrentCodecID = 1;
                    // A refresh (the device changed its codec settings) keeps them in the camera's
                    // profile.
                    CameraEx pRefreshed = ReqObj.m_nCommand == REQ_TYPE.RT_EVENT_REFRESH ? m_DataCenter.GetChannel(info.Uuid) as CameraEx : null;
                    if (pRefreshed != null)
                    {
                        VideoProfileInfo profile = pRefreshed.GetVideoProfileInfo(info.m_nProfile) ?? new VideoProfileInfo { m_nProfile = info.m_nProfile };
                        profile.m_nVideoCodec = codec.m_CodecType;
                        profile.m_nFrameRateCap = 1000u * codec.m_lstFrameRateInfo[0];
                        profile.m_VideoGetInfo = info;
                        pRefreshed.SetVideoProfileInfo(info.m_nProfile, profile);
                        m_DataCenter.UpdateChannel(pRefreshed);
                    }
                    break;
                case Xns.XNS_CMD_CAMERA:
                    BaseUnit pCamera = (BaseUnit)data;
                    bool bOn = ReqObj.m_nCommand == REQ_TYPE.CMD_CAMERA_CONNECT || (ReqObj.m_nCommand == REQ_TYPE.CMD_UPDATE_OBJECT && !pCamera.Disable);
                    pCamera.Status = bOn ? pCamera.Status | ENTITY_STATUS.CONNECTED : ENTITY_STATUS.NO_STATUS;
                    pCamera.Disable = !bOn;
                    break;
                case Xns.XNS_CMD_NETWORK_INFO:
                    BaseComponent pDevice = (BaseComponent)data;
                    pDevice.NetInfo.SetAddress(ADDRESS_TYPE.DEVICE_CONTROL, Xns.Field(strText, "ip"), ushort.Parse(Xns.Field(strText, "port")));
                    pDevice.NetInfo.m_strMacAddress = Xns.Field(strText, "mac");
                    break;
            }
        }
    }
}
