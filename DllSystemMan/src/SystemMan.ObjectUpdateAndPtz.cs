/*
 * Routes object-update, video-info and PTZ requests and responses for SystemMan, keeping the
 * shared data center in step with what clients and media servers report. Requests are either
 * forwarded to another manager through RequestEx or applied to m_DataCenter and answered with
 * OnResponseEx. Responses refresh the stored camera video profiles and push SYSTEM events to
 * ClientMan. Client-sent devices and cameras without an OID temp parameter are first rebuilt from
 * the stored copy, so that only chosen fields come from the client. PTZ handling also starts and
 * stops preset-group tours in m_PresetGrpCtrlCenter and tracks sessions that use automatic
 * absolute PTZ.
 */
using System;
using System.Collections.Generic;

using CommonLib.IManager;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using LogLib;
using CommonLib.Control;
using XmlLib;
using ConvertLib;
using MsCamera = DataManMS.MsCamera;
using DataCenterLib;

namespace DllSystemMan
{
    public partial class SystemMan : BaseMan
    {
		/// <summary>
		/// Handles get-object responses; only the time-sync and video-channel-info subcommands
		/// change state, and every non-empty response ends in OnResponseEx.
		/// </summary>
		private int Res_GetObject(RequestObj ResObj)
        {
            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_SYNC_TIME)
            {
                // An empty time-sync response returns -1 and is never passed on to OnResponseEx.
                if (ResObj.m_lstData.Count == 0)
                {
                    return -1;
                }

                EventObj xevent = new EventObj(EVENT_TYPE.SYSTEM);
                VideoProfile xVideoProfList = new VideoProfile();
                foreach (Camera xCamera in ResObj.m_lstData)
                {
                    // m_Uuid is overwritten for each camera, so the event carries the parent of
                    // the last camera in the list.
                    xevent.m_Uuid = xCamera.ParentUuid;
                    // Cameras missing from the data center are skipped; each profile in the
                    // response is written into the stored camera by profile number before the
                    // channel is saved.
                    CameraEx Camera = (CameraEx)m_DataCenter.GetChannel(xCamera.Uuid);
                    if (Camera != null)
                    {
                        //비디오 프로파일 세팅
                        foreach (VideoProfileInfo xVideoProf in ((CameraEx)xCamera).GetAllVideoProfileInfos())
                        {
                            Camera.SetVideoProfileInfo(xVideoProf.m_nProfile, xVideoProf);
                        }

                        m_DataCenter.UpdateChannel(Camera);

                        xVideoProfList.m_lstUuid.Add(Camera.Uuid);
                        // Profiles are read back from the stored camera after the update, so the
                        // event shows the merged state rather than only the response.
                        xVideoProfList.m_lstProfile.AddRange(Camera.GetAllVideoProfileInfos());
                    }
                }

                // A single VideoProfile listing every updated camera is sent to ClientMan, even
                // when no camera matched and the lists are empty.
                xevent.m_lstData.Add(xVideoProfList);
                OnEventEx(xevent, new List<MAN_TYPE> { MAN_TYPE.ClientMan });
            }

