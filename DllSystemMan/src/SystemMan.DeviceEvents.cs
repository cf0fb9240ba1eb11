/*
 * Holds the SystemMan handlers that take device and object events, check them against the channel,
 * entity and status records in m_DataCenter, and pass them on through OnEventEx to the device
 * manager, the console manager, or both. The update handler splits one incoming list of objects
 * into two outgoing events, one for each manager, based on what changed. The detection handlers
 * (audio, defocus, audio analytics, fog, motion, IV, alarm in) use the management server's discard
 * duration as a rate limit. Each keeps its own last-forwarded tick in the object's UnitStatus
 * record. The video-loss, alarm-out and recording handlers set or clear ENTITY_STATUS bits on the
 * stored channel before they forward the event.
 */
using System;
using System.Collections.Generic;

using System.ServiceProcess;
using System.Management;

// 운영체제

using System.Net.Sockets;
using System.Security.Cryptography;

// Own Library
using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using LogLib;
using XmlLib;
using DataCenterLib;
using CommonLib.Control;

namespace DllSystemMan
{
    /// <summary>
    /// SystemMan 객체
    /// </summary>
    public partial class SystemMan : BaseMan
    {
        #region - Event Handler -
        /// <summary>
        /// Stores client-supplied channels, units and entities, and builds two outgoing events from
        /// them: one for the device manager and one for the console manager. Each object goes into
        /// one list, both, or neither, depending on m_nParam2 and on what the data center reports
        /// as changed.
        /// </summary>
        private int Evt_UpdateObject(EventObj EvtObj)
        {
            // A device-info request with SUB_ET_GET_DEVICE goes to Evt_UpdateVideoInfo instead, so
            // none of the splitting below applies to it.
            if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.SUB_ET_GET_DEVICE)
            {
                return Evt_UpdateVideoInfo(EvtObj);
            }

            // The two outgoing events carry the same command, sub-command and ids as the incoming
            // event; only their data lists differ.
            EventObj evtObjDevice = new EventObj();
            evtObjDevice.m_nCommand = EvtObj.m_nCommand;
            evtObjDevice.m_nSubCommand = EvtObj.m_nSubCommand;
            evtObjDevice.m_Uuid = EvtObj.m_Uuid;
            evtObjDevice.m_ParentUuid = EvtObj.m_ParentUuid;

            EventObj evtObjConsole = new EventObj();
            evtObjConsole.m_nCommand = EvtObj.m_nCommand;
            evtObjConsole.m_nSubCommand = EvtObj.m_nSubCommand;
            evtObjConsole.m_Uuid = EvtObj.m_Uuid;
            evtObjConsole.m_ParentUuid = EvtObj.m_ParentUuid;

