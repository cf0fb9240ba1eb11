/*
 * Turns stored event log records into row objects (EventLogTagObj) for an event list, resolving
 * units, recorders and time zones through the DataCenter singleton. GetEventLogTagObj picks
 * description text by the log's type and sub-type, mostly from the event table entry for that
 * type, then hands it to InternalGetEventLogTagObj. That method fills the device name, user,
 * status, times, placeholder substitutions, keyword, priority and system name. GetUnit,
 * GetOccurDeviceName, Search_DeviceInfo and GetDeviceTzi all reach DataCenter.GetChannel, so their
 * results depend on the channels loaded there at call time. A null result from either builder
 * means the log produces no row.
 */
namespace CommonCustomControlLib.CustomControls.Event {
    /// <summary>
    /// Holds no fields of its own; every lookup reads the DataCenter singleton at the moment of the
    /// call, so results follow whatever channel set and system info are loaded then.
    /// </summary>
    public static class InsertEvents {
        /// <summary>
        /// Builds "Name(PeerAddress)" for the unit with this id. For a camera or a unit that is
        /// exactly a Recorder, Name2 is used instead when the system's m_bViewCamName2 flag is set;
        /// any other unit always uses Name. An empty string comes back when the unit or the system
        /// info is missing, and InternalGetEventLogTagObj treats that empty result as a reason to
        /// drop the row for uncategorised types.
        /// </summary>
        public static string GetOccurDeviceName(System.Guid devGuid) {
            string deviceName = "";
            CommonLib.BaseUnit unit = GetUnit(devGuid);
            CommonLib.Channels.SystemInfo sysInfo = CommonLib.Channels.DataCenter.GetInstance().SysInfo;
            if (unit != null && sysInfo != null) {
                // Camera is tested with "is", so subclasses also count, while Recorder needs an
                // exact runtime type match; a subclass of Recorder takes the else branch and
                // always shows Name.
                if (unit is CommonLib.Channels.Camera || unit.GetType() == typeof(CommonLib.Channels.Recorder)) {
                    if (!sysInfo.m_bViewCamName2) {
                        deviceName = string.Format("{0}({1})", unit.Name, unit.PeerAddress);
                    } else {
                        deviceName = string.Format("{0}({1})", unit.Name2, unit.PeerAddress);
                    }
                } else {
                    deviceName = string.Format("{0}({1})", unit.Name, unit.PeerAddress);
                }
            }
            return deviceName;
        }
        /// <summary>
        /// Returns the unit only when its runtime type is exactly Relay. Otherwise it returns a new
        /// Relay built from two empty Guids, so the caller receives a non-null object even when the
        /// id is unknown or belongs to another kind of unit.
        /// </summary>
        public static CommonLib.Channels.Relay GetAlarmOutObject(System.Guid uid) {
            CommonLib.Channels.Relay relay = new CommonLib.Channels.Relay(System.Guid.Empty, System.Guid.Empty);
            CommonLib.BaseUnit unit = GetUnit(uid);
            if (unit != null && unit.GetType() == typeof(CommonLib.Channels.Relay)) {
                return (CommonLib.Channels.Relay)unit;
            }
            return relay;
        }
        /// <summary>
        /// Finds the recorder that owns a channel by looking up the unit and then its parent
        /// through ParentUuid. The parent is returned only when it is exactly a Recorder. The
        /// result is null when either lookup fails or the parent has another type, so a unit passed
        /// in here is never returned itself.
        /// </summary>
        public static CommonLib.Channels.Recorder Search_DeviceInfo(System.Guid nUID) {
            CommonLib.Channels.Recorder recorder = null;
            CommonLib.BaseUnit unit = GetUnit(nUID);
            if (unit != null) {
                CommonLib.BaseUnit parent = GetUnit(unit.ParentUuid);
                if (parent != null && parent.GetType() == typeof(CommonLib.Channels.Recorder)) {
                    recorder = (CommonLib.Channels.Recorder)parent;
                }
            }
            return recorder;
        }
        /// <summary>
        /// Single path through which every unit lookup in this class reaches DataCenter; the result
        /// is whatever GetChannel returns for the id.
        /// </summary>
        public static CommonLib.BaseUnit GetUnit(System.Guid nUID) {
            return CommonLib.Channels.DataCenter.GetInstance().GetChannel(nUID);
        }
        /// <summary>
        /// Resolves the time zone used to show device time. A unit whose ChannelType is 4104 is
        /// used directly; any other unit defers to its parent. The zone is returned only when the
        /// chosen unit is exactly a Recorder, and InternalGetEventLogTagObj treats null as a signal
        /// to read device time as local time.
        /// </summary>
        public static CommonLib.TimeZoneInfo2 GetDeviceTzi(System.Guid nUID) {
            CommonLib.TimeZoneInfo2 timeZone = null;
            CommonLib.BaseUnit unit = GetUnit(nUID);
            if (unit != null) {
                CommonLib.BaseUnit recorderUnit = null;
                // The enum value is compared as an int, and units with this value skip the parent
                // lookup entirely.
                if ((int)unit.ChannelType == 4104) {
                    recorderUnit = unit;
                } else {
                    recorderUnit = GetUnit(unit.ParentUuid);
                }
                if (recorderUnit != null && recorderUnit.GetType() == typeof(CommonLib.Channels.Recorder)) {
                    timeZone = ((CommonLib.Channels.Recorder)recorderUnit).m_TimeZone;
                }
            }
            return timeZone;
        }
        /// <summary>
        /// Walks a chain of type checks where the first match wins, builds the description text,
        /// and passes it to InternalGetEventLogTagObj together with nEventCount, which becomes the
        /// row's event number. Several branches return null when the event table has no entry, and
        /// relay types with no matching label reach the final return null.
        /// </summary>
        public static EventLogTagObj GetEventLogTagObj(CommonLib.Control.Log log, uint nEventCount, bool bIsSearch) {
            // Outside a search, logs with status 16 are skipped; InternalGetEventLogTagObj labels
            // that status as Confirmed.
            if (!bIsSearch && log.m_nStatus == (CommonLib.CONFIRM_STATUS)16) {
                return null;
            }
            // For types 1001 and 1002, a client label chosen by m_nSubLogType is appended to the
            // event table description. Sub-type 1000 also appends the log's own description, for
            // example "[Fail] X (Console) : reason ". Any unlisted sub-type gives the bare
            // description.
            if (log.m_nType == (CommonLib.LOG_TYPE)1001u || log.m_nType == (CommonLib.LOG_TYPE)1002u) {
                CommonLib.Control.EventInfo loginEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                string loginText = "";
                if (log.m_nSubLogType == 1u) {
                    loginText = string.Format("{0} (Console)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 2u) {
                    loginText = string.Format("{0} (Schedule Backup)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 4u) {
                    loginText = string.Format("{0} (Configuration Manager)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 8u) {
                    loginText = string.Format("{0} (Mobile)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 6u) {
                    loginText = string.Format("{0} (VMM)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 7u) {
                    loginText = string.Format("{0} (DMS)", loginEvent.m_strDescription);
                } else if (log.m_nSubLogType == 1000u) {
                    loginText = string.Format("[Fail] {0} (Console) : {1} ", loginEvent.m_strDescription, log.m_strDescription);
                } else if (log.m_nSubLogType == 3u) {
                    loginText = string.Format("{0} (Web Client)", loginEvent.m_strDescription);
                } else {
                    loginText = string.Format("{0}", loginEvent.m_strDescription);
                }
                return InternalGetEventLogTagObj(log, loginText, nEventCount);
            }
            // For type 3002, sub-types 3023, 3024 and 3025 append a localized reason from
            // InsertLog.LangStrings in parentheses; any other sub-type shows the plain
            // description.
            if (log.m_nType == (CommonLib.LOG_TYPE)3002u) {
                CommonLib.Control.EventInfo rebootEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                string rebootText = "";
                if (log.m_nSubLogType == 3023u) {
                    rebootText = string.Format("{0} ({1})", rebootEvent.m_strDescription, InsertLog.LangStrings.Device_ShutDown);
                } else if (log.m_nSubLogType == 3024u) {
                    rebootText = string.Format("{0} ({1})", rebootEvent.m_strDescription, InsertLog.LangStrings.Reboot_Manually);
                } else if (log.m_nSubLogType == 3025u) {
                    rebootText = string.Format("{0} ({1})", rebootEvent.m_strDescription, InsertLog.LangStrings.Reboot_Upgrade);
                } else {
                    rebootText = string.Format("{0}", rebootEvent.m_strDescription);
                }
                return InternalGetEventLogTagObj(log, rebootText, nEventCount);
            }
            // The log's own description comes first, followed by the event table description and a
            // single space between them.
            if (log.m_nType == (CommonLib.LOG_TYPE)3012u) {
                CommonLib.Control.EventInfo countEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                return InternalGetEventLogTagObj(log, string.Format("{0} {1}", log.m_strDescription, countEvent.m_strDescription, nEventCount), nEventCount);
            }
            // The literal "FAN" is removed from the log description and the rest trimmed, so "FAN
            // 2" becomes "2" and the text reads "<changed> (<Fan>2) : <Fail>".
            if (log.m_nType == (CommonLib.LOG_TYPE)3016u) {
                string fanFail = log.m_strDescription.Replace("FAN", "").Trim();
                return InternalGetEventLogTagObj(log, string.Format("{0} ({1}{2}) : {3}", new object[]{InsertLog.LangStrings.Str_FanStatusChanged, InsertLog.LangStrings.Str_Fan, fanFail, InsertLog.LangStrings.Str_Fail}), nEventCount);
            }
            // This uses the same stripping as the failure case, but ends with the localized
            // recovery label.
            if (log.m_nType == (CommonLib.LOG_TYPE)3017u) {
                string fanRecovery = log.m_strDescription.Replace("FAN", "").Trim();
                return InternalGetEventLogTagObj(log, string.Format("{0} ({1}{2}) : {3}", new object[]{InsertLog.LangStrings.Str_FanStatusChanged, InsertLog.LangStrings.Str_Fan, fanRecovery, InsertLog.LangStrings.Str_Recovery}), nEventCount);
            }
            // Types 3203 to 3209 pass the event table description unchanged. For 3209,
            // InternalGetEventLogTagObj later replaces that text with a fixed string.
            if (log.m_nType == (CommonLib.LOG_TYPE)3203u || log.m_nType == (CommonLib.LOG_TYPE)3204u || log.m_nType == (CommonLib.LOG_TYPE)3205u || log.m_nType == (CommonLib.LOG_TYPE)3206u || log.m_nType == (CommonLib.LOG_TYPE)3207u || log.m_nType == (CommonLib.LOG_TYPE)3208u || log.m_nType == (CommonLib.LOG_TYPE)3209u) {
                CommonLib.Control.EventInfo raidEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                return InternalGetEventLogTagObj(log, raidEvent.m_strDescription, nEventCount);
            }
            // Types 6000 to 6002 take their text from the relay's kind, checked in this order:
            // auxiliary, then beep, then plain alarm output. Only 6001 (on) and 6002 (off) produce
            // a label. Type 6000, or a relay whose Uuid is empty, matches no branch and falls
            // through to the final return null.
            if (log.m_nType == (CommonLib.LOG_TYPE)6000u || log.m_nType == (CommonLib.LOG_TYPE)6001u || log.m_nType == (CommonLib.LOG_TYPE)6002u) {
                // The direct cast requires the channel for these types to be a Relay; a channel of
                // any other type makes the cast throw InvalidCastException, and only a missing
                // channel gives null here.
                CommonLib.Channels.Relay relay = (CommonLib.Channels.Relay)CommonLib.Channels.DataCenter.GetInstance().GetChannel(log.Uuid);
                if (relay == null) {
                    return null;
                }
                if (relay.Uuid != System.Guid.Empty && relay.IsAux) {
                    if (log.m_nType == (CommonLib.LOG_TYPE)6001u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AuxOn, nEventCount);
                    }
                    if (log.m_nType == (CommonLib.LOG_TYPE)6002u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AuxOff, nEventCount);
                    }
                } else if (relay.Uuid != System.Guid.Empty && relay.IsBeep) {
                    if (log.m_nType == (CommonLib.LOG_TYPE)6001u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AlramBeepOn, nEventCount);
                    }
                    if (log.m_nType == (CommonLib.LOG_TYPE)6002u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AlramBeepOff, nEventCount);
                    }
                } else if (relay.Uuid != System.Guid.Empty) {
                    if (log.m_nType == (CommonLib.LOG_TYPE)6001u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AlramOutOn, nEventCount);
                    }
                    if (log.m_nType == (CommonLib.LOG_TYPE)6002u) {
                        return InternalGetEventLogTagObj(log, InsertLog.LangStrings.Str_AlramOutOff, nEventCount);
                    }
                }
            } else {
                // Configuration types 4026 to 4038 append m_strLogMsg in parentheses when it is
                // non-empty. InternalGetEventLogTagObj lists the same types again to give them a
                // device name and a user.
                if (log.m_nType == (CommonLib.LOG_TYPE)4026u || log.m_nType == (CommonLib.LOG_TYPE)4027u || log.m_nType == (CommonLib.LOG_TYPE)4028u || log.m_nType == (CommonLib.LOG_TYPE)4029u || log.m_nType == (CommonLib.LOG_TYPE)4030u || log.m_nType == (CommonLib.LOG_TYPE)4032u || log.m_nType == (CommonLib.LOG_TYPE)4031u || log.m_nType == (CommonLib.LOG_TYPE)4033u || log.m_nType == (CommonLib.LOG_TYPE)4034u || log.m_nType == (CommonLib.LOG_TYPE)4035u || log.m_nType == (CommonLib.LOG_TYPE)4036u || log.m_nType == (CommonLib.LOG_TYPE)4037u || log.m_nType == (CommonLib.LOG_TYPE)4038u) {
                    CommonLib.Control.EventInfo configEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                    if (log.m_strLogMsg != "") {
                        return InternalGetEventLogTagObj(log, string.Format("{0}({1})", configEvent.m_strDescription, log.m_strLogMsg), nEventCount);
                    }
                    return InternalGetEventLogTagObj(log, string.Format("{0}", configEvent.m_strDescription), nEventCount);
                }
                // These types display the event table's m_strName rather than its
                // m_strDescription.
                if (log.m_nType == (CommonLib.LOG_TYPE)8200u || log.m_nType == (CommonLib.LOG_TYPE)8202u || log.m_nType == (CommonLib.LOG_TYPE)8203u || log.m_nType == (CommonLib.LOG_TYPE)8204u || log.m_nType == (CommonLib.LOG_TYPE)8201u || log.m_nType == (CommonLib.LOG_TYPE)8205u || log.m_nType == (CommonLib.LOG_TYPE)8206u) {
                    CommonLib.Control.EventInfo namedEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                    return InternalGetEventLogTagObj(log, string.Format("{0}", namedEvent.m_strName), nEventCount);
                }
                // For type 9101, the names of the cameras linked to the Epos unit are appended
                // after m_strLogMsg, joined by commas, for example "msg(Cam1,Cam2)". Camera ids
                // that do not resolve are skipped. When there is no Epos unit or its list is
                // empty, only the log message is shown.
                if (log.m_nType == (CommonLib.LOG_TYPE)9101u) {
                    CommonLib.Channels.Epos epos = GetUnit(log.Uuid) as CommonLib.Channels.Epos;
                    if (epos != null && epos.m_lstCameraGuid.Count > 0) {
                        System.Text.StringBuilder cameraNames = new System.Text.StringBuilder();
                        CommonLib.BaseUnit camera;
                        foreach (System.Guid cameraGuid in epos.m_lstCameraGuid) {
                            camera = GetUnit(cameraGuid);
                            if (camera != null) {
                                // The comma is added only once the builder already holds a name,
                                // so skipped cameras never leave a leading or doubled comma.
                                if (cameraNames.Length == 0) {
                                    cameraNames.Append(camera.Name);
                                } else {
                                    cameraNames.Append(",");
                                    cameraNames.Append(camera.Name);
                                }
                            }
                        }
                        return InternalGetEventLogTagObj(log, string.Format("{0}({1})", log.m_strLogMsg, cameraNames.ToString()), nEventCount);
                    }
                    return InternalGetEventLogTagObj(log, string.Format("{0}", log.m_strLogMsg), nEventCount);
                }
                {
                    {
                        {
                            {
                                {
                                    {
                                        {
                                            {
                                                string message, channelName;
                                                CommonLib.MQ_Event mqEvent;
                                                CommonLib.Channels.SystemInfo sysInfo;
                                                System.Guid channelGuid;
                                                bool isGuid;
                                                CommonLib.BaseUnit channel;
                                                CommonLib.Control.EventInfo channelEvent;
                                                // For types 3006 and 3007, the MQ_Event "message"
                                                // parameter is parsed as a channel Guid. That
                                                // channel's Name or Name2, chosen by
                                                // m_bViewCamName2, is placed before the event
                                                // description. When the parameter is absent or not a
                                                // Guid, channelName stays empty and the text begins
                                                // with a space.
                                                if (log.m_nType == (CommonLib.LOG_TYPE)3006u || log.m_nType == (CommonLib.LOG_TYPE)3007u) {
                                                    message = "";
                                                    channelName = "";
                                                    mqEvent = log.m_evtExtraInfo as CommonLib.MQ_Event;
                                                    sysInfo = CommonLib.Channels.DataCenter.GetInstance().SysInfo;
                                                    if (mqEvent != null && mqEvent.Parameter != null && mqEvent.Parameter.Count > 0 && mqEvent.Parameter.ContainsKey("message")) {
                                                        message = mqEvent.Parameter["message"];
                                                    }
                                                    channelGuid = default(System.Guid);
                                                    isGuid = System.Guid.TryParse(message, out channelGuid);
                                                    if (isGuid) {
                                                        channel = CommonLib.Channels.DataCenter.GetInstance().GetChannel(channelGuid);
                                                        if (channel != null) {
                                                            if (sysInfo.m_bViewCamName2) {
                                                                channelName = channel.Name2;
                                                            } else {
                                                                channelName = channel.Name;
                                                            }
                                                        }
                                                    }
                                                    channelEvent = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                                                    // A missing event table entry drops the row for
                                                    // these types instead of producing an empty
                                                    // description.
                                                    if (channelEvent == null) {
                                                        return null;
                                                    }
                                                    return InternalGetEventLogTagObj(log, string.Format("{0} {1}", channelName, channelEvent.m_strDescription), nEventCount);
                                                }
                                                {
                                                    {
                                                        {
                                                            string eventId;
                                                            CommonLib.MQ_Event cmsEvent;
                                                            CommonLib.Control.EventInfo cmsEventInfo;
                                                            // For type 4001, the "message" parameter is treated
                                                            // as an event id and shown as "desc(<IDS_CMS_EVENT>
                                                            // <IDS_CMS_ID> : id)" using localized texts. Without
                                                            // an id, the bare description is used.
                                                            if (log.m_nType == (CommonLib.LOG_TYPE)4001u) {
                                                                eventId = "";
                                                                cmsEvent = log.m_evtExtraInfo as CommonLib.MQ_Event;
                                                                if (cmsEvent != null && cmsEvent.Parameter != null && cmsEvent.Parameter.Count > 0 && cmsEvent.Parameter.ContainsKey("message")) {
                                                                    eventId = cmsEvent.Parameter["message"];
                                                                }
                                                                cmsEventInfo = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                                                                if (cmsEventInfo == null) {
                                                                    return null;
                                                                }
                                                                if (eventId == "") {
                                                                    return InternalGetEventLogTagObj(log, string.Format("{0}", cmsEventInfo.m_strDescription), nEventCount);
                                                                }
                                                                return InternalGetEventLogTagObj(log, string.Format("{0}({1} {2} : {3})", new object[]{cmsEventInfo.m_strDescription, CommonLib.Language.GetInstance().GetText("IDS_CMS_EVENT"), CommonLib.Language.GetInstance().GetText("IDS_CMS_ID"), eventId}), nEventCount);
                                                            }
                                                            {
                                                                {
                                                                    {
                                                                        string detail;
                                                                        CommonLib.MQ_Event detailEvent;
                                                                        CommonLib.Control.EventInfo detailEventInfo;
                                                                        // A non-empty "message" parameter is appended after
                                                                        // ": ", so message "x" yields "desc: x"; without one
                                                                        // the description stands alone.
                                                                        if (log.m_nType == (CommonLib.LOG_TYPE)2009u || log.m_nType == (CommonLib.LOG_TYPE)2009u) {
                                                                            detail = "";
                                                                            detailEvent = log.m_evtExtraInfo as CommonLib.MQ_Event;
                                                                            if (detailEvent != null && detailEvent.Parameter != null && detailEvent.Parameter.Count > 0 && detailEvent.Parameter.ContainsKey("message")) {
                                                                                detail = detailEvent.Parameter["message"];
                                                                            }
                                                                            if (detail != "") {
                                                                                detail = string.Format(": {0}", detail);
                                                                            }
                                                                            detailEventInfo = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                                                                            if (detailEventInfo == null) {
                                                                                return null;
                                                                            }
                                                                            return InternalGetEventLogTagObj(log, string.Format("{0}{1}", detailEventInfo.m_strDescription, detail), nEventCount);
                                                                        } {
                                                                            // This is the fallback for every type not matched
                                                                            // above. Events whose unit type is 273 get
                                                                            // m_strLogMsg appended after a space; all others
                                                                            // show only the event table description.
                                                                            CommonLib.Control.EventInfo eventInfo = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                                                                            if (eventInfo.m_nUnitType == (CommonLib.UNIT_TYPE)273) {
                                                                                return InternalGetEventLogTagObj(log, string.Format("{0} {1}", eventInfo.m_strDescription, log.m_strLogMsg), nEventCount);
                                                                            }
                                                                            return InternalGetEventLogTagObj(log, eventInfo.m_strDescription, nEventCount);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only by the relay branch when no label applies.
            return null;
        }
        /// <summary>
        /// Fills every column of one row; returns null when the device name cannot be resolved.
        /// </summary>
        private static EventLogTagObj InternalGetEventLogTagObj(CommonLib.Control.Log log, string description, uint m_nEventCount) {
            // status holds a fixed English key and statusText the localized label. Both stay empty
            // for status values other than 16, 2, 1 and 4, and value 4 sets only the key.
            string status = "";
            string statusText = "";
            EventLogTagObj tagObj = new EventLogTagObj();
            tagObj.m_evtExternalObj = log.m_evtExtraInfo;
            tagObj.m_nEvtNumber = m_nEventCount;
            tagObj.m_nType = log.m_nType;
            // The user column defaults to "-". The branches below, and later the confirmed-status
            // step, may overwrite it.
            tagObj.m_strUser = "-";
            CommonLib.MQ_Event mqEvent;
            string channelName;
            // The order of these checks matters: system and user types are tested before the
            // configuration list, then device types, then HA types. A type that belongs to several
            // groups takes the first match. Only the device branch and the final branch can drop
            // the row.
            if (EventViewerEventMap.IsSystemType(log.m_nType)) {
                tagObj.m_strDeviceName = "-";
                // Among system types, only 2005, 2006 and 2007 show the log's user.
                if (log.m_nType == (CommonLib.LOG_TYPE)2006u || log.m_nType == (CommonLib.LOG_TYPE)2007u || log.m_nType == (CommonLib.LOG_TYPE)2005u) {
                    tagObj.m_strUser = log.m_strUser;
                } else {
                    tagObj.m_strUser = "-";
                }
            } else if (EventViewerEventMap.IsUserType(log.m_nType)) {
                tagObj.m_strDeviceName = "-";
                tagObj.m_strUser = log.m_strUser;
            } else if (log.m_nType == (CommonLib.LOG_TYPE)4026u || log.m_nType == (CommonLib.LOG_TYPE)4027u || log.m_nType == (CommonLib.LOG_TYPE)4028u || log.m_nType == (CommonLib.LOG_TYPE)4029u || log.m_nType == (CommonLib.LOG_TYPE)4030u || log.m_nType == (CommonLib.LOG_TYPE)4032u || log.m_nType == (CommonLib.LOG_TYPE)4031u || log.m_nType == (CommonLib.LOG_TYPE)4033u || log.m_nType == (CommonLib.LOG_TYPE)4034u || log.m_nType == (CommonLib.LOG_TYPE)4035u || log.m_nType == (CommonLib.LOG_TYPE)4036u || log.m_nType == (CommonLib.LOG_TYPE)4037u || log.m_nType == (CommonLib.LOG_TYPE)4038u) {
                tagObj.m_strDeviceName = GetOccurDeviceName(log.Uuid);
                tagObj.m_strUser = log.m_strUser;
            } else if (EventViewerEventMap.IsDeviceType(log.m_nType)) {
                tagObj.m_strDeviceName = GetOccurDeviceName(log.Uuid);
                // For type 3108, the resolved device name is replaced by the MQ_Event "name" or
                // "name2" parameter, chosen by the same m_bViewCamName2 flag. A missing parameter
                // leaves an empty string.
                if (log.m_nType == (CommonLib.LOG_TYPE)3108u) {
                    mqEvent = log.m_evtExtraInfo as CommonLib.MQ_Event;
                    channelName = "";
                    if (mqEvent != null && mqEvent.Parameter != null && mqEvent.Parameter.Count > 0) {
                        if (!CommonLib.Channels.DataCenter.GetInstance().SysInfo.m_bViewCamName2) {
                            if (mqEvent.Parameter.ContainsKey("name")) {
                                channelName = mqEvent.Parameter["name"];
                            }
                        } else if (mqEvent.Parameter.ContainsKey("name2")) {
                            channelName = mqEvent.Parameter["name2"];
                        }
                    }
                    tagObj.m_strDeviceName = channelName;
                }
                if (tagObj.m_strDeviceName == null) {
                    return null;
                }
                // Device types 3008 and 3009 also show the user who triggered them.
                if (log.m_nType == (CommonLib.LOG_TYPE)3008u || log.m_nType == (CommonLib.LOG_TYPE)3009u) {
                    tagObj.m_strUser = log.m_strUser;
                }
            } else if (EventViewerEventMap.IsHAType(log.m_nType)) {
                tagObj.m_strDeviceName = "HA Server";
            } else {
                // For types in none of the groups, a unit that cannot be resolved gives an empty
                // name, and the row is dropped.
                tagObj.m_strDeviceName = GetOccurDeviceName(log.Uuid);
                if (tagObj.m_strDeviceName == null || tagObj.m_strDeviceName == "") {
                    return null;
                }
            }
            // A confirmed log also records its confirm time and overwrites the user column with
            // the log's user, whatever the branch above chose.
            if (log.m_nStatus == (CommonLib.CONFIRM_STATUS)16) {
                status = "Confirmed";
                statusText = InsertLog.LangStrings.Str_Confirmed;
                tagObj.DtConfirmTime = log.m_tConfirmTime;
                tagObj.m_strUser = log.m_strUser;
            } else if (log.m_nStatus == (CommonLib.CONFIRM_STATUS)2) {
                status = "New";
                statusText = InsertLog.LangStrings.Str_New;
            } else if (log.m_nStatus == (CommonLib.CONFIRM_STATUS)1) {
                status = "LOG";
                statusText = InsertLog.LangStrings.Str_Log;
            } else if (log.m_nStatus == (CommonLib.CONFIRM_STATUS)4) {
                status = "Transfer";
            }
            // PC occurrence time is always copied as is; only device time depends on the
            // recorder's time zone below.
            tagObj.DtOccurrencePCTime = log.m_tTime;
            // Whether a zone is found decides how m_nDeviceTime, a seconds count, is interpreted
            // in the two branches that follow.
            CommonLib.TimeZoneInfo2 deviceTzi = GetDeviceTzi(log.Uuid);
            System.DateTime deviceTime;
            deviceTime = default(System.DateTime);
            System.DateTime utcTime;
            System.TimeZoneInfo timeZone;
            System.DateTime localTime;
            CommonLib.SYSTEM_TIME systemTime;
            if (deviceTzi != null) {
                // The seconds value is read as unsigned 32-bit before widening to long, so it can
                // never become negative. It is treated as UTC and then converted into the
                // recorder's zone.
                utcTime = CommonLib.CommUtil.ConvertTimeTToDateTime((long)(uint)log.m_nDeviceTime, System.DateTimeKind.Utc);
                timeZone = deviceTzi.GetTimeZoneInfo();
                deviceTime = System.TimeZoneInfo.ConvertTime(utcTime, timeZone);
                tagObj.DtOccurrenceDeviceTime = deviceTime;
            } else {
                // Without a zone, the seconds are read as local time and DeviceTime is built
                // directly from them. deviceTime stays at its default here, and the recorder step
                // below reads that default.
                localTime = CommonLib.CommUtil.ConvertTimeTToDateTime((long)(uint)log.m_nDeviceTime, System.DateTimeKind.Local);
                tagObj.DtOccurrenceDeviceTime = localTime;
                systemTime = new CommonLib.SYSTEM_TIME(localTime.Year, localTime.Month, localTime.Day, localTime.Hour, localTime.Minute, localTime.Second, 0);
                tagObj.DeviceTime = systemTime;
            }
            // When the channel's parent is a Recorder with a time zone, DeviceTime is rebuilt from
            // deviceTime, replacing any value set above.
            CommonLib.Channels.Recorder recorder = Search_DeviceInfo(log.Uuid);
            if (recorder != null && recorder.m_TimeZone != null) {
                CommonLib.SYSTEM_TIME recorderTime = new CommonLib.SYSTEM_TIME(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, 0);
                // bDST is 1 when the recorder's zone reports daylight saving at that moment, and 0
                // otherwise.
                recorderTime.bDST = recorder.m_TimeZone.IsDaylightSavingTime(deviceTime) ? (byte)1 : (byte)0;
                tagObj.DeviceTime = recorderTime;
            }
            tagObj.m_DeviceTick = log.m_nDeviceTime;
            tagObj.PlayTimeTick = log.PlayTimeTick;
            tagObj.m_strStatus = status;
            tagObj.m_strStatusText = statusText;
            // The confirm-description column shows "-" for types 3004, 3008 and 3009, for user and
            // system types, and when the log description is empty. In every other case it shows
            // the log's description.
            if (log.m_strDescription != "") {
                if (log.m_nType == (CommonLib.LOG_TYPE)3004u || log.m_nType == (CommonLib.LOG_TYPE)3008u || log.m_nType == (CommonLib.LOG_TYPE)3009u) {
                    tagObj.m_strConFirmDescription = "-";
                } else if (EventViewerEventMap.IsUserType(log.m_nType) || EventViewerEventMap.IsSystemType(log.m_nType)) {
                    tagObj.m_strConFirmDescription = "-";
                } else {
                    tagObj.m_strConFirmDescription = log.m_strDescription;
                }
            } else {
                tagObj.m_strConFirmDescription = "-";
            }
            if (log.m_nType == (CommonLib.LOG_TYPE)3008u || log.m_nType == (CommonLib.LOG_TYPE)3009u) {
                // The row's device name fills the placeholder of the description for types 3008
                // and 3009.
                string channelText = tagObj.m_strDeviceName;
                if (channelText == null) {
                    return null;
                }
                // Here the description is used as a composite format string whose {0} receives the
                // device name, so any other braces in it must form valid format items.
                tagObj.Description = string.Format(description, channelText);
            } else if (log.m_nType == (CommonLib.LOG_TYPE)3004u || log.m_nType == (CommonLib.LOG_TYPE)3005u || log.m_nType == (CommonLib.LOG_TYPE)3110u || log.m_nType == (CommonLib.LOG_TYPE)3111u) {
                CommonLib.BaseUnit unit = GetUnit(log.Uuid);
                CommonLib.Channels.Recorder logRecorder = unit as CommonLib.Channels.Recorder;
                if (logRecorder != null) {
                    string slotText = "";
                    if (logRecorder.NetInfo.m_strModelName != "") {
                        // For recorders whose model name starts with either prefix (ordinal
                        // comparison), the log message is read as a 1-based slot number and mapped
                        // to a letter. "1" gives "A:" and "3" gives "C:". "0" also gives "A:"
                        // because only positive values are decremented. Numbers above 26, or text
                        // that is not a number, fall back to the raw message.
                        if (logRecorder.NetInfo.m_strModelName.StartsWith("SNS-SF", System.StringComparison.Ordinal) || logRecorder.NetInfo.m_strModelName.StartsWith("SSM-RS", System.StringComparison.Ordinal)) {
                            string[] slotLetters = new string[]{"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};
                            uint slotIndex = 0u;
                            if (uint.TryParse(log.m_strLogMsg, out slotIndex)) {
                                if (slotIndex > 0u) {
                                    slotIndex--;
                                }
                                if (slotIndex < slotLetters.Length) {
                                    slotText = string.Format("{0}:", slotLetters[slotIndex]);
                                }
                            }
                        }
                    }
                    if (slotText == "") {
                        description = description.Replace("%s", log.m_strLogMsg);
                    } else {
                        description = description.Replace("%s", slotText);
                    }
                    tagObj.Description = description;
                } else {
                    description = description.Replace("%s", log.m_strLogMsg);
                    tagObj.Description = description;
                }
            } else if (log.m_nType == (CommonLib.LOG_TYPE)3106u) {
                if (deviceTzi != null) {
                    uint timeT = 0u;
                    if (uint.TryParse(log.m_strLogMsg, out timeT)) {
                        if (timeT != 0u) {
                            System.DateTime utcChanged = CommonLib.CommUtil.ConvertTimeTToDateTime((long)timeT, System.DateTimeKind.Utc);
                            System.TimeZoneInfo changedZone = deviceTzi.GetTimeZoneInfo();
                            // This reuses deviceTime only for formatting; the DeviceTime values
                            // already stored on the row were built earlier and are not rebuilt.
                            deviceTime = System.TimeZoneInfo.ConvertTime(utcChanged, changedZone);
                            description = description.Replace("%s", deviceTime.ToString("yyyy-MM-dd HH:mm:ss"));
                            tagObj.Description = description;
                        } else {
                            int bracketIndex = description.IndexOf("(");
                            if (bracketIndex >= 0) {
                                description = description.Remove(bracketIndex);
                            }
                            tagObj.Description = description;
                        }
                    }
                }
            } else if (log.m_nType == (CommonLib.LOG_TYPE)3109u) {
                // Message "1" and "2" select the two live sources; any other value, including
                // empty, is reported as the record source in the localized format.
                if (log.m_strLogMsg == "1") {
                    tagObj.Description = string.Format(CommonLib.Language.GetInstance().GetText("IDS_CMS_SOURCE_CHANGED"), "Live Source1");
                } else if (log.m_strLogMsg == "2") {
                    tagObj.Description = string.Format(CommonLib.Language.GetInstance().GetText("IDS_CMS_SOURCE_CHANGED"), "Live Source2");
                } else {
                    tagObj.Description = string.Format(CommonLib.Language.GetInstance().GetText("IDS_CMS_SOURCE_CHANGED"), "Record source");
                }
            } else if (log.m_nType == (CommonLib.LOG_TYPE)3112u) {
                // Codes "1" to "5" map to localized status texts; any other value leaves
                // Description unset.
                if (log.m_strLogMsg == "1") {
                    tagObj.Description = CommonLib.Language.GetInstance().GetText("IDS_CMS_DISK_NOT_DISTRIBUTED");
                } else if (log.m_strLogMsg == "2") {
                    tagObj.Description = CommonLib.Language.GetInstance().GetText("IDS_CMS_VIDEO_OFF");
                } else if (log.m_strLogMsg == "3") {
                    tagObj.Description = CommonLib.Language.GetInstance().GetText("IDS_CMS_DEVICE_NOT_CONNECTED");
                } else if (log.m_strLogMsg == "4") {
                    tagObj.Description = CommonLib.Language.GetInstance().GetText("IDS_CMS_HDD_FULL");
                } else if (log.m_strLogMsg == "5") {
                    tagObj.Description = CommonLib.Language.GetInstance().GetText("IDS_CMS_RECORDING_DISK_ERROR");
                }
            } else if (log.m_nType == (CommonLib.LOG_TYPE)3209u) {
                // A fixed English text replaces the description chosen for type 3209 in
                // GetEventLogTagObj.
                tagObj.Description = "RAID ERROR";
            } else {
                tagObj.Description = description;
            }
            tagObj.m_nDevUID = log.m_DeviceUuid;
            tagObj.m_nUID = log.Uuid;
            tagObj.m_nLogUid = log.m_nLogID;
            // Only confirmed logs get a keyword; all other logs show "-". A numeric keyword is
            // matched against m_dicConfirmTypeItem by comparing each key's decimal text with the
            // raw string. This means "07" parses to 7 but matches no key text, so it goes to the
            // fallback below.
            if (log.m_nStatus == (CommonLib.CONFIRM_STATUS)16) {
                int keywordId = 0;
                bool isNumeric = int.TryParse(log.m_strKeyword, out keywordId);
                bool found = false;
                if (isNumeric) {
                    System.Collections.Generic.Dictionary<uint, string> confirmTypes = CommonLib.Channels.DataCenter.GetInstance().SysInfo.m_dicConfirmTypeItem;
                    foreach (System.Collections.Generic.KeyValuePair<uint, string> item in confirmTypes) {
                        if (item.Key.ToString() == log.m_strKeyword) {
                            // The dictionary is indexed by the parsed value, which equals item.Key
                            // whenever the two texts matched.
                            tagObj.m_strKeyword = confirmTypes[(uint)keywordId];
                            found = true;
                        }
                    }
                }
                // When no dictionary entry matched, "1", "2" and "4" fall back to fixed localized
                // labels; any other non-empty keyword leaves m_strKeyword unset.
                if (!found && log.m_strKeyword != "") {
                    if (log.m_strKeyword == "1") {
                        tagObj.m_strKeyword = InsertLog.LangStrings.Str_EventNomal;
                    } else if (log.m_strKeyword == "2") {
                        tagObj.m_strKeyword = InsertLog.LangStrings.Str_EventAbnomal;
                    } else if (log.m_strKeyword == "4") {
                        tagObj.m_strKeyword = InsertLog.LangStrings.Str_EventEtc;
                    }
                }
            } else {
                tagObj.m_strKeyword = "-";
            }
            tagObj.CurrentLog = log;
            {
                // Priority is copied only when the event table knows the type; otherwise it stays
                // at the object's initial value.
                CommonLib.Control.EventInfo eventInfo = CommonLib.Channels.DataCenter.GetInstance().EvtTable.Get(log.m_nType);
                if (eventInfo != null) {
                    tagObj.nEventPriority = eventInfo.m_nPriority;
                }
                // This must run after CurrentLog is assigned, because GetSystemDetails reads the
                // system id from it.
                GetSystemDetails(ref tagObj);
                return tagObj;
            }
        }
        /// <summary>
        /// Fills SystemName with the Name of the federation unit found for the log's m_systemUuid,
        /// or with "-" when no such unit is returned.
        /// </summary>
        private static void GetSystemDetails(ref EventLogTagObj EvtLogObj) {
            System.Guid systemUuid = System.Guid.Empty;
            systemUuid = EvtLogObj.CurrentLog.m_systemUuid;
            CommonLib.Channels.BaseConfig federation = CommonLib.Channels.DataCenter.GetInstance().GetFederationUnit(systemUuid);
            if (federation != null) {
                EvtLogObj.SystemName = federation.Name;
                return;
            }
            EvtLogObj.SystemName = "-";
        }
    }
}
