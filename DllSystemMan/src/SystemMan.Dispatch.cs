/*
 * Logs and routes the system manager's events, requests and responses between the other managers.
 * Event runs two switches on the command: the first only picks a log level and format, the second
 * hands the event to a local handler, the media provider, the client sink or OnEventEx with a
 * target list. Commands that leave the second switch by break end in OnEventEx with a null list,
 * and Event then returns 0. RequestEx pushes this manager's type onto the request and forwards it
 * to the destination manager's input. OnResponseEx pops a requestor type to find the sink that
 * gets the response. DisplayRequestLog writes one line per request type for requests entering with
 * no requestor recorded.
 */
using System;
using System.Collections.Generic;

using XmlLib;
using LogLib;

using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;


namespace DllSystemMan
{
    /// <summary>
    /// system manager
    /// </summary>
    public partial class SystemMan : BaseMan
    {
        #region IManager Override for Event
        /// <summary>
		/// Event Handler
		/// </summary>
		/// <param name="EvtObj">Received Event Object</param>
		/// <returns>0:Skip command in manager, 1:Continue command in manager 2:통보만 하는경우(Interface참조바람)</returns>
		public int Event(EventObj EvtObj)
        {
            IManInputSink   mis = null;

            // Any exception from logging, lookup or a handler is caught below, logged, and Event
            // still returns 0, so a failing handler never reaches the caller as an exception.
            try
            {
                // This switch only writes the log line; it never returns, so every command, logged
                // or not, goes on to the dispatch switch below.
                switch (EvtObj.m_nCommand)
                {
                    // event를 로깅 하지 않을 이벤트들
                    case EVENT_TYPE.PTZ_POSITION:
                    case EVENT_TYPE.VIDEO_UNDER_EXPOSURE:
                    case EVENT_TYPE.ALARM_IN:
                    case EVENT_TYPE.VIDEO_MOTION:
                    case EVENT_TYPE.VIDEO_LOSS:
                    case EVENT_TYPE.VIDEO_SENSORFAULT:
                    case EVENT_TYPE.IV_DETECTED:
                    case EVENT_TYPE.AUDIO_DETECTED:
                    case EVENT_TYPE.FOG_DETECTED:
                    case EVENT_TYPE.AUDIO_ANALYTICS_OCCUR:
                        // Breaking here only suppresses the log line; these commands are still
                        // dispatched to their handlers in the second switch.
                        break;
                    case EVENT_TYPE.DISPLAY_INFO:
                    case EVENT_TYPE.SPECIFIC_EVENT_MULTICAST_INFO:
                    case EVENT_TYPE.SPECIFIC_EVENT_NVR_SNMP_INFO:
                    case EVENT_TYPE.SPECIFIC_PARAM2U:
                        {
                            // These commands are logged at VERBOSE rather than INFO, and without
                            // the channel lookup the default case performs.
                            LogLib.LogManager.OutputDebugString(LOG_TYPE.VERBOSE, this, string.Format("[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})", EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam, EvtObj.m_tEvent.ToLocalTime()));
                        }
                        break;
                    default:
                        {
                            // The channel is looked up only to put its name in the log; an unknown
                            // UUID still gets logged, just without the name.
                            BaseUnit unit = m_DataCenter.GetChannel(EvtObj.m_Uuid);
                            if (unit == null)
                            {
                                // Same format as the VERBOSE line above, but at INFO level, used
                                // when the data center has no channel for the UUID.
                                LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})", EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam, EvtObj.m_tEvent.ToLocalTime()));
                            }
                            else
                            {                               
                                LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3}),Name({4}),NameExt({5})] : TIME({6})", 
                                    EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam, unit.Name, "", EvtObj.m_tEvent.ToLocalTime()));
                            }
                        }
                        break;
                }

                // A case that returns passes its handler's result straight back to Event's caller.
                // A case that breaks drops through to the general OnEventEx call after the switch.
                // Return values follow the summary above: 0 skips and 1 continues.
                switch (EvtObj.m_nCommand)
                {
                    case EVENT_TYPE.DATA_UPDATE:
                        // For example, DATA_UPDATE with UPDATE_MEDIA_STATE returns
                        // Evt_RegisterCamera's result. DATA_UPDATE with any other subcommand
                        // breaks, goes to OnEventEx with a null list and returns 0.
                        if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_MEDIA_STATE)
                        {
                            return Evt_RegisterCamera(EvtObj);
                        }
                        break;
                    case EVENT_TYPE.DATA_DELETE:
                        // Two delete subcommands go to the camera-delete handler; any other
                        // DATA_DELETE subcommand falls to the general notification path.
                        if (EvtObj.m_nSubCommand == SUB_EVENT_TYPE.DELETE_MEDIA_STATE ||
                             EvtObj.m_nSubCommand == SUB_EVENT_TYPE.DELETE_NODE)
                        {
                            return Evt_CameraDelete(EvtObj);
                        }
                        break;
                    case EVENT_TYPE.SYN_UPDATE:
                        return this.Evt_UpdateObject(EvtObj);

                    case EVENT_TYPE.DEVICE_CONNECTED:
                        return Evt_DeviceConnect(EvtObj);
                        
                    case EVENT_TYPE.DEVICE_DISCONNECTED:
                        return Evt_DeviceDisConnect(EvtObj);

                    case EVENT_TYPE.PTZ_POSITION:
                    case EVENT_TYPE.PTZ_PRESET:
                        {
                            // PTZ events go only to the CLIENT manager's sink, and only if one is
                            // registered. Both paths return 0, so PTZ events never reach the
                            // general OnEventEx call at the end.
                            if ((mis = GetInputSink(MAN_TYPE.CLIENT)) != null)
                            {
                                mis.OnEvent(EvtObj);
                            }
                            return 0;
                        }

                    case EVENT_TYPE.CAMERA_ON:
                        {
                            // CAMERA_ON goes through NotifyEventWithoutOwner with MAN_TYPE.NONE in
                            // both manager arguments and returns 0 without running a local
                            // handler.
                            NotifyEventWithoutOwner(EvtObj, MAN_TYPE.NONE, MAN_TYPE.NONE);
                        }
                        return 0;

                    case EVENT_TYPE.DEVICE_RECORD:
                    case EVENT_TYPE.DEVICE_RECORD_STOP:
                        return Evt_DeviceRecord(EvtObj);

                    case EVENT_TYPE.CAMERA_OFF:
                        return Evt_CameraOff(EvtObj);

                    // All five media state commands share one handler in the media provider, which
                    // also gets multicast info and codec changes below.
                    case EVENT_TYPE.MEDIA:
                    case EVENT_TYPE.MEDIA_START:
                    case EVENT_TYPE.MEDIA_STOP:
                    case EVENT_TYPE.MEDIA_PAUSE:
                    case EVENT_TYPE.MEDIA_END:
                        return m_MedProvider.Evt_MediaEvent(EvtObj);

                    case EVENT_TYPE.MULTICAST_INFO:
                        return m_MedProvider.Evt_MulticastInfo(EvtObj);

                    case EVENT_TYPE.MEDIA_CODEC_CHANGED:
                        return m_MedProvider.Evt_CodecChange(EvtObj);

                    case EVENT_TYPE.SPECIFIC_MEDIA_CONVERT:
                        return Evt_MediaCovert(EvtObj);

                    case EVENT_TYPE.MULTITRACK_CHANGED:
                        // MULTITRACK_CHANGED is handed to OnEventEx with a list holding only
                        // CLIENT, unlike the general call at the end, which passes null.
                        return OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.CLIENT });

                    //	// VI Event
                    case EVENT_TYPE.VIDEO_MOTION:
                        return Evt_MotionDetect(EvtObj);

                    case EVENT_TYPE.AUDIO_DETECTED:
                        return Evt_AudioDetect(EvtObj);

                    case EVENT_TYPE.AUDIO_ANALYTICS_OCCUR:
                        return Evt_AudioAnalyticsOccur(EvtObj);

                    case EVENT_TYPE.VIDEO_DEFOCUSED:
                        return Evt_Defocused(EvtObj);

                    case EVENT_TYPE.VIDEO_SENSORFAULT:
                    // Sensor fault and video loss share one handler, so it must tell them apart by
                    // the event's own command if that matters.
                    case EVENT_TYPE.VIDEO_LOSS:
                        return Evt_VideoLoss(EvtObj);

                    case EVENT_TYPE.VIDEO_UNDER_EXPOSURE:
                        // Under-exposure is neither logged by the first switch nor forwarded, so
                        // it is dropped here.
                        return 0;

                    case EVENT_TYPE.ALARM_IN:
                        return Evt_AlarmIn(EvtObj);

                    case EVENT_TYPE.ALARM_OUT:
                    case EVENT_TYPE.ALARM_OUT_OFF:
                        return Evt_AlarmOut(EvtObj);

                    case EVENT_TYPE.FOG_DETECTED:
                        return Evt_FogDetect(EvtObj);

                    case EVENT_TYPE.IV_DETECTED:
                        return Evt_IVDetect(EvtObj);

                    case EVENT_TYPE.SPECIFIC_PARAM_SET_NAME_OVERLAY:
                    case EVENT_TYPE.SPECIFIC_PARAM_SET_MASKING_INFO:
                    case EVENT_TYPE.SPECIFIC_PARAM_SET_MASKING_POS_INFO:
                        {
                            // The three overlay and masking parameter events are limited to the
                            // CLIENT manager.
                            return this.OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.CLIENT });
                        }

                    case EVENT_TYPE.DISPLAY_INFO:
                    case EVENT_TYPE.DISPLAY_CHANGED:
                    case EVENT_TYPE.SPECIFIC_PARAM_EDID2E_INFO_CHANGED:
                        {
                            // Display events are limited to the DSPLYCTRL manager. DISPLAY_INFO
                            // was already logged at VERBOSE in the first switch.
                            return this.OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.DSPLYCTRL });
                        }

                    case EVENT_TYPE.SPECIFIC_EVENT_STATUS:
                        {
                            // Status events get a second log line here at DEBUG level, on top of
                            // the INFO line from the first switch, and then take the general
                            // notification path.
                            LogLib.LogManager.OutputDebugString(LOG_TYPE.DEBUG, this, string.Format("[EVT2] [CMD({0}/{1}),UUID({2}),PARAM({3})] : TIME({4})", EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid, EvtObj.m_nParam, EvtObj.m_tEvent.ToLocalTime()));
                        }
                        break;

                    case EVENT_TYPE.SPECIFIC_PARAM2U:
                        {
                            // The results of this handler and the next three are ignored. Each of
                            // these commands also takes the general OnEventEx path and returns 0.
                            Evt_DvrSnmpInfo(EvtObj);
                        }
                        break;

                    case EVENT_TYPE.SPECIFIC_UPDATE_LICENSE:
                        {
                            Evt_UpdateLicense(EvtObj);
                        }
                        break;
                    case EVENT_TYPE.SPECIFIC_EVENT_MULTICAST_INFO:
                        {
                            Evt_MonitoringInfo(EvtObj);
                        }
                        break;
                    case EVENT_TYPE.SPECIFIC_EVENT_MEDIA_SERVER:
                        {
                            // Unlike the surrounding SPECIFIC cases, media-server configuration
                            // returns its handler's result and skips the general notification.
                            return Evt_MediaServerConfig(EvtObj);
                        }
                    case EVENT_TYPE.SPECIFIC_EVENT_NVR_SNMP_INFO:
                        {
                            Evt_NvrSnmpInfo(EvtObj);
                        }
                        break;

                    default:
                        break;
                }

                // Reached only by cases that break out of the switch. A null target list is passed
                // here; OnEventEx's result is discarded, and Event returns 0 below.
                this.OnEventEx(EvtObj, null);
            }
            catch (Exception ce)
            {
                // Only the message and stack trace are logged; the event is not retried or
                // forwarded after a failure.
                LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[EXCEPTION] Event : {0}\n{1}", ce.Message, ce.StackTrace));
            }
            // Default result for the logged-and-notified path and for the exception path.
            return 0;
		}
        #endregion

        #region IManager Override for Request(OnMedia의 경우 이기종 camera)
        public override int OnMedia(MediaObj MedObj)
        {
            // Media objects are not inspected here; the media provider decides the result.
            return m_MedProvider.OnMedia(MedObj);
        }
        
        public override int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            IManInput ii = null;

            // Logged only when no requestor type is on the request yet, so each request is logged
            // once on entry and not again when it passes back through here after a push.
            if (ReqObj.PeekLastManType() == MAN_TYPE.NONE)
            {
                DisplayRequestLog(ReqObj);
            }

            // With no input for the destination, the request is logged at the default level and -1
            // is returned before anything is pushed, so a rejected request carries no extra
            // requestor entry.
            if ((ii = GetInput(nDestManType)) == null)
            {
                LogManager.OutputDebugString(string.Format(
                                "[ERROR] RequestEx : CMD({0}/{1}) SEQ({2}) RES({3}) DEST MAN({4}) - NO INPUT, SKIP COMMAND",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand,
                                ReqObj.m_nSeqID, ReqObj.m_nResCode, nDestManType));
                return -1;
            }

            // This manager's type is added to the request before the destination sees it, and the
            // destination's return value becomes RequestEx's result.
            ReqObj.PushRequestor(m_nManType);
            return ii.Request(ref ReqObj);
        }

        /// <summary>
        /// Routes a response to the manager whose type PopRequestor recovers from the request. It
        /// returns 1 when no type is left, -1 when that manager has no sink or an exception occurs,
        /// and otherwise the sink's own result.
        /// </summary>
        public override int OnResponseEx(RequestObj ResObj)
        {
            MAN_TYPE ManType = MAN_TYPE.NONE;
            IManInputSink mis = null;

            try
            {
                // A negative result means no requestor type was recovered; the response is then
                // only logged, except for the two frequent request types named below, and 1 is
                // returned.
                if (ResObj.PopRequestor(ref ManType) < 0)
                {
                    // CSP16710 - 1초 간격으로 반복하다보니 로그가 너무 많습니다. 1,2초 로그는 제거
                    if (ResObj.m_nCommand != REQ_TYPE.CHANGE_MEDIA &&
                        ResObj.m_nCommand != REQ_TYPE.REQUEST_CONTROL)
                    {
                        DisplayResponseLog(ResObj);
                    }

                    return 1;
                }

                // An unknown or unregistered requestor type returns -1 without logging the
                // response.
                if ((mis = GetInputSink(ManType)) == null)
                {
                    return -1;
                }

                // Logged just before delivery, so a response that fails inside the sink still
                // leaves its log line.
                DisplayResponseLog(ResObj);

                return mis.OnResponse(ResObj);
            }
            catch (Exception ex)
            {
                // The exception is written as two lines, first the message and then the stack
                // trace, both tagged with the command.
                LogManager.OutputDebugString(string.Format("[EXCEPTION] OnResponseEx의 OnResponse(CMD:{0})에서 예외발생!, {1}", ResObj.m_nCommand, ex.Message));
                LogManager.OutputDebugString(string.Format("[EXCEPTION] OnResponseEx의 OnResponse(CMD:{0})에서 예외발생!, {1}", ResObj.m_nCommand, ex.StackTrace));

                return -1;
            }

        }

        private void AC_OnResponse(IAsyncResult ar)
        {
            RequestObj Req = (RequestObj)ar.AsyncState;
        }

        /// <summary>
        /// Writes one log line for an incoming request, with a field layout chosen by the command.
        /// Every case except PING_INFO's sibling EVENT_INFO, TALK_DATA and the header-only cases
        /// reads m_lstData[0] without checking the count. Those requests must therefore carry at
        /// least one item of the type cast below, or the cast throws back into RequestEx.
        /// </summary>
        private void DisplayRequestLog(RequestObj ReqObj)
        {

            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.PING_INFO:
                    {
                        // PING_INFO expects a BaseUnit as the first item and logs its UUID.
                        LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] : UUID({5}))",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType(),
                            ((BaseUnit)ReqObj.m_lstData[0]).Uuid));
                    }
                    break;

                case REQ_TYPE.EVENT_INFO:
                    {
                        // EVENT_INFO is the one case that checks the count first; an empty list
                        // logs the text "lstData Count 0" in place of the UUID.
                        LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] : UUID({5}))",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType(),
                            ReqObj.m_lstData.Count > 0 ? ((BaseUnit)ReqObj.m_lstData[0]).Uuid.ToString() : "lstData Count 0"));
                    }
                    break;

                case REQ_TYPE.CLIENT_REQ:	// Control Commands
                case REQ_TYPE.CLIENT_NOTIFY:
                    {
                        // Both client request and notify carry a BaseComponent first, and its UUID
                        // is appended to the header.
                        BaseComponent comp = (BaseComponent)ReqObj.m_lstData[0];

                        LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType()) +
                            string.Format(" : UUID({0})", comp.Uuid));
                    }
                    break;

                case REQ_TYPE.CHANGE_MEDIA:
                case REQ_TYPE.REQUEST_CONTROL:
                    {                       
                        // Media and control requests are logged only when a requestor manager is
                        // already recorded on the request; with MAN_TYPE.NONE this case writes
                        // nothing.
                        if (ReqObj.PeekLastManType() != MAN_TYPE.NONE)  // from Client
                        {
                            CommonLib.Control.MediaReq mr = (CommonLib.Control.MediaReq)ReqObj.m_lstData[0];

                            // Video streams get the short form. For other streams, CHANGE_MEDIA
                            // adds the first time entry and track ID, and REQUEST_CONTROL falls to
                            // the short form in the last else.
                            if (mr.m_nStreamType == STREAM_TYPE.VIDEO) 
                            {
                                LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                    ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                    string.Format(" : MID({0}),UUID({1}),VID({2}),TYPE({3}))",
                                    mr.m_nMediaID, mr.Uuid, mr.m_nProfile, mr.m_nStreamType));
                            }
                            else if (ReqObj.m_nCommand == REQ_TYPE.CHANGE_MEDIA)
                            {
                                // Only the first time entry's start is logged. An empty time list
                                // logs the text NULL as the start.
                                if (mr.m_lstTime.Count > 0)
                                {
                                    CommonLib.Control.MediaReq.TimeInfo ts = mr.m_lstTime[0];
                                    LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                        ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                        string.Format(" : MID({0}),UUID({1}),VID({2}),TYPE({3}),START({4}),TrackID({5})",
                                        mr.m_nMediaID, mr.Uuid, mr.m_nProfile, mr.m_nStreamType, ts.m_tStart, mr.m_nTrackID)); 
                                }
                                else
                                {
                                    LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                        ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                        string.Format(" : MID({0}),UUID({1}),VID({2}),TYPE({3}),START({4}),TrackID({5})",
                                        mr.m_nMediaID, mr.Uuid, mr.m_nProfile, mr.m_nStreamType, "NULL", mr.m_nTrackID)); 
                                }
                            }
                            else
                            {
                                LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                    ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                    string.Format(" : MID({0}),UUID({1}),VID({2}),TYPE({3})",
                                    mr.m_nMediaID, mr.Uuid, mr.m_nProfile, mr.m_nStreamType));
                            }
                        }
                    }
                    break;

                case REQ_TYPE.CONTROL_MEDIA:
                    {
                        CommonLib.Control.MediaCtrl mc = (CommonLib.Control.MediaCtrl)ReqObj.m_lstData[0];
                        // RESUME is logged without a start time; every other control value adds
                        // m_tStart after the speed.
                        if (mc.m_nControl == MEDIA_CONTROL.RESUME)
                        {
                            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}))",
                                mc.m_nMediaID, mc.Uuid, mc.m_nControl, mc.m_nSpeed));
                        }
                        else
                        {
                            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                                string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}),START({4})",
                                mc.m_nMediaID, mc.Uuid, mc.m_nControl, mc.m_nSpeed, mc.m_tStart));
                        }
                    }
                    break;

                case REQ_TYPE.CONTROL_TALK:
                    {
                        CommonLib.Control.MediaTalkCtrl talk = (CommonLib.Control.MediaTalkCtrl)ReqObj.m_lstData[0];

                        string strLog = string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                            string.Format(" : CTRL({0})", talk.m_nControl);

                        // One bracketed group is appended per talk entry. For example, two entries
                        // give two [TALK UUID(...), MID(...)] groups after CTRL, and an empty list
                        // leaves just the control.
                        foreach (var item in talk.m_lstEntry)
                        {
                            strLog += string.Format(" [TALK UUID({0}), MID({1})]", item.m_Uuid, item.m_nMediaID);
                        }

                        LogManager.OutputDebugString(LOG_TYPE.INFO, this, strLog);
                    }
                    break;

                // Talk data requests are not logged at all.
                case REQ_TYPE.TALK_DATA:
                    break;

                case REQ_TYPE.SEARCH_1STTIME:
                    {
                        // The first-time search expects a SearchAuthority and logs only its UUID.
                        CommonLib.Control.SearchAuthority sa = (CommonLib.Control.SearchAuthority)ReqObj.m_lstData[0];

                        LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                            string.Format(" : UUID({0})", sa.Uuid));
                    }
                    break;

                case REQ_TYPE.SEARCH_TIME_RANGE:
                case REQ_TYPE.SEARCH_TIME_STREAM:
                    {
                        // Both time-search types log the UUID with the start and end of the
                        // searched range.
                        CommonLib.Control.SearchTime st = (CommonLib.Control.SearchTime)ReqObj.m_lstData[0];

                        LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                            string.Format(" : UUID({0}),START({1}),END({2})", st.Uuid, st.m_tStart, st.m_tEnd));
                    }
                    break;

                case REQ_TYPE.PTZ_CTRL:
                    {
                        CommonLib.Control.PtzCtrl waction = (CommonLib.Control.PtzCtrl)ReqObj.m_lstData[0];

                        // PTZ control logs the PTZ command, action, UUID and parent UUID.
                        LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]", 
                            ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                            ReqObj.m_nSessID, ReqObj.PeekLastManType()) +

                            string.Format(" : PTZ_COMMAND({0}),ACTION({1}, UUID({2}), PUID({3}))", 
                            waction.m_nCommand, waction.m_nAction, waction.Uuid, waction.ParentUuid));                    
                    }
                    break;

                case REQ_TYPE.SET_CONFIG:
                    {
                        if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DVC_INFO_EX)
                        {
                            // The first item is cast to BaseUnit before its channel type is
                            // checked, so DVC_INFO_EX requests must carry a BaseUnit. A DEVMAX
                            // channel is logged with its own UUID and name. Otherwise it is logged
                            // only if its data type is COMPONENT, and in any other case nothing is
                            // written.
                            if (((BaseUnit)ReqObj.m_lstData[0]).ChannelType == ChannelType.CHANNEL_DEVMAX)
                            {
                                BaseUnit devChann = (BaseUnit)ReqObj.m_lstData[0];
                                BaseUnit busDev = m_DataCenter.GetChannel(devChann.ParentUuid);

                                var xA = string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] nUID({5}),name({6}),Dev",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                    ReqObj.m_nSessID, ReqObj.PeekLastManType(), devChann.Uuid, devChann.Name);
                                LogManager.OutputDebugString(LOG_TYPE.INFO, this, xA);
                            }
                            else if (ReqObj.m_lstData[0].DataType == DATA_TYPE.COMPONENT)
                            {
                                BaseComponent busDev = (BaseComponent)ReqObj.m_lstData[0];

                                var xA = string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] nUID({5}),name({6}),Dev",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                    ReqObj.m_nSessID, ReqObj.PeekLastManType(), busDev.Uuid, busDev.Name);
                                LogManager.OutputDebugString(LOG_TYPE.INFO, this, xA);
                            }
                        }
                        else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.VIDEO_CHANNEL)
                        {
                            CommonLib.Control.VideoInfo videoInfo = (CommonLib.Control.VideoInfo)ReqObj.m_lstData[0];
                            // For VIDEO_CHANNEL the name comes from the data center's channel, not
                            // from the request. A UUID the data center does not know, or a channel
                            // that is not DEVMAX, writes nothing.
                            BaseUnit dataChann = m_DataCenter.GetChannel(videoInfo.Uuid);
                            if (dataChann != null && dataChann.ChannelType == ChannelType.CHANNEL_DEVMAX)
                            {
                                BaseUnit chan = dataChann as BaseUnit;
                                BaseComponent busDev = (BaseComponent)m_DataCenter.GetChannel(chan.ParentUuid);

                                var xA = string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] nUID({5}),name({6}),Dev",
                                    ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                    ReqObj.m_nSessID, ReqObj.PeekLastManType(), videoInfo.Uuid, dataChann.Name);
                                LogManager.OutputDebugString(LOG_TYPE.INFO, this, xA);
                            }
                        }
                        else
                        {
                            // Any other SET_CONFIG subcommand logs only the common header fields.
                            LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] )",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()));
                        }
                    }
                    break;
                
                case REQ_TYPE.SYSTEM_UPGRADE:
                    {
                        // System upgrade requests log only the header, with no data item read.
                        LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] )",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()));
                    }
                    break;
                
                
                case REQ_TYPE.LPR:
                    {
                        // LPR requests are logged at DEBUG rather than INFO, with only the header.
                        LogLib.LogManager.OutputDebugString(LOG_TYPE.DEBUG, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] )",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()));
                    }
                    break;
                
                default:
                    {
                        // Unlisted request types log only the header at INFO and never touch
                        // m_lstData, so they are logged even when it is empty.
                        LogLib.LogManager.OutputDebugString(LOG_TYPE.INFO, this, string.Format("[REQ2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] )",
                                ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID,
                                ReqObj.m_nSessID, ReqObj.PeekLastManType()));
                    }
                    break;
            }
        }
        #endregion
    }
}
