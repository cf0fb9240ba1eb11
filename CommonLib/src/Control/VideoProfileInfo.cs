/*
 * Plain data types that describe camera stream profiles. VideoProfile pairs a list of camera UUIDs
 * with VideoProfileInfo entries. Each VideoProfileInfo holds capability flags, codec settings,
 * fisheye views and a VideoInfo, whose CodecInfo list carries counts, chosen positions and the
 * frame-rate and resolution choices. JsonContractResolver writes only the fields marked with
 * MessageDistributor(Command), so the unmarked fields here are left out of the messages it
 * serializes.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Control
{
    /// <summary>
    /// Being a Flags enum, its values combine bitwise, and NONE (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum PROFILE_STATUS : uint
    {
        NONE = 0,
        DISABLED = 0x01,
    }

    /// <summary>
    /// One stream profile of a camera and the codec settings it offers.
    /// </summary>
    [Serializable]
    public class VideoProfileInfo : BaseCommand
    {
        /// <summary>
        /// Capability bits of a profile; a disabled profile carries CAPABILITY_CHANNEL_DISABLE
        /// (PROFILE_STATUS.DISABLED).
        /// </summary>
        [Flags]
        public enum VIDEO_CAPABILITY : uint
        {
            NONE = 0,
            CAPABILITY_CHANNEL_DISABLE = 0x01,
            CAPABILITY_FULLHD3 = 0x02,
            CAPABILITY_NOT_CONFIGURABLE = 0x04,
        }

        public uint m_nProfile;
        public Guid m_nCamUuid = Guid.Empty;
        public VIDEO_CAPABILITY Capability;
        /// <summary>
        /// Created with the object, so a new VideoProfileInfo never has a null VideoInfo.
        /// </summary>
        public VideoInfo m_VideoGetInfo = new VideoInfo();
        public uint m_nResolutionCap;
        public uint m_nFrameRateCap;
        public uint m_nQualityCap;
        public CODEC_TYPE m_nVideoCodec;
        public uint m_nFisheyeLensType;
        public uint m_nInstType;
        public CAMERA_VIEW_MODE m_nCameraViewMode;
        /// <summary>
        /// Holds FishEyeSubMenu entries with pan, tilt and zoom values, and is initialised empty
        /// rather than null.
        /// </summary>
        public List<FishEyeSubMenu> m_lstFishEyeSubMemu = new List<FishEyeSubMenu>();
    }

    [Serializable]
    public class VideoInfo : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public uint m_nProfile;
        /// <summary>
        /// This is a separate field from m_lstCodecInfo.Count, and nothing in this class keeps the
        /// two equal.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public uint m_nCodecCount;
        /// <summary>
        /// 1-based position of the codec in use in m_lstCodecInfo.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int m_nCurrentCodecID;
        /// <summary>
        /// With the 1-based m_nCurrentCodecID, the codec in use is m_lstCodecInfo[m_nCurrentCodecID
        /// - 1]; for example, an ID of 2 picks index 1.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public List<CodecInfo> m_lstCodecInfo = new List<CodecInfo>();

        /// <summary>
        /// Copy with its own codec list; the codec objects are shared.
        /// </summary>
        public VideoInfo Copy()
        {
            // MemberwiseClone copies every field shallowly, including inherited ones, so the copy
            // would otherwise share the original's list.
            VideoInfo info = (VideoInfo)this.MemberwiseClone();
            // A fresh list lets the copy add or remove codecs without changing the original.
            info.m_lstCodecInfo = new List<CodecInfo>(m_lstCodecInfo);
            return info;
        }
    }

    /// <summary>
    /// The video profiles of some cameras.
    /// </summary>
    [Serializable]
    public class VideoProfile : BaseCommand
    {
        public List<Guid> m_lstUuid = new List<Guid>();
        public List<VideoProfileInfo> m_lstProfile = new List<VideoProfileInfo>();
    }

    [Serializable]
    public class ResolutionInfo
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int m_nWidth;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int m_nHeight;
    }

    /// <summary>
    /// Settings of one codec of a profile; the *Value fields are 1-based positions in their lists.
    /// </summary>
    [Serializable]
    public class CodecInfo
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public uint m_nCodecID;
        /// <summary>
        /// This field is unmarked, so JsonContractResolver does not write it.
        /// </summary>
        public uint m_ChangedType;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public CODEC_TYPE m_CodecType;
        public uint m_nQualityCount;
        public uint m_nQualityValue;
        public uint m_nCompressCount;
        public uint m_nCompressValue;
        public uint m_nFrameRateCount;
        public uint m_nFrameRateValue;
        public uint m_nResolutionCount;
        /// <summary>
        /// This field is an int, unlike the other *Value fields; a value of 3 selects
        /// m_lstResolutionInfo[2].
        /// </summary>
        public int m_nResolutionValue;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public List<ushort> m_lstFrameRateInfo = new List<ushort>();
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public List<ResolutionInfo> m_lstResolutionInfo = new List<ResolutionInfo>();
        public uint m_nBitrateControlCount;
        public uint m_BitrateControlValue;
        public uint m_nBitrateValue;
        public uint m_nGOPSizeMin;
        public uint m_nGOPSizeMax;
        public uint m_nGOPSizeValue;
        public uint m_ProfileMode;
        public uint m_nSensorResolutionWidth;
        public uint m_nSensorResolutionHeight;
        public int m_nCropMode;
        public uint m_nCropX;
        public uint m_nCropY;
        public uint m_nCropWidth;
        public uint m_nCropHeight;
    }

    [Serializable]
    public class FishEyeSubMenu
    {
        public uint m_nIndex;
        public uint m_nType;
        public float m_fPan;
        public float m_fTilt;
        public float m_fZoom;
    }

    /// <summary>
    /// A privacy mask of a camera's picture.
    /// </summary>
    [Serializable]
    public class MaskRect
    {
        /// <summary>
        /// The position and size are signed ints, and nothing here checks them against the
        /// picture's bounds.
        /// </summary>
        public int m_nX;
        public int m_nY;
        public int m_nWidth;
        public int m_nHeight;
    }
}
