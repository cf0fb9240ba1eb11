/*
 * Extends a Camera with a table of per-profile video stream descriptions, keyed by profile number,
 * and adds a constructor that builds the extended object from a plain Camera by copying its
 * fields. Profiles are stored one at a time through SetVideoProfileInfo, or as a whole set through
 * ReplaceVideoProfileInfos. That method compares the incoming set field by field with the stored
 * one and swaps it in only when something differs. The lookup methods read the same table to pick
 * the first enabled profile, the highest enabled profile number or the full list. A profile counts
 * as enabled when its Capability lacks the DISABLED flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;
using CommonLib;
using CommonLib.Json;

using LogLib;

namespace DataCenterLib
{
	public class CameraEx : Camera
	{
        /// <summary>
        /// Keys come from the caller's nProfile in SetVideoProfileInfo and from each item's
        /// m_nProfile in ReplaceVideoProfileInfos, and the replace comparison matches incoming
        /// items to keys by m_nProfile.
        /// </summary>
        private Dictionary<uint, VideoProfileInfo> m_lstVideoProfileInfo = new Dictionary<uint, VideoProfileInfo>();


		/// <summary>
		/// Starts with an empty profile table; only the identity pair is passed to the base.
		/// </summary>
		public CameraEx(Guid uuid, Guid parent_uuid)
			: base( uuid, parent_uuid )
		{
		}

        /// <summary>
        /// The profile table is not taken from the source, so it starts empty. The temp-param and
        /// entity dictionaries are copied into new dictionaries, so adding or removing entries on
        /// either object does not affect the other; most other fields are assigned directly. Both
        /// camera and camera.NetInfo are dereferenced, so neither may be null.
        /// </summary>
        public CameraEx(Camera camera)
            : base(camera.Uuid, camera.ParentUuid)
        {
            this.Name = camera.Name;
            this.Description = camera.Description;
            this.PeerAddress = camera.PeerAddress;
            this.Capability = camera.Capability;
            this.Extension = camera.Extension;
            this.ExtUuid = camera.ExtUuid;
            this.Disable = camera.Disable;
            this.Name2 = camera.Name2;
            this.Order = camera.Order;
            this.CreateTime = camera.CreateTime;
            this.Status = camera.Status;
            this.m_lstTempParam = new Dictionary<string,string>(camera.m_lstTempParam);
            this.ChannelSubType = camera.ChannelSubType;
            this.m_lstEntity = new Dictionary<Guid,ENTITY_TYPE>(camera.m_lstEntity);
            // The five video profile slots are carried over one by one through the base accessors,
            // separately from the per-profile info table above.
            this.SetVideoProfile(PROFILE_TYPE.PROFILE_01, camera.GetVideoProfile(PROFILE_TYPE.PROFILE_01));
			this.SetVideoProfile(PROFILE_TYPE.PROFILE_02, camera.GetVideoProfile(PROFILE_TYPE.PROFILE_02));
			this.SetVideoProfile(PROFILE_TYPE.PROFILE_03, camera.GetVideoProfile(PROFILE_TYPE.PROFILE_03));
			this.SetVideoProfile(PROFILE_TYPE.PROFILE_04, camera.GetVideoProfile(PROFILE_TYPE.PROFILE_04));
			this.SetVideoProfile(PROFILE_TYPE.PROFILE_05, camera.GetVideoProfile(PROFILE_TYPE.PROFILE_05));
            this.m_nPtclType = camera.m_nPtclType;
            this.m_bVideoOn = camera.m_bVideoOn;
            this.m_bAudioOn = camera.m_bAudioOn;
            this.m_bCovert = camera.m_bCovert;
            this.m_fAngle = camera.m_fAngle;
            this.m_nInstType = camera.m_nInstType;
            this.m_strShortCut = camera.m_strShortCut;
            this.m_nLensType = camera.m_nLensType;
            this.m_nPtzCap = camera.m_nPtzCap;
            this.NetInfo = camera.NetInfo.Copy();
            this.SetupURI = camera.SetupURI;
        }

		[MessageDistributor(MessageType.INF_CAMERA)]
		public override string TypeName
		{
			get { return "Camera"; }
		}

        /// <summary>
        /// Returns the first profile whose Capability, read as PROFILE_STATUS flags, lacks
        /// DISABLED, in the dictionary's enumeration order rather than by profile number. It
        /// returns null when the table is empty or every profile is disabled; for example, profile
        /// 1 disabled and profile 2 enabled yields profile 2.
        /// </summary>
        public VideoProfileInfo GetActivateVideoProfileInfo()
        {
            if ( m_lstVideoProfileInfo.Count > 0 )
            {
                foreach ( VideoProfileInfo profileInfo in m_lstVideoProfileInfo.Values )
                {
                    if ( ( (PROFILE_STATUS)profileInfo.Capability & PROFILE_STATUS.DISABLED ) != PROFILE_STATUS.DISABLED ) return profileInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null rather than throwing when the profile number has no entry.
        /// </summary>
        public VideoProfileInfo GetVideoProfileInfo(uint nProfile)
        {
            if (m_lstVideoProfileInfo.ContainsKey(nProfile)) return m_lstVideoProfileInfo[nProfile];

            return null;
        }

        /// <summary>
        /// Stamps the info with this camera's Uuid before storing it, so the passed object itself
        /// is modified and must be non-null. An existing entry for nProfile is replaced, and the
        /// key is nProfile even if the info's own m_nProfile differs.
        /// </summary>
        public void SetVideoProfileInfo(uint nProfile, VideoProfileInfo videoProfileInfo)
        {
            videoProfileInfo.m_nCamUuid = this.Uuid;
            if (!m_lstVideoProfileInfo.ContainsKey(nProfile))
            {
                // add
                m_lstVideoProfileInfo.Add(nProfile, videoProfileInfo);
            }
            else
            {
                // overwrite
                m_lstVideoProfileInfo[nProfile] = videoProfileInfo;
            }
        }

        /// <summary>
        /// Returns a new list holding the same info objects, so adding or removing list items
        /// leaves the table alone but editing an item changes the stored profile.
        /// </summary>
        public List<VideoProfileInfo> GetAllVideoProfileInfos()
        {
            List<VideoProfileInfo> lstProfileInfo = new List<VideoProfileInfo>();

            foreach (var videoProfileInfo in m_lstVideoProfileInfo.Values)
            {
                lstProfileInfo.Add(videoProfileInfo);
            }

            return lstProfileInfo;
        }

        /// <summary>
        /// Compares the incoming set with the stored one and, only if a checked field differs,
        /// clears the table and rebuilds it from the list keyed by each item's m_nProfile; bChanged
        /// reports whether that happened. When nothing differs the stored objects are kept and the
        /// incoming ones are dropped. Each break below ends only the nearest loop, and the if
        /// (bChanged) break lines carry a difference out through the nested loops.
        /// </summary>
        public void ReplaceVideoProfileInfos(List<VideoProfileInfo> lstVideoProfileInfo, out bool bChanged)
        {
            bChanged = false;

            // Null input is logged and returns with bChanged still false and the table unchanged.
            if (lstVideoProfileInfo == null)
            {
                LogManager.OutputDebugString(LOG_TYPE.ERROR, null, string.Format("[ERROR] ReplaceVideoProfileInfos : input lstVideoProfileInfo is null"));
                return;
            }

            // A different count alone means a change, so the per-field comparison runs only on
            // same-sized sets.
            if (lstVideoProfileInfo.Count != m_lstVideoProfileInfo.Count)
            {
                bChanged = true;
            }
            else
            {
                // Each stored entry is matched by key to an incoming item, and a missing match
                // means the sets differ. With equal counts and every key found, both sets hold the
                // same profile numbers unless the input repeats one.
                foreach (KeyValuePair<UInt32, VideoProfileInfo> pair in m_lstVideoProfileInfo)
                {
                    VideoProfileInfo ExistingItem = pair.Value;
                    VideoProfileInfo NewItem = lstVideoProfileInfo.Find(delegate(VideoProfileInfo obj){ return obj.m_nProfile == pair.Key;});
                    if (NewItem == null) { bChanged = true; break; }

                    if (ExistingItem.Capability != NewItem.Capability)
                    {
                        bChanged = true; break;
                    }
                    else if ((ExistingItem.m_VideoGetInfo != null) &&
                        (ExistingItem.m_VideoGetInfo.m_lstCodecInfo != null) &&
                        (ExistingItem.m_VideoGetInfo.m_lstCodecInfo.Count > 0) &&
                        (NewItem.m_VideoGetInfo.m_lstCodecInfo != null) && 
                        (NewItem.m_VideoGetInfo.m_lstCodecInfo.Count > 0) &&
                        (ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo != null) &&
                        (ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo.Count >= ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue) &&
                        (ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue > 0) &&
                        (NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo != null) &&
                        (NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo.Count >= NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue) &&
                        (NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue > 0))
                    {
                        // The guard above requires both sides' first codec to have a 1-based
                        // m_nResolutionValue within its resolution list; a value of 3, for
                        // example, reads m_lstResolutionInfo[2]. When the guard fails, the
                        // selected resolution size is not compared here.
                        if ((ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo[ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue - 1].m_nHeight != NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo[NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue - 1].m_nHeight) ||
                            (ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo[ExistingItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue - 1].m_nWidth != NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_lstResolutionInfo[NewItem.m_VideoGetInfo.m_lstCodecInfo[0].m_nResolutionValue - 1].m_nWidth))
                        {
                            bChanged = true;
                            break;
                        }
                    }

                    // Profile-level capability, codec, lens, installation and view fields come
                    // next; the first mismatch stops the scan.
                    if(ExistingItem.m_nResolutionCap != NewItem.m_nResolutionCap)
                    {
                        bChanged = true; break;
                    }
                    else if(ExistingItem.m_nFrameRateCap != NewItem.m_nFrameRateCap)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_nQualityCap != NewItem.m_nQualityCap)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_nVideoCodec != NewItem.m_nVideoCodec)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_nFisheyeLensType != NewItem.m_nFisheyeLensType)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_nInstType != NewItem.m_nInstType)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_nCameraViewMode != NewItem.m_nCameraViewMode)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_lstFishEyeSubMemu.Count != NewItem.m_lstFishEyeSubMemu.Count)
                    {
                        bChanged = true; break;
                    }
                    else
                    {
                        // Fisheye sub-menus are compared position by position, so the same entries
                        // in another order count as a change; equal counts were checked just
                        // above, so indexing the new list stays in range.
                        int idx = 0;
                        foreach (FishEyeSubMenu val in ExistingItem.m_lstFishEyeSubMemu)
                        {
                            FishEyeSubMenu New = NewItem.m_lstFishEyeSubMemu[idx];
                            if (val.m_nIndex != New.m_nIndex)
                            {
                                bChanged = true; break;
                            }
                            else if (val.m_nType != New.m_nType)
                            {
                                bChanged = true; break;
                            }
                            else if (val.m_fPan != New.m_fPan)
                            {
                                bChanged = true; break;
                            }
                            else if (val.m_fTilt != New.m_fTilt)
                            {
                                bChanged = true; break;
                            }
                            else if (val.m_fZoom != New.m_fZoom)
                            {
                                bChanged = true; break;
                            }
                            idx++;
                        }
                        // Carries a sub-menu difference out of the profile loop.
                        if (bChanged) break;
                    }

                    // Next comes the stream description in m_VideoGetInfo: profile, codec count
                    // and current codec, then each codec in list order.
                    if (ExistingItem.m_VideoGetInfo.m_nProfile != NewItem.m_VideoGetInfo.m_nProfile)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_VideoGetInfo.m_nCodecCount != NewItem.m_VideoGetInfo.m_nCodecCount)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_VideoGetInfo.m_nCurrentCodecID != NewItem.m_VideoGetInfo.m_nCurrentCodecID)
                    {
                        bChanged = true; break;
                    }
                    else if (ExistingItem.m_VideoGetInfo.m_lstCodecInfo.Count != NewItem.m_VideoGetInfo.m_lstCodecInfo.Count)
                    {
                        bChanged = true; break;
                    }
                    else
                    {
                        int idx = 0;
                        foreach (CodecInfo info in ExistingItem.m_VideoGetInfo.m_lstCodecInfo)
                        {
                            // Codecs are paired by position, so a reordered codec list counts as a
                            // change.
                            CodecInfo NewInfo = NewItem.m_VideoGetInfo.m_lstCodecInfo[idx];

                            if (info.m_nCodecID != NewInfo.m_nCodecID)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_ChangedType != NewInfo.m_ChangedType)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_CodecType != NewInfo.m_CodecType)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nQualityCount != NewInfo.m_nQualityCount)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nQualityValue != NewInfo.m_nQualityValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCompressCount != NewInfo.m_nCompressCount)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCompressValue != NewInfo.m_nCompressValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nFrameRateCount != NewInfo.m_nFrameRateCount)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nFrameRateValue != NewInfo.m_nFrameRateValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nResolutionCount != NewInfo.m_nResolutionCount)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nResolutionValue != NewInfo.m_nResolutionValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_lstFrameRateInfo.Count != NewInfo.m_lstFrameRateInfo.Count)
                            {
                                bChanged = true; break;
                            }
                            else
                            {
                                // Frame-rate lists of equal length are compared value by value in
                                // order.
                                int idx2 = 0;
                                foreach (UInt16 val in info.m_lstFrameRateInfo)
                                {
                                    UInt16 New = NewInfo.m_lstFrameRateInfo[idx2];
                                    if (val != New)
                                    {
                                        bChanged = true; 
                                        break;
                                    }
                                    idx2++;
                                }
                                // Leaves the codec loop when a frame-rate value differed; the
                                // check after the codec loop then leaves the profile loop.
                                if (bChanged) break;
                            }

                            // Bitrate, GOP, profile mode, sensor size and crop fields finish the
                            // per-codec checks.
                            if (info.m_nBitrateControlCount != NewInfo.m_nBitrateControlCount)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_BitrateControlValue != NewInfo.m_BitrateControlValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nBitrateValue != NewInfo.m_nBitrateValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nGOPSizeMin != NewInfo.m_nGOPSizeMin)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nGOPSizeMax != NewInfo.m_nGOPSizeMax)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nGOPSizeValue != NewInfo.m_nGOPSizeValue)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_ProfileMode != NewInfo.m_ProfileMode)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nSensorResolutionWidth != NewInfo.m_nSensorResolutionWidth)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nSensorResolutionHeight != NewInfo.m_nSensorResolutionHeight)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCropMode != NewInfo.m_nCropMode)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCropX != NewInfo.m_nCropX)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCropY != NewInfo.m_nCropY)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCropWidth != NewInfo.m_nCropWidth)
                            {
                                bChanged = true; break;
                            }
                            else if (info.m_nCropHeight != NewInfo.m_nCropHeight)
                            {
                                bChanged = true; break;
                            }
                            
                            idx++;
                        }
                        if (bChanged) break;
                    }
                }
            }

            // The old entries are dropped only here, after the full comparison. A repeated
            // m_nProfile in the input makes Add throw, and the stored items do not get m_nCamUuid
            // set as SetVideoProfileInfo does.
            if(bChanged)
            {
                m_lstVideoProfileInfo.Clear();
                foreach(var each in lstVideoProfileInfo)
                {
                    m_lstVideoProfileInfo.Add(each.m_nProfile, each);
                }
            }
        }

        /// <summary>
        /// Performs the same replacement for callers that do not need to know whether the table
        /// changed.
        /// </summary>
        public void ReplaceVideoProfileInfos(List<VideoProfileInfo> lstVideoProfileInfo)
        {
            bool bChanged;
            this.ReplaceVideoProfileInfos(lstVideoProfileInfo, out bChanged);
        }

        /// <summary>
        /// Returns the highest profile number among enabled profiles, never less than 1. For
        /// example, profiles 1 and 3 enabled with 4 disabled give 3; an empty table, or one where
        /// only profile 1 or none is enabled, gives 1.
        /// </summary>
        public uint GetLastProfileIndex()
        {
            uint uCurIndex = 1;
			uint uStreamNum = 1;
            foreach ( KeyValuePair<uint, VideoProfileInfo> profile in m_lstVideoProfileInfo )
            {
				uStreamNum = profile.Key;
                if ( uCurIndex < uStreamNum && ( ( (PROFILE_STATUS)profile.Value.Capability & PROFILE_STATUS.DISABLED ) != PROFILE_STATUS.DISABLED ) )
                    uCurIndex = uStreamNum;
            }
            return uCurIndex;
        }

        /// <summary>
        /// Counts every stored profile, disabled ones included.
        /// </summary>
        public int GetProfileCount()
        {
            return m_lstVideoProfileInfo.Count;
        }

	}
}