			else if( ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_GET_VIDEO_CHANNEL_INFO )
			{
				// Each VideoInfo item is handled on its own and produces its own event.
				foreach(BaseObj data in ResObj.m_lstData )
				{
					// An exact type match is required, so subclasses of VideoInfo are skipped as
					// well.
					if( data.GetType() != typeof(VideoInfo) )
						continue;

					CameraEx Camera = null;
					VideoProfileInfo videoProfileInfo = null;

					// Items whose camera or profile number is not in the data center are dropped
					// without an event.
					if( (Camera = (CameraEx)m_DataCenter.GetChannel(data.Uuid)) == null )
						continue;

					if( ( videoProfileInfo = Camera.GetVideoProfileInfo(((VideoInfo)data).m_nProfile )) == null )
						continue;

                    // Profiles flagged NOT_CAM_CONFIGURABLE keep their stored VideoInfo, yet they
                    // still fall through to the event below.
                    if ((videoProfileInfo.Capability & CAP.NOT_CAM_CONFIGURABLE) != CAP.NOT_CAM_CONFIGURABLE)
                    {
						VideoInfo oldGetInfo = videoProfileInfo.m_VideoGetInfo;
						VideoInfo newGetInfo = (VideoInfo)data;

						// Crop settings are pushed to the media provider only on a change. If both
						// sides have codecs and the current codec's crop mode differs, or the
						// stored side has no codecs and the new side has some, it is pushed.
						if (oldGetInfo.m_lstCodecInfo.Count > 0)
						{
							if (newGetInfo.m_lstCodecInfo.Count > 0)
							{   
								// m_nCurrentCodecID is treated as one-based: ID 1 reads index 0 of
								// the codec list.
								if (oldGetInfo.m_lstCodecInfo[oldGetInfo.m_nCurrentCodecID-1].m_nCropMode != newGetInfo.m_lstCodecInfo[newGetInfo.m_nCurrentCodecID-1].m_nCropMode)
									m_MedProvider.ChangeCropSetting(Camera, videoProfileInfo, newGetInfo);
							}
						}
						else if (newGetInfo.m_lstCodecInfo.Count > 0)
						{
							m_MedProvider.ChangeCropSetting(Camera, videoProfileInfo, newGetInfo);
						}

						// The copy is stored only after the old and new crop modes have been
						// compared; assigning it earlier would make the comparison always equal.
						videoProfileInfo.m_VideoGetInfo = ((VideoInfo)data).Copy();

						// Only when this profile is the camera's recording profile is the current
						// codec copied into that profile.
						if (videoProfileInfo.m_nProfile == Camera.GetVideoProfile(PROFILE_TYPE.RECORDING))
						{
							//비디오 코덱 & Max Capability 세팅
							foreach (CodecInfo codecInfo in ((VideoInfo)data).m_lstCodecInfo)
							{
								if (codecInfo.m_nCodecID == videoProfileInfo.m_VideoGetInfo.m_nCurrentCodecID)
								{
									// The recording profile gets the codec type of the matching
									// codec ID, plus this profile's resolution, frame-rate and
									// quality caps. The first match is saved and ends the loop.
									VideoProfileInfo recordingProfile = Camera.GetVideoProfileInfo((uint)Camera.m_lstProfile[PROFILE_TYPE.RECORDING]);
									recordingProfile.m_nVideoCodec = codecInfo.m_CodecType;

									recordingProfile.m_nResolutionCap = videoProfileInfo.m_nResolutionCap;
									recordingProfile.m_nFrameRateCap = videoProfileInfo.m_nFrameRateCap;
									recordingProfile.m_nQualityCap = videoProfileInfo.m_nQualityCap;

									m_DataCenter.UpdateChannel(Camera);
									break;
								}
							}
						}
                    }

					// The event is addressed to the camera's parent and sent only to ClientMan.
					EventObj xevent = new EventObj(EVENT_TYPE.SYSTEM);
					xevent.m_Uuid = Camera.ParentUuid;

					VideoProfile xVideoProf = new VideoProfile();
					xVideoProf.m_lstUuid.Add(Camera.Uuid);

					// The list holds just this camera, so the loop runs once; the branches below
					// also cover a gateway-wide or group UUID.
					foreach( Guid xUuid in xVideoProf.m_lstUuid  )
					{
						// An empty UUID or the media gateway UUID collects every profile of every
						// connected CameraEx under the gateway, then stops.
						if( xUuid == Guid.Empty || xUuid == GlobalValue.MediaGatewayUuid )
						{
							foreach( CommonLib.Channels.Camera cam in m_DataCenter.GetChannelWithSubChannels(GlobalValue.MediaGatewayUuid).FindAll(delegate(BaseUnit obj) { return obj.ChannelType == CHANNEL_TYPE.INT_CAMERA; } ) )
							{
								if( (cam.Status & UNIT_STATUS.CONNECTED) == UNIT_STATUS.CONNECTED
									&& cam.GetType() == typeof(CameraEx) )
									xVideoProf.m_lstProfile.AddRange( ((CameraEx)cam).GetAllVideoProfileInfos() );
							}

							break;
						}

						BaseUnit channel = m_DataCenter.GetChannel(xUuid);

						if( channel == null ) continue;

						// For a channel group, only the profile number being updated is gathered
						// from each connected CameraEx sub-channel.
						if( channel.DataType == DATA_TYPE.CHANNEL_GROUP )
						{
							List<BaseUnit> channels = new List<BaseUnit>();
							m_DataCenter.GetSubChannels( xUuid, ref channels );

							foreach( BaseUnit subChannel in channels )
							{
								if( subChannel.ChannelType == CHANNEL_TYPE.INT_CAMERA
									&& (subChannel.Status & UNIT_STATUS.CONNECTED) == UNIT_STATUS.CONNECTED
									&& subChannel.GetType() == typeof(CameraEx) )
								{
									xVideoProf.m_lstProfile.Add( ((CameraEx)subChannel).GetVideoProfileInfo(videoProfileInfo.m_nProfile) );
								}
							}
						}
						else
						{
							if( channel.ChannelType == CHANNEL_TYPE.INT_CAMERA
								&& (channel.Status & UNIT_STATUS.CONNECTED) == UNIT_STATUS.CONNECTED
								&& channel.GetType() == typeof(CameraEx) )
							{
								xVideoProf.m_lstProfile.Add( ((CameraEx)channel).GetVideoProfileInfo(videoProfileInfo.m_nProfile) );
							}
						}
					}

					xevent.m_lstData.Add(xVideoProf);
					OnEventEx(xevent, new List<MAN_TYPE> { MAN_TYPE.ClientMan });
				}
			}

