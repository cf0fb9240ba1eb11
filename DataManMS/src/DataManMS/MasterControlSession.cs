/*
 * Routes each response packet from the master control server to a result handler. The handler is
 * chosen by the header's command byte and, for several commands, by its sub-command byte.
 * OnResponse records the receive tick, returns early for heartbeats, logs the rest except
 * system-load replies, and then switches on the command. The handlers shown here take the payload
 * that follows the fixed-size header and parse it either as XML or as a list of object units. They
 * merge the result into the shared _objList through UpdateObjectList and report through
 * FireResponse a DeviceEventArgs whose Seq lets the requester match it to its request.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DataManMS.EventArgs;
using DataManMS.Enumerations;
using DataManMS.Diagnostics;
using DataManMS.Structs;
using DataManMS.Network;
using DataManMS.Utility;

namespace DataManMS
{
    sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// Takes the state for one received packet. Packets that are not a
        /// Packet&lt;VNP_CMD_HEADER&gt; make the as-cast below yield null and are dropped without a
        /// log line.
        /// </summary>
        private void OnResponse( StateObject state )
        {
            // This runs before the type check and the heartbeat return, so any received packet
            // refreshes the last-receive tick, including heartbeats and packets of another type.
            UpdateLastRecvTick();

            Packet<VNP_CMD_HEADER> response = state.Packet as Packet<VNP_CMD_HEADER>;

            if ( response != null )
            {
                VNP_CMD_HEADER packHdr = response.PacketHeader;

                // Heartbeat replies leave here after a level-5 trace, before the general log and
                // the switch, so the CMD_HEARTBEAT case in the switch is not reached from this
                // path.
                if ( packHdr.command == (byte) VNPE_COMMAND_ID.CMD_HEARTBEAT )
                {
                    NiwDebug.WriteLine( 5, "==3== [" + Address + ":" + GetConnectPort() + "]   Req.MCS : cmd = CMD_HEARTBEAT" + ", seq = " + packHdr.sequence);
                    return;
                }
                else if (packHdr.command != (byte)VNPE_COMMAND_ID.CMD_SYSTEM_LOAD)
                {
                    // Every other response except system-load is logged with enum names. A byte
                    // with no matching enum member prints as its number, because Enum.ToString
                    // falls back to the numeric value.
                    string logMessage = string.Format("==3== [{0}:{1}] OnRes.MCS : cmd = {2}, sub_cmd = {3}, res = {4}, len = {5}, seq = {6}",
                        Address, GetConnectPort(),
                        ((VNPE_COMMAND_ID)packHdr.command).ToString(), ((VNPE_SUB_COMMAND_ID)packHdr.command_sub).ToString(), ((VNPE_RESPONSE_CODE)packHdr.rescode).ToString(),
                        packHdr.length, packHdr.sequence);

                    NiwDebug.WriteLine(logMessage);
                }

                // The raw command byte is cast to the enum. A value with no case goes to default
                // and is ignored, with no event raised.
                switch ((VNPE_COMMAND_ID)packHdr.command)
                {
                    case VNPE_COMMAND_ID.CMD_LOGIN:
                        {
                            OnResultToAuthenticate(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_LOGOUT:
                        {
                            OnResultToDisconnect(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_CAPACITY:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_SYSTEM_LOAD:
                        {

                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_OBJECT_LIST:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_OBJECT:
                        {
                            // Only five sub-commands are handled for CMD_GET_OBJECT. Any other
                            // sub-command is dropped.
                            if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_OBJECT_LIST)
                            {
                                OnResultToRequestObjectList(response);
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_STORAGE_INFO)
                            {
                                OnResultToRequestDiskInfoList(response);
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_RECABLE_INFO) 
                            {
                                OnRequestRecAbleInfoList(response);
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_SSL_CONFIG)
                            {
                                onResultToGetSSLConfig(response);
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.VNPE_SUB_GET_DASH_SCHEDULE)
                            {
                                OnResultToGetDashSchedule(response);
                            }
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_ADD_OBJECT:
                        {
                            // For CMD_ADD_OBJECT, an archiving-schedule sub-command is handed to
                            // the schedule handler and leaves the switch here. Any other
                            // sub-command is treated as a generic object creation.
                            if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_ARCHIVING_SCHEDULE)
                            {
                                onResultToArchivingSchedule(response);
                                break;
                            }
                            OnResultToCreateObject(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DELETE_OBJECT:
                        {
                            OnResultToDeleteObject(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_UPDATE_OBJECT:
                        {
                            // For updates the sub-command picks the handler. Camera-schedule and
                            // disk-changed share OnResultToChangeObject_NoDisk, and any
                            // sub-command not listed falls to OnResultToChangeObject.
                            switch ((VNPE_SUB_COMMAND_ID)packHdr.command_sub)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                                    {
                                        OnResultToChangeVideoSettings(response);
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_SCHEDULE:
                                    {
                                        OnResultToChangeObject_NoDisk(response);
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_CHANGED:
                                    {
                                        OnResultToChangeObject_NoDisk(response);
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_NTP:
                                    {
                                        // An NTP update with a non-OK result code is neither
                                        // parsed nor reported: no event is raised for it.
                                        if (packHdr.rescode != (byte)VNPE_RESPONSE_CODE.VNPC_OK) break;

                                        List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                        List<VideoInfo> vInfoList = new List<VideoInfo>();

                                        // The unit list starts right after the header and spans
                                        // the rest of the stream. For example, if the header
                                        // marshals to 16 bytes and the stream holds 100, ParseList
                                        // reads 84 bytes from offset 16.
                                        ParseList(ref objList, ref vInfoList, response.PacketStream,
                                            Marshal.SizeOf(typeof(VNP_CMD_HEADER)),
                                            response.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                                        if(objList.Count > 0)
                                        {
                                            // Only the first parsed unit is used. Its
                                            // server_status is replaced by the status of the
                                            // SVR_NTP unit already held in _objList, so the status
                                            // the session already knows survives the merge that
                                            // follows.
                                            VNP_NTP target_obj = objList[0] as VNP_NTP;
                                            VNP_NTP original_server_ntp = _objList.Find(obj => obj.type == (byte)VNPE_OBJECT_TYPE.SVR_NTP) as VNP_NTP;
                                            target_obj.server_status = original_server_ntp.server_status;

                                            // The merge is told the sub-command. The event then
                                            // carries the whole parsed list as Data, not just the
                                            // NTP unit, and always reports ChangeObject_OK because
                                            // failures returned earlier.
                                            UpdateObjectList(objList, vInfoList, packHdr.command_sub);

                                            DeviceEventArgs resultMsg = new DeviceEventArgs()
                                            {
                                                Seq = packHdr.sequence,
                                                ResponseCode = ResponseCode.ChangeObject_OK,
                                                Data = objList,
                                                Command = packHdr.command,
                                                SubCommand = packHdr.command_sub,
                                            };

                                            FireResponse(resultMsg);
                                        }
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_VA_CAMERA_LIST:
                                    {
                                        OnResultToChangeVaMappingList(response);
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_ARCHIVING_SCHEDULE:
                                    {
                                        onResultToArchivingSchedule(response);
                                        break;
                                    }
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SSL_CONFIG:
                                    {
                                        onResultToSSLConfig(response);
                                        break;
                                    }
                                default:
                                    {
                                        OnResultToChangeObject(response);
                                        break;
                                    }
                            }
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_AUTO_SCAN:
                        {
                            if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_STORAGE_INFO)
                            {
                                // Auto-scan replies are split by sub-command: storage-info goes to
                                // the storage server scan handler, camera-info to the device scan
                                // handler, and others raise nothing.
                                OnResultToRequestStorageServerAutoScan(response);
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_INFO)
                            {
                                OnResultToRequestDeviceAutoScan(response);
                            }
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_IP_INSTALL:
                        {
                            if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_AUTH)
                            {
                            }
                            else if (packHdr.command_sub == (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_INFO)
                            {
                                // Only the camera-info sub-command of an IP-install reply reaches
                                // a handler here.
                                OnResultToRequestDeviceIpInstall(response);
                            }
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_CONFIG_IMPORT:
                        {
                            OnResultToRequestConfigImport(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_CONFIG_EXPORT:
                        {
                            OnResultToRequestConfigExport(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_SYSTEM_INIT:
                        {
                            OnResultToRequestSystemInitialization(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_LOG_SEARCH:
                        {
                            OnResultToRequestLogSearch(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_INTERNET_TIME:
                        {
                            OnResultToRequestInternetTime(response);
                            break;
                        }

                    case VNPE_COMMAND_ID.CMD_BACKUP_CALCULATE:
                        {
                            OnResultToCalculateManualBackupSize(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_BACKUP_MANUAL:
                        {
                            OnResultToRequestManualBackup(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_SYSTEM_SHUT_DOWN:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DELETE_RECORD_DATA:
                        {
                            OnResultToDeleteRecordingFiles(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_BACKUP_FTP_TEST:
                        {
                            OnResultToTestFTPBackup(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DDNS_TEST:
                        {
                            OnResultToTestDDNS(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_BACKUP_CANCEL:
                        {
                            OnResultToCancelManualBackup(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_AUTO_DISK_DIST:
                        {
                            OnResultToRequestAutoDiskDistribution(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DEVICE_CONNECT:
                        {
                            // Connect, disconnect and reconnect replies all share
                            // OnResultToRequestDeviceConnection, which must tell them apart itself
                            // from the packet's header.
                            OnResultToRequestDeviceConnection(response);
                            break;
                        }

                    case VNPE_COMMAND_ID.CMD_DEVICE_DISCONNECT:
                        {
                            OnResultToRequestDeviceConnection(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_SERVICE_RESTART:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_EMAIL_TEST:
                        {
                            OnResultToTestEmail(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_HEARTBEAT:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_WINDOWS_LOGON:
                        {
                            OnResultToRequestWindowsLogon(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_LOG_DELETE:
                        {
                            OnResultToDeleteLogSearchResults(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_IV_RULE:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_AREA_ZOOM:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_ZOOM_1x:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DEVICE_RECONNECT:
                        {
                            OnResultToRequestDeviceConnection(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_AREA_ZOOM_HISTORY:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_SWING:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_TOUR:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PANORAMA_GET:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PANORAMA_CREATE:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_TIMEZONE_INFO:
                        {
                            OnResultToGetTimeZoneInformation(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_AREA_ZOOM_ABSOLUTE:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_IMAGE_GET:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_NTP_SERVER_START:
                        {
                            // NTP server start and stop replies share one handler.
                            OnResultNtpService(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_NTP_SERVER_STOP:
                        {
                            OnResultNtpService(response);
                            break;
                        }

                    case VNPE_COMMAND_ID.CMD_GET_SETUP_AUTH:
                        {
                            OnResultToGetSetupAuth(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_RET_SETUP_AUTH:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_ABS_SETUP_AUTH:
                        {
                            OnResultToGetABSSetupAuth(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_EXTERNAL_CONTROL_INFO:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_EXTERNAL_CONTROL:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_AUTORUN:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_SNMP:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_GET_POS:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_PTZ_SET_POS:
                        {
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_DEVICE_POWER_RESTART:
                        {
                            // The header's declared payload length must fit in the bytes received
                            // after the header. For example, a length of 50 with only 40 bytes
                            // left is logged and dropped, with no event.
                            if (packHdr.length > response.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)))
                            {
                                NiwDebug.WriteLine(" DataManMs.OnResponse : invalid packet length");
                                break;
                            }
                            // The restart payload is copied raw and passed as Data without
                            // parsing. Unlike the SSL and archiving events, this event sets no
                            // Command or SubCommand.
                            byte[] request_command = new byte[packHdr.length];
                            Array.Copy(response.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), request_command, 0, request_command.Length);

                            var msg = new DeviceEventArgs()
                            {
                                Seq = packHdr.sequence,
                                ResponseCode = (ResponseCode)((packHdr.rescode == (byte)VNPE_RESPONSE_CODE.VNPC_OK) ? 
                                ResponseCode.RestartDevice_OK : 
                                ResponseCode.RestartDevice_Failed),
                                Data = request_command,
                            };

                            FireResponse(msg);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_GET_MONITORING_INFO:
                        {
                            OnResultToMonitoringInfo(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_NAS_CONNECTION_CHECK:
                        {
                            OnResultToCheckNasConnection(response);
                            break;
                        }
                    case VNPE_COMMAND_ID.CMD_MG_CONNECT_COMPLETED:
                        { 
                            OnResultToMGConnected(response);
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        #region SSL_CONFIG 
        /// <summary>
        /// Handles the reply to an SSL configuration change. It uses the same length check, XML
        /// parse and event shape as onResultToGetSSLConfig and differs only in the ResponseCode
        /// values it reports.
        /// </summary>
        void onResultToSSLConfig(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER packHdr = packet.PacketHeader;
            if (packHdr.length > packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)))
            {
                NiwDebug.WriteLine(" DataManMs.onResultToSSLConfig : invalid packet length");
                return;
            }
            // The buffer is sized by the header's length field rather than by the stream length,
            // so bytes past the declared length are not passed to the XML parser.
            byte[] requestList = new byte[packHdr.length];
            Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), requestList, 0, requestList.Length);

            XMLHelper xmlHelper = null;
            XMLHelper objHelper = null;
            try
            {
                // Parsing runs before the result code is checked. So a reply whose body fails to
                // parse raises no event at all, not even a failure event, and the caller hears
                // nothing for that sequence.
                xmlHelper = new XMLHelper(requestList, 0);
                objHelper = xmlHelper.GetRootXml();
            }
            catch (Exception ex)
            {
                string message = string.Format(" DataManMs.onResultToSSLConfig : {0}", ex.Message);
                NiwDebug.WriteLine(message);
                return;
            }
            // If a successful response has no root element, the method returns quietly and
            // raises no event.
            if (objHelper == null && packHdr.rescode == (byte) VNPE_RESPONSE_CODE.VNPC_OK)
            {
                return;
            }
            // A non-OK result reports SSLConfig_Failed whether or not the body had a root element.
            // On that path the parsed XML is not used.
            if (packHdr.rescode == (byte) VNPE_RESPONSE_CODE.VNPC_OK)
            {
                 // The root is mapped to VNP_SSL_CONFIG and wrapped in a one-element list so
                 // UpdateObjectList can merge it. Null is passed for the video info because an SSL
                 // reply carries none.
                 VNP_SSL_CONFIG sslConfig = objHelper.XmlToObj<VNP_SSL_CONFIG>();
                var objList = new List<VNP_BASE_UNIT>
                {
                    sslConfig
                };
                UpdateObjectList(objList, null);

                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = ResponseCode.SSLConfig_OK,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub,
                    Data = sslConfig,
                };

                // On success, Data holds the parsed config object, and Description is built from
                // the result code just like on the failure path.
                FireResponse(msg);
            }
            else
            {
                // The failure event carries no Data, so handlers must check ResponseCode before
                // reading it.
                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = ResponseCode.SSLConfig_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub
                };

                FireResponse(msg);
            }
        }
        /// <summary>
        /// Handles the reply to an SSL configuration read, reached from CMD_GET_OBJECT. A
        /// successful read also merges the received config into the object list before reporting
        /// GetSSLConfig_OK.
        /// </summary>
        void onResultToGetSSLConfig(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER packHdr = packet.PacketHeader;
            if (packHdr.length > packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)))
            {
                NiwDebug.WriteLine(" DataManMs.onResultToGetSSLConfig : invalid packet length");
                return;
            }
            byte[] requestList = new byte[packHdr.length];
            Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), requestList, 0, requestList.Length);

            XMLHelper xmlHelper = null;
            XMLHelper objHelper = null;
            try
            {
                xmlHelper = new XMLHelper(requestList, 0);
                objHelper = xmlHelper.GetRootXml();
            }
            catch (Exception ex)
            {
                string message = string.Format(" DataManMs.onResultToGetSSLConfig : {0}", ex.Message);
                NiwDebug.WriteLine(message);
                return;
            }
            // The rule here matches onResultToSSLConfig: a successful reply without a root element
            // ends the method silently.
            if (objHelper == null && packHdr.rescode == (byte)VNPE_RESPONSE_CODE.VNPC_OK)
            {
                return;
            }
            if (packHdr.rescode == (byte)VNPE_RESPONSE_CODE.VNPC_OK)
            {
                VNP_SSL_CONFIG sslConfig = objHelper.XmlToObj<VNP_SSL_CONFIG>();
                var objList = new List<VNP_BASE_UNIT>
                {
                    sslConfig
                };
                UpdateObjectList(objList, null);

                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = ResponseCode.GetSSLConfig_OK,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub,
                    Data = sslConfig,
                };

                FireResponse(msg);
            }
            else
            {
                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = ResponseCode.GetSSLConfig_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub
                };

                FireResponse(msg);
            }
        }
        #endregion
        /// <summary>
        /// Handles add, update and delete replies for archiving schedules. On success it merges the
        /// parsed units, then writes each matching schedule back into _objList under the lock. The
        /// outcome is reported with a code picked from the header's command byte.
        /// </summary>
        void onResultToArchivingSchedule(Packet<VNP_CMD_HEADER> packet)
        {
            var packHdr = packet.PacketHeader;
            if (packHdr.rescode == (byte)VNPE_RESPONSE_CODE.VNPC_OK)
            {
                // The variable starts as a blank instance, not null. If no parsed schedule matches
                // an existing entry, the success event still carries this empty object as Data.
                VNP_ARCHIVING_SCHEDULE archivingSchedule = new VNP_ARCHIVING_SCHEDULE();
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> vInfoList = new List<VideoInfo>();

                ParseList(ref objList, ref vInfoList, packet.PacketStream,
                    Marshal.SizeOf(typeof(VNP_CMD_HEADER)),
                    packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // An empty parse result skips the merge and the write-back, but the success event
                // below is still raised.
                if (objList.Count > 0)
                {
                    UpdateObjectList(objList, vInfoList, packHdr.command_sub);

                    // Only units of type ARCHIVING are kept. The foreach then casts each one to
                    // VNP_ARCHIVING_SCHEDULE.
                    List<VNP_BASE_UNIT> schedules = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE.ARCHIVING);

                    // _thisLock guards direct writes into _objList, so the index lookup and the
                    // assignment happen under one hold and the index cannot go stale in between.
                    lock (_thisLock)
                    {
                        foreach (VNP_ARCHIVING_SCHEDULE schedule in schedules)
                        {
                            // Entries are matched on uid, type and sub_type together. A negative
                            // index means no such entry, and nothing is written here for that
                            // schedule. If several schedules match, Data ends up holding the last
                            // one.
                            var index = GetObjectIndex(schedule.uid, schedule.type, schedule.sub_type);
                            if (index >= 0)
                            {
                                // This runs after UpdateObjectList, so whatever the merge stored
                                // at this index is replaced by the parsed schedule instance
                                // itself.
                                _objList[index] = schedule;
                                archivingSchedule = schedule;
                            }
                        }

                    }
                }


                // The command byte selects the code. For example, CMD_UPDATE_OBJECT gives
                // UpdateArchivingSchedule_OK, and a command other than add, update or delete
                // leaves ResponseCode.Default.
                ResponseCode responseCode = ResponseCode.Default;
                if (packHdr.command == (byte) VNPE_COMMAND_ID.CMD_ADD_OBJECT)
                {
                    responseCode = ResponseCode.AddArchivingSchedule_OK;
                }
                else if (packHdr.command == (byte) VNPE_COMMAND_ID.CMD_UPDATE_OBJECT)
                {
                    responseCode = ResponseCode.UpdateArchivingSchedule_OK;
                }
                else if (packHdr.command == (byte) VNPE_COMMAND_ID.CMD_DELETE_OBJECT)
                {
                    responseCode = ResponseCode.DeleteArchivingSchedule_OK;
                }

                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = responseCode,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub,
                    Data = archivingSchedule
                };

                FireResponse(msg);
            }
            else
            {
                // The failure path parses nothing and leaves _objList untouched. It picks the
                // Failed code by the same command mapping and sends no Data.
                ResponseCode responseCode = ResponseCode.Default;
                if (packHdr.command == (byte)VNPE_COMMAND_ID.CMD_ADD_OBJECT)
                {
                    responseCode = ResponseCode.AddArchivingSchedule_Failed;
                }
                else if (packHdr.command == (byte)VNPE_COMMAND_ID.CMD_UPDATE_OBJECT)
                {
                    responseCode = ResponseCode.UpdateArchivingSchedule_Failed;
                }
                else if (packHdr.command == (byte)VNPE_COMMAND_ID.CMD_DELETE_OBJECT)
                {
                    responseCode = ResponseCode.DeleteArchivingSchedule_Failed;
                }

                var msg = new DeviceEventArgs
                {
                    Seq = packHdr.sequence,
                    ResponseCode = responseCode,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)packHdr.rescode),
                    Command = packHdr.command,
                    SubCommand = packHdr.command_sub
                };

                FireResponse(msg);
            }
        }
    }
}
