/*
 * Handles camera connect, disconnect and delete flows, media server settings and video profile
 * updates for SystemMan. Req_* methods check a request against the data center, update the cached
 * channels and pass the same RequestObj on with RequestEx; Res_* methods merge the replies into
 * the data center, answer with OnResponseEx and send events to DB_MAN or CONSOLE_MAN. Some replies
 * go through more than one stage, and m_nParam marks the stage: Res_CameraDisconnect moves it from
 * 0 to 1, and Res_CameraDelete moves it from 2 to 3 before going back to DB_MAN.
 * Res_GetMediaServerSchedule compares the record schedules stored in DB_MAN with the list the
 * media server reports and sends add, update and delete commands through COMM_GW.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataCenterLib;
using CommonLib;
using LogLib;
using CommonLib.IManager;
using CommonLib.Channels.Entities;
using CommonLib.Channels;
using CommonLib.Control;
using XmlLib;
using ConvertLib;

namespace DllSystemMan
{
    public partial class SystemMan : BaseMan
    {
        /// <summary>
        /// Expects m_lstData to hold at least one item, the requested channel. A request that is
        /// not for a camera is answered BADREQUEST, and an unknown Uuid is answered NOTFOUND,
        /// without reaching DEVICE_MAN.
        /// </summary>
        private int Req_CameraConnect(RequestObj ReqObj)
        {
            BaseUnit requestChannel = (BaseUnit)ReqObj.m_lstData[0];

            if (requestChannel.ChannelType != CHANNEL_TYPE.CAMERA)
            {
                ReqObj.m_nResCode = RES_CODE.BADREQUEST;
                return OnResponseEx(ReqObj);
            }

            BaseUnit curChannel = m_DataCenter.GetChannel(requestChannel.Uuid);
            if (curChannel == null)
            {
                ReqObj.m_nResCode = RES_CODE.NOTFOUND;
                return OnResponseEx(ReqObj);
            }

            // For an entity update, name, description and NetInfo are copied from the request onto
            // the cached channel. The cached Status is written into the request object before it
            // is stored, so the client's status value is not what gets saved. The casts to Camera
            // rely on the CAMERA check above.
            if (ReqObj.m_nCommand == REQ_TYPE.UPDATE && ReqObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_ENTITY)
            {
                curChannel.Name = requestChannel.Name;
                curChannel.Description = requestChannel.Description;
                ((Camera)curChannel).NetInfo = ((Camera)requestChannel).NetInfo;
                requestChannel.Status = curChannel.Status;
                m_DataCenter.UpdateChannel(requestChannel);

                // The reply list is replaced with the cached channel, so DEVICE_MAN receives the
                // data center's object and not the client's copy.
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(curChannel);
            }
            else if (ReqObj.m_nCommand == REQ_TYPE.CAMERA_CONNECT)
            {
                // A plain connect stores the cached channel unchanged. Commands that match neither
                // branch forward the request list as it arrived.
                m_DataCenter.UpdateChannel(curChannel);

                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(curChannel);
            }

            // Request for Snmp Entities of this NVR to Device_Man.
            return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MAN);
        }

        /// <summary>
        /// An empty data list returns -1 without any response being sent.
        /// </summary>
        private int Req_CameraDisconnect(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count == 0)
            {
                return -1;
            }

            BaseUnit reqChl = m_DataCenter.GetChannel(ReqObj.m_lstData[0].Uuid);
            if (reqChl == null)
            {
                ReqObj.m_nResCode = RES_CODE.NOTFOUND;
                return OnResponseEx(ReqObj);
            }

            // Get Sub Channel List of target Dvr Channel to control 'Disable & Status'.
            List<BaseUnit> lstChannel = new List<BaseUnit>();
            // The siblings are every channel under the camera's parent. The camera itself is among
            // them, but only relay and alarm-in channels pass the filter below.
            m_DataCenter.GetSubChannels(reqChl.ParentUuid, ref lstChannel);
            if (lstChannel.Count == 0)
            {
                ReqObj.m_nResCode = RES_CODE.NOTFOUND;
                return OnResponseEx(ReqObj);
            }

            // The camera's OID, or null when its temporary parameters have none.
            string reqOID = (reqChl.m_lstTempParam.ContainsKey(DataCenterLib.TEMP_PARAM_KEY.OID)) ? reqChl.m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID] : null;

            List<BaseUnit> lstSameNVR_Channel = lstChannel.FindAll(delegate(BaseUnit obj)
            {
                if (obj.ChannelType == CHANNEL_TYPE.RELAY || obj.ChannelType == CHANNEL_TYPE.ALARMIN)
                {
                    if (obj.m_lstTempParam.ContainsKey(DataCenterLib.TEMP_PARAM_KEY.OID))
                    {
                        // Only the two characters at index 16 of each OID are compared, so relay
                        // and alarm-in channels whose OID matches the camera's OID in that slot
                        // are treated as belonging to the same NVR. If the camera has no OID,
                        // reqOID is null and the comparison is skipped, so no
                        // channel matches.
                        return reqOID != null && (string.Compare(obj.m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID], 16, reqOID, 16, 2) == 0);
                    }
                }

                return false;
            });

            if (lstSameNVR_Channel != null)
            {
                // The camera goes first in the reply list, disabled and with NO_STATUS. Each
                // matched relay or alarm-in channel follows it, also disabled and stored. With no
                // matches, only the camera is sent to DEVICE_MAN.
                ReqObj.m_lstData.Clear();
                reqChl.Disable = true;
                reqChl.Status = ENTITY_STATUS.NO_STATUS;
                ReqObj.m_lstData.Add(reqChl);
                m_DataCenter.UpdateChannel(reqChl);

                foreach (BaseUnit chl in lstSameNVR_Channel)
                {
                    chl.Disable = true;
                    chl.Status = ENTITY_STATUS.NO_STATUS;
                    m_DataCenter.UpdateChannel(chl);
                    ReqObj.m_lstData.Add(chl);
                }
                // Request for Snmp Entities of this NVR to Device_Man.
                return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MAN);
            }
            else
            {
                ReqObj.m_nResCode = RES_CODE.NOTFOUND;
                return OnResponseEx(ReqObj);
            }
        }

        /// <summary>
        /// Merges each reply item into the data center. Items that changed are collected into
        /// DBEvent for DB_MAN and renamed items into NameEvent for CONSOLE_MAN. Both events use the
        /// same event type and are sent only after the response.
        /// </summary>
        private int Res_CameraConnect(RequestObj ResObj)
        {
            int nRet = 0;
            EventObj DBEvent = new EventObj(EVENT_TYPE.UPDATE_VIDEO_INFORMATION, SUB_EVENT_TYPE.UPDATE_VIDEO_INFORMATION);
            EventObj NameEvent = new EventObj(EVENT_TYPE.UPDATE_VIDEO_INFORMATION, SUB_EVENT_TYPE.UPDATE_VIDEO_INFORMATION);
            foreach (BaseObj item in ResObj.m_lstData)
            {
                bool bUpdateIsModify = false;
                bool bUpdateIsName = false;

                if (item.DataType == DATA_TYPE.UNIT_CHANNEL || item.DataType == DATA_TYPE.UNIT)
                {
                    BaseUnit curChannel = m_DataCenter.GetChannel(((BaseUnit)item).Uuid);
                    // Reply channels the data center does not know are skipped and do not appear
                    // in either event.
                    if (curChannel == null) continue;

                    BaseUnit resChannel = (BaseUnit)item;
                    // The status is taken before the update so a change in the CONNECTED bit can
                    // be detected afterwards. For example, a cached status with CONNECTED set and
                    // an updated status without it raises CAMERA_DISCONNECT to DB_MAN; the reverse
                    // raises CAMERA_CONNECT.
                    ENTITY_STATUS curStatus = curChannel.Status;
                    ((BaseUnit)item).CreateTime = curChannel.CreateTime;
                    m_DataCenter.CopyChannelWithoutClientData(curChannel, resChannel);
                    // The two out flags from UpdateChannel decide which of the collected events
                    // the item joins; an item can join both.
                    m_DataCenter.UpdateChannel(resChannel, out bUpdateIsModify, out bUpdateIsName);

                    if (curChannel.ChannelType == CHANNEL_TYPE.CAMERA)
                    {
                        if ((curStatus & ENTITY_STATUS.CONNECTED) == ENTITY_STATUS.CONNECTED &&
                            (curChannel.Status & ENTITY_STATUS.CONNECTED) != ENTITY_STATUS.CONNECTED)
                        {
                            EventObj eventCamDiscon = new EventObj(EVENT_TYPE.CAMERA_DISCONNECT);
                            eventCamDiscon.m_Uuid = curChannel.Uuid;
                            eventCamDiscon.m_ParentUuid = curChannel.ParentUuid;
                            OnEventEx(eventCamDiscon, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
                        }
                        else if ((curStatus & ENTITY_STATUS.CONNECTED) != ENTITY_STATUS.CONNECTED &&
                                 (curChannel.Status & ENTITY_STATUS.CONNECTED) == ENTITY_STATUS.CONNECTED)
                        {
                            EventObj eventCamCon = new EventObj(EVENT_TYPE.CAMERA_CONNECT);
                            eventCamCon.m_Uuid = curChannel.Uuid;
                            eventCamCon.m_ParentUuid = curChannel.ParentUuid;
                            OnEventEx(eventCamCon, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
                        }
                    }

                    if (bUpdateIsModify)
                    {
                        DBEvent.m_lstData.Add(item);
                    }
                    if (bUpdateIsName)
                    {
                        NameEvent.m_lstData.Add(item);
                    }
                }
                else if (item.DataType == DATA_TYPE.ENTITY && m_DataCenter.GetEntity(((BaseEntity)item).Uuid) != null)
                {
                    m_DataCenter.UpdateEntity((BaseEntity)item, out bUpdateIsModify, out bUpdateIsName);

                    if (bUpdateIsModify)
                    {
                        DBEvent.m_lstData.Add(item);
                    }
                    if (bUpdateIsName)
                    {
                        NameEvent.m_lstData.Add(item);
                    }
                }
            }

            // The response goes out before the collected events, and an event is sent only if it
            // has at least one item.
            nRet = OnResponseEx(ResObj);

            if (NameEvent.m_lstData.Count > 0)
            {
                LogManager.OutputDebugString(LOG_LEVEL.MIDDLE, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => CONSOLE_MAN", NameEvent.m_nCommand, NameEvent.m_nSubCommand, ResObj.m_nSeqID, NameEvent.m_lstData.Count));
                OnEventEx(NameEvent, new List<MAN_TYPE> { MAN_TYPE.CONSOLE_MAN });
            }

            if (DBEvent.m_lstData.Count > 0)
            {
                LogManager.OutputDebugString(LOG_LEVEL.MIDDLE, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => SM_MAN", DBEvent.m_nCommand, DBEvent.m_nSubCommand, ResObj.m_nSeqID, DBEvent.m_lstData.Count));
                OnEventEx(DBEvent, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
            }

            return nRet;
        }

        /// <summary>
        /// Works in two passes. The first reply (m_nParam 0) is marked 1 and sent to DB_MAN as the
        /// same object. When it comes back with a nonzero m_nParam, the response and events are
        /// sent.
        /// </summary>
        private int Res_CameraDisconnect(RequestObj ResObj)
        {
            int ret = 0;

            if (ResObj.m_nParam == 0)
            {
                ResObj.m_nParam = 1;
                return RequestEx(ref ResObj, MAN_TYPE.DB_MAN);
            }

            ret = OnResponseEx(ResObj);

            EventObj UpdateEvent = new EventObj(EVENT_TYPE.UPDATE_VIDEO_INFORMATION, SUB_EVENT_TYPE.UPDATE_VIDEO_INFORMATION);
            // The console event shares the response's list instance; it does not copy it.
            UpdateEvent.m_lstData = ResObj.m_lstData;
            OnEventEx(UpdateEvent, new List<MAN_TYPE> { MAN_TYPE.CONSOLE_MAN });

            // Only on success: media for every listed object is switched to PLAY_STOP, and each
            // camera item gets its own CAMERA_DISCONNECT to DB_MAN. The relay and alarm-in items
            // added by Req_CameraDisconnect are not cameras, so they get no such event.
            if (ResObj.m_nResCode == RES_CODE.SUCCESS)
            {
                m_MedProvider.ChangeMediaStatus(ResObj.m_lstData, EVENT_TYPE.PLAY_STOP);

                // The && makes the DataType check run first, so only unit channels are cast to
                // BaseUnit.
                List<BaseObj> lstCamera = ResObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.UNIT_CHANNEL 
                    && ((BaseUnit)obj).ChannelType == CHANNEL_TYPE.CAMERA);
                if (lstCamera != null)
                {
                    foreach (BaseUnit cam in lstCamera)
                    {
                        EventObj disConEvent = new EventObj(EVENT_TYPE.CAMERA_DISCONNECT);
                        disConEvent.m_Uuid = cam.Uuid;
                        disConEvent.m_ParentUuid = cam.ParentUuid;
                        OnEventEx(disConEvent, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
                    }
                }
            }

            return ret;
        }

        private int Evt_CameraDelete(EventObj EvtObj)
        {
            List<BaseUnit> delChlList = new List<BaseUnit>();
            m_DataCenter.GetSubChannels(EvtObj.m_Uuid, ref delChlList);

            BaseObj[] copyObj = new BaseObj[EvtObj.m_lstData.Count];
            EvtObj.m_lstData.CopyTo(copyObj);
            // Null entries are dropped before the loop so that reading DataType cannot hit a null
            // item. The filtered list replaces the event's list for every later step.
            EvtObj.m_lstData = EvtObj.m_lstData.FindAll(obj => obj != null);

            foreach (BaseObj obj in EvtObj.m_lstData)
            {
                // Channels are reset through ResetChannel before they are stored. Entities only
                // have their capability set back to SET.
                if (obj.DataType == DATA_TYPE.UNIT_CHANNEL)
                {
                    ResetChannel((BaseChannel)obj);
                    m_DataCenter.UpdateChannel((BaseUnit)obj);
                }
                else if (obj.DataType == DATA_TYPE.ENTITY)
                {
                    ((BaseEntity)obj).Capability = ENTITY_CAPABILITY.SET;
                    m_DataCenter.UpdateEntity((BaseEntity)obj);
                }
            }
            // When m_nParam2 is 3, the console also gets an update event that shares the filtered
            // list.
            if (EvtObj.m_nParam2 == 3)
            {
                EventObj curCamEvent = new EventObj(EVENT_TYPE.UPDATE_VIDEO_INFORMATION, SUB_EVENT_TYPE.UPDATE_VIDEO_INFORMATION);
                curCamEvent.m_lstData = EvtObj.m_lstData;
                OnEventEx(curCamEvent, new List<MAN_TYPE> { MAN_TYPE.CONSOLE_MAN });
            }

            // The filtered event is always forwarded to DB_MAN, whichever branch ran above.
            return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
        }

        /// <summary>
        /// Failed replies are passed back unchanged. A successful reply takes the m_nParam 2 stage,
        /// which resets channels and goes back to DB_MAN with 3, or it takes the final stage, which
        /// notifies the console and removes media agents.
        /// </summary>
        private int Res_CameraDelete(RequestObj ResObj)
        {
            if (ResObj.m_nResCode != RES_CODE.SUCCESS)
                return OnResponseEx(ResObj);

            List<BaseObj> reqCamList = ResObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.UNIT_CHANNEL
                && ((BaseUnit)obj).ChannelType == CHANNEL_TYPE.CAMERA);
            if (reqCamList == null)
            {
                ResObj.m_nResCode = RES_CODE.INVALID_PARAM;
                return OnResponseEx(ResObj);
            }

            if (ResObj.m_nParam == 2)
            {
                foreach (BaseUnit reqCamChannel in reqCamList)
                {
                    List<BaseUnit> lstAllChl = new List<BaseUnit>();
                    // If any camera's parent has no sub channels, the method answers NOTFOUND at
                    // once. Cameras later in the list are then left unprocessed.
                    m_DataCenter.GetSubChannels(reqCamChannel.ParentUuid, ref lstAllChl);

                    if (lstAllChl.Count == 0)
                    {
                        ResObj.m_nResCode = RES_CODE.NOTFOUND;
                        return OnResponseEx(ResObj);
                    }

                    BaseUnit CamChannel = lstAllChl.Find(obj => obj.Uuid == reqCamChannel.Uuid);
                    if (CamChannel != null)
                    {
                        string strCamOID = "";
                        // A camera without an OID keeps a zeroed 10-byte buffer, and its siblings
                        // are then compared against that buffer.
                        byte[] CamOID = new byte[10];
                        if (CamChannel.m_lstTempParam.ContainsKey(DataCenterLib.TEMP_PARAM_KEY.OID))
                        {
                            strCamOID = CamChannel.m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID];
                            CommonLib.CommUtil.ConvertstrOIDTbyteOID(ref CamOID, strCamOID);
                        }

                        foreach (BaseUnit chl in lstAllChl)
                        {
                            string strChlOID;
                            if (chl.m_lstTempParam.TryGetValue(DataCenterLib.TEMP_PARAM_KEY.OID, out strChlOID))
                            {
                                byte[] chlOID = new byte[10];
                                CommonLib.CommUtil.ConvertstrOIDTbyteOID(ref chlOID, strChlOID);

                                // Siblings whose converted OID has the same byte 8 as the camera
                                // are treated as its group. Byte 8 and byte 9 become the two
                                // numbers in the default name. For example, bytes 3 and 7 give
                                // "Sensor03-07" for an alarm-in and "AlarmOut03-07" for a relay.
                                if (chlOID[8] == CamOID[8])
                                {
                                    UInt32 Num = (UInt32)chlOID[8];
                                    UInt32 SubNum = (UInt32)chlOID[9];
                                    if (chl.ChannelType == CHANNEL_TYPE.ALARMIN)
                                    {
                                        // Matched alarm-in channels get capability SET, a default
                                        // name and an empty description. They are stored and
                                        // appended to the reply list so DB_MAN receives them too.
                                        chl.Capability = ENTITY_CAPABILITY.SET;
                                        chl.Name = string.Format("Sensor{0:d02}-{1:d02}", Num, SubNum);
                                        chl.Description = "";
                                        m_DataCenter.UpdateChannel(chl);
                                        ResObj.m_lstData.Add((BaseObj)chl);
                                    }
                                    else if (chl.ChannelType == CHANNEL_TYPE.RELAY)
                                    {
                                        chl.Capability = ENTITY_CAPABILITY.SET;
                                        chl.Name = string.Format("AlarmOut{0:d02}-{1:d02}", Num, SubNum);
                                        chl.Description = "";
                                        m_DataCenter.UpdateChannel(chl);
                                        ResObj.m_lstData.Add((BaseObj)chl);
                                    }
                                }
                            }

                        }
                        // After its group is restored, the camera itself is reset and stored.
                        ResetChannel((BaseChannel)CamChannel);
                        m_DataCenter.UpdateChannel(CamChannel);
                    }
                }

                // The stage moves to 3 so that, when this reply returns, it takes the branch below
                // instead of repeating the reset.
                ResObj.m_nParam = 3;
                return RequestEx(ref ResObj, MAN_TYPE.DB_MAN);
            }
            else
            {
                // The console update shares the reply list. Then each requested camera's media
                // agent is deleted by Uuid before the final response is sent.
                EventObj UpdateEvent = new EventObj(EVENT_TYPE.UPDATE_VIDEO_INFORMATION, SUB_EVENT_TYPE.UPDATE_VIDEO_INFORMATION);
                UpdateEvent.m_lstData = ResObj.m_lstData;
                OnEventEx(UpdateEvent, new List<MAN_TYPE> { MAN_TYPE.CONSOLE_MAN });

                foreach (BaseUnit reqCamChannel in reqCamList)
                {
                    m_MedProvider.DeleteMediaAgentWithCameraUuid(reqCamChannel.Uuid, false);
                }

                return OnResponseEx(ResObj);
            }
        }

        /// <summary>
        /// Builds an UPDATE_MS_CONFIG request for one media server component with command 8/60. Its
        /// XML payload is a SystemSettingInfo in which only EventDiscardDuration is set. The
        /// request goes to COMM_GW.
        /// </summary>
        private int Req_UpdateMediaServerEventDiscardDuration(Guid componentUuid, uint discardDuration)
        {
            RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
            MediaServerConfig MsConfig = new MediaServerConfig();
            MsConfig.Uuid = componentUuid;
            MsConfig.m_nMsCommand = 8;
            MsConfig.m_nMsSubCommand = 60;

            SystemSettingInfo systemSettingInfo = new SystemSettingInfo();
            systemSettingInfo.EventDiscardDuration = discardDuration;

            MsConfig.m_strXmlData = XMLSerializeManager.SerializeString<SystemSettingInfo>(systemSettingInfo);
            ReqObj.m_lstData.Add(MsConfig);

            LogManager.OutputDebugString(LOG_LEVEL.HIGH, this, string.Format("Req_UpdateMediaServerEventDiscardDuration UUID({0}), DiscardDuration({1})", MsConfig.Uuid, discardDuration));
            return RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);
        }

        private int Req_GetMediaServerSchedule(Guid componentUuid)
        {
            // Requests the media server's schedule list with command 5/12. The request carries no
            // XML payload.
            RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
            MediaServerConfig MsConfig = new MediaServerConfig();
            MsConfig.Uuid = componentUuid;
            MsConfig.m_nMsCommand = 5;
            MsConfig.m_nMsSubCommand = 12;
            ReqObj.m_lstData.Add(MsConfig);

            return RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);
        }

        /// <summary>
        /// Syncs the media server's schedules with those stored in DB_MAN. Stored schedules missing
        /// on the server are added (6/12). Schedules on both with different revisions are updated
        /// (8/12). Server schedules with no stored match are deleted (7/12). For example, stored {A
        /// rev2, B rev1} against server {A rev1, C rev4} gives add B, update A, delete C, and then
        /// the holiday list is sent.
        /// </summary>
        private int Res_GetMediaServerSchedule(RequestObj ResObj)
        {
            // The first reply item must be the MediaServerConfig. With no XML data, MsScheduleInfo
            // stays null, no schedules are added, updated or deleted, and the holiday list is not
            // sent.
            MediaServerConfig MsReconfig = (MediaServerConfig)ResObj.m_lstData[0];

            ObjectList MsScheduleInfo = null;

            if (MsReconfig.m_strXmlData != null)
            {
                MsScheduleInfo = XMLSerializeManager.DeserializeObject<ObjectList>(MsReconfig.m_strXmlData);
            }

            RequestObj ReqSchListObj = new RequestObj(REQ_TYPE.GET, SUB_REQ_TYPE.GET_SCHEDULE_LIST);
            // The result code and data of ReqSchListObj are read right after RequestEx returns. On
            // failure, the method logs and returns 0 without contacting the media server.
            RequestEx(ref ReqSchListObj, MAN_TYPE.DB_MAN);

            if (ReqSchListObj.m_nResCode != RES_CODE.SUCCESS)
            {
                LogManager.OutputDebugString(LOG_LEVEL.MIDDLE, this, string.Format("[ERROR] Res_GetMediaServerSchedule CMD({0}/{1}) Seq({2}) ResCode({3}) - Record Schedule Update Skip",
                    ReqSchListObj.m_nCommand, ReqSchListObj.m_nSubCommand, ReqSchListObj.m_nSeqID, ReqSchListObj.m_nResCode));

                return 0;
            }

            List<BaseConfig> holidays = new List<BaseConfig>();
            List<BaseConfig> schedules = new List<BaseConfig>();
            bool bScheduleChanged = false;

            // Items are sorted by exact runtime type: ScheduleInfo goes to holidays,
            // RecordSchedule goes to schedules. Subclasses and any other types are ignored.
            foreach (BaseObj item in ReqSchListObj.m_lstData)
            {
                BaseConfig config = (BaseConfig)item;
                if (config.GetType() == typeof(ScheduleInfo))
                {
                    holidays.Add(config);
                }
                else if (config.GetType() == typeof(RecordSchedule))
                {
                    schedules.Add(config);
                }
            }

            foreach (BaseConfig itemSsm in schedules)
            {
                RecordSchedule SchSsm = (RecordSchedule)itemSsm;
                bool bAddSch = true;

                if (MsScheduleInfo == null)
                {
                    break;
                }

                // If the server reports a list with no schedules, every stored schedule is added.
                if (MsScheduleInfo.MsSchedule == null)
                {
                    bAddSch = true;
                }
                else
                {
                    foreach (MsSchedule itemMs in MsScheduleInfo.MsSchedule)
                    {
                        Guid gGuid;
                        // If a GUID string fails to parse, gGuid is left as Guid.Empty. That
                        // server entry can then match only a stored schedule whose Uuid is empty.
                        Guid.TryParse(itemMs.GUID, out gGuid);

                        if (SchSsm.Uuid == gGuid)
                        {
                            bAddSch = false;
                            break;
                        }
                    }
                }

                if (bAddSch == true) // Case1 SSM has Uid, but MS doesn't have same Uid - NewAdd
                {
                    LogManager.OutputDebugString(LOG_LEVEL.HIGH, this, string.Format("ADD_SCHEDULE MediaServerUID({0}) SSM[GUID({1}), Revision({2})]",
                        MsReconfig.Uuid, SchSsm.Uuid, SchSsm.m_nRevisionNumber));

                    MsSchedule AddSchedule = MediaServerConverter.ConvertSchedule(SchSsm, holidays);

                    RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
                    MediaServerConfig MsConfig = new MediaServerConfig();
                    MsConfig.Uuid = MsReconfig.Uuid;
                    MsConfig.m_nMsCommand = 6;
                    MsConfig.m_nMsSubCommand = 12;
                    MsConfig.m_strXmlData = XMLSerializeManager.SerializeString<MsSchedule>(AddSchedule);
                    ReqObj.m_lstData.Add(MsConfig);
                    RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);
                    bScheduleChanged = true;
                }
            }

            if (MsScheduleInfo != null && MsScheduleInfo.MsSchedule != null)
            {
                foreach (MsSchedule itemMs in MsScheduleInfo.MsSchedule)
                {
                    RecordSchedule targetSch = null;
                    foreach (BaseConfig itemSsm in schedules)
                    {
                        RecordSchedule SchSsm = (RecordSchedule)itemSsm;
                        Guid gGuid;
                        Guid.TryParse(itemMs.GUID, out gGuid);

                        if (SchSsm.Uuid == gGuid)
                        {
                            targetSch = SchSsm;
                            break;
                        }
                    }

                    if (targetSch != null)
                    {
                        // Case2 SSM has Uid, MS has Uid, and Revision is different - UpdateSchedule
                        if (itemMs.RevisionNumber != targetSch.m_nRevisionNumber)
                        {
                            LogManager.OutputDebugString(LOG_LEVEL.HIGH, this, string.Format("UPDATE_SCHEDULE  MediaServerUID({0}) SSM[GUID({1}), Revision({2})], MS[GUID({3}), Revision({4})]",
                                MsReconfig.Uuid, targetSch.Uuid, targetSch.m_nRevisionNumber, itemMs.GUID, itemMs.RevisionNumber));

                            MsSchedule UpdateSchedule = MediaServerConverter.ConvertSchedule(targetSch, holidays);
                            // The update keeps the server's own unit UID, so the server changes
                            // its existing entry in place.
                            UpdateSchedule.MsUnit.UID = itemMs.MsUnit.UID;

                            RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
                            MediaServerConfig MsConfig = new MediaServerConfig();
                            MsConfig.Uuid = MsReconfig.Uuid;
                            MsConfig.m_nMsCommand = 8;
                            MsConfig.m_nMsSubCommand = 12;
                            MsConfig.m_strXmlData = XMLSerializeManager.SerializeString<MsSchedule>(UpdateSchedule);
                            ReqObj.m_lstData.Add(MsConfig);
                            RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);
                            bScheduleChanged = true;
                        }
                    }
                    else
                    {
                        // Case3 SSM doesn't have Uid, but MS has Uid - RemoveSchedule
                        LogManager.OutputDebugString(LOG_LEVEL.HIGH, this, string.Format("DELETE_SCHEDULE  MediaServerUID({0}) MS[GUID({1}), Revision({2})]",
                            MsReconfig.Uuid, itemMs.GUID, itemMs.RevisionNumber));

                        RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
                        MediaServerConfig MsConfig = new MediaServerConfig();
                        MsConfig.Uuid = MsReconfig.Uuid;
                        MsConfig.m_nMsCommand = 7;
                        MsConfig.m_nMsSubCommand = 12;
                        // The delete command sends the server's own entry back as the payload.
                        MsConfig.m_strXmlData = XMLSerializeManager.SerializeString<MsSchedule>(itemMs);
                        ReqObj.m_lstData.Add(MsConfig);
                        RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);
                        bScheduleChanged = true;
                    }
                }
            }

            // The full holiday list is sent with 6/13 only when at least one schedule command went
            // out. The method returns 0 whatever the sends return.
            if (bScheduleChanged)
            {                
                List<Holiday> msHolidays = MediaServerConverter.ConvertHoliday(holidays);

                ObjectList MsHolidayInfo = new ObjectList();
                MsHolidayInfo.Holiday = msHolidays.ToArray();

                RequestObj ReqObj = new RequestObj(REQ_TYPE.UPDATE_MS_CONFIG);
                MediaServerConfig MsConfig = new MediaServerConfig();
                MsConfig.Uuid = MsReconfig.Uuid;
                MsConfig.m_nMsCommand = 6;
                MsConfig.m_nMsSubCommand = 13;
                MsConfig.m_strXmlData = XMLSerializeManager.SerializeString<ObjectList>(MsHolidayInfo);
                ReqObj.m_lstData.Add(MsConfig);
                RequestEx(ref ReqObj, MAN_TYPE.COMM_GW);                
            }

            return 0;
        }

        private int Evt_MonitoringInfo(EventObj EvtObj)
        {
            // Forwards monitoring data to DB_MAN only when the list is non-null and non-empty;
            // otherwise it returns 0.
            if (EvtObj.m_lstData != null && EvtObj.m_lstData.Count > 0)
            {
                return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
            }
            return 0;
        }

        /// <summary>
        /// Same forwarding rule as Evt_MonitoringInfo, applied to DVR SNMP data.
        /// </summary>
        private int Evt_DvrSnmpInfo(EventObj EvtObj)
        {
            if (EvtObj.m_lstData != null && EvtObj.m_lstData.Count > 0)
            {
                return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
            }
            return 0;
        }

        /// <summary>
        /// Same forwarding rule, applied to NVR SNMP data.
        /// </summary>
        private int Evt_NvrSnmpInfo(EventObj EvtObj)
        {
            if (EvtObj.m_lstData != null && EvtObj.m_lstData.Count > 0)
            {
                return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.DB_MAN });
            }
            return 0;
        }

        /// <summary>
        /// Only items whose exact type is VideoInfo are handled. Each one needs a known camera and
        /// a profile matching m_nProfile; otherwise it is skipped. The camera is cast to CameraEx
        /// to reach its profiles.
        /// </summary>
        private int Evt_UpdateVideoInfo(EventObj EvtObj)
        {
            foreach (BaseObj item in EvtObj.m_lstData)
            {
                if (item.GetType() != typeof(VideoInfo))
                    continue;

                VideoProfileInfo SourceVidPro = null;
                BaseUnit m_Camera;
                if ((m_Camera = m_DataCenter.GetChannel(((VideoInfo)item).Uuid)) != null
                    && (SourceVidPro = ((CameraEx)m_Camera).GetVideoProfileInfo(((VideoInfo)item).m_nProfile)) != null)
                {
                    SourceVidPro.m_VideoGetInfo = ((VideoInfo)item);
                    // Only the primary profile takes its codec type, from the codec entry whose id
                    // equals the current codec id. If no entry matches, the codec is left as it
                    // was.
                    if (SourceVidPro.m_nProfile == ((Camera)m_Camera).GetVideoProfile(PROFILE_TYPE.PRIMARY))
                    {
                        foreach (CodecInfo module in ((VideoInfo)item).m_lstCodecInfo)
                        {
                            if (module.m_nCodecID == ((VideoInfo)item).m_nCurrentCodecID)
                            {
                                SourceVidPro.m_nVideoCodec = module.m_CodecType;
                                m_DataCenter.UpdateChannel(m_Camera);
                                break;
                            }
                        }
                    }

                    EventObj SendEvent = new EventObj(EVENT_TYPE.UPDATE_COMM_SERVER_STREAMINFO);
                    // The incoming event's m_Uuid is overwritten with the camera's parent.
                    EvtObj.m_Uuid = m_Camera.ParentUuid;
                    VideoProfile vidProfile = new VideoProfile();
                    // The list holds one Uuid, the camera's parent, so the loop below runs at most
                    // once.
                    vidProfile.m_lstUuid.Add(m_Camera.ParentUuid);
                    foreach (Guid itemUuid in vidProfile.m_lstUuid)
                    {
                        // An empty parent or the media gateway itself collects the profiles of
                        // every camera under the gateway, then leaves the loop.
                        if (itemUuid == Guid.Empty || itemUuid == GlobalValue.MediaGatewayUuid)
                        {
                            List<Camera> lstCamera = m_DataCenter.GetChannelWithSubChannels(GlobalValue.MediaGatewayUuid).FindAll(obj => obj.ChannelType == CHANNEL_TYPE.CAMERA).Cast<Camera>().ToList();
                            foreach (Camera EachCam in lstCamera)
                            {
                                vidProfile.m_lstProfile.AddRange(((CameraEx)EachCam).GetAllVideoProfileInfos());
                            }

                            break;
                        }

                        BaseUnit SendUnit = m_DataCenter.GetChannel(itemUuid);
                        if (SendUnit == null)
                            continue;

                        // For a UNIT parent, the profiles of its camera children are collected. A
                        // parent that is itself a camera contributes its own profiles. An unknown
                        // parent adds nothing.
                        if (SendUnit.DataType == DATA_TYPE.UNIT) //EncUnit
                        { //EncUnit은 Child가 Camera
                            List<BaseUnit> lstChild = new List<BaseUnit>();
                            m_DataCenter.GetSubChannels(itemUuid, ref lstChild);
                            foreach(BaseUnit child in lstChild)
                                if (child.ChannelType == CHANNEL_TYPE.CAMERA)
                                    vidProfile.m_lstProfile.AddRange(((CameraEx)child).GetAllVideoProfileInfos());
                        }
                        else if (SendUnit.ChannelType == CHANNEL_TYPE.CAMERA)
                        { //EncAlone
                            vidProfile.m_lstProfile.AddRange(((CameraEx)SendUnit).GetAllVideoProfileInfos());
                        }
                    }

                    SendEvent.m_lstData.Add(vidProfile);

                    ((CameraEx)m_Camera).SetVideoProfileInfo(SourceVidPro.m_nProfile, SourceVidPro);
                    m_DataCenter.UpdateChannel(m_Camera);

                    OnEventEx(SendEvent, new List<MAN_TYPE> { MAN_TYPE.CONSOLE_MAN });
                }
            }

            return 0;
        }
    }
}