			// Every subcommand, handled or not, is answered here.
			return OnResponseEx(ResObj);
        }

        /// <summary>
        /// Applies client updates to the data center or forwards them. Most subcommands return
        /// early; anything else goes through the generic per-object update loop.
        /// </summary>
        private int Req_UpdateObject(RequestObj ReqObj)
        {
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_SET_ENVIRONMENT)
            {
                // The first data item is the incoming gateway, compared with the stored gateway
                // from the data center.
                BaseComponent r_gway = (BaseComponent)ReqObj.m_lstData[0];
                BaseComponent l_gway = m_DataCenter.GetMediaGateway();

                // A DDNS request goes to SysBroker only when the DDNS on/off flag or the DDNS ID
                // has changed.
                if (r_gway.NetInfo.m_bUseDdns != l_gway.NetInfo.m_bUseDdns || r_gway.NetInfo.m_strDdnsID != l_gway.NetInfo.m_strDdnsID)
                {
                    RequestObj ddnsRequest = new RequestObj(REQ_TYPE.SET_DDNS_INFO);

                    DdnsRegister ddnsReg = new DdnsRegister();
                    // Activation is sent as 1 for enabled and 0 for disabled.
                    ddnsReg.m_nActivate = (uint)(r_gway.NetInfo.m_bUseDdns ? 1 : 0);
                    ddnsReg.m_strDdnsID = r_gway.NetInfo.m_strDdnsID;

                    ddnsRequest.m_lstData.Add(ddnsReg);
                    LogManager.OutputDebugString(LOG_LEVEL.NORMAL, this, string.Format("[REQ] [CMD({0}/{1}) SEQ({2})]) DDNS ID({3}) Activate({4}) UseDDNS({5}))", ddnsRequest.m_nCommand, ddnsRequest.m_nSubCommand, ddnsRequest.m_nSeqID, ddnsReg.m_strDdnsID, ddnsReg.m_nActivate, r_gway.NetInfo.m_bUseDdns));

                    RequestEx(ref ddnsRequest, MAN_TYPE.SysBroker);
                }

                // The incoming gateway replaces the stored one before the transcoder settings are
                // updated from it and the request goes on to ClientMan.
                m_DataCenter.UpdateChannel(r_gway);
                m_MedProvider.UpdateTranscoderSetting((MediaGateway)r_gway);
                RequestEx(ref ReqObj, MAN_TYPE.ClientMan);
                return 0;
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_TIME)
            {
                // UPDATE_TIME is forwarded to ClientMan but does not return, so it also runs
                // through the generic update path below.
                RequestEx(ref ReqObj, MAN_TYPE.ClientMan);
            }

