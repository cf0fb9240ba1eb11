/*
 * Applies a batch of change notifications, grouped by sub-command, to the session's cached object
 * list _objList. First, each camera in the incoming batch takes current_disk from the cached
 * camera with the same identity. Each sub-command branch then picks its parent object type out of
 * the batch. Under _thisLock it adds, deletes or replaces that parent in the cache and rebuilds
 * the parent's child objects from the same batch. Any sub-command without its own case goes to the
 * two-argument UpdateObjectList overload, together with the video info list.
 */
using System.Collections.Generic;


namespace DataMan
{
    /// <summary>
    /// Represents MasterControlServer session
    /// </summary>
    sealed partial class MasterControlSession : ControlSession
    {
        #region Methods

        /// <summary>
        /// Update list of objects
        /// </summary>
        private void UpdateObjectList(List<Structs.VNP_BASE_UNIT> objList, List<VideoInfo> videoInfoList, byte subType)
        {
            // Keep current disk
            foreach (Structs.VNP_BASE_UNIT obj in objList)
            {
                // Only camera objects carry current_disk. The value is copied from the cached
                // camera onto the incoming object, so a camera that later replaces the cached one
                // keeps the disk the session already had.
                if (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA)
                {
                    // The cache is looked up by uid, type and sub_type together. A negative index
                    // means the camera is not cached, and the incoming current_disk is left as it
                    // arrived.
                    int objIndex = GetObjectIndex(obj.uid, obj.type, obj.sub_type);
                    if (objIndex >= 0)
                    {
                        (obj as Structs.VNP_CAMERA).current_disk = (_objList[objIndex] as Structs.VNP_CAMERA).current_disk;
                    }
                }
            }

            // The raw byte is cast to the sub-command enum. Values without their own case,
            // including unknown ones, reach the default branch.
            switch ((Enumerations.VNPE_SUB_COMMAND_ID)subType)
            {
                // For camera events, only updates change the cache. Add and delete events reach
                // their cases but leave _objList untouched, so a camera that is not cached is
                // never inserted here.
                case Enumerations.VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_EVENT:
                    // FindAll returns a new list, so the loop below does not iterate the batch
                    // that the inner lookups keep searching.
                    List<Structs.VNP_BASE_UNIT> cameras = objList.FindAll(obj => obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA);
                    // Every change a branch makes to _objList happens inside this single lock, so
                    // one batch's changes are made together.
                    lock (_thisLock)
                    {
                        foreach (Structs.VNP_BASE_UNIT camera in cameras)
                        {
                            switch (camera.event_type)
                            {
                                // These cases end without changing anything, and so does the
                                // default.
                                case (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_ADD_OBJECT:
                                    break;
                                case (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT:
                                    break;
                                case (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT:
                                    // The cached camera is replaced in place, so it keeps its
                                    // position. Then its PAF event filters, found by parent_l_uid
                                    // equal to the camera uid, are swapped for those in the batch.
                                    // Example: cached camera 7 with filters A and B, and a batch
                                    // with camera 7 and filter C, leaves the new camera 7 at the
                                    // old index and C appended at the end.
                                    int objIndex = GetObjectIndex(camera.uid, camera.type, camera.sub_type);
                                    if (objIndex >= 0)
                                    {
                                        // The replacement must come before RemoveAll. RemoveAll
                                        // can drop entries that sit before objIndex, which would
                                        // shift the list and make the index point at the wrong
                                        // object.
                                        _objList[objIndex] = camera;
                                        _objList.RemoveAll(obj => obj.parent_l_uid == camera.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_PAF_EVENT_FILTER);
                                        List<Structs.VNP_BASE_UNIT> filterObjList = objList.FindAll(obj => obj.parent_l_uid == camera.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_PAF_EVENT_FILTER);
                                        _objList.AddRange(filterObjList);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;

                // Recording schedules own camera-recording objects. These children are linked by
                // having the same uid as the schedule, not by parent_l_uid.
                case Enumerations.VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE:
                    // Only recording-schedule objects drive this loop. Camera-recording objects in
                    // the batch are used only as children found by uid.
                    List<Structs.VNP_BASE_UNIT> recordSchedules = objList.FindAll(obj => obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_RECORDING_SCHEDULE);
                    lock (_thisLock)
                    {
                        foreach (Structs.VNP_BASE_UNIT schedule in recordSchedules)
                        {
                            // The three event types are checked in turn. Any other event_type
                            // leaves the cache unchanged for that schedule.
                            if (schedule.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                            {
                                // An add appends without checking whether the schedule is already
                                // cached. A repeated add event for the same uid therefore leaves
                                // two entries and two sets of children.
                                _objList.Add(schedule);

                                List<Structs.VNP_BASE_UNIT> cameraRecording = objList.FindAll(obj => obj.uid == schedule.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA_RECORDING);
                                _objList.AddRange(cameraRecording);

                            }
                            else if (schedule.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                            {
                                // On delete, a schedule that is not cached removes nothing, not
                                // even stray children with its uid. RemoveAt runs before
                                // RemoveAll, while objIndex is still valid.
                                int objIndex = GetObjectIndex(schedule.uid, schedule.type, schedule.sub_type);
                                if (objIndex >= 0)
                                {
                                    _objList.RemoveAt(objIndex);
                                    _objList.RemoveAll(obj => obj.uid == schedule.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA_RECORDING);
                                }
                            }
                            else if (schedule.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                            {
                                // An update follows the camera pattern: replace in place, drop all
                                // cached camera-recording children with this uid, then append
                                // those in the batch.
                                int objIndex = GetObjectIndex(schedule.uid, schedule.type, schedule.sub_type);
                                if (objIndex >= 0)
                                {
                                    _objList[objIndex] = schedule;
                                    _objList.RemoveAll(obj => obj.uid == schedule.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA_RECORDING);
                                    List<Structs.VNP_BASE_UNIT> cameraRecording = objList.FindAll(obj => obj.uid == schedule.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_CAMERA_RECORDING);
                                    _objList.AddRange(cameraRecording);
                                }
                            }
                        }
                    }
                    break;

                // Remote backup schedules own remote backup config objects, again linked by a
                // shared uid.
                case Enumerations.VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE_REMOTE_BACKUP:
                    List<Structs.VNP_BASE_UNIT> remoteBackupSchedules = objList.FindAll(obj => obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_REMOTE_BACKUP_SCHEDULE);
                    lock (_thisLock)
                    {
                        foreach (Structs.VNP_BASE_UNIT scheduleRemoteBackup in remoteBackupSchedules)
                        {
                            // The event type is cast to the enum. A value with no matching case
                            // falls out of the switch with no change.
                            switch ((Enumerations.VNPE_EVENT_TYPE)scheduleRemoteBackup.event_type)
                            {
                                case Enumerations.VNPE_EVENT_TYPE.EVENT_ADD_OBJECT:
                                    _objList.Add(scheduleRemoteBackup);
                                    List<Structs.VNP_BASE_UNIT> remoteBackupConfigs = objList.FindAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_REMOTE_BACKUP_CONFIG);
                                    _objList.AddRange(remoteBackupConfigs);
                                    break;
                                case Enumerations.VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT:
                                    // Variables declared in one switch section are in scope for
                                    // the whole switch block, which is why the update case below
                                    // needs the separate name objIndex2.
                                    int objIndex = GetObjectIndex(scheduleRemoteBackup.uid, scheduleRemoteBackup.type, scheduleRemoteBackup.sub_type);
                                    if (objIndex >= 0)
                                    {
                                        _objList.RemoveAt(objIndex);
                                        _objList.RemoveAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_REMOTE_BACKUP_CONFIG);
                                    }
                                    break;
                                case Enumerations.VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT:
                                    // This is the same replace, drop and re-add sequence as for
                                    // recording schedules. It replaces the schedule at its old
                                    // index before any removal shifts the list.
                                    int objIndex2 = GetObjectIndex(scheduleRemoteBackup.uid, scheduleRemoteBackup.type, scheduleRemoteBackup.sub_type);
                                    if (objIndex2 >= 0)
                                    {
                                        _objList[objIndex2] = scheduleRemoteBackup;
                                        _objList.RemoveAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_REMOTE_BACKUP_CONFIG);
                                        List<Structs.VNP_BASE_UNIT> remoteBackupConfigs2 = objList.FindAll(obj => obj.uid == scheduleRemoteBackup.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_REMOTE_BACKUP_CONFIG);
                                        _objList.AddRange(remoteBackupConfigs2);
                                    }
                                    break;
                            }
                        }
                    }
                    break;

                // An email notify object has three kinds of dependents. From and to entries have
                // parent_l_uid equal to the email uid. Email camera entries have the same uid as
                // the email. SMTP server entries hang one level lower, with parent_l_uid equal to
                // a camera's camera_uid.
                case Enumerations.VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                    List<Structs.VNP_BASE_UNIT> emails = objList.FindAll(obj => obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_NOTIFY);
                    lock (_thisLock)
                    {
                        foreach (Structs.VNP_BASE_UNIT email in emails)
                        {
                            if (email.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_ADD_OBJECT)
                            {
                                // The notify object is appended together with its from, to,
                                // camera and SMTP children taken from objList.
                                _objList.Add(email);
                                List<Structs.VNP_BASE_UNIT> addedChildren = objList.FindAll(obj => ((obj.parent_l_uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_FROM || obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_TO)) ||
                                                                                                 ((obj.uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)));
                                // SMTP servers are appended to the cache before the from, to and
                                // camera children, so after an add the cache holds the notify
                                // object, then its SMTP servers, then the other children.
                                foreach (Structs.VNP_BASE_UNIT child in addedChildren)
                                {
                                    // The "as" cast with a null check skips any object whose type
                                    // code says email camera but is not a VNP_EMAIL_CAMERA
                                    // instance. Example: a camera child with camera_uid 12 pulls
                                    // in every batch object with parent_l_uid 12 and type SMTP
                                    // server.
                                    Structs.VNP_EMAIL_CAMERA camera = child as Structs.VNP_EMAIL_CAMERA;
                                    if (child.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA && camera != null)
                                    {
                                        _objList.AddRange(objList.FindAll(obj => obj.parent_l_uid == camera.camera_uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_SMTP_SERVER));
                                    }
                                }
                                _objList.AddRange(addedChildren);
                            }
                            else if (email.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_DELETE_OBJECT)
                            {
                                // On delete, the email's camera children are read from the cache
                                // before they are removed, because their camera_uid values are the
                                // only link to the SMTP servers that must also go.
                                int objIndex = GetObjectIndex(email.uid, email.type, email.sub_type);
                                if (objIndex >= 0)
                                {
                                    _objList.RemoveAt(objIndex);

                                    // Remove setup detail child object
                                    List<Structs.VNP_EMAIL_CAMERA> cameraList = new List<Structs.VNP_EMAIL_CAMERA>();
                                    foreach (Structs.VNP_BASE_UNIT obj in _objList)
                                    {
                                        if (obj.uid == email.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)
                                        {
                                            Structs.VNP_EMAIL_CAMERA camera = obj as Structs.VNP_EMAIL_CAMERA;
                                            if (camera != null)
                                            {
                                                cameraList.Add(camera);
                                            }
                                        }
                                    }

                                    // The IDs are copied out so each RemoveAll lambda captures a
                                    // plain uint. C# foreach gives each iteration its own cameraID
                                    // variable.
                                    List<uint> cameraIDList = new List<uint>();
                                    foreach (Structs.VNP_EMAIL_CAMERA camera in cameraList)
                                    {
                                        cameraIDList.Add(camera.camera_uid);
                                    }
                                    foreach (uint cameraID in cameraIDList)
                                    {
                                        // SMTP servers are matched only by camera_uid. Any cached
                                        // SMTP server under that camera id is removed, whichever
                                        // email notify object it was added with.
                                        _objList.RemoveAll(obj => obj.parent_l_uid == cameraID && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_SMTP_SERVER);
                                    }

                                    // The from, to and camera children are removed last, after
                                    // their camera_uid values have been used.
                                    _objList.RemoveAll(obj => ((obj.parent_l_uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_FROM || obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_TO)) ||
                                                              ((obj.uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)));
                                }
                            }
                            else if (email.event_type == (uint)Enumerations.VNPE_EVENT_TYPE.EVENT_UPDATE_OBJECT)
                            {
                                // An update first tears down the cached children exactly as delete
                                // does. It keeps the notify object's slot and overwrites it with
                                // the incoming object, then rebuilds the children from the batch.
                                int objIndex = GetObjectIndex(email.uid, email.type, email.sub_type);
                                if (objIndex >= 0)
                                {
                                    // As in the other branches, the slot is overwritten before any
                                    // RemoveAll so that objIndex still points at the email.
                                    _objList[objIndex] = email;

                                    // Replace camera's smtp server
                                    List<Structs.VNP_EMAIL_CAMERA> cameraList = new List<Structs.VNP_EMAIL_CAMERA>();
                                    foreach (Structs.VNP_BASE_UNIT obj in _objList)
                                    {
                                        if (obj.uid == email.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)
                                        {
                                            Structs.VNP_EMAIL_CAMERA camera = obj as Structs.VNP_EMAIL_CAMERA;
                                            if (camera != null)
                                            {
                                                cameraList.Add(camera);
                                            }
                                        }
                                    }

                                    List<uint> cameraIDList = new List<uint>();
                                    foreach (Structs.VNP_EMAIL_CAMERA camera in cameraList)
                                    {
                                        cameraIDList.Add(camera.camera_uid);
                                    }
                                    foreach (uint cameraID in cameraIDList)
                                    {
                                        _objList.RemoveAll(obj => obj.parent_l_uid == cameraID && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_SMTP_SERVER);
                                    }

                                    _objList.RemoveAll(obj => ((obj.parent_l_uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_FROM || obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_TO)) ||
                                                              ((obj.uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)));

                                    // The same list is reused. From here on, camera children are
                                    // read from the incoming batch, not the cache, to find the new
                                    // SMTP servers.
                                    cameraList.Clear();
                                    foreach (Structs.VNP_BASE_UNIT obj in objList)
                                    {
                                        if (obj.uid == email.uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)
                                        {
                                            Structs.VNP_EMAIL_CAMERA camera = obj as Structs.VNP_EMAIL_CAMERA;
                                            if (camera != null)
                                            {
                                                cameraList.Add(camera);
                                            }
                                        }
                                    }

                                    // SMTP servers for all incoming cameras are gathered first, so
                                    // they are appended in one step ahead of the from, to and
                                    // camera children, matching the order used for an add.
                                    List<Structs.VNP_BASE_UNIT> smtpServers = new List<Structs.VNP_BASE_UNIT>();
                                    foreach (Structs.VNP_EMAIL_CAMERA camera in cameraList)
                                    {
                                        smtpServers.AddRange(objList.FindAll(obj => obj.parent_l_uid == camera.camera_uid && obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_SMTP_SERVER));
                                    }

                                    _objList.AddRange(smtpServers);

                                    // This predicate is the same one used for the add and for the
                                    // removal above, so the children that are added and removed
                                    // stay in step.
                                    List<Structs.VNP_BASE_UNIT> fromsAndTos = objList.FindAll(obj => ((obj.parent_l_uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_FROM || obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_TO)) ||
                                                                                                   ((obj.uid == email.uid) && (obj.type == (byte)Enumerations.VNPE_OBJECT_TYPE.VNPE_OBJECT_EMAIL_CAMERA)));
                                    _objList.AddRange(fromsAndTos);
                                }
                            }
                        }
                    }
                    break;

                default:
                    // Any other sub-command is handed, with the untouched batch and videoInfoList,
                    // to the two-argument overload. This is the only use of videoInfoList here,
                    // and camera entries have already had current_disk copied at this point.
                    UpdateObjectList(objList, videoInfoList);
                    break;
            }
        }
        #endregion Methods
    }
}
