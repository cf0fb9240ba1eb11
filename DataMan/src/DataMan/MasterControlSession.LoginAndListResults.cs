/*
 * Handles the master server session's periodic timer and the replies to login, setup-auth, time
 * zone, object and disk list, scan, config import/export, system initialization, log search and
 * internet time requests. OnTimer runs on each timer tick: it drops the socket when nothing has
 * been received for more than 35000 ticks, and otherwise sends an XML HEARTBEAT once at least 5000
 * ticks have passed since the last send. Each OnResultTo handler reads the VNP_CMD_HEADER and
 * branches on rescode. Most then copy or parse the body that follows the header, mostly as XML
 * through XMLHelper, and report one DeviceEventArgs through FireResponse; that event carries the
 * header's sequence so the caller can match it to its request. The object and disk list handlers
 * change the shared _objList only under _thisLock. A successful authentication starts the timer,
 * stores the session ID and rebuilds authCamera, while a failed one reports a reason and
 * disconnects.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using DataMan.Diagnostics;
using DataMan.Enumerations;
using DataMan.Structs;
using DataMan.Utility;
using DataMan.Network;


namespace DataMan
{
    /// <summary>
    /// 마스터 서버와의 통신을 담당하는 세션이다.
    /// </summary>
    internal sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// 타이머 틱 교체시 발생되는 이벤트를 처리한다. (1초 주기)
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnTimer(object sender)
        {
            // Holds how long it has been since the last packet arrived from the master server, in
            // ticks.
            uint recvDiff = 0;

            // The current tick is read once here, and the receive gap is measured against this
            // value.
            uint inTickCount = Control.GetTickCount();

            // 전송 틱갯수 차이
            uint sendDiff = Control.GetTickDiff(GetLastSentTick(), Control.GetTickCount());

            // 수신 틱갯수 차이
            recvDiff = Control.GetTickDiff(GetLastRecvTick(), inTickCount);

            // 타임 아웃 체크
            if (recvDiff > 35000)
            {
                // Example: if the last packet arrived 36000 ticks ago, recvDiff is 36000, which is
                // above 35000, so the session logs the timeout and closes the socket. At exactly
                // 35000 it stays connected.
                SolralixDebug.WriteLine(string.Format("[ERROR] MasterControlSession OnTimer() : TIMEOUT MASTER SERVER [IP({0}) PORT({1})],TIME DIFF({2}) , Socket Disconnect", this.Address, this.Port, recvDiff));
                // 소켓 연결 해제
                _socketConnection.Disconnect();
                // Returns right after disconnecting so that no heartbeat is queued on a socket
                // that was just closed.
                return;
            }


            // 지정된 시간에 도달하지 못한 상태
            if (sendDiff < 5000)
            {
                // Example: if the last send was 3000 ticks ago, nothing is sent on this tick. Once
                // the gap reaches 5000 or more, the code below sends a heartbeat. With the
                // one-second timer, a heartbeat therefore goes out on the first tick after the
                // 5000-tick mark.
                return;
            }

            // 전송시간 갱신
            UpdateLastSentTick();

            // 하트비트 송신 XML 생성
            var request = new XMLHelper("HEARTBEAT");
            // The attribute holds the current UTC time as a time_t value (seconds since the Unix
            // epoch), cast to uint.
            request.SetAttribute("heartbeat_time", (uint)Control.ConvertDateTimeToTimeT(DateTime.UtcNow));

            // 버퍼 변환
            byte[] buffer = request.XmlToArray();

            // 하트비트 송신
            this.RequestXml(VNPE_COMMAND_ID.CMD_HEARTBEAT, buffer, Seq.Increment());
        }

        /// <summary>
        /// Reports GetSetupAuth_OK when the server accepts the request and GetSetupAuth_Failed when
        /// it answers RES_SET_INVALID_PERMISSION. Any other rescode matches neither branch, so no
        /// event is fired.
        /// </summary>
        private void OnResultToGetSetupAuth(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                // The header's sequence, command and sub-command are copied into the event so the
                // listener can match it to the request that caused it.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_SET_INVALID_PERMISSION)
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>
        /// Reports GetABSSetupAuth_OK on RES_OK. Every other rescode, whatever its value, goes to
        /// the else branch.
        /// </summary>
        private void OnResultToGetABSSetupAuth(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetABSSetupAuth_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // Failure is reported with the GetSetupAuth_Failed code shared with
                // OnResultToGetSetupAuth.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>
        /// Parses the TIMEZONE_INFO element of the reply body into VNP_RES_TIMEZONE_INFO and passes
        /// it as Data on success. On failure it reports without any data.
        /// </summary>
        private void OnResultToGetTimeZoneInformation(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답확인
            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                // VNP_RES_TIMEZONE_INFO 구조체 복사
                byte[] buffer = new byte[header.length];

                // The body starts right after the fixed-size header, and header.length gives its
                // size. If PacketStream holds fewer than header size plus length bytes, Array.Copy
                // throws an ArgumentException.
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), buffer, 0, buffer.Length);

                XMLHelper xmlHelper = new XMLHelper(buffer, 0);
                // Only the TIMEZONE_INFO child element is turned into the struct; other parts of
                // the body are not read.
                VNP_RES_TIMEZONE_INFO timeZoneInformation = xmlHelper.GetXmlByNames("TIMEZONE_INFO").XmlToObj<VNP_RES_TIMEZONE_INFO>();

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.Get_TimeZoneInformation_OK, Data = timeZoneInformation, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.Get_TimeZoneInformation_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// On success, starts the timer, keeps the session ID, builds a VNP_RES_LOGIN from the
        /// RES_LOGIN attributes, reads the MAC, TIMEZONE and USER_GROUP elements, and refills
        /// authCamera. On failure, maps rescode to a Description, reports it, and disconnects.
        /// </summary>
        private void OnResultToAuthenticate(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답확인
            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                // The timer is started only after a successful login, so the heartbeat and timeout
                // checks in OnTimer run only for authenticated sessions.
                SetTimer();
                // The session value comes from the header rather than the XML body.
                this.SessionID = header.session;

                // VNP_RES_LOGIN 구조체 복사
                byte[] buffer = new byte[header.length];
                // Copies header.length bytes of XML that follow the header, in the same way as the
                // other handlers in this class.
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), buffer, 0, buffer.Length);
                XMLHelper xmlHelper = new XMLHelper(buffer, 0);

                xmlHelper.GetXmlByNames("RES_LOGIN");
                // Each MAC element contributes one mac_addr string to loginInfo.mac_addr_list
                // below.
                List<XMLHelper> macList = xmlHelper.GetXmlsByNames("MAC");
                XMLHelper timezoneXML = xmlHelper.GetXmlByNames("TIMEZONE");
                xmlHelper.GetXmlsByNames("MODEL_CAP");
                // Each USER_GROUP element becomes one authCamera entry, keyed by its uid, that
                // lists the uids of its CAMERA children.
                List<XMLHelper> userGroupList = xmlHelper.GetXmlsByNames("USER_GROUP");

                VNP_RES_LOGIN loginInfo = new VNP_RES_LOGIN();
                                
                // The numeric attributes are converted with ObjectByteArrayConverter into the
                // field widths of VNP_RES_LOGIN, for example a byte for is_daylight and
                // max_camera_count, and ushort for dataCRC and model_cap_count.
                loginInfo.id = xmlHelper.GetAttribute("id");
                loginInfo.func_permission = ObjectByteArrayConverter.ToInt32(xmlHelper.GetAttribute("func_permission"));
                loginInfo.cur_time = ObjectByteArrayConverter.ToInt32(xmlHelper.GetAttribute("cur_time"));
                loginInfo.timezone = ObjectByteArrayConverter.ToInt32(xmlHelper.GetAttribute("timezone"));
                loginInfo.is_daylight = ObjectByteArrayConverter.ToByte(xmlHelper.GetAttribute("is_daylight"));
                loginInfo.dataCRC = ObjectByteArrayConverter.ToUInt16(xmlHelper.GetAttribute("dataCRC"));
                loginInfo.uid = ObjectByteArrayConverter.ToUInt32(xmlHelper.GetAttribute("uid"));
                loginInfo.max_camera_count = ObjectByteArrayConverter.ToByte(xmlHelper.GetAttribute("max_camera_count"));
                loginInfo.model_cap_count = ObjectByteArrayConverter.ToUInt16(xmlHelper.GetAttribute("model_cap_count"));

                // MAC addresses are appended in document order. An empty MAC list leaves
                // mac_addr_list as constructed.
                foreach (var macXML in macList)
                {
                    loginInfo.mac_addr_list.Add(macXML.GetAttribute("mac_addr"));
                }

                // The TIMEZONE element is converted separately and sent next to loginInfo in the
                // event's Data array.
                VNP_RES_TIMEZONE_INFO timezone = timezoneXML.XmlToObj<VNP_RES_TIMEZONE_INFO>();

                // Cleared before refilling, so each successful login replaces the previous
                // group-to-camera map instead of adding to it.
                authCamera.Clear();
                foreach(XMLHelper dmXML in userGroupList)
                {
                    // The group uid is parsed with Convert.ToUInt32, while the camera uids below
                    // use ObjectByteArrayConverter.
                    uint oid = Convert.ToUInt32(dmXML.GetAttribute("uid"));
                    List<uint> cida = new List<uint>();
                    foreach (XMLHelper cameraXML in dmXML.GetXmlsByNames("CAMERA"))
                    {
                        cida.Add(ObjectByteArrayConverter.ToUInt32(cameraXML.GetAttribute("uid")));
                    }
                    // Example: a group with uid 3 holding CAMERA children with uids 10 and 11 is
                    // stored as 3 mapped to the list 10, 11. A group with no CAMERA children maps
                    // to an empty list.
                    authCamera.Add(oid,cida);
                }
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Authenticate_OK,
                    Data = new object[] { loginInfo, timezone },
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // UserNotFound is the default Description. Any rescode not listed in the switch
                // below keeps it.
                EventArgs.DeviceEventArgs args = new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Authenticate_Failed,
                    Description = Description.UserNotFound,
                    Command = header.command,
                    SubCommand = header.command_sub
                };

                // Each known login failure code is translated into the Description the listener
                // shows; the cast assumes rescode fits VNPE_RESPONSE_CODE.
                switch ((VNPE_RESPONSE_CODE)header.rescode)
                {
                    // This case sets the same value as the default and is listed explicitly.
                    case VNPE_RESPONSE_CODE.RES_LOGIN_INVAILID_ID:
                        args.Description = Description.UserNotFound;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_INVAILID_PASSWORD:
                        args.Description = Description.PasswordInvalid;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_FULL:
                        args.Description = Description.UserCountExceeded;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_CONFLICT:
                        args.Description = Description.UserAlreadyConnected;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_PERMISSION_FAIL:
                        args.Description = Description.NoUserPermissions;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_IPFILTER:
                        args.Description = Description.AddressNotIncluded;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LOGIN_COM_VERSION_FAIL:
                        args.Description = Description.VersionMismatch;
                        break;

                    case VNPE_RESPONSE_CODE.RES_NOTCONNECT:
                        args.Description = Description.NotConnected;
                        break;

                    case VNPE_RESPONSE_CODE.RES_LICENSE_ACTIVATION_INVALID:
                        args.Description = Description.InvalidLicense;
                        break;
                }

                // [메시지 전송] (Both)
                this.FireResponse(args);

                // The failure event is fired before Disconnect, so listeners receive the reason
                // while the session still exists.
                this.Disconnect();
            }
        }

        /// <summary>
        /// Handles the server's reply to a disconnect by closing the socket directly, without
        /// firing any response event.
        /// </summary>
        private void OnResultToDisconnect(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            _socketConnection.Disconnect();
        }

        /// <summary>
        /// Merges the object list from the reply into the shared _objList, removes devices marked
        /// deleted, and reports a copy of the result.
        /// </summary>
        private void OnResultToRequestObjectList(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답확인
            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // Declared outside the lock so that the snapshot taken inside it can be sent after
                // the lock is released.
                List<VNP_BASE_UNIT> objList = null;

                // _objList and _videoInfoList are shared session state, so the parse and the
                // cleanup run as one step under _thisLock.
                lock (_thisLock)
                {
                    // Unlike the XML handlers, the body length here is PacketStreamLength minus
                    // the header size rather than header.length. The lists are passed by ref into
                    // ParseList.
                    ParseList(ref _objList, ref _videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                    // Removes an entry only when it is a device and its status has the delete flag
                    // set. Example: a device whose status includes NVSE_DEVICE_STATUS_DELETE is
                    // dropped, while a non-device object with the same flag stays.
                    _objList.RemoveAll(item => ((item.status & (int)VNPE_DEVICE_STATUS.NVSE_DEVICE_STATUS_DELETE) != 0) && item.type == (short)(VNPE_OBJECT_TYPE.NVSE_OBJECT_TYPE_DEVICE));
                    // The event gets a new list holding the same entries, so later changes to
                    // _objList do not change the list the listener holds.
                    objList = new List<VNP_BASE_UNIT>(_objList);
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ObjectList_OK, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ObjectList_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Parses a disk-info reply into fresh lists, removes that server's stale disk and
        /// storage-server entries from _objList, merges the new entries, and reports the parsed
        /// list.
        /// </summary>
        private void OnResultToRequestDiskInfoList(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답 확인
            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                // Local lists are used so that parsing does not touch the shared _objList until
                // the stale entries are removed.
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();

                List<VideoInfo> videoInfoList = new List<VideoInfo>();

                ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // 사용자가 접속한 서버의 object id
                if (objList.Count > 0)
                {
                    // The first parsed entry is taken as the server the user is connected to, and
                    // its uid identifies which entries to replace.
                    uint serverID = objList[0].uid;

                    lock (_thisLock)
                    {
                        // A disk entry is removed if its parent_p_uid equals serverID or if the
                        // reply contains a disk with the same uid. Example: with serverID 7, a
                        // disk whose parent is 7 is removed, and disk 12 under parent 9 is removed
                        // too if the reply lists disk 12.
                        _objList.RemoveAll(item => item.type == (short)VNPE_OBJECT_TYPE.NVSE_OBJECT_TYPE_DISK && (item.parent_p_uid == serverID || objList.Exists(r => r.uid == item.uid && r.type == (short)VNPE_OBJECT_TYPE.NVSE_OBJECT_TYPE_DISK)));
                        // The server's own storage-server entry is also removed, so the one from
                        // the reply can take its place.
                        _objList.RemoveAll(item => item.uid == serverID && item.type == (short)VNPE_OBJECT_TYPE.NVSE_OBJECT_TYPE_STORAGE_SERVER);
                    }

					// Called after the lock is released, with the header's sub-command. If the
					// reply parses to no entries, neither the removal nor this update runs, but
					// DiskInfoList_OK is still sent with the empty list.
					UpdateObjectList(objList, videoInfoList, header.command_sub);
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DiskInfoList_OK, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DiskInfoList_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Passes the raw scan result bytes to the listener unparsed on success, and no data on
        /// failure.
        /// </summary>
        private void OnResultToRequestStorageServerAutoScan(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답 확인
            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // The buffer is sized from header.length and filled from the bytes right after the
                // header.
                byte[] deviceList = new byte[header.length];

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), deviceList, 0, deviceList.Length);

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.StorageServerAutoScan_OK, Data = deviceList, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.StorageServerAutoScan_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Reports only success or failure of the device auto-scan request; the body is not read.
        /// </summary>
        private void OnResultToRequestDeviceAutoScan(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답 확인
            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeviceAutoScan_OK, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeviceAutoScan_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Reports only success or failure of the device IP install request; the body is not read.
        /// </summary>
        private void OnResultToRequestDeviceIpInstall(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답 확인
            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeviceIpInstall_OK, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeviceIpInstall_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Turns every import reply into a FileTransfer holding a progress value and, when the
        /// object is known, its uid. The reported code is OK, failed or in progress, depending on
        /// rescode.
        /// </summary>
        private void OnResultToRequestConfigImport(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // Each branch copies header.length bytes after the header and reads the
                // CONFIG_IMPORT element from them.
                byte[] buffer = new byte[header.length];

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), buffer, 0, buffer.Length);

                XMLHelper xmlHelper = new XMLHelper(buffer, 0);

                VNP_CONFIG_IMPORT configImport = xmlHelper.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();

                // A completed import is reported as 100 percent whatever progress value the reply
                // holds.
                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };

                // The uid is filled in only when GetObject finds an object for the reply's oid;
                // otherwise fileTransfer keeps its default uid.
                VNP_BASE_UNIT unit = GetObject(configImport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigImport_OK, Data = fileTransfer, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_CONFIG_INVALID_FILE)
            {
                // For an invalid file, the progress the server reached is kept so the listener can
                // show where the import stopped.
                byte[] fileInfo = new byte[header.length];    // file 정보

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), fileInfo, 0, fileInfo.Length);


                XMLHelper xmlHelper = new XMLHelper(fileInfo, 0);

                VNP_CONFIG_IMPORT configImport = xmlHelper.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                // Progress is copied from the reply here, unlike the OK branch, which fixes it at
                // 100.
                FileTransfer fileTransfer = new FileTransfer() { progress = configImport.progress };

                VNP_BASE_UNIT unit = GetObject(configImport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigImport_Failed, Description = Description.InvalidFile, Data = fileTransfer });
            }
            else if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_CONFIG_IMPORT_PROGRESS)
            {
                // Intermediate progress replies are reported as ConfigImport_InProgress with the
                // server's progress value.
                byte[] fileInfo = new byte[header.length];    // file 정보

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), fileInfo, 0, fileInfo.Length);
                XMLHelper xmlHelper = new XMLHelper(fileInfo, 0);

                VNP_CONFIG_IMPORT configImport = xmlHelper.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = configImport.progress };

                VNP_BASE_UNIT unit = GetObject(configImport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigImport_InProgress, Data = fileTransfer, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_SYSTEM_INITIALIZATION_NEED)
            {
                // A reply that the system must be initialized still counts as a completed import:
                // it is reported as ConfigImport_OK at 100 percent, with the UseSystemRestart
                // description.
                byte[] buffer = new byte[header.length];

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), buffer, 0, buffer.Length);
                XMLHelper xmlHelper = new XMLHelper(buffer, 0);
                VNP_CONFIG_IMPORT configImport = xmlHelper.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();

                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };

                VNP_BASE_UNIT unit = GetObject(configImport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigImport_OK, Description = Description.UseSystemRestart, Data = fileTransfer });
            }
            else
            {
                // Any other rescode is a failure that still carries the parsed progress and uid.
                byte[] buffer = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), buffer, 0, buffer.Length);
                XMLHelper xmlHelper = new XMLHelper(buffer, 0);
                VNP_CONFIG_IMPORT configImport = xmlHelper.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = configImport.progress };

                VNP_BASE_UNIT unit = GetObject(configImport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigImport_Failed, Data = fileTransfer, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// On success, reads the export's oid, file name and size from the XML, then takes the
        /// exported file bytes from the end of the packet and reports them as Data.
        /// </summary>
        private void OnResultToRequestConfigExport(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // This reader starts right after the header and is read through attributes, unlike
                // the XmlToObj path used in the other branches.
                XMLHelper xmlHelper = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), true);
                VNP_CONFIG_EXPORT configExport = new VNP_CONFIG_EXPORT();
                configExport.oid = XMLHelperEx.oidArray(xmlHelper.GetAttribute("oid"));
                ObjectByteArrayConverter.SetString(configExport.file_name, xmlHelper.GetAttribute("file_name"));
                configExport.file_size = ObjectByteArrayConverter.ToUInt32(xmlHelper.GetAttribute("file_size"));

                // Payload size is the packet length minus the header; the file bytes must fit
                // inside it.
                int payloadLength = packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER));

                // The payloadLength check comes before the cast, so a negative value is never
                // converted to uint. Example: a 200-byte payload with file_size 300 fails here
                // with progress 0.
                if (payloadLength < 0 || configExport.file_size > (uint)payloadLength)
                {
                    FileTransfer failedTransfer = new FileTransfer() { progress = 0 };

                    VNP_BASE_UNIT failedUnit = GetObject(configExport.oid);

                    if (failedUnit != null)
                    {
                        failedTransfer.uid = failedUnit.uid;
                    }

                    // [메시지 전송] (Both)
                    this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigExport_Failed, Data = failedTransfer, Command = header.command, SubCommand = header.command_sub });
                    return;
                }

                // A file_size of zero gives an empty array, and the copy below copies nothing.
                byte[] file = new byte[configExport.file_size];

                // The file occupies the last file_size bytes of the packet. Example: with
                // PacketStreamLength 1000 and file_size 300, bytes 700 to 999 are copied.
                Array.Copy(packet.PacketStream, packet.PacketStreamLength - (int)configExport.file_size, file, 0, file.Length);

                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };

                VNP_BASE_UNIT unit = GetObject(configExport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigExport_OK, Data = file, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_CONFIG_EXPORT_PROGRESS)
            {
                // Progress and failure replies are converted directly with XmlToObj, without
                // selecting a named child element.
                XMLHelper xmlHelper = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                VNP_CONFIG_EXPORT configExport = xmlHelper.XmlToObj<VNP_CONFIG_EXPORT>();

                // Both the in-progress and the failed export are reported with progress 0.
                FileTransfer fileTransfer = new FileTransfer() { progress = 0 };

                VNP_BASE_UNIT unit = GetObject(configExport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigExport_InProgress, Data = fileTransfer, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                XMLHelper xmlHelper = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                VNP_CONFIG_EXPORT configExport = xmlHelper.XmlToObj<VNP_CONFIG_EXPORT>();

                FileTransfer fileTransfer = new FileTransfer() { progress = 0 };

                VNP_BASE_UNIT unit = GetObject(configExport.oid);

                if (unit != null)
                {
                    fileTransfer.uid = unit.uid;
                }

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ConfigExport_Failed, Data = fileTransfer, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Treats RES_SYSTEM_INITIALIZATION_NEED as a success that requires a restart, and
        /// everything else except RES_OK as a failure.
        /// </summary>
        private void OnResultToRequestSystemInitialization(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, Description = Description.Default, ResponseCode = ResponseCode.SystemInitialization_OK, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_SYSTEM_INITIALIZATION_NEED)
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, Description = Description.UseSystemRestart, ResponseCode = ResponseCode.SystemInitialization_OK, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.SystemInitialization_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Parses the log list in both branches, so a failed search still passes whatever entries
        /// ParseSolralixLogList finds in the body.
        /// </summary>
        private void OnResultToRequestLogSearch(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
            {
                List<VNP_LOG_ITEM> logList = new List<VNP_LOG_ITEM>();

                // As with the object list, the body length is PacketStreamLength minus the header
                // size.
                ParseSolralixLogList(ref logList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.LogSearch_OK, Data = logList, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                List<VNP_LOG_ITEM> logList = new List<VNP_LOG_ITEM>();

                ParseSolralixLogList(ref logList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.LogSearch_Failed, Data = logList, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// Reduces the reply to success or failure from rescode alone; the body is not read.
        /// </summary>
        private void OnResultToDeleteLogSearchResults(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            EventArgs.DeviceEventArgs args = new EventArgs.DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = (header.rescode == (short)VNPE_RESPONSE_CODE.RES_OK)
                    ? ResponseCode.DeleteLogSearchResults_OK : ResponseCode.DeleteLogSearchResults_Failed,
                Command = header.command,
                SubCommand = header.command_sub
            };

            this.FireResponse(args);
        }

        

        /// <summary>
        /// On success, hands the raw body bytes to the listener unparsed; on failure, sends no
        /// data.
        /// </summary>
        private void OnResultToRequestInternetTime(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // 응답확인
            if (header.rescode == (int)VNPE_RESPONSE_CODE.RES_OK)
            {
                // The array is sized from header.length; if the packet is shorter than header plus
                // that length, the Array.Copy below throws.
                byte[] stream = new byte[header.length];

                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), stream, 0, stream.Length);
                
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.InternetTime_OK, Data = stream, Command = header.command, SubCommand = header.command_sub });
            }
            else
            {
                // [메시지 전송] (Both)
                this.FireResponse(new EventArgs.DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.InternetTime_Failed, Command = header.command, SubCommand = header.command_sub });
            }
        }
    }
}