            bool bSendEvent2DeviceMan, bSendEvent2ConsoleMan;
            // The send flags are reset for every object, so one object's changes never cause
            // another object to be forwarded.
            foreach (BaseObj baseObj in EvtObj.m_lstData)
            {
                // m_nParam2 == 1 forces both managers to receive the object. It also selects the
                // update overloads that do no change detection further down.
                if (EvtObj.m_nParam2 == 1)
                {
                    bSendEvent2DeviceMan = true;
                    bSendEvent2ConsoleMan = true;
                }
                else
                {
                    bSendEvent2DeviceMan = false;
                    bSendEvent2ConsoleMan = false;
                }

                // Channels and units are checked against the stored channel; an object the data
                // center does not know is dropped and sent to neither manager.
                if (baseObj.DataType == DATA_TYPE.BUT_CHANNEL || baseObj.DataType == DATA_TYPE.BUT_UNIT)
                {
                    BaseUnit baseUnitOld = m_DataCenter.GetChannel(((BaseUnit)baseObj).Uuid);
                    if (baseUnitOld == null) continue;
                    // The stored status is read before the copy below, so the connection
                    // comparison uses the stored value as it stood on arrival.
                    ENTITY_STATUS status = baseUnitOld.Status;

                    // Own Attribute 복사
                    ((BaseUnit)baseObj).CreateTime = baseUnitOld.CreateTime;
                    BaseUnit baseUnitClient = (BaseUnit)baseObj;

                    // From here on the client object is what gets stored and forwarded, so
                    // anything taken from the stored channel has to be written onto
                    // baseUnitClient.
                    m_DataCenter.CopyChannelWithoutClientData(baseUnitOld, baseUnitClient);

#region Camera
                    // 카메라
                    if (baseUnitOld.ChannelType == CHANNEL_TYPE.VS_CAMERA)
                    {
                        // Connection-change events are raised only for cameras whose parent
                        // channel passes IsRecordingServer.
                        if (IsRecordingServer(m_DataCenter.GetChannel(baseUnitOld.ParentUuid)))
                        {
                            // The two branches are mutually exclusive, and equal connected bits
                            // raise nothing. A change in STATUS_CONNECTED between the stored and
                            // the client camera sends one device event, whose type depends on the
                            // direction of the change.
                            if (((status & ENTITY_STATUS.STATUS_CONNECTED) == ENTITY_STATUS.STATUS_CONNECTED) &&
                                ((baseUnitClient.Status & ENTITY_STATUS.STATUS_CONNECTED) != ENTITY_STATUS.STATUS_CONNECTED))
                            {
                                EventObj eventObj = new EventObj(EVENT_TYPE.DEVICE_DETECT_CONNECTED);
                                eventObj.m_Uuid = baseUnitOld.Uuid;
                                eventObj.m_ParentUuid = baseUnitOld.ParentUuid;
                                // The event time is the current UTC time as a time_t value from
                                // CommUtil.
                                eventObj.m_tDeviceEvent = CommUtil.ConvertDateTimeToTimeT(DateTime.Now.ToUniversalTime());
                                OnEventEx(eventObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                            }
                            else if (((status & ENTITY_STATUS.STATUS_CONNECTED) != ENTITY_STATUS.STATUS_CONNECTED) &&
                                ((baseUnitClient.Status & ENTITY_STATUS.STATUS_CONNECTED) == ENTITY_STATUS.STATUS_CONNECTED))
                            {
                                EventObj eventObj = new EventObj(EVENT_TYPE.DEVICE_DETECT_DISCONNECTED);
                                eventObj.m_Uuid = baseUnitOld.Uuid;
                                eventObj.m_ParentUuid = baseUnitOld.ParentUuid;
                                eventObj.m_tDeviceEvent = CommUtil.ConvertDateTimeToTimeT(DateTime.Now.ToUniversalTime());
                                OnEventEx(eventObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                            }
                        }
                        
                        // The media provider is told about the camera only when the client clears
                        // the general-record capability that the stored camera had.
                        if (((baseUnitOld.Capability & CAPABILITY.CPBTY_RECORD_GENERAL) == CAPABILITY.CPBTY_RECORD_GENERAL) &&
                            ((baseUnitClient.Capability & CAPABILITY.CPBTY_RECORD_GENERAL) != CAPABILITY.CPBTY_RECORD_GENERAL))
                        {
                            m_MedProvider.Evt_ChangedActivate(baseUnitClient.Uuid);
                        }

                        // The cast requires every VS_CAMERA channel object to be a CameraEx.
                        CameraEx camera = (CameraEx)baseUnitClient;
                        // Profiles are matched by m_nProfile. Each profile present in both cameras
                        // gets the stored m_VideoGetInfo. Stored profiles with no client match are
                        // skipped, and client-only profiles are left as sent.
                        List<VideoProfileInfo> lstVideoProfileInfos = ((CameraEx)baseUnitOld).GetAllVideoProfileInfos();
                        if (lstVideoProfileInfos != null)
                        {
                            foreach (VideoProfileInfo prof in lstVideoProfileInfos)
                            {
                                VideoProfileInfo profClient = camera.GetVideoProfileInfo(prof.m_nProfile);
                                if (profClient != null)
                                {
                                    profClient.m_VideoGetInfo = prof.m_VideoGetInfo.Copy();
                                    camera.SetVideoProfileInfo(profClient.m_nProfile, profClient);
                                }
                            }
                        }
                        // 녹화 설정이 없으면 기본 값으로 방화에 설정한다.
                        if ((baseUnitClient.Capability & CAPABILITY.CPBTY_RECORD_GENERAL) != CAPABILITY.CPBTY_RECORD_GENERAL)
                        {
                            bool isChanged = false;
                            // SetDefaultVideoProfile may replace camera and reports through
                            // isChanged whether it altered anything.
                            SetDefaultVideoProfile(ref camera, out isChanged);
                            if (isChanged)
                            {
                                // Only the device manager is forced here; the console flag still
                                // depends on the update result below.
                                bSendEvent2DeviceMan = true;
                            }
                        }
                    }
#endregion

#region Update Channel
                    // Update
                    if (bSendEvent2DeviceMan && bSendEvent2ConsoleMan)
                    {
                        // Both flags are already set, so the overload that reports no changes is
                        // enough.
                        m_DataCenter.UpdateChannel(baseUnitClient);
                    }
                    else
                    {
                        bool bChanged1, bChanged2;
                        // bChanged1 decides the device send and bChanged2 the console send.
                        // Example: with m_nParam2 = 0 and only bChanged2 true, the object goes to
                        // the console only; with both false it goes nowhere.
                        m_DataCenter.UpdateChannel(baseUnitClient, out bChanged1, out bChanged2);
                        if (bChanged1)
                            bSendEvent2DeviceMan = true;
                        if (bChanged2)
                            bSendEvent2ConsoleMan = true;
                    }
#endregion
                }
                else if (baseObj.DataType == DATA_TYPE.BUT_ENTITY)
                {
                    // Entities follow the same unknown-object skip and update rules as channels,
                    // but get no camera handling.
                    if (m_DataCenter.GetEntity(((BaseEntity)baseObj).Uuid) == null) continue;
                    BaseEntity baseEntity = (BaseEntity)baseObj;

                    // Update
                    if (bSendEvent2DeviceMan && bSendEvent2ConsoleMan)
                    {
                        m_DataCenter.UpdateEntity(baseEntity);
                    }
                    else
                    {
                        bool bChanged1, bChanged2;
                        m_DataCenter.UpdateEntity(baseEntity, out bChanged1, out bChanged2);
                        if( bChanged1)
                            bSendEvent2DeviceMan = true;
                        if( bChanged2)
                            bSendEvent2ConsoleMan = true;
                    }
                }

                // The same object reference can end up in both outgoing lists.
                if (bSendEvent2DeviceMan)
                {
                    evtObjDevice.m_lstData.Add(baseObj);
                }
                if (bSendEvent2ConsoleMan)
                {
                    evtObjConsole.m_lstData.Add(baseObj);
                }
            }

            // An outgoing event is sent only if it holds data, so a batch where every object was
            // skipped or unchanged sends nothing.
            if (evtObjDevice.m_lstData.Count > 0)
            {
                LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_UUID({2})] : DATA COUNT({3})) => SM_MAN",
                    evtObjDevice.m_nCommand, evtObjDevice.m_nSubCommand, EvtObj.m_Uuid, evtObjDevice.m_lstData.Count));
                OnEventEx(evtObjDevice, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
            }
            if (evtObjConsole.m_lstData.Count > 0)
            {
                LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_UUID({2})] : DATA COUNT({3})) => CONSOLE_MAN",
                    evtObjConsole.m_nCommand, evtObjConsole.m_nSubCommand, EvtObj.m_Uuid, evtObjConsole.m_lstData.Count));
                OnEventEx(evtObjConsole, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_CONSOLE });
            }

            // Returns 0 after any splitting, whether or not anything was sent.
            return 0;
        }

        /// <summary>
        /// Rate-limits audio detection events by the management server's discard duration. The
        /// event is sent to the device manager only if enough time has passed since the last
        /// forwarded audio event for the same object.
        /// </summary>
        private int Evt_AudioDetect(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            // Without a management server there is no discard duration, so the handler returns -1
            // before any checks.
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            // Unknown and non-camera channels skip the audio-off check and go straight on to rate
            // limiting.
            if (baseUnit != null && baseUnit.ChannelType == CHANNEL_TYPE.VS_CAMERA)
            {
                if (((Camera)baseUnit).m_bAudioOn == false)
                {
                    LogManager.OutputDebugString(7, this, string.Format(
                           "[EVT_SKIP AudioOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    // Cameras with audio switched off get EC_NOT_PROCESSED_EVENT, and their tick
                    // is left untouched.
                    return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
                }
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            // An object with no status record is dropped, and 0 is returned.
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // The threshold is the discard duration in milliseconds, less 500. Example: a
                // duration of 3 gives 2500 ms, so an event 2400 ms after the last forwarded one is
                // dropped and one at 2600 ms is sent. The window starts at the last forwarded
                // event, not the last received.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nAudioDetect, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    // The new tick is written back to the data center before forwarding, so the
                    // next event is measured from this one.
                    evstatus.m_nAudioDetect = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }
            // Dropped events return 0; forwarded ones return OnEventEx's result.
            return 0;
        }

        /// <summary>
        /// Same rate-limited path as audio detection, with two differences: a PTZ skip comes first,
        /// and the camera check uses the video flag. The last-forwarded tick is m_nDefocusTick,
        /// separate from the other event kinds, so they do not suppress each other.
        /// </summary>
        private int Evt_Defocused(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            // While IsPtzControl is true for the object, the event is dropped with EC_NONE rather
            // than EC_NOT_PROCESSED_EVENT, before any channel lookup.
            if (IsPtzControl(EvtObj.m_Uuid) == true)
            {
                LogManager.OutputDebugString(4, this, string.Format(
                       "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4}) Skip Event",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NONE;
            }

            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if ( baseUnit != null && baseUnit.ChannelType == CHANNEL_TYPE.VS_CAMERA)
            {
                // Video off stops the event here, before rate limiting, so m_nDefocusTick keeps
                // its old value.
                if (((Camera)baseUnit).m_bVideoOn == false)
                {
                    LogManager.OutputDebugString(7, this, string.Format(
                           "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
                }
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // Same threshold as the other detections: duration × 1000 − 500 ms, measured
                // against m_nDefocusTick.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nDefocusTick, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nDefocusTick = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }
            return 0;
        }

        /// <summary>
        /// Audio analytics events are gated on the camera's video flag, not its audio flag, and
        /// rate-limited on m_nAudioAnalyticsTick. In other respects they follow the defocus path.
        /// </summary>
        private int Evt_AudioAnalyticsOccur(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            // PTZ control suppresses this event kind in the same way as defocus and motion.
            if (IsPtzControl(EvtObj.m_Uuid) == true)
            {
                LogManager.OutputDebugString(4, this, string.Format(
                       "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4}) Skip Event",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NONE;
            }

            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if (baseUnit != null && baseUnit.ChannelType == CHANNEL_TYPE.VS_CAMERA)
            {
                if (((Camera)baseUnit).m_bVideoOn == false)
                {
                    LogManager.OutputDebugString(7, this, string.Format(
                           "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
                }
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // The window is measured against m_nAudioAnalyticsTick, so a recent defocus or
                // motion event does not delay this one.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nAudioAnalyticsTick, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nAudioAnalyticsTick = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }
            return 0;
        }

        /// <summary>
        /// Fog detection follows the defocus path: a PTZ skip, then a video-off check for cameras,
        /// then rate limiting on m_nFogDetect.
        /// </summary>
        private int Evt_FogDetect(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            if (IsPtzControl(EvtObj.m_Uuid) == true)
            {
                LogManager.OutputDebugString(4, this, string.Format(
                       "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4}) Skip Event",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NONE;
            }

            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if (baseUnit != null && baseUnit.ChannelType == CHANNEL_TYPE.VS_CAMERA)
            {
                if (((Camera)baseUnit).m_bVideoOn == false)
                {
                    LogManager.OutputDebugString(7, this, string.Format(
                           "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
                }
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // Uses the duration × 1000 − 500 ms threshold, measured against m_nFogDetect.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nFogDetect, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nFogDetect = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }
            return 0;
        }

        /// <summary>
        /// Motion detection follows the defocus path: a PTZ skip, then a video-off check for
        /// cameras, then rate limiting on m_nMotionTick.
        /// </summary>
        private int Evt_MotionDetect(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            if (IsPtzControl(EvtObj.m_Uuid) == true)
            {
                LogManager.OutputDebugString(4, this, string.Format(
                       "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4}) Skip Event",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NONE;
            }

            // Unknown or non-camera channels are not rejected here; they still reach the status
            // lookup and rate limiting.
            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if (baseUnit != null && baseUnit.ChannelType == CHANNEL_TYPE.VS_CAMERA)
            {
                if (((Camera)baseUnit).m_bVideoOn == false)
                {
                    LogManager.OutputDebugString(7, this, string.Format(
                            "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
                }
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // A motion event is forwarded once at least duration × 1000 − 500 ms have passed
                // since the last forwarded motion event for this object.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nMotionTick, tick) >=(objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nMotionTick = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }
            return 0;
        }

        /// <summary>
        /// Records video loss and its release in the camera's STATUS_NO_VIDEO bit and forwards the
        /// event without rate limiting.
        /// </summary>
        private int Evt_VideoLoss(EventObj EvtObj)
        {
            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            // Unlike the motion and fog handlers, unknown or non-camera channels are refused with
            // EC_NOT_SUPPORT_REQUEST.
            if (baseUnit == null || baseUnit.ChannelType != CHANNEL_TYPE.VS_CAMERA)
                return (int)ERROR_TYPE.EC_NOT_SUPPORT_REQUEST;

            // The status bit is changed before the video-off check, so it stays current even when
            // the event is not forwarded. Other command values leave the bit unchanged.
            if (EvtObj.m_nCommand == EVENT_TYPE.DEVICE_DETECT_NO_VIDEO)
            {
                baseUnit.Status |= ENTITY_STATUS.STATUS_NO_VIDEO;
            }
            else if (EvtObj.m_nCommand == EVENT_TYPE.DEVICE_DETECT_NO_VIDEO_RELEASE)
            {
                baseUnit.Status &= ~ENTITY_STATUS.STATUS_NO_VIDEO;
            }

            // The cast relies on the camera-type check above.
            if (((Camera)baseUnit).m_bVideoOn == false)
            {
                LogManager.OutputDebugString(7, this, string.Format(
                        "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
            }

            DateTime date = DateTime.Now;
            LogManager.OutputDebugString(6, this, string.Format(
                    "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                    EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                    EvtObj.m_tEvent.ToLocalTime()));
            // A release goes only to the console manager, while a detection goes only to the
            // device manager.
            if (EvtObj.m_nCommand == EVENT_TYPE.DEVICE_DETECT_NO_VIDEO_RELEASE)
            {
                return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_CONSOLE });
            }
            return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
        }

        /// <summary>
        /// Rate-limits IV detection on m_nIVTick. There is no PTZ skip, and unknown or non-camera
        /// channels are refused with EC_NOT_SUPPORT_REQUEST instead of passing through.
        /// </summary>
        private int Evt_IVDetect(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            BaseUnit baseUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if (baseUnit == null || baseUnit.ChannelType != CHANNEL_TYPE.VS_CAMERA)
                return (int)ERROR_TYPE.EC_NOT_SUPPORT_REQUEST;

            if (((Camera)baseUnit).m_bVideoOn == false)
            {
                LogManager.OutputDebugString(7, this, string.Format(
                        "[EVT_SKIP VideoOff==true] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                        EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                        EvtObj.m_tEvent.ToLocalTime()));
                return (int)ERROR_TYPE.EC_NOT_PROCESSED_EVENT;
            }

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // Uses the same threshold as the other detections, measured against m_nIVTick.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nIVTick, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nIVTick = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }

            return 0;
        }

        /// <summary>
        /// Rate-limits alarm input events on m_nAlarmTick. There is no channel, PTZ or video-flag
        /// check, so only the status record and the timing decide.
        /// </summary>
        private int Evt_AlarmIn(EventObj EvtObj)
        {
            ManagementServer objManagementServer = null;
            if ((objManagementServer = m_DataCenter.GetManagementServer()) == null) return -1;
            DateTime date = DateTime.Now;

            UnitStatus evstatus = m_DataCenter.GetObjectStatus(EvtObj.m_Uuid);
            if (evstatus != null)
            {
                uint tick = Win32API.GetTickCount();
                // Example: a discard duration of 1 gives 500 ms, so alarms arriving every 300 ms
                // for one input are forwarded about every other time.
                if ((uint)Win32API.GetTickDiff(evstatus.m_nAlarmTick, tick) >= (objManagementServer.m_nEventDiscardDuration * 1000) - 500)
                {
                    LogManager.OutputDebugString(6, this, string.Format(
                           "[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})",
                            EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam,
                            EvtObj.m_tEvent.ToLocalTime()));
                    evstatus.m_nAlarmTick = tick;
                    m_DataCenter.UpdateObjectStatus(evstatus);
                    return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
                }
            }

            return 0;
        }

        /// <summary>
        /// Keeps a relay channel's STATUS_RELAY_ON bit in step with alarm-out events and notifies
        /// both managers.
        /// </summary>
        private int Evt_AlarmOut(EventObj EvtObj)
        {
            BaseUnit evUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            // The bit changes only for ANALOG_OUTPUT channels; ALARM_OUT_ON sets it and any other
            // command clears it.
            if (evUnit != null && evUnit.ChannelType == CHANNEL_TYPE.ANALOG_OUTPUT)
            {
                if (EvtObj.m_nCommand == EVENT_TYPE.DEVICE_STATUS_ALARM_OUT_ON)
                {
                    ((Relay)evUnit).Status |= ENTITY_STATUS.STATUS_RELAY_ON;
                }
                else
                {
                    ((Relay)evUnit).Status &= ~ENTITY_STATUS.STATUS_RELAY_ON;
                }
            }

            // The device manager gets the original event, but its result is ignored; the method
            // returns the console send's result.
            OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });

            // The console receives a GET_NOTIFY carrying the channel object from the data center.
            EventObj evObjSend = new EventObj(EVENT_TYPE.GET_NOTIFY);
            evObjSend.m_lstData.Add((BaseUnit)evUnit);
            return OnEventEx(evObjSend, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_CONSOLE });
        }

        /// <summary>
        /// Sets or clears a channel's STATUS_RECORDING bit and tells the console manager about the
        /// new status.
        /// </summary>
        private int Evt_DeviceRecord(EventObj EvtObj)
        {
            BaseUnit evUnit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
            if (evUnit == null)
                return (int)ERROR_TYPE.EC_NOT_SUPPORT_REQUEST;

            // Only DEVICE_STATUS_RECORDING sets the bit; every other command clears it.
            if (EvtObj.m_nCommand == EVENT_TYPE.DEVICE_STATUS_RECORDING)
            {
                evUnit.Status |= ENTITY_STATUS.STATUS_RECORDING;
            }
            else
            {
                evUnit.Status &= ~ENTITY_STATUS.STATUS_RECORDING;
            }

            // The console first receives a device-status event carrying the updated channel and
            // its ids, whatever m_nParam2 is.
            EventObj evObjSend = new EventObj(EVENT_TYPE.GET_ENTITY_DATA, SUB_EVENT_TYPE.SUB_ET_GET_DEVICE_STATUS);
            evObjSend.m_lstData.Add((BaseUnit)evUnit);
            evObjSend.m_Uuid = ((BaseUnit)evUnit).Uuid;
            evObjSend.m_ParentUuid = ((BaseUnit)evUnit).ParentUuid;
            OnEventEx(evObjSend, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_CONSOLE });

            // With m_nParam2 == 1 the original event also goes to the console manager; otherwise
            // OnEventEx is called with a null manager list.
            if (EvtObj.m_nParam2 == 1)
            {
                return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_CONSOLE });
            }
            return OnEventEx(EvtObj, null);
        }

        /// <summary>
        /// Forwards the event unchanged to the device manager, with no checks, and returns
        /// OnEventEx's result.
        /// </summary>
        private int Evt_MediaCovert(EventObj EvtObj)
        {
            return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
        }

        /// <summary>
        /// Forwards the camera-off event unchanged to the device manager, with no rate limiting or
        /// status change.
        /// </summary>
        private int Evt_CameraOff(EventObj EvtObj)
        {
            return OnEventEx(EvtObj, new List<MAN_TYPE> { MAN_TYPE.MAN_TYPE_DEVICE });
        }
        #endregion
    }
}