            // Every later branch reads m_lstData[0], so an empty list stops here with -1.
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_DISCONNECT_DEVICE)
            {
                // Without an OID temp parameter, the recorder is rebuilt from the stored recording
                // server, keeping only Disable and NetInfo from the client object; temp parameters
                // come from the stored copy.
                if (!((BaseUnit)ReqObj.m_lstData[0]).m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
                {
                    BaseUnit l_recorder = (BaseUnit)ReqObj.m_lstData[0];
                    BaseUnit r_recorder = m_DataCenter.GetChannel(((BaseComponent)ReqObj.m_lstData[0]).Uuid);
                    if (r_recorder != null && r_recorder.ChannelType == CHANNEL_TYPE.RECORDING_SERVER)
                    {
                        BaseComponent recoder = new Recorder((Recorder)r_recorder);
                        recoder.Disable = l_recorder.Disable;
                        recoder.NetInfo = ((BaseComponent)l_recorder).NetInfo;
                        recoder.m_lstTempParam = new Dictionary<string, string>(r_recorder.m_lstTempParam);

                        ReqObj.m_lstData[0] = recoder;
                    }
                }

                // The same connect handler serves disconnect requests.
                return Req_DeviceConnect(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_DISCONNECT_CAMERA)
            {
                // Only device-type internal cameras without an OID are rebuilt. The stored camera
                // supplies its profiles and temp parameters, and the client supplies Disable and
                // NetInfo.
                if (ReqObj.m_lstData[0].DataType == DATA_TYPE.DEVICE && ((BaseUnit)(BaseChannel)ReqObj.m_lstData[0]).ChannelType == CHANNEL_TYPE.INT_CAMERA
                        && !((BaseUnit)ReqObj.m_lstData[0]).m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
                {
                    // reg camera connect
                    BaseChannel l_camera = (BaseChannel)ReqObj.m_lstData[0];
                    BaseUnit r_camera = m_DataCenter.GetChannel(l_camera.Uuid);

                    CameraEx cem = new CameraEx((Camera)r_camera);
                    cem.Disable = l_camera.Disable;
					cem.m_lstTempParam = new Dictionary<string, string>(r_camera.m_lstTempParam);
					cem.ReplaceVideoProfileInfos(((CameraEx)r_camera).GetAllVideoProfileInfos());
                    ((Camera)cem).NetInfo = ((Camera)l_camera).NetInfo;

                    ReqObj.m_lstData[0] = cem;
                }

                // The same connect handler serves disconnect requests.
                return Req_CameraConnect(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_GET_VIDEO_CHANNEL_INFO)
            {
                return Req2_VideoInfo(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_GET_NETWORK_INFO
                    || ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_TEST_NETWORK)
            {
                // m_nParam records the last manager on the request stack so the SysMediaMan reply
                // can be routed back.
                ReqObj.m_nParam = (int)ReqObj.PeekLastManType();
                return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_TEST_DEV_CONNECTION)
            {
                // Connection tests rebuild the recorder the same way as disconnects, but take a
                // copy of the client NetInfo and leave Disable as stored.
                if (!((BaseUnit)ReqObj.m_lstData[0]).m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
                {
                    BaseUnit l_recorder = (BaseUnit)ReqObj.m_lstData[0];
                    BaseUnit r_recorder = m_DataCenter.GetChannel(((BaseComponent)ReqObj.m_lstData[0]).Uuid);
                    if (r_recorder != null && r_recorder.ChannelType == CHANNEL_TYPE.RECORDING_SERVER)
                    {
                        BaseComponent recorder = new Recorder((Recorder)r_recorder);
                        recorder.NetInfo = ((BaseComponent)l_recorder).NetInfo.Copy();
                        recorder.m_lstTempParam = new Dictionary<string, string>(r_recorder.m_lstTempParam);

                        ReqObj.m_lstData[0] = recorder;
                    }
                }

                return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_TEST_CAMERA_CONNECTION)
            {
                // For cameras, the stored internal camera is cloned with a copy of the client
                // NetInfo and the stored temp parameters.
                if (!((BaseUnit)ReqObj.m_lstData[0]).m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
                {
                    BaseUnit l_camera = (BaseUnit)ReqObj.m_lstData[0];
                    BaseUnit r_camera = m_DataCenter.GetChannel(((BaseUnit)ReqObj.m_lstData[0]).Uuid);
                    if (r_camera != null && r_camera.ChannelType == CHANNEL_TYPE.INT_CAMERA)
                    {
                        CameraEx camEx = new CameraEx((Camera)r_camera);
                        ((Camera)camEx).NetInfo = ((Camera)l_camera).NetInfo.Copy();
                        camEx.m_lstTempParam = new Dictionary<string, string>(r_camera.m_lstTempParam);

                        ReqObj.m_lstData[0] = camEx;
                    }
                }

                return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
            }

            // The request list is emptied and refilled with the objects as updated. Channels not
            // found in the data center are left out of the reply.
            BaseObj[] ls = new BaseObj[ReqObj.m_lstData.Count];
            ReqObj.m_lstData.CopyTo(ls);
            ReqObj.m_lstData.Clear();

            foreach (BaseObj obj in ls)
            {
                // Entities are stored as sent and echoed back unchanged.
                if (obj.DataType == DATA_TYPE.ENTITY)
                {
                    BaseEntity entity = (BaseEntity)obj;
                    m_DataCenter.UpdateEntity(entity);
                    ReqObj.m_lstData.Add(entity);
                }
                else
                {
                    BaseUnit channel = (BaseUnit)obj;
                    BaseUnit updateChannel = m_DataCenter.GetChannel(channel.Uuid);

                    if (updateChannel != null)
                    {
                        // For every channel type, the stored channel takes the client's name and
                        // description.
                        updateChannel.Name = channel.Name;
                        updateChannel.Description = channel.Description;

                        if (channel.ChannelType == CHANNEL_TYPE.MANAGEMENT)
                        {
							// When the event discard duration changes, each recorder whose type is
							// MediaServer gets a SET_MS_CONFIG request that carries the new value
							// as serialized SystemSettingInfo.
							if (((ManagementServer)channel).m_nEventDiscardDuration != ((ManagementServer)updateChannel).m_nEventDiscardDuration)
							{
								// send to all recorder
								foreach (BaseComponent rec in m_DataCenter.GetAllChannelList().FindAll(delegate(BaseUnit obj) { return obj.ChannelType == CHANNEL_TYPE.RECORDING_SERVER && ((Recorder)obj).RecorderType == RECORDER_TYPE.MediaServer; }))
								{
									RequestObj reqObj = new RequestObj(REQ_TYPE.SET_MS_CONFIG);
									MediaServerConfig msConf = new MediaServerConfig();
									msConf.Uuid = rec.Uuid;
									msConf.m_nMsCommand = 8;
									msConf.m_nMsSubCommand = 60;
									SystemSettingInfo setting = new SystemSettingInfo();
									setting.EventDiscardDuration = (uint)((ManagementServer)channel).m_nEventDiscardDuration;
									msConf.m_strXmlData = XMLSerializeManager.SerializeString(setting);
									reqObj.m_lstData.Add(msConf);
									RequestEx(ref reqObj, MAN_TYPE.SysMediaMan);
								}
							}

                            // The management server is replaced wholesale by the client object,
                            // and the SSL setting is then applied.
                            m_DataCenter.UpdateChannel(channel);
							Req_UpdateSSLUseChanged(((ManagementServer)channel).NetInfo.m_bUseSSL);
                        }
                        else if (channel.ChannelType == CHANNEL_TYPE.RECORDING_SERVER)
                        {
							// Recording servers keep their stored fields apart from name and
							// description.
							m_DataCenter.UpdateChannel(updateChannel);
                        }
                        else if (channel.ChannelType == CHANNEL_TYPE.INT_CAMERA)
                        {
                            // Camera updates need a parent recorder in the data center; if none is
                            // found, the camera keeps only the name and description set above.
                            BaseComponent recorder = (BaseComponent)m_DataCenter.GetChannel(updateChannel.ParentUuid);
                            if (recorder != null)
                            {
                                if (IsRecordingServer(recorder))
                                {
                                    // send to media server
                                    MsCamera msCamera = ConvertLib.MediaServerConverter.ConvertCameraMS((Camera)channel);

                                    // The camera is re-sent to its media server only when the
                                    // recording profile or one of the four resolution profile
                                    // assignments has changed.
                                    if (((Camera)updateChannel).GetVideoProfile(PROFILE_TYPE.RECORDING) != ((Camera)channel).GetVideoProfile(PROFILE_TYPE.RECORDING)
                                        || ((Camera)updateChannel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_1ST) != ((Camera)channel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_1ST)
                                        || ((Camera)updateChannel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_2ND) != ((Camera)channel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_2ND)
                                        || ((Camera)updateChannel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_3RD) != ((Camera)channel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_3RD)
										|| ((Camera)updateChannel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_4TH) != ((Camera)channel).GetVideoProfile(PROFILE_TYPE.RESOLUTION_4TH))
                                    {
                                        MediaServerConfig msConfig = new MediaServerConfig();
                                        msConfig.Uuid = recorder.Uuid;
                                        msConfig.m_nMsCommand = 8;
                                        msConfig.m_nMsSubCommand = 56;

                                        ObjectList objList = new ObjectList();
                                        objList.MsCamera = new MsCamera[1];
                                        objList.MsCamera[0] = msCamera;

                                        msConfig.m_strXmlData = XMLSerializeManager.SerializeString(objList);

                                        RequestObj msReqObj = new RequestObj(REQ_TYPE.SET_MS_CONFIG);
                                        msReqObj.m_lstData.Add(msConfig);

                                        // 저장
                                        RequestEx(ref msReqObj, MAN_TYPE.SysMediaMan);
                                    }
                                }

								// The client camera takes the stored video profiles before it
								// replaces the stored channel, so profiles are never changed by
								// this path.
								List<VideoProfileInfo> lstOrgProfileInfos = ((CameraEx)updateChannel).GetAllVideoProfileInfos();
								((CameraEx)channel).ReplaceVideoProfileInfos(lstOrgProfileInfos);
                                m_DataCenter.UpdateChannel(channel);

								// notify camera event
								EventObj cameraEvent = new EventObj(EVENT_TYPE.CONFIG, SUB_EVENT_TYPE.CHANNEL_CONFIG);
								// The event carries the stored object, which is no longer the one
								// held in the data center after the replacement above.
								cameraEvent.m_lstData.Add(updateChannel);
								OnEventEx(cameraEvent, new List<MAN_TYPE>() { MAN_TYPE.VolMan });
                            }//if (recorder != null)
                        }
                        else if (channel.ChannelType == CHANNEL_TYPE.SENSOR)
                        {
                            ((Sensor)updateChannel).ChannelSubType = ((Sensor)channel).ChannelSubType;
                            m_DataCenter.UpdateChannel(updateChannel);
                        }
                        else if (channel.ChannelType == CHANNEL_TYPE.RELAY)
                        {
                            ((Relay)updateChannel).ChannelSubType = ((Relay)channel).ChannelSubType;
                            m_DataCenter.UpdateChannel(updateChannel);
                        }
                        else if (channel.ChannelType == CHANNEL_TYPE.MANUALTRIGGER)
                        {
                            m_DataCenter.UpdateChannel(updateChannel);
                        }

                        // The stored object, not the client's, is returned to the caller.
                        ReqObj.m_lstData.Add(updateChannel);
                    }
                }
            }

            // These subcommands are also forwarded to SysMediaMan after the local update, with the
            // requesting manager kept in m_nParam.
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_DEFAULT_CAMERA_SETTING
                || ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_SET_NETWORK_INFO
                || ReqObj.m_nSubCommand == SUB_REQ_TYPE.REQ_ENABLE_DNS_SERVICE)
            {
                ReqObj.m_nParam = (int)ReqObj.PeekLastManType();
                return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
            }

            return OnResponseEx(ReqObj);

        }

        /// <summary>
        /// Dispatches update responses; connect and disconnect replies go to the connect handlers,
        /// and everything else is answered directly.
        /// </summary>
        private int Res_UpdateObject(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
            {
                // Empty responses are logged with their command, sequence, session and requester
                // stack, then dropped with -1.
                LogManager.OutputDebugString(LOG_LEVEL.NORMAL, this, string.Format("[ERROR] [CMD({0}/{1}) SEQ({2}),SessID({3}),ReqMan({4})] : Response Skip - m_lstData Count 0)",
                            ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.m_stkReqMan));
                return -1;
            }

            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_DISCONNECT_DEVICE)
            {
                return Res_DeviceConnect(ResObj);
            }
            else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_DISCONNECT_CAMERA)
            {
                return Res_CameraConnect(ResObj);
            }
            else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_GET_VIDEO_CHANNEL_INFO
                    || ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_GET_NETWORK_INFO
                    || ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_TEST_NETWORK)
            {
                return OnResponseEx(ResObj);
            }
            else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.RESP_TEST_DEV_CONNECTION)
            {
                // Device connection test results share the device-connect response handler.
                return Res_DeviceConnect(ResObj);
            }

            return OnResponseEx(ResObj);
        }

        /// <summary>
        /// Handles a PTZ request from its first data item. Alarm commands go to SysBroker;
        /// automatic absolute PTZ registration is answered locally; everything else goes to
        /// SysMediaMan.
        /// </summary>
        private int Req_PtzControl(ref RequestObj ReqObj)
        {
            PtzCtrl ptzCtrl = (PtzCtrl)ReqObj.m_lstData[0];
			
			if (ptzCtrl.m_nCommand == PTZ_COMMAND.ALARM)
			{
				return RequestEx(ref ReqObj, MAN_TYPE.SysBroker);
			}

			// Any command other than a go-to-preset-in-group stops the camera's preset-group tour
			// and removes it, so manual control overrides a running tour.
			if (ptzCtrl.m_nCommand != PTZ_COMMAND.PRESET || ptzCtrl.m_nAction != PTZ_ACTION.GOTO_PRESET_IN_GROUP)
			{
				// 가이드 투어 중지.
				m_PresetGrpCtrlCenter.Stop(ptzCtrl.Uuid);
				m_PresetGrpCtrlCenter.Remove(ptzCtrl.Uuid);
			}
			
			// Zoom and PTZ commands add the camera to the PTZ control set, while an ERROR action
			// removes it.
			if (ptzCtrl.m_nCommand == PTZ_COMMAND.ZOOM || ptzCtrl.m_nCommand == PTZ_COMMAND.PTZ)
			{
				if (ptzCtrl.m_nAction != PTZ_ACTION.ERROR)
				{
					// PTZ 대상 카메라 추가
					StartPtzControl(ptzCtrl.Uuid);
				}
				else
				{
					// PTZ 대상 카메라 삭제
					StopPtzControl(ptzCtrl.Uuid);
				}
			}

            if (ptzCtrl.m_nCommand == PTZ_COMMAND.ABSOLUTE)
            {
                DataCenterLib.UnitStatus camState = null;

                if (ptzCtrl.m_nAction == PTZ_ACTION.ADD_AUTO_ABS_PTZ)
                {
                    // Automatic absolute PTZ is tracked per session in the camera's status object;
                    // an unknown camera is answered without a change.
                    camState = m_DataCenter.GetObjectStatus(ptzCtrl.Uuid);
                    if (camState != null)
                    {
                        camState.AddAutoAbsPtz(ReqObj.m_nSessID);
                    }

                    return OnResponseEx(ReqObj);
                }
                else if (ptzCtrl.m_nAction == PTZ_ACTION.DEL_AUTO_ABS_PTZ)
                {
                    camState = m_DataCenter.GetObjectStatus(ptzCtrl.Uuid);
                    if (camState != null)
                    {
                        camState.RemoveAutoAbsPtz(ReqObj.m_nSessID);
                    }

                    return OnResponseEx(ReqObj);
                }
            }

            // All other PTZ commands, including ABSOLUTE with other actions, are forwarded to the
            // media manager.
            return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
        }

        /// <summary>
        /// Handles PTZ responses: absolute-position replies for automatic PTZ become METER events,
        /// and preset-group alarm replies start a tour.
        /// </summary>
        private int Res_PtzControl(RequestObj ResObj)
        {
            PtzCtrl ptzCtrl = (PtzCtrl)ResObj.m_lstData[0];
            // The action is read from m_nParam rather than from the PtzCtrl item.
            if (ptzCtrl.m_nCommand == PTZ_COMMAND.ABSOLUTE && ResObj.m_nParam == (int)PTZ_ACTION.ADD_AUTO_ABS_PTZ)
            {
                EventObj xevent = new EventObj(EVENT_TYPE.METER);
                // The event reuses the response's data list, and this path returns without calling
                // OnResponseEx.
                xevent.m_lstData = ResObj.m_lstData;

                return OnEventEx(xevent, new List<MAN_TYPE> { MAN_TYPE.ClientMan });
            }

			if (ptzCtrl.m_nCommand == PTZ_COMMAND.ALARM && ptzCtrl.m_nAction == PTZ_ACTION.SET_PRESET_IN_GROUP)
			{
				// The preset group is expected as the second data item, after the PtzCtrl.
				PresetGroupCtrl preGrp = (PresetGroupCtrl)ResObj.m_lstData[1];

				// 가이드 투어 시작.
				m_PresetGrpCtrlCenter.Add(preGrp, ptzCtrl.m_nSubViewIndex);
				m_PresetGrpCtrlCenter.Start(ptzCtrl.Uuid);
			}

            return OnResponseEx(ResObj);
		}

		#region[== Alarm Out ==]

		/// <summary>
		/// Alarm-out responses are passed back unchanged.
		/// </summary>
		private int Res_AlarmOutCtrl(RequestObj ResObj)
		{
			return OnResponseEx(ResObj);
		}

		#endregion


		/// <summary>
		/// Video info requests are forwarded to SysMediaMan with no local change.
		/// </summary>
		private int Req2_VideoInfo(RequestObj ReqObj)
		{
			return RequestEx(ref ReqObj, MAN_TYPE.SysMediaMan);
		}
	}
}
