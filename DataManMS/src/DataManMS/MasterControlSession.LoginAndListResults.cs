/*
 * Keeps the master-server connection alive and turns each master response packet into a
 * DeviceEventArgs raised through FireResponse. OnTimer compares tick counts against the last
 * receive and last send: it drops the socket after more than 35000 ticks without a receive, and
 * sends an XML HEARTBEAT after 5000 ticks without a send. Each OnResultTo handler reads the
 * VNP_CMD_HEADER and branches on rescode. Payloads are decoded in one of two ways: as XML after
 * the header (through CopyPayload or an XMLHelper built at the header offset), or as a binary unit
 * list through ParseList. The object-list and disk handlers edit the shared _objList under
 * _thisLock, and the record-ability handler does the same, before handing a list to listeners.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DataManMS.Utility;
using DataManMS.Network;
using DataManMS.Enumerations;
using DataManMS.Structs;
using DataManMS.Diagnostics;

namespace DataManMS
{
    //Class for Master control session
    sealed partial class MasterControlSession : ControlSession
    {
        // start timer : connection management with server
        protected override void OnTimer(object sender)
        {
            // tc is sampled once and used for the receive check; the send check reads the tick
            // count again on its own.
            UInt32 tc = Control.GetTickCount();
            // Ticks elapsed since the last packet was sent; this decides below whether a heartbeat
            // is due.
            UInt32 sendTickDiff = Control.GetTickDiff(this.GetLastSentTick(), Control.GetTickCount());
            // Ticks elapsed since the last packet arrived; this decides whether the server is
            // treated as gone.
            UInt32 recvTickDiff = Control.GetTickDiff(this.GetLastRecvTick(), tc);
            // The receive timeout wins over the heartbeat. For example, with the last receive at
            // tick 1000 and tc at 40000, the difference is 39000 > 35000, so the socket is closed
            // and no heartbeat is sent on this pass.
            if (recvTickDiff > 35000)
            {
                // The log line carries the address, the port and the measured gap, so a timeout
                // can be told apart from other disconnects.
                NiwDebug.WriteLine(String.Format("[ERROR] MasterControlSession OnTimer() : TIMEOUT MASTER SERVER [IP({0}) PORT({1})],TIME DIFF({2}) , Socket Disconnect", Address, GetConnectPort(), recvTickDiff));
                // Only the socket is closed here; no disconnect command is sent to the server
                // first.
                _socketConnection.Disconnect();
                // Returning skips the heartbeat, because there is no connection left to send it
                // on.
                return;
            }

            //heart beat
            if (sendTickDiff < 5000)
                return;

            // The send tick is stamped before the request goes out. Timer passes within the next
            // 5000 ticks then see a small sendTickDiff and return early, so a heartbeat is not
            // repeated.
            UpdateLastSentTick();
            // The heartbeat body is a single HEARTBEAT element with no children.
            XMLHelper xmlHelper = new XMLHelper("HEARTBEAT");
            // heartbeat_time is the current UTC time as a time_t value, cast to UInt32 so the
            // attribute holds an unsigned 32-bit number.
            xmlHelper.SetAttribute("heartbeat_time", (UInt32)Control.ConvertDateTimeToTimeT(DateTime.UtcNow));
            // The XML is serialised to bytes, and RequestXml sends those bytes as the command
            // body.
            byte[] session = xmlHelper.XmlToArray();
            // Each heartbeat takes a fresh sequence number from Seq, so its reply can be told
            // apart from replies to other requests.
            RequestXml(VNPE_COMMAND_ID.CMD_HEARTBEAT, session, Seq.Increment());
        }

        /// <summary>
        /// Returns the bytes that follow the command header, at most length of them, and never
        /// reads past the received data or the array. For example, with a header size of 20,
        /// PacketStreamLength 120 and a 200-byte array, available is 100. A length of 150 then
        /// gives a 100-byte copy, and a negative length gives an empty array.
        /// </summary>
        private static byte[] CopyPayload(Packet<VNP_CMD_HEADER> packet, long length)
        {
            // The payload starts right after the marshalled header struct, so the offset is that
            // struct's unmanaged size.
            int offset = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
            // The smaller of the received length and the buffer length is used, because the buffer
            // can be larger than the data actually received. The Max with 0 covers a stream
            // shorter than the header.
            int available = Math.Max(0, Math.Min(packet.PacketStreamLength, packet.PacketStream.Length) - offset);
            // length is taken as long so header.length can be passed without a narrowing cast. It
            // is clamped into the range 0..available before being cast back to int.
            int size = (int)Math.Max(0L, Math.Min(length, (long)available));
            // The copy is a separate array, so the caller can keep it after the packet buffer is
            // reused.
            byte[] payload = new byte[size];
            Array.Copy(packet.PacketStream, offset, payload, 0, size);
            return payload;
        }
        #region Receive Packet Parsing
        /// <summary>GetSetupAuth</summary>
        private void OnResultToGetSetupAuth(Packet<VNP_CMD_HEADER> packet)
        {
            // Only VNPE_OK and VNPE_FAILED raise an event here; any other rescode returns without
            // calling FireResponse.
            VNP_CMD_HEADER header = packet.PacketHeader;
            //Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // Success carries no data; listeners match it by Seq and ResponseCode.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_FAILED)
            {//Failed
                // The failure event has the same shape as the success event, with only the
                // ResponseCode changed.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>GetABSSetupAuth</summary>
        private void OnResultToGetABSSetupAuth(Packet<VNP_CMD_HEADER> packet)
        {
            // Unlike the non-ABS handler, every rescode other than VNPE_OK falls into the failure
            // branch.
            VNP_CMD_HEADER header = packet.PacketHeader;
            //Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // Success is reported with the ABS-specific code.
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
                // Failure is reported with GetSetupAuth_Failed, the same code the plain setup-auth
                // handler uses. Command and SubCommand in the args are what tell the two requests
                // apart.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.GetSetupAuth_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>MGConnected</summary>
        private void OnResultToMGConnected(Packet<VNP_CMD_HEADER> packet)
        {
            // Any non-OK rescode is treated as a failed connection notice; no payload is read in
            // either case.
            VNP_CMD_HEADER header = packet.PacketHeader;
            //Got Info

            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // The success event carries only the header identifiers; there is no Data.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.MGConnected_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                //Failed
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.MGConnected_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>TimeZoneInformation</summary>
        private void OnResultToGetTimeZoneInformation(Packet<VNP_CMD_HEADER> packet)
        {
            // On success, the XML body's TIMEZONE_INFO element is mapped onto
            // VNP_RES_TIMEZONE_INFO and sent as Data.
            VNP_CMD_HEADER header = packet.PacketHeader;
            //Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // header.length bounds the copy, and CopyPayload also stops at the end of the
                // received bytes.
                byte[] xmlOrg = CopyPayload(packet, header.length);
                // The XML is parsed from the start of the copied payload, offset 0.
                XMLHelper WholeXml = new XMLHelper(xmlOrg, 0);
                XMLHelper vnpTimeZoneXml = WholeXml.GetXmlByNames("TIMEZONE_INFO");
                // XmlToObj fills the struct from the element found by GetXmlByNames.
                VNP_RES_TIMEZONE_INFO vnp_RES_TIMEZONE_INFO = vnpTimeZoneXml.XmlToObj<VNP_RES_TIMEZONE_INFO>();
                // The event's Data is the time-zone struct itself, not an array.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Get_TimeZoneInformation_OK,
                    Data = vnp_RES_TIMEZONE_INFO,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {//Failed
                // The failure event carries no Data, so listeners must not read a time-zone struct
                // from it.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Get_TimeZoneInformation_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>Set the session to start interchanging packets to this client.
        ///  1. Start to send heart beat packet every 5 seconds.
        ///  2. Save the MS Server info</summary>
        private void OnResultToAuthenticate(Packet<VNP_CMD_HEADER> packet)
        {
            // On success, the periodic timer is started, the session id is kept, and the RES_LOGIN
            // XML is decoded into a VNP_RES_LOGIN plus time-zone info. On any other rescode, a
            // failure event is raised and the session is disconnected.
            VNP_CMD_HEADER header = packet.PacketHeader;
            //Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                    // SetTimer runs as soon as the OK is seen, so OnTimer's heartbeat and
                    // receive-timeout checks start with this login.
                    this.SetTimer();
                    // The session value from the reply header is stored in SessionID.
                    SessionID = header.session;
                    // Get Info
                    byte[] xmlOrg = CopyPayload(packet, header.length);

                // A single XMLHelper over the whole payload serves every lookup below.
                XMLHelper WholeXml = new XMLHelper(xmlOrg, 0);

                #region xml -> VNP_RES_LOGIN
                // 0. RES_LOGIN
                WholeXml.GetXmlByNames("RES_LOGIN");
                // 1. MAC_LIST
                List<XMLHelper> _mac_addr_xml_list = WholeXml.GetXmlsByNames("MAC");
                // 2. TIMEZONE
                XMLHelper _timeZoneXml = WholeXml.GetXmlByNames("TIMEZONE");
                // 3. MODEL_CAP
                WholeXml.GetXmlsByNames("MODEL_CAP");
                // 4. USER_GROUP
                List<XMLHelper> _user_group_xml_list = WholeXml.GetXmlsByNames("USER_GROUP");
                // 5. End

                VNP_RES_LOGIN resLogin = new VNP_RES_LOGIN();
                // The scalar login fields are read as attributes through WholeXml and converted
                // one by one to the struct's numeric types.
                resLogin.id = WholeXml.GetAttribute("id");
                // func_permission is later compared against fixed masks to set m_bConfigurable.
                resLogin.func_permission = ObjectByteArrayConverter.ToInt32(WholeXml.GetAttribute("func_permission"));
                resLogin.cur_time = ObjectByteArrayConverter.ToInt32(WholeXml.GetAttribute("cur_time"));
                resLogin.timezone = ObjectByteArrayConverter.ToInt32(WholeXml.GetAttribute("timezone"));
                resLogin.is_daylight = ObjectByteArrayConverter.ToByte(WholeXml.GetAttribute("is_daylight"));
                resLogin.dataCRC = ObjectByteArrayConverter.ToUInt16(WholeXml.GetAttribute("dataCRC"));
                resLogin.uid = ObjectByteArrayConverter.ToUInt32(WholeXml.GetAttribute("uid"));
                resLogin.max_camera_count = ObjectByteArrayConverter.ToInt32(WholeXml.GetAttribute("max_camera_count"));
                // model_cap_count is read from its attribute; the MODEL_CAP element list found
                // above is not used to fill it.
                resLogin.model_cap_count = ObjectByteArrayConverter.ToUInt16(WholeXml.GetAttribute("model_cap_count"));

                // convert MAC list
                foreach (XMLHelper x in _mac_addr_xml_list)
                {
                    // Each MAC element adds its mac_addr attribute in document order, so duplicate
                    // addresses in the XML are kept.
                    resLogin.mac_addr_list.Add(x.GetAttribute("mac_addr"));
                }

                // Configuration access is decided from the exact permission value, not from
                // individual bits.
                bool featEnableConfig= true;
                // The mask 0x000fffb7 allows configuration.
                if (resLogin.func_permission == 0x000fffb7)
                {
                    featEnableConfig = true;
                }
                else if (resLogin.func_permission == 0x000000ff)
                {
                    // Only the exact value 0x000000ff turns configuration off. A mask such as
                    // 0x000000fe falls through to the last branch and stays configurable.
                    featEnableConfig = false;
                }
                else
                {
                    // Every other permission value is treated as configurable.
                    featEnableConfig = true;
                }
                // The result is stored on the session so it outlives this response.
                m_bConfigurable = featEnableConfig;

                // convert
                VNP_RES_TIMEZONE_INFO _tzInfo = _timeZoneXml.XmlToObj<VNP_RES_TIMEZONE_INFO>();

                // convert 
                authCamera.Clear();
                // authCamera is emptied before this loop, so after each login it holds exactly the
                // groups in this reply. Each group uid maps to the uids of the CAMERA children
                // under that group.
                foreach (XMLHelper user_group in _user_group_xml_list)
                {
                    // The group uid uses Convert.ToUInt32, while the camera uids below use
                    // ObjectByteArrayConverter.
                    UInt32 userGroupId = Convert.ToUInt32(user_group.GetAttribute("uid"));
                    // A group with no CAMERA children still gets an entry, with an empty list.
                    List<UInt32> cl_ids = new List<uint>();
                    foreach (XMLHelper cl in user_group.GetXmlsByNames("CAMERA"))
                    {
                        // Camera uids keep the order of their CAMERA elements.
                        cl_ids.Add((ObjectByteArrayConverter.ToUInt32(cl.GetAttribute("uid"))));
                    }
                    // Each group is added as a new key; a repeated group uid in the XML would be
                    // added a second time.
                    authCamera.Add(userGroupId, cl_ids);
                }
                #endregion

                // Data is a two-element object array: index 0 is the VNP_RES_LOGIN and index 1 is
                // the time-zone struct. Listeners must read the entries by that position.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Authenticate_OK,
                    Data = new object[] { resLogin, _tzInfo },
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // The failure event starts with NotConnected as its Description.
                EventArgs.DeviceEventArgs resultEventArgs = new EventArgs.DeviceEventArgs
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Authenticate_Failed,
                    Description = Description.NotConnected,
                    Command = header.command,
                    SubCommand = header.command_sub
                };
                // The NotConnected default is then overwritten with the description mapped from
                // the server's rescode.
                resultEventArgs.Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode);
                // Listeners get the failure before Disconnect runs, so they see the reason before
                // the session is torn down.
                FireResponse(resultEventArgs);
                // Login Denied
                Disconnect(VNPE_SUB_COMMAND_ID.CMD_SUB_DISCONNECT_OBJECT);
            }
        }

        /// <summary>Close the connection of Master server</summary>
        private void OnResultToDisconnect(Packet<VNP_CMD_HEADER> packet)
        {
            // The header is read but not used; any disconnect response closes the socket whatever
            // its rescode.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Only the local socket is closed here; no command is sent back.
            _socketConnection.Disconnect();
        }

        /// <summary>Set the event to be occurred the packet of Cmd Request Device server</summary>
        private void OnResultToRequestObjectList(Packet<VNP_CMD_HEADER> packet)
        {
            // On success, the unit list after the header is parsed into the shared _objList and
            // _videoInfoList, and a copy is sent to listeners.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // The list stays null until it is filled inside the lock, and it is only sent on
                // the OK path.
                List<VNP_BASE_UNIT> recvObjectList = null;
                // _thisLock guards _objList and _videoInfoList; the disk and record-ability
                // handlers edit the same list under the same lock.
                lock (_thisLock)
                {
                    // The parsed range starts at the header size, and its length is
                    // PacketStreamLength minus that size. For example, 500 bytes received after a
                    // 20-byte header gives a 480-byte range.
                    ParseList(ref _objList, ref _videoInfoList, packet.PacketStream,
                              Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                    // A camera is dropped from the shared list when its status has the NW filter
                    // flag set. Other object types with that flag are kept.
                    _objList.RemoveAll(item => (item.status & (int)OBJECT_INFO_STATUS.VNPC_STATUS_NW_FILTER_ENABLE) != 0 && item.type == (int)VNPE_OBJECT_TYPE.VNP_TYPE_CAMERA);
                    // The copy is taken inside the lock, so listeners get a snapshot that later
                    // edits to _objList don't change.
                    recvObjectList = new List<VNP_BASE_UNIT>(_objList);
                }
                // The event is raised outside the lock, so a listener that itself takes _thisLock
                // does not block the parse.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ObjectList_OK,
                    Data = recvObjectList,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // The failure event has no Data, and _objList is left untouched.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ObjectList_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>
        /// On success, the received units are parsed into new lists, the matching disk and storage
        /// entries are dropped from _objList, and the new units are merged in through
        /// UpdateObjectList.
        /// </summary>
        private void OnResultToRequestDiskInfoList(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // Fresh local lists are used, so parsing doesn't touch the shared state until the
                // lock below.
                List<VNP_BASE_UNIT> recvObjectList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> recvVideoInfoList = new List<VideoInfo>();
                // The binary list starts right after the header and runs to PacketStreamLength.
                ParseList(ref recvObjectList, ref recvVideoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)),
                             packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                // remove exist object that has same UID
                if (recvObjectList.Count > 0)
                {
                    // The first parsed unit is taken as the owning server. Only its storage
                    // entries and its disk entries (held by it or reported again) are replaced;
                    // disks of other servers stay.
                    UInt32 serverID = recvObjectList[0].uid;
                    // Both removals run under _thisLock, so another handler never sees the list
                    // half-purged.
                    lock (_thisLock)
                    {
                        // A disk entry is removed if its parent_p_uid is the server uid, or if the
                        // reply lists a disk with the same uid. For example, with serverID 5, a
                        // disk with parent 5 goes, and a disk with parent 9 that the reply also
                        // lists goes too. A disk with parent 9 that the reply doesn't list stays.
                        _objList.RemoveAll(item => item.type == (int)VNPE_OBJECT_TYPE.VNP_TYPE_DISK && (item.parent_p_uid == serverID || recvObjectList.Exists(r => r.uid == item.uid && r.type == (int)VNPE_OBJECT_TYPE.VNP_TYPE_DISK)));
                        // Only the storage entry whose uid is the server uid is removed; other
                        // storage entries are left.
                        _objList.RemoveAll(item => item.uid == serverID && item.type == (int)VNPE_OBJECT_TYPE.VNP_TYPE_STORAGE);
                    }
                    // The merge runs after the lock is released, with the command's sub id passed
                    // through.
                    UpdateObjectList(recvObjectList, recvVideoInfoList, header.command_sub);
                }
                // The event fires even when nothing was parsed. In that case Data is an empty list
                // and _objList is unchanged.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DiskInfoList_OK,
                    Data = recvObjectList,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DiskInfoList_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        /// <summary>
        /// On success, every record-ability unit is purged from _objList and replaced with the
        /// received units.
        /// </summary>
        private void OnRequestRecAbleInfoList(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // The units are parsed into local lists first, as in the disk handler.
                List<VNP_BASE_UNIT> recvObjectList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> recvVideoInfoList = new List<VideoInfo>();
                ParseList(ref recvObjectList, ref recvVideoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)),
                             packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                // remove exist object that has same UID
                if (recvObjectList.Count > 0)
                {
                    UInt32 serverID = recvObjectList[0].uid;
                    lock (_thisLock)
                    {
                        // Unlike the disk handler, this removes record-ability units for all
                        // servers, not just the first unit's uid.
                        _objList.RemoveAll(item => item.type == (int)VNPE_OBJECT_TYPE.VNP_TYPE_RECAVLIABLITY);
                    }
                    foreach (VNP_BASE_UNIT u in recvObjectList)
                    {
                        // Every received unit gets event_type 7 before the merge, overwriting
                        // whatever value ParseList gave it.
                        u.event_type = 7; //must be 'set'
                    }
                    // UpdateObjectList adds the units back after the purge above.
                    UpdateObjectList(recvObjectList, recvVideoInfoList, header.command_sub);
                }
                // The reply is reported with the RecExpHourInfo codes, and Data is the parsed unit
                // list.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.RecExpHourInfo_OK,
                    Data = recvObjectList,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.RecExpHourInfo_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the result of the Cmd Request Storage Auto Scan</summary>
        private void OnResultToRequestStorageServerAutoScan(Packet<VNP_CMD_HEADER> packet)
        {
            // On success, the raw XML body is passed on unparsed; listeners decode it.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // The copy is capped by header.length and by the bytes actually received.
                byte[] xmlOrg = CopyPayload(packet, header.length);
                // Data is a byte array here, not a struct.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.StorageServerAutoScan_OK,
                    Data = xmlOrg,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.StorageServerAutoScan_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the result of the Cmd Request Device Auto Scan</summary>
        private void OnResultToRequestDeviceAutoScan(Packet<VNP_CMD_HEADER> packet)
        {
            // Only the outcome is reported; no payload is read.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DeviceAutoScan_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DeviceAutoScan_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the packet of Cmd Request Device IPInstall</summary>
        private void OnResultToRequestDeviceIpInstall(Packet<VNP_CMD_HEADER> packet)
        {
            // Only the outcome is reported; no payload is read.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DeviceIpInstall_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.DeviceIpInstall_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the packet of Cmd Request Config Import</summary>
        private void OnResultToRequestConfigImport(Packet<VNP_CMD_HEADER> packet)
        {
            // Every branch parses the CONFIG_IMPORT element into a FileTransfer. uid is set only
            // when GetObject finds the oid; otherwise it keeps its default.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // VNPE_OK means the import is complete, and progress is fixed at 100 instead of read
            // from the XML.
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                byte[] xmlOrg = CopyPayload(packet, header.length);
                XMLHelper xml = new XMLHelper(xmlOrg, 0);

                // The oid from the reply is resolved to a known object through GetObject.
                VNP_CONFIG_IMPORT vnpConfig_IMPORT = xml.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_IMPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // Data is the FileTransfer, not the parsed import struct.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigImport_OK,
                    Data = fileTransfer, // progress (in percentage)
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_RESULT_ACTION_BEING_DONE_IMPORT_DUPLICATION_FAILED)
            {
                byte[] xmlOrg = CopyPayload(packet, header.length);
                XMLHelper xml = new XMLHelper(xmlOrg, 0);

                VNP_CONFIG_IMPORT vnpConfig_IMPORT = xml.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                // Progress comes from the reply, so listeners can show how far the import got
                // before it failed.
                FileTransfer fileTransfer = new FileTransfer() { progress = vnpConfig_IMPORT.progress };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_IMPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // Description is set only in this branch and the known-model branch.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigImport_Failed,

                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                    Data = fileTransfer, // progress (in percentage)
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_RESULT_ACTION_BEING_DONE)
            {
                byte[] xmlOrg = CopyPayload(packet, header.length);
                XMLHelper xml = new XMLHelper(xmlOrg, 0);

                VNP_CONFIG_IMPORT vnpConfig_IMPORT = xml.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                // The server's progress value is passed through unchanged.
                FileTransfer fileTransfer = new FileTransfer() { progress = vnpConfig_IMPORT.progress };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_IMPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // Listeners get InProgress and should wait for a later OK or Failed result.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigImport_InProgress,
                    Data = fileTransfer, // progress (in percentage)
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_RESULT_IMPORT_OK_DUE_TO_KNOWN_MODEL)
            {
                byte[] xmlOrg = CopyPayload(packet, header.length);
                XMLHelper xml = new XMLHelper(xmlOrg, 0);

                VNP_CONFIG_IMPORT vnpConfig_IMPORT = xml.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_IMPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // The description distinguishes this success from a plain VNPE_OK import.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigImport_OK,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                    Data = fileTransfer, // progress (in percentage)
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // Any other rescode is still expected to carry a CONFIG_IMPORT element with a
                // progress value.
                byte[] xmlOrg = CopyPayload(packet, header.length);
                XMLHelper xml = new XMLHelper(xmlOrg, 0);

                VNP_CONFIG_IMPORT vnpConfig_IMPORT = xml.GetXmlByNames("CONFIG_IMPORT").XmlToObj<VNP_CONFIG_IMPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = vnpConfig_IMPORT.progress };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_IMPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }
                // This generic failure carries no Description, unlike the duplication failure.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigImport_Failed,
                    Data = fileTransfer,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the packet of Cmd Request Config Export</summary>
        private void OnResultToRequestConfigExport(Packet<VNP_CMD_HEADER> packet)
        {
            // On success, the XML header, file name, size and trailing file bytes are extracted.
            // In-progress and failure replies are decoded from XML alone.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Got Info
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                // The XML is read from the stream at the header offset, with an extra true
                // argument that the in-progress and failure branches do not pass.
                XMLHelper xml = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), true);

                VNP_CONFIG_EXPORT_RES vnpConfigExportRes = new VNP_CONFIG_EXPORT_RES();
                VNP_CONFIG_EXPORT vnpConfig_EXPORT = new VNP_CONFIG_EXPORT();
                // oid is parsed from its attribute string through XMLHelperEx.oidArray.
                vnpConfig_EXPORT.oid = XMLHelperEx.oidArray(xml.GetAttribute("oid"));
                // The file name is written into the struct's existing file_name buffer rather than
                // assigned.
                ObjectByteArrayConverter.SetString(vnpConfig_EXPORT.file_name, xml.GetAttribute("file_name"));
                // The declared size says how many bytes at the end of the packet belong to the
                // file.
                vnpConfig_EXPORT.file_size = ObjectByteArrayConverter.ToUInt32(xml.GetAttribute("file_size"));
                // The declared size may not exceed the bytes after the header. For example, with
                // 300 bytes after the header, a file_size of 400 is rejected, and the reply is
                // reported as failed with progress 0.
                if (vnpConfig_EXPORT.file_size > packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)))
                {
                    FireResponse(new EventArgs.DeviceEventArgs()
                    {
                        Seq = header.sequence,
                        ResponseCode = ResponseCode.ConfigExport_Failed,
                        Data = new FileTransfer() { progress = 0 },
                        Command = header.command,
                        SubCommand = header.command_sub
                    });
                    // Returning here skips the copy, which would otherwise read before the start
                    // of the file data.
                    return;
                }
                // The buffer is exactly file_size bytes long; a file_size of 0 gives an empty
                // file.
                byte[] fileData = new byte[vnpConfig_EXPORT.file_size];
                // The file occupies the tail of the stream, after the XML. For example, with
                // PacketStreamLength 500 and file_size 120, bytes 380 to 499 are copied.
                Array.Copy(packet.PacketStream, packet.PacketStreamLength - (int)vnpConfig_EXPORT.file_size, fileData, 0, vnpConfig_EXPORT.file_size);
                vnpConfigExportRes.vnpCfgExp = vnpConfig_EXPORT;
                // The result pairs the parsed export struct with the raw file bytes.
                vnpConfigExportRes.file_data = fileData;

                FileTransfer fileTransfer = new FileTransfer() { progress = 100 };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_EXPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // Data here is the VNP_CONFIG_EXPORT_RES holding both the metadata and the file
                // bytes.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigExport_OK,
                    Data = vnpConfigExportRes,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_RESULT_ACTION_BEING_DONE)
            {
                // The in-progress reply is mapped wholesale through XmlToObj instead of attribute
                // by attribute.
                XMLHelper xml = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                VNP_CONFIG_EXPORT vnpConfig_EXPORT = xml.XmlToObj<VNP_CONFIG_EXPORT>();
                // Progress is reported as 0 whatever the server sent.
                FileTransfer fileTransfer = new FileTransfer() { progress = 0 };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_EXPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // Listeners get InProgress with only the uid, resolved when the oid is known.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigExport_InProgress,
                    Data = fileTransfer,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // Any other rescode is decoded the same way as in-progress and reported as failed.
                XMLHelper xml = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                VNP_CONFIG_EXPORT vnpConfig_EXPORT = xml.XmlToObj<VNP_CONFIG_EXPORT>();
                FileTransfer fileTransfer = new FileTransfer() { progress = 0 };
                VNP_BASE_UNIT obj = GetObject(vnpConfig_EXPORT.oid);
                if (obj != null)
                {
                    fileTransfer.uid = obj.uid;
                }

                // The failure carries the FileTransfer with progress 0 and no Description.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ConfigExport_Failed,
                    Data = fileTransfer,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        /// <summary>Set the event to be occurred the packet of Cmd Request System Initialization</summary>
        private void OnResultToRequestSystemInitialization(Packet<VNP_CMD_HEADER> packet)
        {
            // Both VNPE_OK and the known-model code count as success; every other rescode is a
            // failure.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // A plain OK carries the Default description.
            if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    Description = Description.Default,
                    ResponseCode = ResponseCode.SystemInitialization_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == (UInt32)VNPE_RESPONSE_CODE.VNPE_RESULT_IMPORT_OK_DUE_TO_KNOWN_MODEL)
            {
                // The known-model success carries a description mapped from the rescode, which is
                // how it differs from a plain OK.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                    ResponseCode = ResponseCode.SystemInitialization_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // The failure event sets no Description.
                FireResponse(new EventArgs.DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.SystemInitialization_Failed,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }
        #endregion
    }
}
