/*
 * Implements SystemMan's handlers for media-server configuration events, transcoder licensing,
 * two-way talk audio, SSL settings for recording servers, channel resets and PTZ polling, plus the
 * background loops that drive them. Queued responses and events are drained by ThreadWork and
 * dispatched through Response and Event. Talk starts in Req_TalkAction, which sends a
 * WS_TALK_CONTROL request through OnTalkMediaData; the reply reaches Res_MediaTalkControl, which
 * creates or removes the AudioCapture kept in m_lstAudioCapture for each camera. License changes
 * set the gateway's transcoder flag and LicenseHandler, store the channel, and notify the STATUS
 * manager, whether they arrive as an event or are fetched through m_LicenseManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using DataCenterLib;
using DataManMS;
using DataManMS.Enumerations;
using LogLib;
using XmlLib;
using DllDasherWrapper;
using System.Runtime.InteropServices;
using DllTranscoderWrapper;
using System.ServiceProcess;
using System.Management;
using System.Xml.Serialization;


namespace DllSystemMan
{
    public partial class SystemMan : BaseMan
    {
        #region request & response events...
        #region SYSTEM_TYPE.MEDIA_SERVER events...
        /// <summary>
        /// Handles a media-server configuration event. SET_MS_CAMERA1 updates the camera's stored
        /// video profiles and then relays the event. SET_INTERNAL_BITRATE_PROFILE asks for video
        /// info and is not relayed. Every other SET subcommand and every non-SET command is relayed
        /// unchanged to the MEDIA manager, and that relay's return value is passed back.
        /// </summary>
        private int Evt_MediaServerConfig(EventObj EvtObj)
        {
            // The first data item must be a MediaServerConfig; the cast throws for any other type.
            // A null item skips all handling and returns 0.
            MediaServerConfig mediaServerConfig = (MediaServerConfig)EvtObj.m_lstData[0];
            if (mediaServerConfig != null)
            {
                LogManager.OutputDebugString(LOG_LEVEL.ERROR, this, string.Format("[INFO] Evt_MediaServerConfig() CMD({0}/{1}), MSCMD({2}/{3}) UUID({4})",
                    EvtObj.m_nCommand, EvtObj.m_nSubCommand,
                    (VNPE_COMMAND_ID)mediaServerConfig.m_nMsCommand, (VNPE_SUB_COMMAND_ID)mediaServerConfig.m_nMsSubCommand, EvtObj.m_Uuid));

                // Only SET commands are examined here; any other command goes through the else
                // branch and is relayed as is.
                if (mediaServerConfig.m_nMsCommand == (uint)VNPE_COMMAND_ID.VNPE_COMMAND_SET)
                {
                    switch (mediaServerConfig.m_nMsSubCommand)
                    {
                        // The XML payload is deserialized into an ObjectList, and only the first
                        // MsCamera entry is used even if more are present.
                        case (uint)VNPE_SUB_COMMAND_ID.VNPE_SUB_COMMAND_SET_MS_CAMERA1:
                            #region EVT_SET_MS_CAMERA1
                            //Camera channels data call to webserver center by media server
                            ObjectList objs = XMLSerializeManager.DeserializeObject<ObjectList>(mediaServerConfig.m_strXmlData);

                            if (objs != null)
                            {
                                if (objs.MsCamera != null && objs.MsCamera.Length > 0)
                                {
                                    Guid camUuid = Guid.Empty;
                                    // If DbGuid does not parse, camUuid is Guid.Empty and the
                                    // lookup below runs with that value.
                                    Guid.TryParse(objs.MsCamera[0].DbGuid, out camUuid);

                                    // The profile update runs only when the lookup returns a
                                    // channel of type CAMERA, so the Camera casts below cannot
                                    // fail. Otherwise the event is still relayed.
                                    BaseUnit unit = m_DataCenter.GetChannel(camUuid);
                                    if (unit != null && unit.ChannelType == CHANNEL_TYPE.CAMERA)
                                    {
                                        // Becomes true if any of the five profiles (HIGH, RECORD,
                                        // MEDIUM, LOW, RECORD_SECONDARY) differs from the incoming
                                        // values. A message whose values all match the stored ones
                                        // sends no notification.
                                        bool bProfileChanged = false;
                                        // Each incoming source value is narrowed to ushort when
                                        // stored. Later messages are compared against that stored
                                        // value.
                                        if (((Camera)unit).GetVideoProfile(PROFILE_TYPE.HIGH) != objs.MsCamera[0].LiveVideoSource1) 
                                        {
                                            ((Camera)unit).SetVideoProfile(PROFILE_TYPE.HIGH, (ushort)objs.MsCamera[0].LiveVideoSource1);
                                            bProfileChanged = true;
                                        }
                                        if (((Camera)unit).GetVideoProfile(PROFILE_TYPE.RECORD) != objs.MsCamera[0].RecordVideoSource)
                                        {
                                            ((Camera)unit).SetVideoProfile(PROFILE_TYPE.RECORD, (ushort)objs.MsCamera[0].RecordVideoSource);
                                            bProfileChanged = true;
                                        }
                                        if (((Camera)unit).GetVideoProfile(PROFILE_TYPE.MEDIUM) != objs.MsCamera[0].LiveVideoSource2) 
                                        {
                                            ((Camera)unit).SetVideoProfile(PROFILE_TYPE.MEDIUM, (ushort)objs.MsCamera[0].LiveVideoSource2);
                                            bProfileChanged = true;
                                        }
                                        if (((Camera)unit).GetVideoProfile(PROFILE_TYPE.LOW) != objs.MsCamera[0].MobileVideoSource) 
                                        {
                                            ((Camera)unit).SetVideoProfile(PROFILE_TYPE.LOW, (ushort)objs.MsCamera[0].MobileVideoSource);
                                            bProfileChanged = true;
                                        }
                                        if (((Camera)unit).GetVideoProfile(PROFILE_TYPE.RECORD_SECONDARY) != objs.MsCamera[0].RecordVideoSource2)
                                        {
                                            ((Camera)unit).SetVideoProfile(PROFILE_TYPE.RECORD_SECONDARY, (ushort)objs.MsCamera[0].RecordVideoSource2);
                                            bProfileChanged = true;
                                        }

                                        // When profile changed is received from the media server, the camera is considered initialized and is set to enabled.
                                        unit.Capability &= ~ENTITY_CAPABILITY.INIT_SETTING;

                                        // The Activation field here is true whenever INIT_SETTING
                                        // is clear, and the line above has just cleared it, so
                                        // this log always reports true.
                                        LogManager.OutputDebugString(LOG_LEVEL.ERROR, this, string.Format("Before VideoUID update - CameraUID({0}) Activation({1}) HIGH({2}) MEDIUM({3}) LOW({4}), RECORD({5}) RECORD_EVENT({6})",
                                             unit.Uuid, ((unit.Capability & ENTITY_CAPABILITY.INIT_SETTING) == ENTITY_CAPABILITY.INIT_SETTING) ? false : true,
                                             ((Camera)unit).GetVideoProfile(PROFILE_TYPE.HIGH), ((Camera)unit).GetVideoProfile(PROFILE_TYPE.MEDIUM),((Camera)unit).GetVideoProfile(PROFILE_TYPE.LOW), 
                                             ((Camera)unit).GetVideoProfile(PROFILE_TYPE.RECORD), ((Camera)unit).GetVideoProfile(PROFILE_TYPE.RECORD_SECONDARY)));

                                        // Notify UnitStatusCenter of new profile info.
                                        if (bProfileChanged)
                                        {
                                            // The changed camera unit is sent to the STATUS
                                            // manager as a DATA_UNIT_STATUS_PROFILE_CHANGED event.
                                            EventObj evt = new EventObj(EVENT_TYPE.DATA_UNIT_STATUS_PROFILE_CHANGED);
                                            evt.m_lstData.Add((BaseObj)unit);
                                                    
                                            OnEventEx(evt, new List<MAN_TYPE>() { MAN_TYPE.STATUS });
                                        }
                                    }
                                }
                            }

                            // relay VNPE_SUB_COMMAND_SET_MS_CAMERA1, generated by DevDiscovery from RTSP Announce request, to MEDIA MONITOR.
                            return OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.MEDIA });
                            #endregion
                        // The target device must exist and have the ENABLED status bit set.
                        // Otherwise the method returns -1 without requesting anything.
                        case (uint)VNPE_SUB_COMMAND_ID.VNPE_SUB_COMMAND_SET_INTERNAL_BITRATE_PROFILE:
                            // The lookup result is cast to BaseComponent, so the channel with this
                            // Uuid must be a component type.
                            BaseComponent device = (BaseComponent)m_DataCenter.GetChannel(mediaServerConfig.Uuid);
                            if (device == null)
                            {
                                LogManager.OutputDebugString(LOG_LEVEL.ERROR, this, string.Format("[INFO] Evt_MediaServerConfig() device = m_DataCenter.GetChannel(mediaServerConfig.Uuid) - null"));
                                return -1;
                            }
                            else
                            {
                                if ((device.Status & UNIT_STATUS.ENABLED) != UNIT_STATUS.ENABLED)
                                {
                                    return -1;
                                }
                            }
                            // The event must carry a VideoProfileInfo as its second data item; its
                            // camera Uuid selects which camera's video info is requested.
                            VideoProfileInfo profileInfo = (VideoProfileInfo)EvtObj.m_lstData[1];
                            RequestVideoInfo(profileInfo.m_nCamUuid, profileInfo);
                            // Unlike the other cases, this break falls through to return 0 and
                            // does not relay the event.
                            break;
                        default:
                            return OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.MEDIA });
                    }
                }
                else
                {
                    return OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.MEDIA });
                }
            }

            // Reached when the config item is null or after the bitrate-profile case.
            return 0;
        }
        #endregion
        #region SYSTEM_TYPE.LICENSE events...
        /// <summary>
        /// Applies a license pushed as an event to the media gateway named by license.Uuid; the
        /// logic mirrors Req_UpdateLicense. Nothing happens if no channel has that Uuid. A channel
        /// that exists but is not a MediaGateway makes the cast throw.
        /// </summary>
        private int Evt_UpdateLicense(EventObj EvtObj)
        {
            License license = (License)EvtObj.m_lstData[0];

            MediaGateway mediagateway = (MediaGateway)m_DataCenter.GetChannel(license.Uuid);

            if (mediagateway != null)
            {
                // Each key whose product name equals the TRANSCODER enum name is handled in turn.
                // With duplicate keys, the last one decides the gateway flag, but every match
                // sends its own notifications. Keys for other products are only logged.
                for (int i = 0; i < license.lstKeyInfo.Count; i++)
                {
                    LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("[INFO] Req_UpdateLicense() : Feature ID[{0}] License ID[{1} Activation[{2}]]", license.lstKeyInfo[i].strProductName, license.lstKeyInfo[i].strLicenseID, license.lstKeyInfo[i].bActivation));

                    if (license.lstKeyInfo[i].strProductName == LICENSE_FEATURE_ID.TRANSCODER.ToString())
                    {
                        // Activation sets or clears both the gateway's m_bTranscoderLicense and
                        // the TRANSCODER/MEDIAGW_TRANSC entry in LicenseHandler, so the two stay
                        // in step.
                        if (license.lstKeyInfo[i].bActivation == true)
                        {
                            mediagateway.m_bTranscoderLicense = true;
                            LicenseHandler.SetLicense(LICENSE_FEATURE_ID.TRANSCODER, LICENSE_CAP.MEDIAGW_TRANSC);
                        }
                        else
                        {
                            mediagateway.m_bTranscoderLicense = false;
                            LicenseHandler.ClearLicense(LICENSE_FEATURE_ID.TRANSCODER, LICENSE_CAP.MEDIAGW_TRANSC);
                        }

                        // The gateway is stored before the media provider reads it for transcoder
                        // settings.
                        m_DataCenter.UpdateChannel(mediagateway);
                        m_MedProvider.UpdateTranscoderSetting(mediagateway);

                        // The STATUS manager receives two requests: first the whole license with
                        // all its keys, then a status change for the gateway.
                        RequestObj ReqLicenseObj = new RequestObj((int)REQ_TYPE.LICENSE_DELIVERY);
                        ReqLicenseObj.m_lstData.Add(license);
                        RequestEx(ref ReqLicenseObj, MAN_TYPE.STATUS);

                        RequestObj ReqStatusObj = new RequestObj((int)REQ_TYPE.DATA_UNIT_STATUS, (int)SUB_REQ_TYPE.DATA_STATUS_CHANGE);
                        ReqStatusObj.m_lstData.Add(mediagateway);
                        RequestEx(ref ReqStatusObj, MAN_TYPE.STATUS);
                    }
                }
            }

            return 0;
        }
        #endregion


        /// <summary>
        /// Fetches the TRANSCODER license for the gateway passed as the first request item and
        /// applies it just as Evt_UpdateLicense does; changes to one usually need the same change
        /// in the other. Returns 0 in every case that does not throw.
        /// </summary>
        private int Req_UpdateLicense(ref RequestObj ReqObj)
        {
            MediaGateway mediaGW = (MediaGateway)ReqObj.m_lstData[0];

            // The LicenseManager is created on first use. Later calls reuse it and only point it
            // at the current gateway's name and Uuid.
            if (m_LicenseManager == null)
                m_LicenseManager = new LicenseManager(this, LICENSE_FEATURE_ID.TRANSCODER, mediaGW.Name, mediaGW.Uuid);
            else
                m_LicenseManager.ResetServerInfo(LICENSE_FEATURE_ID.TRANSCODER, mediaGW.Name, mediaGW.Uuid);

            // The license returned here must have a non-null key list, since it is iterated
            // without a check.
            License license = m_LicenseManager.GetLicenseInfo();

            for (int i = 0; i < license.lstKeyInfo.Count; i++)
            {
                LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("[INFO] Req_UpdateLicense() : Feature ID[{0}] License ID[{1} Activation[{2}]]", license.lstKeyInfo[i].strProductName, license.lstKeyInfo[i].strLicenseID, license.lstKeyInfo[i].bActivation));

                if (license.lstKeyInfo[i].strProductName == LICENSE_FEATURE_ID.TRANSCODER.ToString())
                {
                    if (license.lstKeyInfo[i].bActivation == true)
                    {
                        mediaGW.m_bTranscoderLicense = true;
                        LicenseHandler.SetLicense(LICENSE_FEATURE_ID.TRANSCODER, LICENSE_CAP.MEDIAGW_TRANSC);
                    }
                    else
                    {
                        mediaGW.m_bTranscoderLicense = false;
                        LicenseHandler.ClearLicense(LICENSE_FEATURE_ID.TRANSCODER, LICENSE_CAP.MEDIAGW_TRANSC);
                    }

                    m_DataCenter.UpdateChannel(mediaGW);
                    m_MedProvider.UpdateTranscoderSetting(mediaGW);

                    RequestObj ReqLicenseObj = new RequestObj((int)REQ_TYPE.LICENSE_DELIVERY);
                    ReqLicenseObj.m_lstData.Add(license);
                    RequestEx(ref ReqLicenseObj, MAN_TYPE.STATUS);

                    RequestObj ReqStatusObj = new RequestObj((int)REQ_TYPE.DATA_UNIT_STATUS, (int)SUB_REQ_TYPE.DATA_STATUS_CHANGE);
                    ReqStatusObj.m_lstData.Add(mediaGW);
                    RequestEx(ref ReqStatusObj, MAN_TYPE.STATUS);
                }
            }

            return 0;
        }

        /// <summary>
        /// Starts two-way talk for the camera named in the request's TalkInfo. Nothing is sent if
        /// no camera is found, a capture for that camera already exists, or the camera has no TALK
        /// entity. The AudioCapture itself is created only later, when Res_MediaTalkControl sees a
        /// successful reply. Always returns 0.
        /// </summary>
        private int Req_TalkAction(RequestObj ReqObj)
        {
            Camera camUnit = null;

            TalkInfo talkInfo = (TalkInfo)ReqObj.m_lstData[0];
            // A null TalkInfo leaves camUnit null, and the method then only logs an error.
            if (talkInfo != null)
            {
                camUnit = (Camera)m_DataCenter.GetChannel(talkInfo.m_CameraUuid);
            }

            if (camUnit != null)
            {
                // An existing AudioCapture for this camera means talk is already active, so a
                // repeated start request sends nothing.
                foreach (AudioCapture audio in m_lstAudioCapture)
                {
                    if (audio.CamChannel.Uuid == camUnit.Uuid)
                    {
                        LogManager.OutputDebugString(string.Format("[REQ] Req_TalkAction - Already Talking1 Count: {0}", m_lstAudioCapture.Count));
                        return 0;
                    }
                }

                TalkEntity talkEntity = null;
                // Only the first entity of type TALK is used. Its codec goes into the call below,
                // where a WS_TALK_CONTROL request does not use it.
                foreach (KeyValuePair<Guid, ENTITY_TYPE> entityInfo in camUnit.m_lstEntity)
                {
                    if (entityInfo.Value == ENTITY_TYPE.TALK)
                    {
                        talkEntity = (TalkEntity)m_DataCenter.GetEntity(entityInfo.Key);
                        break;
                    }
                }

                if (talkEntity == null)
                {
                    LogManager.OutputDebugString("[ERROR] Req_TalkAction - talkEntity is null");
                    return 0;
                }
                
                // A null frame is passed because a control request carries no audio. The camera's
                // parent Uuid becomes the talk entry's component Uuid.
                OnTalkMediaData(talkInfo.m_CameraUuid, camUnit.ParentUuid, talkEntity.m_nCodec, null, REQ_TYPE.WS_TALK_CONTROL, MEDIA_CONTROL.START, talkInfo);
            }
            else
            {
                LogManager.OutputDebugString("[ERROR] Req_TalkAction - camUnit is null");
            }

            return 0;     
        }
        /// <summary>
        /// On success, the media provider's talk status is updated before the response is passed
        /// on. The response is forwarded whatever its result code.
        /// </summary>
        private int Res_MediaTalkStatus(RequestObj ResObj)
        {
            if (ResObj.m_nResCode == RES_CODE.OK)
            {
                m_MedProvider.ChangeTalkStatus(ResObj);
            }

            return OnResponseEx(ResObj);
        }
        /// <summary>
        /// Handles the reply to a talk-control request. OnTalkMediaData puts the MediaTalkCtrl at
        /// index 0 and the TalkInfo at index 1, which is why they are read from those positions
        /// here.
        /// </summary>
        private int Res_MediaTalkControl(RequestObj ReqObj)
        {
            Camera camUnit = null;

            TalkInfo talkInfo = (TalkInfo)ReqObj.m_lstData[1];
            if (talkInfo != null)
            {
                camUnit = (Camera)m_DataCenter.GetChannel(talkInfo.m_CameraUuid);
            }

            if (camUnit != null)
            {
                MediaTalkCtrl ctrl = (MediaTalkCtrl)ReqObj.m_lstData[0];

                AudioCapture audio = null;

                // Finds the capture already running for this camera, if any. At most one is
                // expected, because both start paths check for an existing capture.
                foreach (AudioCapture ac in m_lstAudioCapture)
                {
                    if (ac.CamChannel.Uuid == camUnit.Uuid)
                    {
                        audio = ac;
                        break;
                    }
                }

                switch (ctrl.m_nControl)
                {
                    case MEDIA_CONTROL.START:
                        // A capture is created only for a successful START reply when none exists
                        // yet. A failed reply or a duplicate start is just logged.
                        if (audio == null && ReqObj.m_nResCode == RES_CODE.OK)
                        {
                            #region new Add
                            TalkEntity talkEntity = null;

                            foreach (KeyValuePair<Guid, ENTITY_TYPE> entityInfo in camUnit.m_lstEntity)
                            {
                                if (entityInfo.Value == ENTITY_TYPE.TALK)
                                {
                                    talkEntity = (TalkEntity)m_DataCenter.GetEntity(entityInfo.Key);
                                    break;
                                }
                            }

                            if (talkEntity != null)
                            {
                                // The TalkEntity is appended to the response's data, after the
                                // control and TalkInfo items, before the response goes on.
                                ReqObj.m_lstData.Add(talkEntity);
                                // OnTalkMediaData is handed to the capture as its callback; its
                                // signature also covers MP_TALK_DATA requests that carry frame
                                // data and a codec.
                                m_lstAudioCapture.Add(new AudioCapture(OnTalkMediaData, talkInfo, camUnit, talkEntity));
                                LogManager.OutputDebugString(string.Format("[REQ] Res_MediaTalkControl - Add AudioCapture (Count : {0})", m_lstAudioCapture.Count));
                                
                                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("[INFO] Res_MediaTalkControl : CamUuid({0}) TalkEntityUuid({1})\nTalkInfo => Codec({2}) Channel({3}) BitPerSample({4}) SampleRate({5})",
                                    camUnit.Uuid, talkEntity.Uuid, talkEntity.m_nCodec, talkEntity.m_nChannel,
                                    talkEntity.m_nBitsPerSample, talkEntity.m_nSampleRate));
                            }
                            else
                            {
                                LogManager.OutputDebugString(string.Format("[REQ] Res_MediaTalkControl - Add AudioCapture Failed, CamUuid({0}) talkEntity == null", camUnit.Uuid));
                            }
                            #endregion
                        }
                        else                        
                        {
                            LogManager.OutputDebugString(string.Format("[REQ] Res_MediaTalkControl - Add AudioCapture Failed (ResCode: {0})",ReqObj.m_nResCode));                        
                        }
                        break;
                    case MEDIA_CONTROL.STOP:
                        if (audio != null)
                        {
                            // bCapturing is cleared before the capture is removed from the list. A
                            // STOP with no matching capture is only logged. Control values other
                            // than START and STOP are ignored.
                            audio.bCapturing = false;
                            m_lstAudioCapture.Remove(audio);
                            LogManager.OutputDebugString(string.Format("[REQ] Res_MediaTalkControl - Remove AudioCapture (Count : {0})", m_lstAudioCapture.Count));
                        }
                        else
                        {
                            LogManager.OutputDebugString(string.Format("[REQ] Res_MediaTalkControl - Not Found AudioCapture (Count: {0})", m_lstAudioCapture.Count));
                        }

                        break;
                }
            }
            else
            {
                LogManager.OutputDebugString("[ERROR] Res_MediaTalkControl - camUnit is null");
            }

            return 0;
        }

        /// <summary>
        /// Sends the SSL setting to every media gateway that IsRecordingServer accepts. Each gets a
        /// SET / SET_MS_SSL_CFG config request built here and handed straight to
        /// Req_MediaServerConfig. When SSL is on, the certificate file's size and bytes go with it.
        /// Always returns 0.
        /// </summary>
        private int Req_UpdateSSLUseChanged(bool bServerSslUse)
        {
            uint size = 0;
            byte[] binary_data = null;

            if (bServerSslUse)
            {
                // If the certificate file is missing, SSL is still switched on, but with a size of
                // 0 and no binary data.
                if (File.Exists(DEF_VALUE.CERTIFICATION_FILENAME))
                {
                    FileInfo fileinfo = new FileInfo(DEF_VALUE.CERTIFICATION_FILENAME);
                    // Convert.ToUInt32 throws OverflowException for files larger than
                    // uint.MaxValue bytes.
                    size = Convert.ToUInt32(fileinfo.Length);

                    FileStream oFileStream = new FileStream(DEF_VALUE.CERTIFICATION_FILENAME, FileMode.Open, FileAccess.Read);
                    BinaryReader oBinaryReader = new BinaryReader(oFileStream);
                    // The whole file is read into memory once and shared by every gateway's
                    // request.
                    binary_data = oBinaryReader.ReadBytes((int)(oFileStream.Length));
                }
                else
                {
                    size = 0;
                }
            }

            foreach (BaseUnit medGateway in m_DataCenter.GetChannelList(CHANNEL_TYPE.MEDIAGW))
            {
                if (IsRecordingServer(medGateway))
                {
                    RequestObj req = new RequestObj((int)(REQ_TYPE.COMMON_RECORDING_SERVER_CONFIG));
                    // m_nParam is set to 1 on each config request.
                    req.m_nParam = 1;

                    MediaServerConfig pMediaServerConfig = new MediaServerConfig();
                    pMediaServerConfig.m_nMsCommand = ((uint)VNPE_COMMAND_ID.VNPE_COMMAND_SET);
                    pMediaServerConfig.m_nMsSubCommand = ((uint)VNPE_SUB_COMMAND_ID.VNPE_SUB_COMMAND_SET_MS_SSL_CFG);
                    pMediaServerConfig.Uuid = medGateway.Uuid;

                    ObjectList objectList = new ObjectList();

                    // msdata is placed in the array before its fields are set. Because the array
                    // holds a reference, the assignments below still appear in the serialized XML.
                    MsSSLCfg msdata = new MsSSLCfg();
                    objectList.MsSSLCfg = new MsSSLCfg[1];
                    objectList.MsSSLCfg[0] = msdata;

                    // Convert.ToUInt32 on a bool gives 1 for true and 0 for false.
                    msdata.UseSSL = Convert.ToUInt32(bServerSslUse);

                    if (bServerSslUse)
                    {
                        msdata.CertFileSize = size;
                        // The certificate bytes are attached only when SSL is on. When turning it
                        // off, only the XML with CertFileSize 0 is sent.
                        pMediaServerConfig.m_btMsBinaryData = binary_data;
                    }
                    else
                    {
                        msdata.CertFileSize = 0;
                    }

                    pMediaServerConfig.m_strXmlData = XMLSerializeManager.SerializeString(objectList);
                    req.m_lstData.Add(pMediaServerConfig);
                    Req_MediaServerConfig(req);
                }
            }

            return 0;
        }

        /// <summary>
        /// Restores default values for a channel whose parent is a VMS_MEDIASERVER or VMS_MEDIAGW
        /// recorder and that carries an OID temp parameter; any other channel is left untouched.
        /// The parent channel must exist, since its DataType is read without a null check. Always
        /// returns 0.
        /// </summary>
        int ResetChannel(BaseChannel channel)
        {
            BaseUnit parent = m_DataCenter.GetChannel(channel.ParentUuid);

            if (parent.DataType == DATA_TYPE.RECORDER &&
                (((Recorder)parent).RecorderType == RECORDER_TYPE.VMS_MEDIASERVER ||
                 ((Recorder)parent).RecorderType == RECORDER_TYPE.VMS_MEDIAGW))
            {
                string strOID = null;
                
                if (channel.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
                {
                    strOID = channel.m_lstTempParam[TEMP_PARAM_KEY.OID];
                }

                if (strOID != null)
                {

                    // The OID string is converted into a byte array of OID_CNT entries; the type
                    // and name bytes are used to build the default name.
                    byte[] byteOID = new byte[(int)OID_INDEX.OID_CNT];
                    CommUtil.ConvertstrOIDTbyteOID(ref byteOID, strOID);


                    channel.Extension = false;
                    channel.Disable = false;


                    switch (channel.ChannelType)
                    {
                        case CHANNEL_TYPE.CAMERA:
                            // The type byte is formatted with at least two digits. A TYPE_INDEX
                            // byte of 3 gives "Camera03".
                            channel.Name = string.Format("Camera{0:d02}", byteOID[(int)OID_INDEX.TYPE_INDEX]);
                            // Only profiles the camera already has are reset to 0; missing profile
                            // keys are not added.
                            if (((Camera)channel).m_lstProfile.ContainsKey(PROFILE_TYPE.HIGH))
                            {
                                ((Camera)channel).m_lstProfile[PROFILE_TYPE.HIGH] = 0;
                            }
                            if (((Camera)channel).m_lstProfile.ContainsKey(PROFILE_TYPE.MEDIUM))
                            {
                                ((Camera)channel).m_lstProfile[PROFILE_TYPE.MEDIUM] = 0;
                            }
                            if (((Camera)channel).m_lstProfile.ContainsKey(PROFILE_TYPE.LOW))
                            {
                                ((Camera)channel).m_lstProfile[PROFILE_TYPE.LOW] = 0;
                            }
                            if (((Camera)channel).m_lstProfile.ContainsKey(PROFILE_TYPE.RECORD))
                            {
                                ((Camera)channel).m_lstProfile[PROFILE_TYPE.RECORD] = 0;
                            }
                            if (((Camera)channel).m_lstProfile.ContainsKey(PROFILE_TYPE.RECORD_SECONDARY))
                            {
                                ((Camera)channel).m_lstProfile[PROFILE_TYPE.RECORD_SECONDARY] = 0;
                            }
                            ((Camera)channel).NetInfo = new NetworkInfo();   //for internal cam              
                            break;
                        case CHANNEL_TYPE.SENSOR:
                            // Uses both the type and name bytes. Type 1 and name 4 give
                            // "Sensor01-04"; alarm outputs follow the same pattern with the
                            // "AlarmOut" prefix.
                            channel.Name = string.Format("Sensor{0:d02}-{1:d02}", (int)byteOID[(int)OID_INDEX.TYPE_INDEX], (int)byteOID[(int)OID_INDEX.NAME_INDEX]);
                            break;
                        case CHANNEL_TYPE.ALARM_OUT:
                            channel.Name = string.Format("AlarmOut{0:d02}-{1:d02}", (int)byteOID[(int)OID_INDEX.TYPE_INDEX], (int)byteOID[(int)OID_INDEX.NAME_INDEX]);
                            break;
                    }

                    channel.Description = "";
                    channel.Order = 0;
                    // Capability is replaced outright with ENABLED, which clears every other
                    // capability bit, including INIT_SETTING.
                    channel.Capability = ENTITY_CAPABILITY.ENABLED;
                    channel.Name2 = "";
                    channel.ChannelSubType = CHANNEL_SUB_TYPE.NONE;
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds and sends a talk request to the MEDIA_SERVER manager with one talk entry for the
        /// camera and component. WS_TALK_CONTROL sends a start/stop command with m_nParam 1.
        /// MP_TALK_DATA carries the codec and an audio frame.
        /// </summary>
        private void OnTalkMediaData(Guid camChannelUuid, Guid componentUuid, CODEC_TYPE nCodec, byte[] btFrameData, REQ_TYPE reqType, MEDIA_CONTROL mediaControl, TalkInfo talkInfo)
        {
            RequestObj req = null;

            MediaTalkCtrl talkControl = new MediaTalkCtrl();
            // The two zero values go into the TalkEntry next to the camera and component Uuids.
            talkControl.m_lstEntry.Add(new MediaTalkCtrl.TalkEntry(camChannelUuid, (uint)0, (uint)0, componentUuid));
            talkControl.ParentUuid = componentUuid;
            talkControl.m_nControl = mediaControl;
            switch (reqType)
            {
                case REQ_TYPE.WS_TALK_CONTROL:
                    {
                        req = new RequestObj((int)(REQ_TYPE.WS_TALK_CONTROL));
                        req.m_nParam = 1;
                    }
                    break;
                case REQ_TYPE.MP_TALK_DATA:
                    {
                        req = new RequestObj((int)(REQ_TYPE.MP_TALK_DATA));
                        talkControl.m_nCodec = nCodec;
                        talkControl.m_btFrameData = btFrameData;
                    }
                    break;
            }

            if (req != null)
            {
                // The order matters: the control comes first and the TalkInfo second, and
                // Res_MediaTalkControl reads the response data by those positions.
                req.m_lstData.Add(talkControl);
                req.m_lstData.Add(talkInfo);
            }
            // Only the two request types above create a request. For any other reqType, req stays
            // null and is still passed to RequestEx.
            RequestEx(ref req, MAN_TYPE.MEDIA_SERVER);
        }

        /// <summary>
        /// Sends a one-key license for a device to the STATUS manager. The product name is the
        /// device's model name, the license ID is its LICENSE_KEY temp parameter (empty if absent),
        /// and the server name is the device name. Returns the result of RequestEx. The component's
        /// NetInfo must be non-null.
        /// </summary>
        private int UpdateDeviceLicense(BaseComponent component, bool activation)
        {
            License license = new License();
            License.KeyInfo keyInfo = new License.KeyInfo();

            license.Uuid = component.Uuid;
            keyInfo.strProductName = component.NetInfo.m_strModelName;
            keyInfo.strLicenseID = component.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.LICENSE_KEY) ? component.m_lstTempParam[TEMP_PARAM_KEY.LICENSE_KEY] : "";
            keyInfo.bActivation = activation;

            keyInfo.strSeverName = component.Name;
            license.lstKeyInfo.Add(keyInfo);

            LogManager.OutputDebugString(LOG_LEVEL.ERROR, this, string.Format("UpdateDeviceLicense : UID[{0}] ProductName[{1}] LicenseID[{2}] Activate[{3}] ServerName[{4}]", license.Uuid, keyInfo.strProductName, keyInfo.strLicenseID, keyInfo.bActivation, keyInfo.strSeverName));

            RequestObj req = new RequestObj((int)(REQ_TYPE.LICENSE_DELIVERY));
            req.m_lstData.Add(license);
            // Each delivery gets a fresh sequence ID from GetNextSeqID.
            req.m_nSeqID = GetNextSeqID();

            return RequestEx(ref req, MAN_TYPE.STATUS);            
        }

        /// <summary>
        /// Worker loop that drains m_qRecvData and dispatches each item to Response or Event, in
        /// arrival order, while m_bWorkThread is true. The flag is checked only between batches, so
        /// a stop takes effect after the current batch is finished.
        /// </summary>
        void ThreadWork()
        {
            #region ThreadWork...
            LogManager.OutputDebugString("[INFO] ThreadWork START ");

            while (m_bWorkThread)
            {
                try
                {
                    Queue<RecvData> copy_qRecvData = null;
                    lock (m_qRecvData)
                    {
                        if (m_qRecvData != null)
                        {
                            if (m_qRecvData.Count > 0)
                            {
                                // The pending items are copied and the shared queue cleared while
                                // the lock is held. Handlers then run outside the lock, so
                                // producers can keep enqueuing during dispatch.
                                copy_qRecvData = new Queue<RecvData>(m_qRecvData);
                                m_qRecvData.Clear();
                            }
                        }
                    }
                    if (copy_qRecvData != null)
                    {
                        while (copy_qRecvData.Count > 0)
                        {
                            RecvData recv = copy_qRecvData.Dequeue();
                            if (recv != null)
                            {
                                // A failing handler is logged and the loop moves on to the next
                                // item; the rest of the batch is not dropped.
                                try
                                {
                                    switch (recv.m_nType)
                                    {
                                        case RECV_DATA_TYPE.RESPONSE:
                                            Response((RequestObj)recv.m_Data);
                                            break;
                                        case RECV_DATA_TYPE.EVENT:
                                            Event((EventObj)recv.m_Data);
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogManager.OutputDebugString(string.Format("[EXCEPTION] ThreadWork Exception : {0}", ex.Message));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Polls every 10 ms when nothing is queued.
                        Thread.Sleep(10);
                    }
                }
                catch (Exception e)
                {
                    LogManager.OutputDebugString(string.Format("[EXCEPTION] ThreadWork Exception : {0}", e.Message));
                }
            }
            LogManager.OutputDebugString("[INFO] ThreadWork END ");
            #endregion
        }

        /// <summary>
        /// Every 2.5 seconds, asks the MEDIA_SERVER manager for the automatic absolute PTZ position
        /// of each unit that has auto-absolute PTZ session IDs. Each such unit gets one WS_PTZ
        /// request listing all its sessions. Because the try surrounds the whole loop, any
        /// exception ends the thread after it is logged.
        /// </summary>
        void ThreadGetAutoAbsPtz()
        {
            try
            {
                UnitStatus[] copy_status = null;
                while (m_bAutoAbsPtzThread)
                {
                    // The sleep comes before the flag is checked again, so the first poll happens
                    // 2.5 s after start, and a stop can take up to that long to be noticed.
                    Thread.Sleep(2500);
                    // The status list is copied into a reused array while locked, so requests are
                    // sent without holding the lock. The array is resized only when the list's
                    // count changes.
                    lock (m_DataCenter.lstStatus)
                    {
                        if (copy_status == null)
                            copy_status = new UnitStatus[m_DataCenter.lstStatus.Count];
                        else if (copy_status.Length != m_DataCenter.lstStatus.Count)
                            Array.Resize(ref copy_status, m_DataCenter.lstStatus.Count);

                        m_DataCenter.lstStatus.CopyTo(copy_status);
                    }
                    foreach (UnitStatus status in copy_status)
                    {
                        if (status.m_lstAutoAbsPtzSessID.Count == 0)
                            continue;

                        RequestObj reqObj = new RequestObj((int)REQ_TYPE.WS_PTZ);
                        reqObj.m_nSeqID = base.GetNextSeqID();
                        // The sub-command ID goes in m_nParam, and the PtzCtrl carries the
                        // TOUR_PATTERN_PTZ command with the GET_AUTO_ABSOLUTE_POSITION action.
                        reqObj.m_nParam = (int)VNPE_SUB_COMMAND_ID.VNPE_SUB_COMMAND_PTZ_DESPERADO;
                        PtzCtrl pc = new PtzCtrl();
                        pc.m_nCommand = PTZ_COMMAND.TOUR_PATTERN_PTZ;
                        pc.m_nAction = PTZ_ACTION.GET_AUTO_ABSOLUTE_POSITION;
                        pc.Uuid = status.m_Uuid;

                        foreach (uint sess in status.m_lstAutoAbsPtzSessID)
                        {
                            pc.m_lstSessID.Add(sess);
                        }
                        reqObj.m_lstData.Add(pc);
                        RequestEx(ref reqObj, MAN_TYPE.MEDIA_SERVER);
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                LogManager.OutputDebugString("[EXCEPTION] UnitStatusCenter.ThreadGetAutoAbsPtz : " + e.Message, SUB_LOG_TYPE.EXCEPTION);
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString("[EXCEPTION] UnitStatusCenter.ThreadGetAutoAbsPtz : " + e.Message, SUB_LOG_TYPE.EXCEPTION);
            }
        }

        /// <summary>
        /// Timer callback that checks the web server's HTTP port, passing true, and logs any
        /// exception. The finally block re-arms the timer as a one-shot after
        /// m_nWebServerRestartPeriod, so the next check is scheduled only after this one finishes
        /// and checks never overlap.
        /// </summary>
        private void TimerWebServerMgmt(object obj)
        {
            try
            {
                CheckWebServerHTTPPort(true);
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(LOG_LEVEL.ERROR, this, string.Format("[EXCEPTION] TimerWebServerMgmt : {0}\n{1}", e.Message, e.StackTrace));
            }
            finally
            {
                // Rescheduling is skipped once m_WebServerMgmtTimer is null, which ends the cycle.
                if (m_WebServerMgmtTimer != null)
                    m_WebServerMgmtTimer.Change(m_nWebServerRestartPeriod, Timeout.Infinite);
            }

        }

        /// <summary>
        /// Marks a camera as under PTZ control; adding a Uuid that is already present does nothing.
        /// </summary>
        void StartPtzControl(Guid uuid)
        {
            if (!m_hashPtzStartCamera.Contains(uuid))
            {
                m_hashPtzStartCamera.Add(uuid);
            }
        }

        /// <summary>
        /// Clears the PTZ-control mark for a camera; Uuids that are not present are ignored.
        /// </summary>
        void StopPtzControl(Guid uuid)
        {
            if (m_hashPtzStartCamera.Contains(uuid))
            {
                m_hashPtzStartCamera.Remove(uuid);
            }
        }

        /// <summary>
        /// Reports whether StartPtzControl has marked the camera and StopPtzControl has not cleared
        /// it since.
        /// </summary>
        bool IsPtzControl(Guid uuid)
        {
            return m_hashPtzStartCamera.Contains(uuid);
        }

        #endregion
    }
}
