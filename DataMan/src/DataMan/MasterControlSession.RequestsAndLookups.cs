/*
 * Builds master-control requests for this session's socket connection and answers lookups against
 * the cached object list _objList. Each request method fills a VNP_CMD_HEADER with protocol
 * version, request type, command, sub-command, payload length and SessionID. It logs the header
 * and hands header and payload to _socketConnection.BeginSend. Before a storage-server change goes
 * out, the cached cameras are brought in line with that server's camera_activate list and the
 * changed ones are reported in one ObjectEvent. Video settings are first retargeted to the uid of
 * the matching cached video. Lookups search _objList by uid, type, oid or parent links, and
 * GetObject(uint) also drives the parent walks and the video retargeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DataMan.Diagnostics;
using DataMan.Enumerations;
using DataMan.EventArgs;
using DataMan.Structs;
using DataMan.Utility;

namespace DataMan
{
    internal sealed partial class MasterControlSession
    {
        /// <summary>
        /// Sends an object change as an XML payload built by GetXMLHelper. For a storage-server
        /// change, the local camera flags are updated and the event is raised before the request is
        /// sent, so listeners see the new activation state without waiting for any reply.
        /// </summary>
        public void ChangeObject(object obj, byte subType)
        {
            if (subType == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER)
            {
                var storageServer = obj as VNP_NVR;
                if (storageServer != null)
                {
                    // The foreach below casts each entry to VNP_CAMERA, so every camera-type entry
                    // in _objList must be of that class for this loop to run.
                    var cameras = _objList.FindAll(_obj => _obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_CAMERA);
                    if (cameras.Count > 0)
                    {
                        var changedList = new List<VNP_BASE_UNIT>();
                        foreach (VNP_CAMERA camera in cameras)
                        {
                            // Position of this camera's uid in the server's camera_activate array,
                            // or -1 when the uid is not listed.
                            int index = Array.FindIndex(storageServer.camera_activate, item => item == camera.uid);
                            if (index != -1)
                            {
                                // activate_index is one-based: a uid found at slot 0 gives 1, at
                                // slot 4 gives 5. A camera is only queued when its flags actually
                                // differ, so repeating an identical change fires no event.
                                if (camera.is_activated != 1 || camera.activate_index != index + 1)
                                {
                                    camera.is_activated = 1;
                                    camera.activate_index = (byte)(index + 1);
                                    changedList.Add(camera);
                                }
                            }
                            else
                            {
                                // Cameras missing from camera_activate are marked inactive with
                                // index 0; cameras that are already 0/0 are not reported again.
                                if (camera.is_activated != 0 || camera.activate_index != 0)
                                {
                                    camera.is_activated = 0;
                                    camera.activate_index = 0;
                                    changedList.Add(camera);
                                }
                            }
                        }

                        // All changed cameras travel in a single ObjectEvent; nothing is fired
                        // when no camera changed.
                        if (changedList.Count > 0)
                        {
                            FireEvent(new DeviceEventArgs
                                {
                                    EventCode = EventCode.ObjectEvent,
                                    Data = changedList
                                });
                        }
                    }
                }
            }
            // The XML bytes are built for every subType, including a storage server after its
            // cameras were updated above, and the header length is their byte count.
            byte[] bytes = GetXMLHelper(obj, subType).XmlToArray();

            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_CHANGE_OBJECT;
            cmdHeader.command_sub = subType;
            cmdHeader.length = (uint)bytes.Length;
            cmdHeader.session = SessionID;
            cmdHeader.reserved2 = 1;      //server에게 command, command sub, size 만 결정하는 packet일 경우에, sequence값을 0으로 강제 초기화함.
            // The ==1== and ==2== lines bracket the BeginSend call in the debug log with the
            // endpoint, the command name and the header's sequence field; the same pair follows
            // every request in this file.
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
            _socketConnection.BeginSend(cmdHeader, bytes);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Raw-struct variant: objStruct is sent byte for byte as the payload. For a storage server
        /// the bytes are also decoded as VNP_NVR, only to run the same camera activation update as
        /// the XML variant. Unlike that variant, reserved2 is left at its default here.
        /// </summary>
        public void ChangeObject(byte[] objStruct, byte subType)
        {
            if (subType == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER)
            {
                var storageServer =
                    (VNP_NVR) ObjectByteArrayConverter.ByteArrayToObject(objStruct, typeof (VNP_NVR));
                if (storageServer != null)
                {
                    // Camera-type entries that are not VNP_CAMERA are dropped by the as-filter
                    // instead of reaching the loop. The query is lazy, so Count() and the foreach
                    // each run it over _objList again.
                    var cameras = _objList.Where(
                            obj => obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_CAMERA)
                        .Select(obj => new {BaseUnit = obj, camera = obj as VNP_CAMERA} 
                                       ).Where(e => e.camera != null).Select(e=>e.camera);

                    if (cameras.Count()>0)
                    {
                        var changedList = new List<VNP_BASE_UNIT>();
                        foreach (VNP_CAMERA camera in cameras)
                        {
                            int index = Array.FindIndex(storageServer.camera_activate, item => item == camera.uid);
                            if (index != -1)
                            {
                                if (camera.is_activated != 1 || camera.activate_index != index + 1)
                                {
                                    camera.is_activated = 1;
                                    camera.activate_index = (byte) (index + 1);
                                    changedList.Add(camera);
                                }
                            }
                            else
                            {
                                if (camera.is_activated != 0 || camera.activate_index != 0)
                                {
                                    camera.is_activated = 0;
                                    camera.activate_index = 0;
                                    changedList.Add(camera);
                                }
                            }
                        }

                        if (changedList.Count > 0)
                        {
                            FireEvent(new DeviceEventArgs
                            {
                                EventCode = EventCode.ObjectEvent,
                                Data = changedList
                            });
                        }
                    }
                }
            }

            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte) VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte) VNPE_COMMAND_ID.CMD_MASINTF_CHANGE_OBJECT;
            cmdHeader.command_sub = subType;
            // Length comes from the caller's array, so header and body always agree however many
            // bytes are passed.
            cmdHeader.length = (uint) objStruct.Length;
            cmdHeader.session = SessionID;
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
            _socketConnection.BeginSend(cmdHeader, objStruct);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Forwards the caller's bytes unchanged with the Windows-logon command; command_sub is
        /// never set, so it keeps the header's default value.
        /// </summary>
        public void RequestWindowsLogon(byte[] systemSettingStruct)
        {
            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte) VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte) VNPE_COMMAND_ID.CMD_MASINTF_SET_WINDOWS_LOGON;
            cmdHeader.length = (uint) systemSettingStruct.Length;
            cmdHeader.session = SessionID;
            cmdHeader.reserved2 = 1;      //server에게 command, command sub, size 만 결정하는 packet일 경우에, sequence값을 0으로 강제 초기화함.
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);            
            _socketConnection.BeginSend(cmdHeader, systemSettingStruct);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Sends obj with the FTP upload command and the caller's sub-command. The header length is
        /// fixed at the marshalled size of VNP_BACKUP_SCHEDULE whatever T is, so obj must serialize
        /// to that size for header and body to match.
        /// </summary>
        public void TestFTPBackup<T>(T obj, byte subType)
        {
            var vnp_cmd_header = new VNP_CMD_HEADER();
            vnp_cmd_header.majorversion = Constants.MAJOR_VERSION;
            vnp_cmd_header.minorversion = Constants.MINOR_VERSION;
            vnp_cmd_header.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            vnp_cmd_header.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_FTPUPLOAD;
            vnp_cmd_header.command_sub = subType;
            vnp_cmd_header.length = (uint)Marshal.SizeOf(typeof(VNP_BACKUP_SCHEDULE));
            vnp_cmd_header.session = SessionID;
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)vnp_cmd_header.command + ", seq = " + vnp_cmd_header.sequence);    
            _socketConnection.BeginSend(vnp_cmd_header, obj);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)vnp_cmd_header.command + ", seq = " + vnp_cmd_header.sequence);
        }

        /// <summary>
        /// Retargets one video setting from a camera to the cached video that feeds the chosen
        /// source, then sends it as an XML video change.
        /// </summary>
        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
        {
            var camera = GetObject(videoSetting.uid) as VNP_CAMERA;
            if (camera != null)
            {
                // A VideoSource outside the three cases leaves this at 0, so the search below
                // looks for a video whose oid byte 8 is 0.
                byte videoSourceType = 0;
                switch (videoSource)
                {
                    case VideoSource.Live:
                        videoSourceType = camera.live_video_source;
                        break;
                    case VideoSource.Live2:
                        videoSourceType = camera.live_video_source2;
                        break;
                    case VideoSource.Record:
                        videoSourceType = camera.record_video_source;
                        break;
                }

                // Among videos whose physical parent is the camera, the first in list order whose
                // oid byte 8 equals the camera's source byte wins, and its uid replaces
                // videoSetting.uid. Example: record_video_source is 2 and the videos carry 1 and 2
                // at oid[8], so the setting is sent for the second video. If the uid is not a
                // camera, or no video matches, the uid is sent as supplied.
                foreach (
                    VNP_VIDEO video in
                        _objList.Where(obj => obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO && obj.parent_p_uid == camera.uid)
                            .Select(obj => new {BaseUnit = obj, camera = obj as VNP_VIDEO}
                            ).Where(e=> e.camera!=null).Select(e=> e.camera))
                {
                    if (video.oid[8] == videoSourceType)
                    {
                        videoSetting.uid = video.uid;
                        break;
                    }
                }
            }

            // Payload shape: a VIDEO_INFO root holding one VIDEO_SETTING node built from the
            // struct's fields.
            var xmlHelper = new XMLHelper("VIDEO_INFO");
            xmlHelper.BeginNode("VIDEO_SETTING", videoSetting);
            xmlHelper.EndNode();

            byte[] bytes = xmlHelper.XmlToArray();

            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_CHANGE_OBJECT;
            cmdHeader.command_sub = (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO;
            cmdHeader.length = (uint)bytes.Length;
            cmdHeader.session = SessionID;
            cmdHeader.reserved2 = 1;      //server에게 command, command sub, size 만 결정하는 packet일 경우에, sequence값을 0으로 강제 초기화함.

            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);    
            _socketConnection.BeginSend(cmdHeader, bytes);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }
        /// <summary>
        /// Batch raw variant: the array is read as back-to-back VNP_VIDEO_SETTING structs, each
        /// retargeted like the single version and written back in place before the whole array is
        /// sent.
        /// </summary>
        public void ChangeVideoSettings(byte[] videoSettingStructs, VideoSource source)
        {
            // Integer division sets the struct count. With a 40-byte struct and a 100-byte array,
            // slots at offsets 0 and 40 are processed. The last 20 bytes are never decoded, but
            // they are still sent because the header length uses the whole array.
            int structCnt = videoSettingStructs.Length/Marshal.SizeOf(typeof (VNP_VIDEO_SETTING));
            if (structCnt > 0)
            {
                for (int i = 0; i < structCnt; i++)
                {
                    // Each struct is decoded from its own offset, size times i, so slot 1 of a
                    // 40-byte struct starts at byte 40.
                    var videoSetting =
                        (VNP_VIDEO_SETTING)
                        ObjectByteArrayConverter.ByteArrayToObject(videoSettingStructs,
                                                                   Marshal.SizeOf(typeof (VNP_VIDEO_SETTING))*i,
                                                                   typeof (VNP_VIDEO_SETTING));

                    var camera = GetObject(videoSetting.uid) as VNP_CAMERA;
                    if (camera != null)
                    {
                        byte videoSourceType;
                        switch (source)
                        {
                            case VideoSource.Live:
                                videoSourceType = camera.live_video_source;
                                break;
                            case VideoSource.Live2:
                                videoSourceType = camera.live_video_source2;
                                break;
                            case VideoSource.Record:
                                videoSourceType = camera.record_video_source;
                                break;
                            // An unknown source skips this slot entirely, so its bytes go out
                            // unchanged.
                            default:
                                continue;
                        }

                        foreach (
                            VNP_VIDEO video in
                                _objList.Where(obj => obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO && obj.parent_p_uid == camera.uid)
                                    .Select(obj => new {BaseUnit = obj, camera = obj as VNP_VIDEO}
                                    ).Where(e => e.camera != null).Select(e => e.camera))
                        {
                            if (video.oid[8] == videoSourceType)
                            {
                                videoSetting.uid = video.uid;
                                break;
                            }
                        }

                        // Writes the possibly retargeted struct back into the same slot of
                        // videoSettingStructs, which is the buffer sent below. Slots whose uid is
                        // not a camera are not rewritten.
                        ObjectByteArrayConverter.ObjectToByteArray(videoSetting, ref videoSettingStructs,
                                                                   Marshal.SizeOf(typeof (VNP_VIDEO_SETTING))*i);
                    }
                }
            }
            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_CHANGE_OBJECT;
            cmdHeader.command_sub = (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO;
            cmdHeader.length = (uint) videoSettingStructs.Length;
            cmdHeader.session = SessionID;
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);    
            _socketConnection.BeginSend(cmdHeader, videoSettingStructs);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Asks the server for every object type. The header carries no body, so length is 0 and
        /// the payload-less BeginSend overload is used. The caller chooses the sequence number.
        /// </summary>
        public void RequestObjectList(ushort seq)
        {
            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_GET_OBJECT;
            cmdHeader.command_sub = (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_ALL;
            cmdHeader.length = 0;
            cmdHeader.session = SessionID;
            cmdHeader.reserved2 = 1;      //server에게 command, command sub, size 만 결정하는 packet일 경우에, sequence값을 0으로 강제 초기화함.
            cmdHeader.sequence = seq;
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);    
            _socketConnection.BeginSend(cmdHeader);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Finds a cached object by uid alone, skipping the index entry types and the two PURE4700
        /// entry types listed in the filter. An entry of those types that shares a uid is therefore
        /// never returned.
        /// </summary>
        public VNP_BASE_UNIT GetObject(uint objectID)
        {
            try
            {
                // List.Find returns the first match in list order, or null when nothing matches.
                return _objList.Find(item => item.uid == objectID && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_EVENT_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_SENSOR_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_TEXT_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_DIDO_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PTZ_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_WIPER_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_HEATER_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_IDF_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VVI_INDEX
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700_SENSOR
                   && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700_PTZ); //SetupLib 전용으로 존재하는 타입
            }
            catch
            {
                // Any exception during the search is reported the same way as "not found".
                return null;
            }
        }

        /// <summary>
        /// Exact lookup on uid, type and sub_type with no excluded types, so it can return entries
        /// that GetObject(uint) skips; null when absent.
        /// </summary>
        public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType)
        {
            return _objList.Find(item => item.uid == objectID && item.type == type && item.sub_type == subType);
        }

        /// <summary>
        /// Finds an object by comparing its oid bytes with objectID2, scanning _objList in order.
        /// Only storage servers, the four device types, cameras, videos, alarm inputs and alarm
        /// outputs are compared; every other type is passed over, and null comes back when none
        /// matches.
        /// </summary>
        public VNP_BASE_UNIT GetObject(byte[] objectID2)
        {
            foreach (VNP_BASE_UNIT obj in _objList)
            {
                // Each type branch casts to its own class before comparing oid. An entry whose
                // class does not fit its type fails the cast and is skipped rather than compared.
                if (obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER)
                {
                    var storageServer = obj as VNP_NVR;
                    if (storageServer != null && BufferManipulations.CompareByteArrays(storageServer.oid, objectID2))
                        return storageServer;
                }
                else if(obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_DEVICE || obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_NDVR
                    || obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_ENCODER || obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700)
                {
                    var device = obj as VNP_DEVICE;
                    if (device != null && BufferManipulations.CompareByteArrays(device.oid, objectID2))
                        return device;
                }
                else if (obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_CAMERA)
                {
                    var camera = obj as VNP_CAMERA;
                    if (camera != null && BufferManipulations.CompareByteArrays(camera.oid, objectID2))
                        return camera;
                }
                else if (obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO)
                {
                    var video = obj as VNP_VIDEO;
                    if (video != null && BufferManipulations.CompareByteArrays(video.oid, objectID2))
                        return video;
                }
                else if (obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_ALARM_IN)
                {
                    var alarmidevice = obj as VNP_ALARM_IN;
                    if (alarmidevice != null && BufferManipulations.CompareByteArrays(alarmidevice.oid, objectID2))
                        return alarmidevice;
                }
                else if (obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_ALARM_OUT)
                {
                    var aloutdevice = obj as VNP_ALARM_OUT;
                    if (aloutdevice != null && BufferManipulations.CompareByteArrays(aloutdevice.oid, objectID2))
                        return aloutdevice;
                }
            }
            return null;
        }

        /// <summary>
        /// Sends a user-group change whose payload is the marshalled VNP_USER followed by the ids
        /// of the cameras this group may use.
        /// </summary>
        public void ChangeUserGroup(VNP_USER user, List<uint> authCamera)
        {
            int structSize = Marshal.SizeOf(typeof(VNP_USER));
            // Buffer size is the struct size plus four bytes per camera id; three cameras add 12
            // bytes.
            var bytes = new byte[structSize + (authCamera.Count * 4)];

            // The count is set before marshalling, so the struct's auth_cam_count matches the ids
            // appended after it.
            user.auth_cam_count = (uint)authCamera.Count;
            ObjectByteArrayConverter.ObjectToByteArray(user, ref bytes);

            int index = structSize;
            foreach (uint id in authCamera)
            {
                // Ids are written low byte first: 0x01020304 becomes 04 03 02 01.
                bytes[index] = (byte)(id & 0xFF);
                bytes[index+1] = (byte)((id >> 8) & 0xFF);
                bytes[index+2] = (byte)((id >> 16) & 0xFF);
                bytes[index+3] = (byte)((id >> 24) & 0xFF);
                index += 4;
            }

            var cmdHeader = new VNP_CMD_HEADER();
            cmdHeader.majorversion = Constants.MAJOR_VERSION;
            cmdHeader.minorversion = Constants.MINOR_VERSION;
            cmdHeader.type = (byte)VNPE_PACKET_TYPE.VNPE_PACKET_TYPE_REQUEST;
            cmdHeader.command = (byte)VNPE_COMMAND_ID.CMD_MASINTF_CHANGE_OBJECT;
            cmdHeader.command_sub = (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_USER_GROUP;
            cmdHeader.length = (uint)bytes.Length;
            cmdHeader.session = SessionID;
            SolralixDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);    
            _socketConnection.BeginSend(cmdHeader, bytes);
            SolralixDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)cmdHeader.command + ", seq = " + cmdHeader.sequence);
        }

        /// <summary>
        /// Index counterpart of GetObject(uint) with the same excluded types. There is no try/catch
        /// here, and -1 means not found.
        /// </summary>
        private int GetObjectIndex(uint objectID)
        {
            return _objList.FindIndex(item => item.uid == objectID && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_EVENT_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_SENSOR_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_TEXT_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_DIDO_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PTZ_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_WIPER_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_HEATER_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_IDF_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VVI_INDEX
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700_SENSOR
                && item.type != (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700_PTZ); //SetupLib 전용으로 존재하는 타입
        }

        /// <summary>
        /// Index of the exact uid, type and sub_type match, or -1.
        /// </summary>
        private int GetObjectIndex(uint objectID, byte type, byte subType)
        {
            return _objList.FindIndex(item => item.uid == objectID && item.type == type && item.sub_type == subType);
        }

        private int GetObjectIndex(VNP_BASE_UNIT obj)
        {
            // COM_INDEX entries must also match parent_l_uid, so entries of this type that share
            // uid, type and sub_type under different logical parents stay distinct.
            if(obj.type == (byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_COM_INDEX)
                return _objList.FindIndex(item => item.uid == obj.uid && item.parent_l_uid == obj.parent_l_uid && item.type == obj.type && item.sub_type == obj.sub_type);
            return _objList.FindIndex(item => item.uid == obj.uid && item.type == obj.type && item.sub_type == obj.sub_type);
        }


        /// <summary>
        /// Walks up parent_p_uid links from the object itself and returns the first video device,
        /// NDVR, video encoder or PURE4700 found. A device uid therefore returns the device itself.
        /// A video resolves through its camera to the owning device.
        /// </summary>
        public VNP_BASE_UNIT GetContainingDevice(uint objectID)
        {
            VNP_BASE_UNIT obj = GetObject(objectID);
            while (obj != null)
            {
                if (obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_DEVICE)
                    || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_NDVR)
                    || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_ENCODER)
                    || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700))
                    return obj;
                // Each step uses GetObject(uint), so the walk ends with null when a parent uid is
                // missing or belongs only to an excluded type.
                obj = GetObject(obj.parent_p_uid);
            }
            return null;
        }

        /// <summary>
        /// First storage-server entry in list order. The result is null when there is none, or when
        /// that entry is not a VNP_NVR.
        /// </summary>
        public VNP_NVR GetNVR()
        {
            return _objList.Find(obj => obj.type == (byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER) as VNP_NVR;
        }

        /// <summary>
        /// Same upward walk as GetContainingDevice, stopping at the first storage server, including
        /// the starting object itself.
        /// </summary>
        public VNP_BASE_UNIT GetContainingStorageServer(uint objectID)
        {
            VNP_BASE_UNIT obj = GetObject(objectID);
            while (obj != null)
            {
                if (obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER))
                    return obj;
                obj = GetObject(obj.parent_p_uid);
            }
            return null;
        }

        /// <summary>
        /// FindAll returns a new list, which is empty when no storage server is cached.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllStorageServers()
        {
            return _objList.FindAll(obj => obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_STORAGE_SERVER));
        }

        public List<VNP_BASE_UNIT> GetAllDevices()
        {
            // The filter and copy run while holding _thisLock, and ToList hands the caller its own
            // list of the four device types.
            lock (_thisLock)
            {
                return _objList.Where(obj => obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_DEVICE)
                                             || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_NDVR)
                                             || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO_ENCODER)
                                             || obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_PURE4700)).
                    ToList();
            }

        }
        /// <summary>
        /// Every cached camera, whatever its parent.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllCameras()
        {
            return _objList.FindAll(obj => obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_CAMERA));
        }
        /// <summary>
        /// Only direct children: cameras whose physical parent uid equals deviceID.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllCameras(uint deviceID)
        {
            return _objList.Where(obj => obj.parent_p_uid == deviceID && obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_CAMERA)).ToList();
        }
        /// <summary>
        /// Videos whose physical parent uid equals cameraID; empty list when none.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllVideos(uint cameraID)
        {
            return _objList.FindAll(obj => obj.parent_p_uid == cameraID && obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_VIDEO));
        }

        /// <summary>
        /// First NTP server entry, or null when none is cached.
        /// </summary>
        public VNP_BASE_UNIT GetNtpServer()
        {
            return _objList.Find(obj => obj.type == ((byte) VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_NTP_SERVER));
        }

        /// <summary>
        /// Alarm inputs whose physical parent uid equals deviceID.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint deviceID)
        {
            return _objList.FindAll(obj => obj.parent_p_uid == deviceID && obj.type == ((byte)VNPE_ITEM_TYPE.SERVER_ITEM_TYPE_ALARM_IN));
        }

        /// <summary>
        /// Looks up the camera ids kept in authCamera for a user group. Any failure of the lookup,
        /// such as an unknown group uid, returns a fresh empty list instead of throwing.
        /// </summary>
        public List<uint> GetAllAuthCamera(uint userGroupUID)
        {
            try
            {
                return authCamera[userGroupUID];
            }
            catch
            {
                return new List<uint>();
            }
        }
    }
}
