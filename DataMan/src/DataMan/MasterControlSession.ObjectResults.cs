/*
 * Turns the device's replies to object create, delete and change requests into updates of the
 * session's cached state and into response events for listeners. Each handler reads the reply
 * header and parses the body that follows it with ParseList into a list of base units and a list
 * of video info. Depending on the result code, it then passes both lists to UpdateObjectList and
 * calls FireResponse with the header's sequence, so the reply can be matched to its request. The
 * authCamera dictionary, keyed by user uid, holds the camera uids each user may access; authorize
 * replies rewrite it and user deletions prune it. The change handler without disk data edits
 * _objList directly under _thisLock instead of going through UpdateObjectList.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DataMan.Structs;
using DataMan.Enumerations;
using DataMan.Network;

using DataMan.EventArgs;

namespace DataMan
{
    internal sealed partial class MasterControlSession : ControlSession
    {
        #region Result Series

        /// <summary>
        /// Handles the reply to a create request. Only a successful reply has its body parsed and
        /// applied. Every failure code just raises CreateObject_Failed with a Description chosen
        /// from the result code, so a failed create leaves both the object list and authCamera
        /// untouched.
        /// </summary>
        private void OnResultToCreateObject(Packet<VNP_CMD_HEADER> packet)
        {
            // The header is read once, and its sequence, command and command_sub are copied into
            // every event so a listener can pair the reply with the request it sent.
            var header = packet.PacketHeader;
            // Parsing, the permission update and UpdateObjectList all sit inside this branch, so
            // none of them run for a failure code.
            if (header.rescode == (int)ErrorCode.GEN_RESULT_OK)
            {
                // 해당 object로 새로 추가될 목록
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                // Both lists start empty and ParseList fills them through ref. An empty body
                // therefore yields empty lists, and the update and event below still run with
                // nothing to add.
                List<VideoInfo> videoInfoList = new List<VideoInfo>();

                // The body starts right after the fixed header, so the offset is the header's
                // marshalled size and the length is whatever remains. For example, a 100-byte
                // stream with a 32-byte header is parsed as 68 bytes starting at offset 32.
                this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                /*
                    Slave 계정 생성시 카메라 접근에 대한 권한
                 */
                if (header.command_sub == 10)
                {
                    // The first user object in the reply is taken as the owner of every authorize
                    // entry in the same reply. Its uid is the dictionary key below, so the reply
                    // is expected to carry a user for this sub-command.
                    VNP_BASE_UNIT _user = objList.Find(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER);
                    // Collects the uids of all authorize entries. The query is lazy and runs only
                    // when AddRange or ToList consumes it; it reads objList, not the list being
                    // cleared.
                    IEnumerable<uint> authorize = objList
                        .Where(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER_AUTHORIZE)
                        .Select(obj => obj.uid);

                    // A known user's list is replaced rather than merged. If user 7 held cameras 1
                    // and 2 and the reply lists 3 and 4, the entry ends up holding only 3 and 4.
                    if (authCamera.ContainsKey(_user.uid))
                    {
                        // Clearing and refilling keeps the same list instance in the dictionary,
                        // so anything else holding that list sees the new contents.
                        authCamera[_user.uid].Clear();
                        authCamera[_user.uid].AddRange(authorize);
                    }
                    else
                    {
                        // A user seen for the first time gets a new list. If the reply has no
                        // authorize entries, that list is empty, but the user is still recorded.
                        authCamera.Add(_user.uid, authorize.ToList());
                    }
                }

                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_OK, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_USER_NOT_EXIST) // 사용자가 존재하지 않을 때
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UserNotFound, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WRONG_PASSWORD) // 비밀번호가 일치하지 않을 때
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.PasswordInvalid, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_EXCEED_USER) // 최대 사용자 수를 초과했을 때
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UserCountExceeded, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DUPLICATE_USER) // 해당 사용자가 이미 접속했을 때
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UserAlreadyConnected, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DATA_NOT_EXIST) // 해당 object가 존재하지 않는 경우
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.ObjectNotExist, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_CONNECTED) // 장비와 연결되지 않은 경우
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.NotConnected, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_ALLOW) // 허용되지 않은 명령인 경우
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.NetworkError, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WRONG_PARAM) // 올바르지 않은 파라미터 인 경우
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.ParameterInvalid, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_PROTOCOL_VERSION_MISMATCH) // 모델이 일치하지 않을 경우
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DeviceModelMismatch, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_SENSOR_IP_CHANGED) // 동일한 IP가 중복 등록되었음
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DuplicateAddressesNotAllowed, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_ALREADY_EXIST_SAME_NAME) // 동일한 표시이름이 존재함
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DuplicateNamesNotAllowed, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DUPLICATE_OBJECT) // 동일한 object가 이미 존재함
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DuplicateItemEncountered, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DB_OPERATION_FAIL) // DB 처리 오류
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DBError, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_OWNED_OBJECT) // 생성/편집 권한이 없는 object 요청 발행
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UnauthorizedUserAccount, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DEVICE_FULL) // 장비가 full
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.DeviceFull, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_USER_GROUP_FULL) // 동일접속자 그룹 개수 full
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UserGroupFull, Command = header.command, SubCommand = header.command_sub });
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_USER_FULL) // 동일접속자수 full
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Description = Description.UserFull, Command = header.command, SubCommand = header.command_sub });
            else // 기타
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.CreateObject_Failed, Command = header.command, SubCommand = header.command_sub });
        }

        /// <summary>
        /// Handles the reply to a delete request. Unlike create, the body is parsed and the
        /// permission and camera-activation cleanup below runs before the result code is checked.
        /// Those changes therefore take effect even when the delete is reported as failed; only the
        /// object list update is limited to a successful reply.
        /// </summary>
        private void OnResultToDeleteObject(Packet<VNP_CMD_HEADER> packet)
        {
            var header = packet.PacketHeader;

            // 해당 object로 새로 추가될 목록
            List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
            // ParseList fills this through ref. The parsed objects are also sent as Data in every
            // outcome event, failures included.
            List<VideoInfo> videoInfoList = new List<VideoInfo>();

            // Same parsing as in the create handler: the body starts after the marshalled header
            // size and runs to the end of the stream.
            this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

            // Any user object in a delete reply drops that user's camera permissions. A uid not
            // present in authCamera fails the ContainsKey check, so unknown or repeated uids
            // change nothing.
            List<VNP_BASE_UNIT> userList = objList.FindAll(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER);
            if (userList.Count > 0)
            {
                foreach (var _userItem in userList)
                {
                    if (authCamera.ContainsKey(_userItem.uid))
                        authCamera.Remove(_userItem.uid);
                }
            }

            // Only cameras reported with the disconnected event type lose their activation slot;
            // cameras with any other event type keep it.
            List<VNP_BASE_UNIT> disconnCam = objList.FindAll((obj) => obj.type == (int)DM_OBJECT.DM_OBJ_CAMERA && obj.event_type == (int)DM_EVENT_TYPE.DM_EVENT_DISCONNECTED);

            if (disconnCam.Count > 0)
            {
                foreach (var camera in disconnCam)
                {
                    // The containing server is looked up by camera uid. The as cast yields null
                    // when the result is not a VNP_NVR, and such cameras are skipped.
                    VNP_NVR nvr = this.GetContainingStorageServer(camera.uid) as VNP_NVR;

                    if (nvr != null)
                    {
                        // The camera's uid is searched for in the recorder's activation array. Its
                        // slot is set to 0 rather than removed, so the array keeps its length and
                        // the other cameras keep their positions. For example, [3, 9, 12] with
                        // camera 9 becomes [3, 0, 12].
                        int idx = Array.FindIndex(nvr.camera_activate, (uint item) => { return item == camera.uid; });
                        // FindIndex returns -1 when the uid is not in the array, and the array is
                        // then left as it is.
                        if (idx != -1)
                        {
                            nvr.camera_activate[idx] = 0;
                        }
                    }
                }
            }

            // Only a successful reply updates the cached object list. The two failure outcomes
            // still pass the parsed objects as Data so the listener can see what the reply named.
            if (header.rescode == (int)ErrorCode.GEN_RESULT_OK)
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeleteObject_OK, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NO_ADMIN_CAMERA)
            {
                // The no-admin-camera code is the only failure given its own Description. Every
                // other code falls to the generic failure, which has no Description.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeleteObject_Failed, Data = objList, Description = Description.CameraAuthority, Command = header.command, SubCommand = header.command_sub });
            }
            else // 기타
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.DeleteObject_Failed, Data = objList, Command = header.command, SubCommand = header.command_sub });
        }

        /// <summary>
        /// Applies a successful change reply to the cached cameras while keeping each camera's
        /// current_disk from the cached copy, so the reply cannot overwrite disk data. Nothing is
        /// raised for a reply with any other result code. The OK event carries no Command or
        /// SubCommand.
        /// </summary>
        private void OnResultToChangeObject_NoDisk(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            // The body is parsed only for a successful reply, so a failure touches neither
            // _objList nor any listener.
            if (header.rescode == (int)ErrorCode.GEN_RESULT_OK)
            {
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> videoInfoList = new List<VideoInfo>();

                this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                // Only camera objects drive the update. Video objects in the reply are reached
                // through their parent_l_uid while each camera is handled.
                List<VNP_BASE_UNIT> camera = objList.FindAll(obj => obj.type == (int)DM_OBJECT.DM_OBJ_CAMERA);
                
                // Each camera changes _objList in several steps (replace, remove videos, add
                // videos), and the lock keeps those steps together. The event is raised after the
                // lock is released.
                lock (_thisLock)
                {
                    foreach (var ch in camera)
                    {
                        // Connected and disconnected events leave the cache alone. Of the
                        // remaining event types, only update is applied, and any other type is
                        // skipped.
                        if (ch.event_type == (int)DM_EVENT_TYPE.DM_EVENT_CONNECTED || ch.event_type == (int)DM_EVENT_TYPE.DM_EVENT_DISCONNECTED)
                            continue;

                        if (ch.event_type == (int)DM_EVENT_TYPE.DM_EVENT_UPDATE)
                        {
                            // GetObjectIndex finds the cached entry by uid, type and sub type.
                            int idx = GetObjectIndex(ch.uid, ch.type, ch.sub_type);
                            // A negative index means the camera is not cached. The reply entry is
                            // then ignored, not added.
                            if (idx >= 0)
                            {
                                // ch is a reference to the parsed object, so writing current_disk
                                // through the cast changes the same object that the next line
                                // stores into _objList. This carries the cached disk value over.
                                if (ch.type == (int)DM_OBJECT.DM_OBJ_CAMERA)
                                    ((VNP_CAMERA)ch).current_disk = ((VNP_CAMERA)_objList[idx]).current_disk;
                                // The parsed camera replaces the cached one in place and keeps its
                                // position in the list.
                                _objList[idx] = ch;

                                // The camera's video children are swapped wholesale: every cached
                                // video whose parent_l_uid is the camera's uid is removed, and the
                                // videos from the reply are appended. If camera 5 had videos A and
                                // B cached and the reply lists only C, the cache afterwards holds
                                // just C for camera 5.
                                _objList.RemoveAll(obj => obj.parent_l_uid == ch.uid && obj.type == (int)DM_OBJECT.DM_OBJ_VIDEO);
                                List<VNP_BASE_UNIT> newSensor = objList.FindAll(obj => obj.parent_l_uid == ch.uid && obj.type == (int)DM_OBJECT.DM_OBJ_VIDEO);
                                // New videos go to the end of _objList, not next to their camera.
                                this._objList.AddRange(newSensor);
                            }
                        }
                    }
                }
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_OK, Data = objList });
            }
        }

        /// <summary>
        /// Handles the reply to a change request. The body is parsed before the result code is
        /// checked. Most outcomes, failures included, still call UpdateObjectList with the parsed
        /// objects before raising the event. The disk, camera-authority, server, model and
        /// MAC-conflict codes raise ChangeObject_Failed without updating.
        /// </summary>
        private void OnResultToChangeObject(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
            List<VideoInfo> videoInfoList = new List<VideoInfo>();

            // Same parsing as the other handlers: from the end of the marshalled header to the end
            // of the stream.
            this.ParseList(ref objList, ref videoInfoList, packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

            // Permissions are replaced before rescode is checked, so an authorize reply that holds
            // a user updates authCamera whatever the result. As with create, the first user in the
            // reply owns the listed cameras, and its previous list is fully replaced.
            if (header.command_sub == (int)DM_SUB_CMD.DM_SUB_CMD_USER_AUTHORIZE
                && objList.Exists(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER))
            {
                VNP_BASE_UNIT _user = objList.Find(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER);
                // Gathers the uids of every authorize entry in the reply; these become the user's
                // complete camera list below.
                IEnumerable<uint> authorize = objList
                    .Where(obj => obj.type == (int)DM_OBJECT.DM_OBJ_USER_AUTHORIZE)
                    .Select(obj => obj.uid);

                if (authCamera.ContainsKey(_user.uid))
                {
                    authCamera[_user.uid].Clear();
                    authCamera[_user.uid].AddRange(authorize);
                }
                else
                {
                    authCamera.Add(_user.uid, authorize.ToList());
                }
            }
            
            // Each result code maps to one outcome. OK and DHCP enable are both reported as
            // ChangeObject_OK, but the DHCP event carries no Command or SubCommand. A code that
            // matches no branch falls to the generic failure, which updates the list and raises
            // the event with no Description.
            if (header.rescode == (int)ErrorCode.GEN_RESULT_OK)
            {
                // object 목록 업데이트
                this.UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                this.FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_OK, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DHCP_ENABLE)
            {
                // object 목록 업데이트
                this.UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                this.FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_OK, Data = objList });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_USER_NOT_EXIST) // 사용자가 존재하지 않을 때
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.UserNotFound, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WRONG_PASSWORD) // 비밀번호가 일치하지 않을 때
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.PasswordInvalid, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_EXCEED_USER) // 최대 사용자 수를 초과했을 때
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.UserCountExceeded, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_PROTOCOL_VERSION_MISMATCH) // 모델이 일치하지 않을 경우
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DeviceModelMismatch, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_MAC_MISMATCH)
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.MacMismatch, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_FAIL_TO_SEND) // 메시지 전송 실패
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.FailedToSend, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_FAIL_TO_RECV) // 메시지 수신 실패
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.FailedToReceive, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DATA_NOT_EXIST) // 해당 object가 존재하지 않는 경우
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.ObjectNotExist, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_CONNECTED) // 장비와 연결되지 않은 경우 
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                foreach (var obj in objList)
                {
                    // Under not-connected, one event is raised per parsed object of a matching
                    // type rather than one per reply. Recorder, camera and type-65 objects raise
                    // NotConnected, DDNS objects raise DDNSConnectionRefused, and other types
                    // raise nothing. So a reply with two such objects raises two events, and a
                    // reply with none raises no event. Each event carries the whole objList as
                    // Data.
                    if (obj.type == 65 ||
                        obj.type == (int)DM_OBJECT.DM_OBJ_NVR || obj.type == (int)DM_OBJECT.DM_OBJ_DVR || obj.type == (int)DM_OBJECT.DM_OBJ_IPCAMERA)
                        FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.NotConnected, Data = objList, Command = header.command, SubCommand = header.command_sub });
                    else if (obj.type == (int)DM_OBJECT.DM_OBJ_DDNS)
                        FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DDNSConnectionRefused, Data = objList, Command = header.command, SubCommand = header.command_sub });
                }
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_ALLOW) // 허용되지 않은 명령인 경우
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.NetworkError, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WRONG_PARAM) // 올바르지 않은 파라미터 인 경우
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.ParameterInvalid, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_SENSOR_IP_CHANGED) // 동일한 IP가 중복 등록되었음
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DuplicateAddressesNotAllowed, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DB_OPERATION_FAIL) // DB 처리 오류
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DBError, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_OWNED_OBJECT) // 생성/편집 권한이 없는 object 요청 발행
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.UnauthorizedUserAccount, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_BAN_USER) // 강제 퇴장된 계정으로 요청 발행
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.BannedUserAccount, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_ALREADY_EXIST_SAME_NAME) // 동일한 표시이름이 존재함
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DuplicateNamesNotAllowed, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DUPLICATE_OBJECT) // 동일한 object가 이미 존재함
            {
                // For the extend-lane and remote-view sub-commands, this code neither updates the
                // object list nor raises any event, so no response carries this sequence number.
                // Every other sub-command is handled as a normal duplicate failure.
                if (header.command_sub == (int)DM_SUB_CMD.DM_SUB_CMD_CAMERA_EXTENDLANE || header.command_sub == (int)DM_SUB_CMD.DM_SUB_CMD_REMOTE_VIEW)
                {
                    /*
                        해당 라인이 이미 생성 되어 있는 경우 
                        DM 인식 오류로 보이며, 오류 코드는 우선 무시하도록 함.
                    */
                }
                else
                {
                    // object 목록 업데이트
                    UpdateObjectList(objList, videoInfoList, header.command_sub);

                    // response 이벤트
                    FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DuplicateItemEncountered, Data = objList, Command = header.command, SubCommand = header.command_sub });
                }
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WINDOWS_LOGON_FAILED) // 윈도우 로그온 실패
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.WindowsLogonFailed, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_OK_SHOULD_BE_RESTARTED)
            {
                // A restart-needed result counts as success: the parsed objects are applied and
                // the event is ChangeObject_OK, with UseSystemRestart attached as the Description.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_OK, Description = Description.UseSystemRestart, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_MIN_DISK_SPACE_INSUFFICIENT)
            {
                // From here on, the disk, authority, server, model and MAC failures leave the
                // cached object list as it was. They only report the failure, with the parsed
                // objects as Data.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.MinDiskSpaceInsufficient, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if(header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WARN_DISK_NO_MORE_FREE_SPACE)
            {
                // Disk space exhaustion gets a Description separate from the minimum-space
                // shortfall above, so a listener can tell the two apart.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.DiskNoMoreFreeSpace, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WARN_INVALID_DRIVE_PATH)
            {
                // Each drive path kind (local drive, USB disk, network drive) maps to its own
                // Description.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.InvalidDrivePath, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WARN_USB_HDD)
            {
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.InvalidUSBHDDPath, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_WARN_INVALID_NETWORK_DRIVE)
            {
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.InvalidNetworkDrivePath, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NO_ADMIN_CAMERA)
            {
                // The same authority code also appears in the delete handler, with the same
                // CameraAuthority Description.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.CameraAuthority, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_BAD_SERVER)
            {
                // The bad-server code is reported with the IPOLISDDNSIDNotFound Description.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.IPOLISDDNSIDNotFound, Data = objList, Command = header.command, SubCommand = header.command_sub });

            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_NOT_SUPPORTED_MODEL)
            {
                // This event carries no Command or SubCommand, unlike most failures, so those
                // fields stay at whatever DeviceEventArgs defaults to.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.NotSupportModel, Data = objList});
            }
            else if (header.rescode == (int)ErrorCode.GEN_RESULT_ERR_DUPLICATE_MAC)
            {
                // A MAC conflict is reported with MacConflicted. This is a different code and
                // Description from the MAC mismatch branch higher up, which also updates the list.
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Description = Description.MacConflicted, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
            else // 기타
            {
                // object 목록 업데이트
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                // response 이벤트
                FireResponse(new DeviceEventArgs() { Seq = header.sequence, ResponseCode = ResponseCode.ChangeObject_Failed, Data = objList, Command = header.command, SubCommand = header.command_sub });
            }
        }

        /// <summary>
        /// 비디오 설정 변경 결과 응답 이벤트
        /// </summary>
        /// <param name="packet"></param>
        private void OnResultToChangeVideoSettings(Packet<VNP_CMD_HEADER> packet)
        {
            // The video settings reply is not parsed beyond its header. Only the result code is
            // read.
            VNP_CMD_HEADER header = packet.PacketHeader;
            // The outcome is binary: OK maps to ChangeVideoSettings_OK, and every other code,
            // whatever its meaning, maps to ChangeVideoSettings_Failed with no Description.
            var args = new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = header.rescode == (int)ErrorCode.GEN_RESULT_OK ?
                    ResponseCode.ChangeVideoSettings_OK : ResponseCode.ChangeVideoSettings_Failed,
                Command = header.command,
                SubCommand = header.command_sub
            };
            
            // The event is raised without touching _objList or authCamera, so a change of video
            // settings is not reflected in the cached object list.
            FireResponse(args);
        }
        #endregion
    }
}
