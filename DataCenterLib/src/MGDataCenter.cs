/*
 * Extends the shared channel store with lookups by OID, by parent plus OID and by network address,
 * copying of channel settings, entity change detection and a per-camera status table. Adding or
 * deleting a channel first updates the status table held in m_StatusCenter and then the base
 * store, so status rows are created and dropped together with their channels. OID lookups lock
 * m_lstChannel and scan GetAllChannelList for the OID kept in each unit's temp parameters. The
 * entity update with out flags runs CheckEntityChanged before the base update, so callers learn
 * whether attributes or status changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Entity = CommonLib.Channels.Entities;
using Channel = CommonLib.Channels;
using CommonLib;
using System.Diagnostics;

namespace DataCenterLib
{
    public class MGDataCenter : Channel.DataCenter
    {
        /// <summary>
        /// Status rows for camera channels and the other channel type AddObjectStatus accepts;
        /// filled by AddObjectStatus and emptied by DeleteChannel and the DeleteObjectStatus
        /// methods.
        /// </summary>
        private UnitStatusCenter m_StatusCenter = new UnitStatusCenter();
        private NetworkInfo m_NetworkInfo = new NetworkInfo();

        #region -  ==> 채널관련 오버라이딩 <==

        //! 채널 추가
        public override void AddChannel(ref BaseUnit unit)
        {
            // The status row is added before the base registration; AddObjectStatus does nothing
            // for other channel types or when a row with this uuid already exists.
            AddObjectStatus(unit);
            base.AddChannel(ref unit);
        }

        //! 채널 수정
        public override void UpdateChannel(BaseUnit unit)
        {
            base.UpdateChannel(unit);
        }

        //! 채널 삭제
        public override void DeleteChannel(Guid uuid)
        {
            // The status row is removed first; a uuid with no row leaves the status table
            // unchanged.
            DeleteObjectStatus(uuid);
            base.DeleteChannel(uuid);
        }

        //! 단일 채널 얻기 - strOID 기반
        public BaseUnit GetChannel(string strOID)
        {
            BaseUnit unit = null;

            // Matches on the OID string stored under TEMP_PARAM_KEY.OID using string equality;
            // units without that key never match, and null is returned when no unit matches.
            lock (m_lstChannel)
            {
                // List.Find returns the first match in list order, so if two units share an OID
                // only the first comes back; the overloads taking a parent uuid narrow the search
                // to one parent.
                unit = GetAllChannelList().Find(
                    delegate(BaseUnit obj)
                    {
                        return obj.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID) && //! OID 있고
                               obj.m_lstTempParam[TEMP_PARAM_KEY.OID] == strOID;   //! 입력값과 같은경우
                    }
                    );
            }

            return unit;
        }

        //! 단일 채널 얻기 - 부모 uuid + strOID 기반
        public BaseUnit GetChannel(string strOID, Guid parentUuid)
        {
            // An empty parent uuid returns null at once instead of matching units whose ParentUuid
            // is also empty.
            if (parentUuid == Guid.Empty)
                return null;

            BaseUnit unit = null;

            lock (m_lstChannel)
            {
                unit = GetAllChannelList().Find(
                    delegate(BaseUnit obj)
                    {
                        return obj.ParentUuid == parentUuid                     //! 부모 먼저 비교
                               && obj.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID) && //! OID 있고
                               obj.m_lstTempParam[TEMP_PARAM_KEY.OID] == strOID;   //! 입력값과 같은경우
                    }
                    );
            }

            return unit;
        }

        //! 단일 채널 얻기 - btOID 기반
        public BaseUnit GetChannel(byte[] btOID)
        {
            BaseUnit unit = null;

            lock (m_lstChannel)
            {
                string strOID = "";
                // The raw OID bytes are turned into the string form by CommUtil so they can be
                // compared with the stored strings; string.Compare returning 0 counts as a match.
                CommUtil.ConvertbyteOIDTostrOID(ref strOID, btOID);

                unit = GetAllChannelList().Find(
                            delegate(BaseUnit obj)
                            {
                                return obj.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID) && //! OID 있고
                                        string.Compare(obj.m_lstTempParam[TEMP_PARAM_KEY.OID], strOID) == 0;   //! 입력값과 같은경우
                            }
                );
            }

            return unit;
        }

        //! 단일 채널 얻기 - 부모 uuid + btOID 기반
        public BaseUnit GetChannel(byte[] btOID, Guid parentUuid)
        {
            // Same early exit for an empty parent uuid as the string overload.
            if (parentUuid == Guid.Empty)
                return null;

            BaseUnit unit = null;

            lock (m_lstChannel)
            {
                string strOID = "";
                CommUtil.ConvertbyteOIDTostrOID(ref strOID, btOID);

                unit = GetAllChannelList().Find(
                            delegate(BaseUnit obj)
                            {
                                return obj.ParentUuid == parentUuid                     //! 부모 먼저 비교
                                        && obj.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID) && //! OID 있고
                                        string.Compare(obj.m_lstTempParam[TEMP_PARAM_KEY.OID], strOID) == 0;   //! 입력값과 같은경우
                            }
                );
            }

            return unit;
        }

        /// <summary>
        /// Copies descriptive settings from srcChannel onto dstChannel only when both have the same
        /// ChannelType and Uuid, and returns whether the copy happened; on a mismatch dstChannel is
        /// left unchanged and false is returned. Fields outside the listed ones are not touched.
        /// </summary>
        public bool CopyChannelWithoutClientData(BaseUnit srcChannel, BaseUnit dstChannel)
        {
            bool bRet = false;

            if (srcChannel.ChannelType == dstChannel.ChannelType &&
					srcChannel.Uuid == dstChannel.Uuid)
            {
				dstChannel.Name = srcChannel.Name;
				dstChannel.Description = srcChannel.Description;
				dstChannel.Extension = srcChannel.Extension;
				dstChannel.ExtUuid = srcChannel.ExtUuid;
				dstChannel.Order = srcChannel.Order;
                // The BaseChannel cast relies on units of DATA_TYPE.CHANNEL being BaseChannel
                // instances; only channels get ChannelSubType copied.
                if(srcChannel.DataType == DATA_TYPE.CHANNEL)
                {
                    ((Channel.BaseChannel)dstChannel).ChannelSubType = ((Channel.BaseChannel)srcChannel).ChannelSubType;
                    // Cameras also get five video profiles, the video, audio and covert flags,
                    // angle, install and lens type, shortcut and masks; the mask list is rebuilt
                    // as a new List, so later adds or removes on either channel's list do not
                    // affect the other.
                    if (dstChannel.ChannelType == CHANNEL_TYPE.CAMERA)
                    {
                        ((CameraEx)dstChannel).SetVideoProfile(PROFILE_TYPE.MAIN,       ((CameraEx)srcChannel).GetVideoProfile(PROFILE_TYPE.MAIN));
                        ((CameraEx)dstChannel).SetVideoProfile(PROFILE_TYPE.SUB1,       ((CameraEx)srcChannel).GetVideoProfile(PROFILE_TYPE.SUB1));
                        ((CameraEx)dstChannel).SetVideoProfile(PROFILE_TYPE.SUB2,       ((CameraEx)srcChannel).GetVideoProfile(PROFILE_TYPE.SUB2));
                        ((CameraEx)dstChannel).SetVideoProfile(PROFILE_TYPE.SUB3,       ((CameraEx)srcChannel).GetVideoProfile(PROFILE_TYPE.SUB3));
                        ((CameraEx)dstChannel).SetVideoProfile(PROFILE_TYPE.EVENT_SUB,  ((CameraEx)srcChannel).GetVideoProfile(PROFILE_TYPE.EVENT_SUB));

                        ((CameraEx)dstChannel).m_bVideoOn   = ((CameraEx)srcChannel).m_bVideoOn;
                        ((CameraEx)dstChannel).m_bAudioOn   = ((CameraEx)srcChannel).m_bAudioOn;
                        ((CameraEx)dstChannel).m_bCovert    = ((CameraEx)srcChannel).m_bCovert;
                        ((CameraEx)dstChannel).m_fAngle     = ((CameraEx)srcChannel).m_fAngle;
                        ((CameraEx)dstChannel).m_nInstType  = ((CameraEx)srcChannel).m_nInstType;
                        ((CameraEx)dstChannel).m_strShortCut = ((CameraEx)srcChannel).m_strShortCut;
                        ((CameraEx)dstChannel).m_nLensType = ((CameraEx)srcChannel).m_nLensType;
                        ((CameraEx)dstChannel).m_ltMask = new List<CommonLib.Control.MaskRect>(((CameraEx)srcChannel).m_ltMask);
                    }
                }
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Collects the child units of uuid via GetSubChannels and returns the first component, or
        /// camera channel, whose NetInfo contains the given address type, address and port. Units
        /// without NetInfo are skipped, and null comes back when nothing matches.
        /// </summary>
        public BaseUnit GetSubChannel(Guid uuid,ADDRESS_TYPE nAddressType, string strAddress, ushort nPort)
        {
            List<BaseUnit> lstSubChannel = new List<BaseUnit>();
            GetSubChannels(uuid, ref lstSubChannel);

            BaseUnit ch = lstSubChannel.Find(
                            delegate(BaseUnit obj)
                            {
                                return (obj.DataType == DATA_TYPE.COMPONENT &&
                                                        ((Channel.BaseComponent)obj).NetInfo != null &&
                                                        ((Channel.BaseComponent)obj).NetInfo.ContainAddress(nAddressType, strAddress, nPort)) ||
                                       (obj.DataType == DATA_TYPE.CHANNEL && obj.ChannelType == CHANNEL_TYPE.CAMERA &&
                                                        ((Channel.Camera)obj).NetInfo != null &&
                                                        ((Channel.Camera)obj).NetInfo.ContainAddress(nAddressType, strAddress, nPort));
                            }
                            );
            return ch;
        }

        /// <summary>
        /// 카메라 밑에 연결돼있는 채널을 가져온다
        /// 현재는 COVERT만 IPCAM밑에 있으므로 COVERT만 처리한다.
        /// </summary>
        /// <param name="camChannel"></param>
        /// <returns></returns>
        public List<BaseUnit> GetChannelsUnderCamera(Channel.Camera camChannel)
        {
            // Returns null unless the camera has an OID and its parent is a recorder component of
            // type VIRTUAL; otherwise it returns the recorder's children whose OID has the same
            // two characters from index 16 as the camera's OID.
            List<BaseUnit> lstCamera = null;
            if (camChannel.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID))
            {
                BaseUnit recorderUnit = GetChannel(camChannel.ParentUuid);
                if (recorderUnit.DataType == DATA_TYPE.COMPONENT &&
                    recorderUnit.ChannelType == CHANNEL_TYPE.RECORDER)
                {
                    Channel.Recorder recorder = (Channel.Recorder)recorderUnit;
                    List<BaseUnit> lstRecorderChannel = new List<BaseUnit>();
                    GetSubChannels(recorderUnit.Uuid, ref lstRecorderChannel);
                    if (lstRecorderChannel != null)
                    {
                        // Only VIRTUAL recorders are searched; for any other recorder type the
                        // result stays null. Matches are then ordered by ChannelType ascending,
                        // and because OrderBy is stable, units of the same type keep the order
                        // GetSubChannels gave.
                        if (recorder.RecorderType == RECORDER_TYPE.VIRTUAL)
                        {
                            // out ID에 in ID가 포함되는지 여부 판별
                            lstCamera = lstRecorderChannel.FindAll(
                                delegate(BaseUnit obj)
                                {
                                    // For example, a camera OID with 07 at positions 16 and 17
                                    // selects every child whose OID also has 07 there, which can
                                    // include the camera itself.
                                    return obj.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.OID) && //! OID 있고                                            
                                        string.Compare(obj.m_lstTempParam[TEMP_PARAM_KEY.OID],                                                                       //! 입력값과 같은경우
                                                       16,                                                                        //! Cam번호 시작인덱스
                                                       camChannel.m_lstTempParam[TEMP_PARAM_KEY.OID],
                                                       16,
                                                       2) == 0;
                                }
                            );

                            {
                                // 채널 타입으로 정렬하여 리턴한다.
                                lstCamera = lstCamera.OrderBy(unit => unit.ChannelType).ToList<BaseUnit>();
                            }
                        }
                    }
                }
            }
            return lstCamera;
        }

        #endregion

        #region - ==> 채널 + 엔티티 동시 삭제 <==

        //! 채널 + 엔티티 삭제
        public void DeleteChannelWithEntity(Guid uuid)
        {
            // 하위 엔티티 삭제
            BaseUnit unit = GetChannel(uuid);
            // Each entity listed in the unit's m_lstEntity keys is deleted before the channel, and
            // DeleteChannel then also drops the status row; if no unit has this uuid, only
            // DeleteChannel runs.
            if(unit != null)
            {
                foreach(Guid entityUuid in unit.m_lstEntity.Keys)
                {
                    DeleteEntity(entityUuid);
                }
            }
            
            // 채널 삭제
            DeleteChannel(uuid);
        }

        #endregion

        #region - ==> 엔티티 관련 오버라이딩 <==

        /// <summary>
        /// 엔티티 추가
        /// </summary>
        /// <param name="entity"></param>
        public override void AddEntity(ref Entity.BaseEntity entity)
        {
            base.AddEntity(ref entity);
        }

        /// <summary>
        /// 엔티티 변경
        /// </summary>
        /// <param name="newEntity"></param>
        public void UpdateEntity(Entity.BaseEntity newEntity, out bool bAttrChanged, out bool bStatusChanged)
        {
            // 엔티티 변경 여부 체크
            CheckEntityChanged(newEntity, out bAttrChanged, out bStatusChanged);
            // CheckEntityChanged must run first because it compares against the entity currently
            // stored; it also writes ParentUuid, temp parameters and Status onto that stored
            // entity before base.UpdateEntity is called.
            base.UpdateEntity(newEntity);
        }

        /// <summary>
        /// 엔티티 변경
        /// </summary>
        /// <param name="entity"></param>
        public override void UpdateEntity(Entity.BaseEntity entity)
        {
            base.UpdateEntity(entity);
        }

        /// <summary>
        /// 엔티티 삭제
        /// </summary>
        /// <param name="uuid"></param>
        public override void DeleteEntity(Guid uuid)
        {
            base.DeleteEntity(uuid);
        }

        /// <summary>
        /// Reports through the out flags how newEntity differs from the stored entity with the same
        /// Uuid: bAttrChanged for Capability or the type-specific fields, bStatusChanged for
        /// Status. An unknown Uuid sets both to true. The return value is always false, so callers
        /// read only the out flags.
        /// </summary>
        public bool CheckEntityChanged(Entity.BaseEntity newEntity, out bool bAttrChanged, out bool bStatusChanged)
        {
            bAttrChanged = false;
            bStatusChanged = false;

            Entity.BaseEntity entity = GetEntity(newEntity.Uuid);
            if (entity == null)
            {
                bAttrChanged = true;
                bStatusChanged = true;
            }
            else
            {
                // 공통 parameter
                if (entity.Capability != newEntity.Capability) bAttrChanged = true;
                // ParentUuid and temp parameters are copied onto the stored entity whether or not
                // anything differs; the parameters go into a new dictionary so the stored entity
                // does not share newEntity's, and the old dictionary is cleared first, which also
                // empties it for any other holder.
                entity.ParentUuid = newEntity.ParentUuid;
                Dictionary<string, string> dic = new Dictionary<string, string>(newEntity.m_lstTempParam);
                entity.m_lstTempParam.Clear();
                entity.m_lstTempParam = dic;
                
                // Status is the only compared value that is also written back; Capability and the
                // type-specific fields are only compared.
                if (entity.Status != newEntity.Status)
                {
                    bStatusChanged = true;
                    entity.Status = newEntity.Status;
                }

                // 엔티티 타입별 parameter
                switch (entity.Type)
                {
                    // The case is chosen by the stored entity's Type and both objects are cast to
                    // that class, so newEntity has to be of the same class; types not listed add
                    // no attribute checks.
                    case Entity.ENTITY_TYPE.VIDEO_ENCODE:
                        Entity.BaseVideoEntity ve = (Entity.BaseVideoEntity)entity;
                        Entity.BaseVideoEntity ve2 = (Entity.BaseVideoEntity)newEntity;
                        if (ve.m_nVideoCodecCap != ve2.m_nVideoCodecCap) bAttrChanged = true;
                        if (ve.m_nAudioCodecCap != ve2.m_nAudioCodecCap) bAttrChanged = true;
                        break;
                    // For example, a PLAYBACK_VIDEO entity whose m_nSpeedCap goes from 2 to 4 sets
                    // bAttrChanged, while bStatusChanged stays false unless Status also differs.
                    case Entity.ENTITY_TYPE.PLAYBACK_VIDEO:
                        Entity.BaseVideoEntity pvideo = (Entity.BaseVideoEntity)entity;
                        Entity.BaseVideoEntity pvideo2 = (Entity.BaseVideoEntity)newEntity;
                        if (pvideo.m_nVideoCodecCap != pvideo2.m_nVideoCodecCap) bAttrChanged = true;
                        if (pvideo.m_nAudioCodecCap != pvideo2.m_nAudioCodecCap) bAttrChanged = true;
                        Entity.PlaybackVideoEntity pv = (Entity.PlaybackVideoEntity)pvideo;
                        Entity.PlaybackVideoEntity pv2 = (Entity.PlaybackVideoEntity)pvideo2;
                        if (pv.m_nPlayCap != pv2.m_nPlayCap) bAttrChanged = true;
                        if (pv.m_nSpeedCap != pv2.m_nSpeedCap) bAttrChanged = true;
                        if (pv.m_nSlowSpeedCap != pv2.m_nSlowSpeedCap) bAttrChanged = true;
                        break;
                    case Entity.ENTITY_TYPE.TALK_RECV:
                        Entity.TalkEntity te = (Entity.TalkEntity)entity;
                        Entity.TalkEntity te2 = (Entity.TalkEntity)newEntity;
                        if (te.m_nCodec != te2.m_nCodec) bAttrChanged = true;
                        if (te.m_nSampleRate != te2.m_nSampleRate) bAttrChanged = true;
                        if (te.m_nBitsPerSample != te2.m_nBitsPerSample) bAttrChanged = true;
                        if (te.m_nChannel != te2.m_nChannel) bAttrChanged = true;
                        if (te.m_nFrameSize != te2.m_nFrameSize) bAttrChanged = true;
                        break;
                }
            }

            return false;
        }

        #endregion

        #region - ==> UnitStatus 관련 <==
        /// <summary>
        /// Creates a status row holding only the parent uuid and uuid, for camera channels and
        /// channel type 8193; other types, and units that already have a row, are ignored.
        /// </summary>
        public void AddObjectStatus(BaseUnit unit)
        {
            if (unit.ChannelType == CHANNEL_TYPE.CAMERA || unit.ChannelType == (CHANNEL_TYPE)8193)
            {
                if (GetObjectStatus(unit.Uuid) == null)
                {
                    UnitStatus Status = new UnitStatus();

                    Status.m_ParantUuid = unit.ParentUuid;
                    Status.m_Uuid = unit.Uuid;
                    m_StatusCenter.AddStatus(Status);
                }
            }
        }

        /// <summary>
        /// Drops every status row whose stored parent uuid equals parantUuid.
        /// </summary>
        public void DeleteObjectStatusByParant(Guid parantUuid)
        {
            m_StatusCenter.DeleteStatusByParant(parantUuid);
        }

        public void DeleteObjectStatus(Guid uuid)
        {
            m_StatusCenter.DeleteStatus(uuid);
        }

        public UnitStatus GetObjectStatus(Guid uuid)
        {
            return m_StatusCenter.GetStatus(uuid);
        }

        public void UpdateObjectStatus(UnitStatus Status)
        {
            m_StatusCenter.UpdateStatus(Status);
        }

        /// <summary>
        /// Removes nSessID from the session lists of all rows; the rows themselves stay.
        /// </summary>
        public void DeleteObjectStatusWithSessID(UInt32 nSessID)
        {
            m_StatusCenter.DeleteStatusWithSessID(nSessID);
        }

        /// <summary>
        /// Returns a snapshot list, so later adds or deletes do not change it, though the
        /// UnitStatus objects in it are the stored rows.
        /// </summary>
        public List<UnitStatus> lstStatus
        {
            get { return m_StatusCenter.GetStatusList(); }
        }

        #endregion

        /// <summary>
        /// Collects every unit in m_lstChannel whose ChannelType is RECORDER, reading each entry's
        /// m_Unit under the channel lock. Any exception is written to Trace and turns into a null
        /// result, so callers must handle null as well as an empty list.
        /// </summary>
        public List<BaseUnit> GetAllRecorderList()
        {
            List<BaseUnit> lst = null;

            try
            {
                lock (m_lstChannel)
                {
                    lst = m_lstChannel
                        .Where(kv => kv.Value.m_Unit.ChannelType == CHANNEL_TYPE.RECORDER)
                            .Select(kv => kv.Value.m_Unit)
                                .ToList<BaseUnit>();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[EXCEPTION] DataCenter.GetAllRecorderList() : {0}", e.Message));
                return null;
            }

            return lst;
        }

        public Channel.MediaGateway GetMediaGateway()
        {
            BaseUnit mgUnit = null;

            // Looks up the unit with the global media gateway uuid and casts it; a missing unit
            // gives null, while a unit of another class makes the cast throw InvalidCastException.
            mgUnit = GetChannel(LogLib.GlobalValue.MediaGatewayUuid);

            if (mgUnit != null)
            {
                return (Channel.MediaGateway)mgUnit;
            }

            return null;
        }

        public Channel.ManagementServer GetManagementServer()
        {
            BaseUnit msUnit = null;

            // Same lookup and cast as GetMediaGateway, using the global management server uuid.
            msUnit = GetChannel(LogLib.GlobalValue.ManagementServerUuid);

            if (msUnit != null)
            {
                return (Channel.ManagementServer)msUnit;
            }

            return null;
        }

    }
}
