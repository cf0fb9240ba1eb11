/*
 * Handles the device's replies for the master control session. Each handler reads the packet's
 * VNP_CMD_HEADER and maps its rescode to a ResponseCode. It then attaches a payload: raw bytes, a
 * parsed unit list, or monitoring data parsed from XML. Finally it raises the result through
 * FireResponse, echoing the header's sequence, command and sub-command so the caller can match the
 * reply to its request. Some handlers also update the session's cached _objList and
 * _videoInfoList, which UpdateRecordObjectList and UpdateObjectList change only while holding
 * _thisLock.
 */
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.EventArgs;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DataManMS
{
    internal sealed partial class MasterControlSession : ControlSession
    {
        #region Packet Send / Recv
        /// <summary>
        /// Turns the reply to a manual backup request into one of four outcomes: OK, InProgress,
        /// Canceled or Failed. Every branch attaches the payload bytes that follow the header. Only
        /// the header-create failure also carries a Description.
        /// </summary>
        private void OnResultToRequestManualBackup(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                // GetPacketPayload never returns null, so Data is at worst an empty array.
                byte[] pbStream = GetPacketPayload(packet);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_OK,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_DOWNLOAD_IN_PROGRESS)
            {
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_InProgress,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_CANCELED)
            {
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Canceled,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_UPLOAD_TODO_LIST_HEADER_CREATE_FAIL)
            {

                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)pHeader.rescode),
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });

            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_UPLOAD_FAIL)
            {
                // An upload failure maps to the same Failed code but carries no Description, so
                // listeners can tell the two failures apart only by other means.
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                // Any rescode not handled above, including values outside the known enum, is
                // reported as ManualBackup_Failed.
                byte[] pbStream = GetPacketPayload(packet);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }

        /// <summary>
        /// Maps the reply to a backup cancel request. eRESULT_OK gives CancelManualBackup_OK, and
        /// every other code gives CancelManualBackup_Failed. Only the missing-backup-session case
        /// adds a Description.
        /// </summary>
        private void OnResultToCancelManualBackup(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                byte[] pbStream = GetPacketPayload(packet);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_OK,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_NOT_EXIST_BACKUP_SESSION)
            {

                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)pHeader.rescode),
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_EXCEPTION)
            {
                // An exception reported by the device is treated like any other failure, with no
                // Description.
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }

        /// <summary>
        /// Reports the result of deleting recording files. Only the success event carries the
        /// payload bytes.
        /// </summary>
        private void OnResultToDeleteRecordingFiles(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                byte[] pbStream = GetPacketPayload(packet);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.DeleteRecordingFiles_OK,
                    Data = pbStream,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                // The failure event sets no Data and no Description, only the echo fields.
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.DeleteRecordingFiles_Failed,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }

        /// <summary>
        /// On success, decodes the unit list in the reply body and merges it into the cached object
        /// list before raising AutoDiskDistribution_OK with that list. On failure the body is not
        /// parsed.
        /// </summary>
        private void OnResultToRequestAutoDiskDistribution(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> videoInfoList = new List<VideoInfo>();

                // Parsing starts right after the header and spans the rest of the stream as given
                // by PacketStreamLength, not header.length. For example, with a 40-byte header and
                // a 140-byte stream it covers bytes 40 to 139, which is 100 bytes.
                this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // The cache is updated before the event is raised, so listeners that read the
                // session state in the handler already see the new units.
                UpdateObjectList(objList, videoInfoList, pHeader.command_sub);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.AutoDiskDistribution_OK,
                    Data = objList,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.AutoDiskDistribution_Failed,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }
        #endregion

        #region  Packet Receive
        /// <summary>
        /// Decodes the unit list whatever the rescode is. The cache is merged in both branches, so
        /// units the device sends with a failed connection reply still reach _objList.
        /// </summary>
        private void OnResultToRequestDeviceConnection(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
            List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
            List<VideoInfo> videoInfoList = new List<VideoInfo>();

            this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                UpdateObjectList(objList, videoInfoList, pHeader.command_sub);

                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.DeviceConnection_OK,
                    Data = objList,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                UpdateObjectList(objList, videoInfoList, pHeader.command_sub);

                // The failure event still carries the parsed list, together with a readable
                // Description of the rescode.
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.DeviceConnection_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)pHeader.rescode),
                    Data = objList,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }

        /// <summary>
        /// Heartbeat replies raise no event and change no session state.
        /// </summary>
        private void OnResultToHeartbeat(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;
        }

        /// <summary>
        /// Parses the payload as XML into a VNPMonitoringInfo. It reads the top-level system
        /// figures, then one entry per MONITORING_APP_INFO, MONITORING_DISK_INFO and
        /// MONITORING_CAMERA_INFO element. If any step throws, the reply is reported as
        /// GetMonitoringInfo_Fail and the partly filled object is dropped.
        /// </summary>
        private void OnResultToMonitoringInfo(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;

            byte[] pbStream = GetPacketPayload(packet);
            // The XML is read from the start of the copied payload, so offset 0 here is the first
            // byte after the packet header.
            var xmlHelper = new XMLHelper(pbStream, 0);

            var monitoringInfo = new VNPMonitoringInfo();
            try
            {
                // Integer fields go through ToInt32 and ToUInt32. If one of those throws, the
                // catch below fails the whole reply.
                monitoringInfo.m_nCpu = xmlHelper.GetAttribute("cpu").ToInt32();
                monitoringInfo.m_nOccurenceTime = xmlHelper.GetAttribute("occurence_time").ToInt32();
                monitoringInfo.m_nTotalMenory = xmlHelper.GetAttribute("total_memory").ToUInt32();
                monitoringInfo.m_nMenory = xmlHelper.GetAttribute("memory").ToUInt32();
                // Floating-point fields use TryParse instead. A missing or non-numeric value
                // becomes 0 rather than failing the reply.
                if (false == double.TryParse(xmlHelper.GetAttribute("network_bytes_sent"), out monitoringInfo.m_nNetworkBytesSent))
                {
                    monitoringInfo.m_nNetworkBytesSent = 0;
                }
                if (false == double.TryParse(xmlHelper.GetAttribute("network_bytes_received"), out monitoringInfo.m_nNetworkBytesReceived))
                {
                    monitoringInfo.m_nNetworkBytesReceived = 0;
                }
                if (false == double.TryParse(xmlHelper.GetAttribute("network_usage"), out monitoringInfo.m_nNetworkUsage))
                {
                    monitoringInfo.m_nNetworkUsage = 0;
                }

                // One VNPMonitoringAppInfo is built per matching element, in document order. With
                // no such elements the list stays empty.
                var lstMonitoringAppInfoXml = xmlHelper.GetXmlsByNames("MONITORING_APP_INFO");
                for (var i = 0; i < lstMonitoringAppInfoXml.Count; i++)
                {
                    var monitoringAppInfo = new VNPMonitoringAppInfo();
                    monitoringAppInfo.m_strName = lstMonitoringAppInfoXml[i].GetAttribute("name").ToString();
                    monitoringAppInfo.m_nCpu = lstMonitoringAppInfoXml[i].GetAttribute("cpu").ToInt32();
                    monitoringAppInfo.m_nVirtualBytes = lstMonitoringAppInfoXml[i].GetAttribute("virtual_bytes").ToUInt32();
                    monitoringAppInfo.m_nWorkingSetPrivate = lstMonitoringAppInfoXml[i].GetAttribute("working_set_private").ToUInt32();

                    monitoringInfo.m_lstMonitoringAppInfo.Add(monitoringAppInfo);
                }

                // Disk entries mix strict integer sizes with lenient double rates. A bad size
                // fails the whole reply, but a bad rate only zeroes that field.
                var lstMonitoringDiskInfoXml = xmlHelper.GetXmlsByNames("MONITORING_DISK_INFO");
                for (var i = 0; i < lstMonitoringDiskInfoXml.Count; i++)
                {
                    var monitoringDiskInfo = new VNPMonitoringDiskInfo();
                    monitoringDiskInfo.m_strName = lstMonitoringDiskInfoXml[i].GetAttribute("name").ToString();
                    monitoringDiskInfo.m_nTotalSpace = lstMonitoringDiskInfoXml[i].GetAttribute("total_space").ToUInt32();
                    monitoringDiskInfo.m_nFreeSpace = lstMonitoringDiskInfoXml[i].GetAttribute("free_space").ToUInt32();
                    monitoringDiskInfo.m_nRsUseSpace = lstMonitoringDiskInfoXml[i].GetAttribute("rs_used_space").ToUInt32();
                    monitoringDiskInfo.m_nOtherUseSpace = lstMonitoringDiskInfoXml[i].GetAttribute("other_used_space").ToUInt32();
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_bytes_read"), out monitoringDiskInfo.m_nAvgDiskBytesRead))
                    {
                        monitoringDiskInfo.m_nAvgDiskBytesRead = 0;
                    }
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_bytes_write"), out monitoringDiskInfo.m_nAvgDiskBytesWrite))
                    {
                        monitoringDiskInfo.m_nAvgDiskBytesWrite = 0;
                    }
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_read_queue_length"), out monitoringDiskInfo.m_nAvgDiskReadQueueLength))
                    {
                        monitoringDiskInfo.m_nAvgDiskReadQueueLength = 0;
                    }
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_write_queue_length"), out monitoringDiskInfo.m_nAvgDiskWriteQueueLength))
                    {
                        monitoringDiskInfo.m_nAvgDiskWriteQueueLength = 0;
                    }
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_sec_read"), out monitoringDiskInfo.m_nAvgDiskSecRead))
                    {
                        monitoringDiskInfo.m_nAvgDiskSecRead = 0;
                    }
                    if (false == double.TryParse(lstMonitoringDiskInfoXml[i].GetAttribute("avg_disk_sec_write"), out monitoringDiskInfo.m_nAvgDiskSecWrite))
                    {
                        monitoringDiskInfo.m_nAvgDiskSecWrite = 0;
                    }

                    monitoringInfo.m_lstMonitoringDiskInfo.Add(monitoringDiskInfo);
                }

                // Each camera entry is identified by its uid attribute and converted strictly, so
                // one malformed camera element fails the whole reply.
                var lstCameraInfoXml = xmlHelper.GetXmlsByNames("MONITORING_CAMERA_INFO");
                for (var i = 0; i < lstCameraInfoXml.Count; i++)
                {
                    var cameraMonitorinInfo = new VNPMonitoringCameraInfo();
                    cameraMonitorinInfo.m_nUID = lstCameraInfoXml[i].GetAttribute("uid").ToUInt32();
                    cameraMonitorinInfo.m_nDiskStatus = lstCameraInfoXml[i].GetAttribute("disk_status").ToInt32();
                    cameraMonitorinInfo.m_nRecordHeight = lstCameraInfoXml[i].GetAttribute("record_height").ToInt32();
                    cameraMonitorinInfo.m_nRecordWidth = lstCameraInfoXml[i].GetAttribute("record_width").ToInt32();
                    cameraMonitorinInfo.m_nRecordFramerate = lstCameraInfoXml[i].GetAttribute("record_framerate").ToInt32();
                    cameraMonitorinInfo.m_nRecordBitrate = lstCameraInfoXml[i].GetAttribute("record_bitrate").ToInt32();
                    cameraMonitorinInfo.m_nRecAutodelDuration = lstCameraInfoXml[i].GetAttribute("rec_autodel_duration").ToInt32();

                    monitoringInfo.m_lstMonitoringCameraInfo.Add(cameraMonitorinInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Overwriting the local rescode steers the check below into the failure branch, so
                // a parse error looks like any other failed result.
                pHeader.rescode = (int)VNPE_RESPONSE_CODE.eRESULT_INTERNAL_PROCESSING_ERROR;
                SolralixDebug.WriteLine(string.Format("[EXCEPTION] OnResultToMonitoringInfo : {0}\n StackTrace :\n{1}", ex.Message, ex.StackTrace));
            }

            // A non-OK rescode from the device also lands in the failure branch, even though the
            // XML was still parsed above.
            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.GetMonitoringInfo_OK,
                    Data = monitoringInfo,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                // The failure event sets no Data, so listeners never receive a partial monitoring
                // snapshot.
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.GetMonitoringInfo_Fail,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }

        /// <summary>
        /// Decodes the unit list from the body and returns it in both the OK and the failure event.
        /// Unlike the connection and disk distribution handlers, it does not merge the units into
        /// the cache.
        /// </summary>
        private void OnResultToCheckNasConnection(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER pHeader = packet.PacketHeader;

            var objList = new List<VNP_BASE_UNIT>();
            var videoInfoList = new List<VideoInfo>();
            this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

            if (pHeader.rescode == (int)VNPE_RESPONSE_CODE.eRESULT_OK)
            {
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CheckNasConnection_OK,
                    Data = objList,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
            else
            {
                FireResponse(new DeviceEventArgs()
                {
                    Seq = pHeader.sequence,
                    ResponseCode = ResponseCode.CheckNasConnection_Failed,
                    Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)pHeader.rescode),
                    Data = objList,
                    Command = pHeader.command,
                    SubCommand = pHeader.command_sub
                });
            }
        }
        /// <summary>
        /// Copies the bytes that follow the header into a new array. The length is the smaller of
        /// header.length and the bytes actually present. For example, with a 32-byte header,
        /// PacketStreamLength 232 and header.length 500, 200 bytes are available and 200 are
        /// copied.
        /// </summary>
        private static byte[] GetPacketPayload(Packet<VNP_CMD_HEADER> packet)
        {
            int offset = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
            // Taking the minimum of the declared stream length and the real buffer size keeps the
            // copy inside the array even if PacketStreamLength overstates it.
            long available = System.Math.Min((long)packet.PacketStreamLength, (long)packet.PacketStream.Length) - offset;
            // The comparison is done in long, so header.length is compared without int overflow.
            long length = System.Math.Min((long)packet.PacketHeader.length, available);
            // A zero or negative length, such as a stream shorter than the header, yields an empty
            // array instead of an exception.
            if (length <= 0)
            {
                return new byte[0];
            }

            byte[] pbStream = new byte[length];
            System.Array.Copy(packet.PacketStream, offset, pbStream, 0, pbStream.Length);
            return pbStream;
        }
        #endregion

        #region UpdateObjectList
        /// <summary>
        /// Applies recording state changes to units already in the cache. It returns the cached
        /// instances that changed, so the event can carry the whole unit. Incoming units with no
        /// cached match are skipped and left out of the result.
        /// </summary>
        private List<VNP_BASE_UNIT> UpdateRecordObjectList(List<VNP_BASE_UNIT> objList)
        {
            var evtObjList = new List<VNP_BASE_UNIT>();
            int index;

            lock (_thisLock)
            {
                foreach (var updObj in objList)
                {
                    // A unit is matched by uid, type and sub_type together, so a unit with the
                    // same uid but another sub_type counts as a different object.
                    index = GetObjectIndex(updObj.uid, updObj.type, updObj.sub_type);

                    if (index < 0)
                    {
                        continue;
                    }

                    // 녹화 상태의 변경에 대해서는 전체 객체를 업데이트하지 않고
                    // 녹화 상태 비트만 업데이트 한 뒤, 이를 상위로 올려보낸다.
                    _objList[index].status = updObj.status;

                    // This relies on both the incoming and the cached VD_CAMERA objects being
                    // VNP_CAMERA instances. Otherwise the cast yields null and the assignment
                    // throws inside the lock.
                    if (updObj.type == (int)OBJECT_TYPE.VD_CAMERA)
                    {
                        (_objList[index] as VNP_CAMERA).current_disk = (updObj as VNP_CAMERA).current_disk;
                    }

                    // The returned list holds references to the cached objects themselves. Later
                    // changes to _objList entries are therefore visible through it, until an entry
                    // is replaced.
                    evtObjList.Add(_objList[index]);
                }
            }

            return evtObjList;
        }

        /// <summary>
        /// Merges a unit list into the cache according to each unit's event_type, which is Add,
        /// Remove or Modify. Units with any other event_type are ignored. All work happens under
        /// _thisLock, so readers never see a half-applied batch.
        /// </summary>
        private void UpdateObjectList(List<VNP_BASE_UNIT> objList, List<VideoInfo> videoInfoList)
        {
            lock (_thisLock)
            {
                foreach (var currentObj in objList)
                {
                    if (currentObj.event_type == (uint)ObjectUpdateType.Add)
                    {
                        // For a video unit, each VideoInfo in the batch whose VideoID equals the
                        // unit's uid is appended to the cached video info list.
                        AddObject(currentObj);

                        if (currentObj.type == (int)OBJECT_TYPE.VD_VIDEO)
                        {
                            var retInfos = videoInfoList.FindAll(item => item.VideoID == currentObj.uid);

                            if (retInfos.Count > 0)
                            {
                                this._videoInfoList.AddRange(retInfos);
                            }
                        }
                    }
                    else if (currentObj.event_type == (uint)ObjectUpdateType.Remove)
                    {
                        // If the unit is not cached, nothing is removed, and its child streams or
                        // video info stay untouched.
                        var index = GetObjectIndex(currentObj);

                        if (index >= 0)
                        {
                            // The index is used before RemoveAll below, because RemoveAll shifts
                            // positions and would make the index stale.
                            _objList.RemoveAt(index);

                            if (currentObj.type == (int)OBJECT_TYPE.VD_CAMERA)
                            {
                                // Removing a camera also drops every VD_STREAM whose parent_l_uid
                                // is that camera's uid.
                                this._objList.RemoveAll(obj => obj.parent_l_uid == currentObj.uid && obj.type == (int)OBJECT_TYPE.VD_STREAM);
                            }
                            else if (currentObj.type == (int)OBJECT_TYPE.VD_VIDEO)
                            {
                                // Removing a video drops all of its VideoInfo entries, matched by
                                // VideoID.
                                this._videoInfoList.RemoveAll(item => item.VideoID == currentObj.uid);
                            }
                        }
                    }
                    else if (currentObj.event_type == (uint)ObjectUpdateType.Modify)
                    {
                        // When a modified camera has the SVR_ENABLE status bit set, the cached
                        // camera and its streams are removed instead of replaced. If that camera
                        // is not cached, nothing happens and it is not added. Any other modified
                        // unit replaces the cached entry, or is added when absent.
                        var index = GetObjectIndex(currentObj);

                        // Object가 Disable 상태 테스트
                        if (((currentObj.status & (uint)OBJECT_STATUS.SVR_ENABLE) != 0) && (currentObj.type == (int)OBJECT_TYPE.VD_CAMERA))
                        {
                            if (index >= 0)
                            {
                                // 카메라 비활성화 시, 스트림 목록을 남겨두기 때문에
                                // 스트림에서 nullexception 발생함
                                _objList.RemoveAt(index);
                                // Streams are matched as in the Remove branch: type VD_STREAM with
                                // parent_l_uid equal to the camera's uid.
                                _objList.RemoveAll(obj => obj.parent_l_uid == currentObj.uid && obj.type == (int)OBJECT_TYPE.VD_STREAM);
                            }
                        }
                        else if (index >= 0)
                        {
                            // This swaps in the new instance. References handed out earlier, such
                            // as those returned by UpdateRecordObjectList, keep pointing at the
                            // old object.
                            _objList[index] = currentObj;
                        }
                        else
                        {
                            // Unlike the Add branch, adding here attaches no VideoInfo, even for a
                            // VD_VIDEO unit.
                            AddObject(currentObj);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
