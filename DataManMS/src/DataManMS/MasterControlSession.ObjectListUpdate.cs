/*
 * Applies an incremental change set from a received object list to the session's cached
 * `_objList`, choosing the handling from a sub-command byte. Before dispatch, each incoming camera
 * record that is already stored takes its `current_disk` from the stored copy. Each handled branch
 * filters the incoming list down to one top-level object type and takes `_thisLock`. For every
 * matching item it then adds, removes or replaces the stored entry according to `event_type`,
 * together with the child records tied to it by `uid` or `parent_l_uid`. Holiday and unrecognised
 * sub-commands are handed to the two-argument `UpdateObjectList` overload, which is also the only
 * place `videoInfoList` is used.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.Exceptions;
using DataManMS.PropertyClass;
using DataManMS.Structs;
using DataManXML.DataMaster;
using DataManXML.Schedule;
using DataManXML.Collections;
using DataManXML.Files;
using System.Text;

namespace DataManMS
{
    sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// `objList` carries the received records, each flagged with an `event_type`; it may mix
        /// top-level objects and their children. `subType` is cast to `VNPE_SUB_COMMAND_ID` to pick
        /// the branch, and any value without its own case goes to the default branch.
        /// </summary>
        void UpdateObjectList(List<VNP_BASE_UNIT> objList, List<VideoInfo> videoInfoList, byte subType)
        {            
            #region 녹화 백업관리에서 데몬 재시작 인해 용량이 갱신이 안되는 버그를 수정하기 위해 추가
            // Runs for every sub-command, before the switch. An incoming camera whose `uid`,
            // `type` and `sub_type` match a stored one gets the stored `current_disk` written into
            // it. When the update branch later puts the incoming object into `_objList`, the
            // stored disk value survives. Example: stored camera uid 5 has current_disk D, and
            // incoming uid 5 carries a different value; after this loop the incoming object holds
            // D.
            foreach (var buf in objList)
            {
                if (buf.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_CAMERA)
                {
                    // `GetObjectIndex` matches on `uid`, `type` and `sub_type` together. A
                    // negative result means nothing is stored, and the incoming camera is left
                    // unchanged.
                    int index = this.GetObjectIndex(buf.uid, buf.type, buf.sub_type);
                    if (index >= 0)
                    {
                        (buf as VNP_CAMERA).current_disk = (this._objList[index] as VNP_CAMERA).current_disk;
                    }
                }
            }
            #endregion

            // Each case below handles one object family; everything not listed falls through to
            // the default.
            switch ((VNPE_SUB_COMMAND_ID)subType)
            {
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE:
                    {
                        // Only top-level schedules drive the loop. Their weekly entries travel in
                        // the same `objList` and are picked up per parent by matching
                        // `parent_l_uid` against the schedule's `uid`.
                        var ScheduleList = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE);
                        // All reads and writes of `_objList` in this branch happen while
                        // `_thisLock` is held, for the whole batch.
                        lock (this._thisLock)
                        {
                            foreach (var schedule in ScheduleList)
                            {
                                // An `event_type` other than add, delete or update leaves the
                                // schedule and its weekly entries untouched.
                                if (schedule.event_type == (byte)VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                                {
                                    // The add path does not call `GetObjectIndex` first; it passes
                                    // the schedule straight to `AddObject`.
                                    this.AddObject(schedule);

                                    // The casts assume every item of schedule type is a
                                    // `VNP_SCHEDULE`. The guid bytes are turned into text with the
                                    // platform default encoding only for this log line.
                                    SolralixDebug.WriteLine(string.Format("UpdateObjectList : CMD_SUB_SCHEDULE(EVENT_ADD_OBJECT), Schedule Info => type({0}), event_type({1}), uid({2}), rev({3}) guid({4})"
                                                        , schedule.type, schedule.event_type, schedule.uid, (schedule as VNP_SCHEDULE).revision_number, Encoding.Default.GetString((schedule as VNP_SCHEDULE).guid, 0, (schedule as VNP_SCHEDULE).guid.Length)));

                                    // Example: a schedule with uid 7 and two incoming weekly
                                    // entries whose `parent_l_uid` is 7 causes both entries to be
                                    // added after the schedule itself.
                                    var tmpList = objList.FindAll(obj => obj.parent_l_uid == schedule.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY);

                                    this.AddRangeObject(tmpList);
                                }
                                else if (schedule.event_type == (byte)VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                                {
                                    // When the schedule is not stored, the delete does nothing at
                                    // all, and any weekly entries with that parent stay in
                                    // `_objList`.
                                    int index = this.GetObjectIndex(schedule.uid, schedule.type, schedule.sub_type);

                                    if (index >= 0)
                                    {
                                        // Removing by index first is harmless to the following
                                        // `RemoveAll`, which matches by predicate rather than by
                                        // position.
                                        this._objList.RemoveAt(index);

                                        SolralixDebug.WriteLine(string.Format("UpdateObjectList : CMD_SUB_SCHEDULE(EVENT_DELETE_OBJECT), Schedule Info => type({0}), event_type({1}), uid({2}), rev({3}) guid({4})"
                                                        , schedule.type, schedule.event_type, schedule.uid, (schedule as VNP_SCHEDULE).revision_number, Encoding.Default.GetString((schedule as VNP_SCHEDULE).guid, 0, (schedule as VNP_SCHEDULE).guid.Length)));

                                        //delete WeeklySchedule
                                        this._objList.RemoveAll(obj => obj.parent_l_uid == schedule.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY);
                                    }
                                }
                                else if (schedule.event_type == (byte)VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                                {
                                    int index = this.GetObjectIndex(schedule.uid, schedule.type, schedule.sub_type);

                                    if (index >= 0)
                                    {
                                        // The stored reference is replaced by the incoming object.
                                        // The index came from the lookup just above, under the
                                        // same lock, so it still points at the right slot.
                                        this._objList[index] = schedule;

                                        SolralixDebug.WriteLine(string.Format("UpdateObjectList : CMD_SUB_SCHEDULE(EVENT_UPDATE_OBJECT), Schedule Info => type({0}), event_type({1}), uid({2}), rev({3}) guid({4})"
                                                        , schedule.type, schedule.event_type, schedule.uid, (schedule as VNP_SCHEDULE).revision_number, Encoding.Default.GetString((schedule as VNP_SCHEDULE).guid, 0, (schedule as VNP_SCHEDULE).guid.Length)));

                                        //delete WeeklySchedule
                                        this._objList.RemoveAll(obj => obj.parent_l_uid == schedule.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY);

                                        // Weekly entries are replaced as a whole set: every stored
                                        // one for this parent is removed above and only the
                                        // incoming ones are added back. Example: three stored
                                        // weekly entries and two incoming ones leave two.
                                        var tmpList = objList.FindAll(obj => obj.parent_l_uid == schedule.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY);
                                        this.AddRangeObject(tmpList);
                                    }
                                }
                            }
                        }

                        break;
                    }
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_EVENT:
                    {
                        // Only camera records are taken from `objList` here. `CAMERA_RECORD`
                        // children are found below through `parent_l_uid`.
                        var CameraList = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_CAMERA);
                        lock (this._thisLock)
                        {
                            foreach (var camera in CameraList)
                            {
                                // Add and delete events for cameras leave `_objList` unchanged in
                                // this branch; only updates are applied.
                                if (camera.event_type == (byte)VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                                {

                                }
                                else if (camera.event_type == (byte)VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                                {

                                }
                                else if (camera.event_type == (byte)VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                                {
                                    // The incoming camera already carries the stored
                                    // `current_disk` from the loop at the top of the method.
                                    int index = this.GetObjectIndex(camera.uid, camera.type, camera.sub_type);

                                    if (index >= 0)
                                    {
                                        // Replacing the whole object keeps the stored disk value
                                        // but takes every other field from the incoming record.
                                        this._objList[index] = camera;

                                        //delete CameraRecordConfig
                                        this._objList.RemoveAll(obj => obj.parent_l_uid == camera.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_CAMERA_RECORD);

                                        // Record configurations are replaced as a set, like weekly
                                        // schedules. Stored ones for this camera were removed just
                                        // above, and only those present in `objList` come back.
                                        var tmpList = objList.FindAll(obj => obj.parent_l_uid == camera.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_CAMERA_RECORD);
                                        this.AddRangeObject(tmpList);
                                    }
                                }
                            }
                        }

                        break;
                    }
                case VNPE_SUB_COMMAND_ID.CMD_SUB_HOLIDAY:
                    {
                        // Holiday changes get no handling of their own and go through the same
                        // overload as the default case. No lock is taken in this method for this
                        // path.
                        UpdateObjectList(objList, videoInfoList);
                        break;
                    }
                case VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                    {
                        // Email children are keyed in two ways. Contents and targets point to the
                        // email through `parent_l_uid`, while email-camera links carry the email's
                        // own `uid`. Alarms point to a camera through `parent_l_uid` and to the
                        // email through `email_uid`.
                        var EmailList = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL);

                        lock(this._thisLock)
                        {
                            foreach (var email in EmailList)
                            {
                                if (email.event_type == (byte)VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                                {
                                    // Only the email record itself is added. Contents, targets,
                                    // links or alarms sent along with it are not added by this
                                    // branch.
                                    this.AddObject(email);
                                }
                                else if (email.event_type == (byte)VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                                {
                                    // An email that is not stored is skipped, and none of its
                                    // children are touched.
                                    int index = this.GetObjectIndex(email.uid, email.type, email.sub_type);

                                    if (index >= 0)
                                    {
                                        this._objList.RemoveAt(index);

                                        // The stored links are collected before anything else is
                                        // removed, because their `camera_uid` values are the only
                                        // route to the alarms.
                                        List<VNP_EMAIL_CAMERA> cameraList2 = new List<VNP_EMAIL_CAMERA>();
                                        foreach (VNP_BASE_UNIT obj in this._objList)
                                        {
                                            if (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA)
                                            {
                                                VNP_EMAIL_CAMERA tmp = obj as VNP_EMAIL_CAMERA;
                                                if (tmp != null)
                                                {
                                                    cameraList2.Add(tmp);
                                                }
                                            }
                                        }

                                        // Camera ids are copied out so that the alarm removal
                                        // below does not depend on the link objects, which the
                                        // later `RemoveAll` deletes.
                                        List<UInt32> cameraIDList = new List<uint>();
                                        foreach (VNP_EMAIL_CAMERA camera in cameraList2)
                                        {
                                            cameraIDList.Add(camera.camera_uid);
                                        }

                                        //delete alarm
                                        foreach (var cameraID in cameraIDList)
                                        {
                                            // The `is` test comes before the `as` cast, so the
                                            // `email_uid` read is only reached for alarm objects.
                                            // Alarms on the same camera that belong to another
                                            // email stay. Example: camera 12 has alarms for emails
                                            // 3 and 4; deleting email 3 removes only the alarm
                                            // whose `email_uid` is 3.
                                            this._objList.RemoveAll(obj => obj.parent_l_uid == cameraID && obj is VNP_EMAIL_CAMERA_ALARM && email.uid == (obj as VNP_EMAIL_CAMERA_ALARM).email_uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA_ALARM);
                                        }

                                        // One pass removes contents and targets by `parent_l_uid`
                                        // and links by `uid`. It has to come after the camera ids
                                        // are collected, since it deletes the links those ids were
                                        // read from.
                                        this._objList.RemoveAll(obj =>
                                            (obj.parent_l_uid == email.uid && (obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CONTENTS || obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_TARGET))
                                            || (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA)
                                            );
                                    }
                                }
                                else if (email.event_type == (byte)VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                                {
                                    // Update follows the delete path's cleanup of stored children,
                                    // then rebuilds them from `objList`.
                                    int index = this.GetObjectIndex(email.uid, email.type, email.sub_type);

                                    if (index >= 0)
                                    {
                                        this._objList[index] = email;

                                        // Old alarms are found through the stored links, not the
                                        // incoming ones. Alarms tied to a camera that the update
                                        // drops are still removed.
                                        List<VNP_EMAIL_CAMERA> cameraList2 = new List<VNP_EMAIL_CAMERA>();
                                        foreach (VNP_BASE_UNIT obj in this._objList)
                                        {
                                            if (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA)
                                            {
                                                VNP_EMAIL_CAMERA tmp = obj as VNP_EMAIL_CAMERA;
                                                if (tmp != null)
                                                {
                                                    cameraList2.Add(tmp);
                                                }
                                            }
                                        }

                                        List<UInt32> cameraIDList = new List<uint>();
                                        foreach (VNP_EMAIL_CAMERA camera in cameraList2)
                                        {
                                            cameraIDList.Add(camera.camera_uid);
                                        }

                                        //delete alarm
                                        foreach(var cameraID in cameraIDList)
                                        {
                                            this._objList.RemoveAll(obj => obj.parent_l_uid == cameraID && obj is VNP_EMAIL_CAMERA_ALARM && email.uid == (obj as VNP_EMAIL_CAMERA_ALARM).email_uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA_ALARM);
                                        }
                                        this._objList.RemoveAll(obj =>
                                            (obj.parent_l_uid == email.uid && (obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CONTENTS || obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_TARGET))
                                            || (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA)
                                            );


                                        //appened alarm
                                        List<VNP_EMAIL_CAMERA> cameraList = new List<VNP_EMAIL_CAMERA>();
                                        // The new links come from the incoming `objList`, which
                                        // gives the set of cameras whose new alarms should be
                                        // added.
                                        foreach (VNP_BASE_UNIT obj in objList)
                                        {
                                            if (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA)
                                            {
                                                VNP_EMAIL_CAMERA tmp = obj as VNP_EMAIL_CAMERA;
                                                if (tmp != null)
                                                {
                                                    cameraList.Add(tmp);
                                                }
                                            }
                                        }

                                        List<VNP_BASE_UNIT> alarmList = new List<VNP_BASE_UNIT>();
                                        // For each new link, every incoming alarm for that camera
                                        // and this email is gathered. An incoming alarm whose
                                        // camera has no incoming link is not added.
                                        foreach (VNP_EMAIL_CAMERA camera in cameraList)
                                        {
                                            alarmList.AddRange
                                                (
                                                    objList.FindAll(
                                                        obj => obj.parent_l_uid == camera.camera_uid
                                                        && obj is VNP_EMAIL_CAMERA_ALARM
                                                        && email.uid == (obj as VNP_EMAIL_CAMERA_ALARM).email_uid
                                                        && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA_ALARM)
                                                    );
                                        }
                                        // The alarms are added before the contents, targets and
                                        // links, so they come ahead of those records in
                                        // `_objList`.
                                        this.AddRangeObject(alarmList);

                                        // This predicate is the same one used for removal above.
                                        // Exactly the kinds of children removed are re-added,
                                        // taken from the incoming list.
                                        List<VNP_BASE_UNIT> tmpList = objList.FindAll((obj) => (obj.parent_l_uid == email.uid && (obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CONTENTS || obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_TARGET)) || (obj.uid == email.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_EMAIL_CAMERA));

                                        this.AddRangeObject(tmpList);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE_REMOTE_BACKUP:
                    {
                        // For remote-backup schedules, the weekly entries share the schedule's own
                        // `uid` rather than pointing at it through `parent_l_uid`.
                        var scheduleList = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_REMOTE_BACKUP);

                        lock(this._thisLock)
                        {
                            foreach(var scheduleRemoteBackup in scheduleList)
                            {
                                // Event types other than these three fall out of the switch with
                                // no change.
                                switch((VNPE_EVENT_TYPE)scheduleRemoteBackup.event_type)
                                {
                                    case VNPE_EVENT_TYPE.EVENT_ADD_OBJECT:
                                        {
                                            this.AddObject(scheduleRemoteBackup);

                                            // Weekly remote entries are chosen by equal `uid` and
                                            // their own type. The type check is what keeps the
                                            // schedule record itself out of `tmpList`.
                                            var tmpList = objList.FindAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY_REMOTE);

                                            this.AddRangeObject(tmpList);
                                        }
                                        break;
                                    case VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT:
                                        {
                                            // Passing the schedule's `type` to the lookup means it
                                            // finds the schedule record and not a weekly entry
                                            // that shares the same `uid`.
                                            int index = this.GetObjectIndex(scheduleRemoteBackup.uid, scheduleRemoteBackup.type, scheduleRemoteBackup.sub_type);

                                            if (index >= 0)
                                            {
                                                // If the schedule is not stored, its weekly remote
                                                // entries are not removed either.
                                                this._objList.RemoveAt(index);

                                                //delete WeeklySchedule
                                                this._objList.RemoveAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY_REMOTE);
                                            }
                                        }
                                        break;
                                    case VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT:
                                        {
                                            int index = this.GetObjectIndex(scheduleRemoteBackup.uid, scheduleRemoteBackup.type, scheduleRemoteBackup.sub_type);

                                            if (index >= 0)
                                            {
                                                // Replaces the schedule in place before its weekly
                                                // remote entries are cleared and re-added from
                                                // `objList`.
                                                this._objList[index] = scheduleRemoteBackup;

                                                //delete WeeklySchedule
                                                this._objList.RemoveAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY_REMOTE);

                                                // As with ordinary schedules, this leaves exactly
                                                // the incoming weekly remote entries for this uid.
                                                var tmpList = objList.FindAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_SCHEDULE_WEEKLY_REMOTE);
                                                this.AddRangeObject(tmpList);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_ARCHIVING_SCHEDULE:
                    {
                        // Archiving destinations are not found by `parent_l_uid`. They are looked
                        // up through the task list carried inside the incoming schedule.
                        var archivingScheduleList = objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_ARCHIVING_SCHEDULE);
                        lock(this._thisLock)
                        {
                            foreach(var buf in archivingScheduleList)
                            {
                                if(buf.event_type == (byte)VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                                {
                                    // Only the schedule object is added; its destinations are not
                                    // added here.
                                    this.AddObject(buf);
                                }
                                else if(buf.event_type == (byte)VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                                {
                                    // The destinations to remove come from the incoming schedule's
                                    // `m_lstArchivingTask`, not from the stored copy. Each task's
                                    // `uid` is matched against a destination with `sub_type` 0.
                                    foreach(var task in (buf as VNP_ARCHIVING_SCHEDULE).m_lstArchivingTask)
                                    {
                                        uint uid = task.uid;
                                        // The index is looked up again for every task, so a
                                        // `RemoveAt` from an earlier iteration cannot leave a
                                        // stale position.
                                        int index = this.GetObjectIndex(uid, (byte)VNPE_OBJECT_TYPE_ID.OBJECT_TYPE_ARCHIVING_DESTINATION, 0);
                                        if (index >= 0)
                                        {
                                            this._objList.RemoveAt(index);
                                        }
                                    }
                                    // The schedule's index is looked up only after the
                                    // destinations are removed, because each `RemoveAt` shifts the
                                    // later entries. A position taken before the loop could point
                                    // at the wrong object.
                                    int index_schedule = this.GetObjectIndex(buf.uid, buf.type, buf.sub_type);
                                    if (index_schedule >= 0)
                                    {
                                        this._objList.RemoveAt(index_schedule);
                                    }
                                }
                                else if(buf.event_type ==(byte)VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                                {
                                    int index = this.GetObjectIndex(buf.uid, buf.type, buf.sub_type);
                                    if (index >= 0)
                                    {
                                        // An update replaces only the schedule record; its stored
                                        // destinations are left as they are.
                                        this._objList[index] = buf;
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Every sub-command without its own case above is handled by the
                        // two-argument overload.
                        this.UpdateObjectList(objList, videoInfoList);
                        break;
                    }
            }
        }
    }
}
