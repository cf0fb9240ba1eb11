using System;
using CommonLib.Control;

namespace CommonLib
{
    /// <summary>
    /// Results the hub returns from its handlers.
    /// </summary>
    public static class RET_CODE
    {
        public const int RET_OK = 0;
    }

    public enum ERROR_TYPE : int
    {
        EC_NONE = 0,
        EC_NOT_PROCESSED_EVENT = 1,
        EC_NOT_SUPPORT_REQUEST = 2,
    }

    /// <summary>
    /// Byte positions in a 10-byte OID: byte 8 groups a sensor or relay with its camera, byte 9
    /// numbers it inside the group.
    /// </summary>
    public enum OID_INDEX : int
    {
        TYPE_INDEX = 8,
        NAME_INDEX = 9,
        OID_CNT = 10,
    }

    public enum CROP_MODE : int
    {
        NONE = 0,
        VA = 1,
        QUARTER = 2,
    }

    public enum CHANGE_PARAM : int
    {
        NONE = 0,
        CHANGE_PARAM_PROFILE = 1,
    }

    public enum RESVC_CODE : int
    {
        LDAP_IS_DISCONNECT = 1001,
    }

    /// <summary>
    /// Capabilities of a media server recorder (Recorder.Capability bits).
    /// </summary>
    [Flags]
    public enum enMediaServerCapability : long
    {
        NONE = 0,
        ELASTICSEARCH = 0x10000,
    }

    /// <summary>
    /// The status bits of a unit as other callers spell them; a connected channel is enabled.
    /// </summary>
    public static class CHANNEL_STATUS
    {
        public const ENTITY_STATUS CS_ENABLE = ENTITY_STATUS.CONNECTED;
    }

    public static class UNIT_STATUS
    {
        public const ENTITY_STATUS CONNECTED = ENTITY_STATUS.CONNECTED;
        public const ENTITY_STATUS ENABLED = ENTITY_STATUS.CONNECTED;
        public const ENTITY_STATUS US_SYSTEM_REGISTERED = ENTITY_STATUS.CONNECTED;
        public const ENTITY_STATUS US_PROBLEM_UNUSUAL = (ENTITY_STATUS)0x800;
    }

    /// <summary>
    /// Capability bits of a device or channel (BaseUnit.Capability) under the names the hub uses.
    /// </summary>
    public static class DEVICE_CAPABILITY
    {
        public const ENTITY_CAPABILITY DC_PTZ_SUPPORT = (ENTITY_CAPABILITY)0x01;
        public const ENTITY_CAPABILITY DC_PTZ_API_RESTRICTED = (ENTITY_CAPABILITY)0x02;
    }

    public static class CAPABILITY
    {
        public const ENTITY_CAPABILITY CPBTY_RECORD_GENERAL = (ENTITY_CAPABILITY)0x04;
    }

    /// <summary>
    /// Capability bits of a video profile.
    /// </summary>
    public static class CAP
    {
        public const VideoProfileInfo.VIDEO_CAPABILITY NOT_CAM_CONFIGURABLE = VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_NOT_CONFIGURABLE;
    }

    /// <summary>
    /// Device capability bits the hub checks (BaseUnit.Capability as a number).
    /// </summary>
    public static class CommConsts
    {
        public const ENTITY_CAPABILITY DEVICE_CAPABILITY_EXTRACTED_FROM_XML = (ENTITY_CAPABILITY)0x100000;
        public const ENTITY_CAPABILITY DEVICE_CAPABILITY_SUPPORT_IP_DEVICE_INFO_CAPBILITY = (ENTITY_CAPABILITY)0x200000;
        public const VideoProfileInfo.VIDEO_CAPABILITY DEVICE_CAPABILITY_DEVICE_INFO_RESOLUTION_LMIT = (VideoProfileInfo.VIDEO_CAPABILITY)0x400000;
        public const ENTITY_CAPABILITY DEVICE_CAPABILITY_VIDEO_PROFILE = (ENTITY_CAPABILITY)0x800000;
        public const ENTITY_CAPABILITY DEVICE_CAPABILITY_VIDEO_ADVANCEDPROFILE = (ENTITY_CAPABILITY)0x1000000;
        public const ENTITY_CAPABILITY DEVICE_CAPABILITY_VIDEO_MULTICAST = (ENTITY_CAPABILITY)0x2000000;
        public const ENTITY_STATUS ENTITY_FILTER_STATUS_ONLINE = ENTITY_STATUS.CONNECTED;
    }

    /// <summary>
    /// Spellings of the unit kinds.
    /// </summary>
    public static class ChannelType
    {
        public const CHANNEL_TYPE CAMERA = CHANNEL_TYPE.CAMERA;
        public const CHANNEL_TYPE CHANNEL_DEVMAX = CHANNEL_TYPE.RECORDER;
        public const CHANNEL_TYPE STORAGE = CHANNEL_TYPE.STORAGE;
    }

    /// <summary>
    /// Keys that travel in messages, in the scheme of the web API's password (WebServiceStub's
    /// EncryptPassword): AES-128 CBC with a zero key, the UTF-8 text, a random IV before the cipher.
    /// A cipher travelling as text is base64 (GetByte).
    /// </summary>
    public class StrongPW
    {
        private static readonly byte[] m_btKey = new byte[16];

        public byte[] GetByte(string strText)
        {
            return Convert.FromBase64String(strText);
        }

        public byte[] EncryptPW(string strText)
        {
            using (System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged { Key = m_btKey })
            {
                aes.GenerateIV();
                byte[] btText = System.Text.Encoding.UTF8.GetBytes(strText);
                byte[] btCipher = aes.CreateEncryptor().TransformFinalBlock(btText, 0, btText.Length);
                byte[] btData = new byte[aes.IV.Length + btCipher.Length];
                Buffer.BlockCopy(aes.IV, 0, btData, 0, aes.IV.Length);
                Buffer.BlockCopy(btCipher, 0, btData, aes.IV.Length, btCipher.Length);
                return btData;
            }
        }

        public string DecryptPW(byte[] btData)
        {
            using (System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged { Key = m_btKey })
            {
                byte[] btIV = new byte[16];
                Buffer.BlockCopy(btData, 0, btIV, 0, btIV.Length);
                aes.IV = btIV;
                return System.Text.Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(btData, 16, btData.Length - 16));
            }
        }
    }
}
