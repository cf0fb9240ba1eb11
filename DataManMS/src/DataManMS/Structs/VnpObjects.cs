// VNP objects of the DataManMS client: the configuration objects of a master server's object list
// (read from and written to XML by XMLHelper.XmlToObj / XMLHelperEx.ObjToXml, attribute name = field
// name) and the reply records of the master and storage servers. Byte-array fields hold
// zero-terminated text, except `oid`, which is the object's binary id (hex in XML).
using System;
using System.Collections.Generic;

namespace DataManMS.Structs
{
    /// <summary>
    /// Base of every object in the object list; a parsed list is sorted by type, then uid.
    /// </summary>
    public class VNP_BASE_UNIT : IComparable<VNP_BASE_UNIT>
    {
        /// <summary>
        /// Only uid and type take part in CompareTo, so two objects with the same uid but different
        /// types never compare equal.
        /// </summary>
        public uint uid;
        public byte type;
        public byte sub_type;
        public byte event_type;
        public ushort status;
        public uint parent_p_uid;
        public uint parent_l_uid;
        /// <summary>
        /// As zero-terminated text in 64 bytes, name holds at most 63 characters.
        /// </summary>
        public byte[] name = new byte[64];

        /// <summary>
        /// Orders by type first and uid second: type 2 uid 9 sorts before type 3 uid 1, type 3 uid
        /// 1 before type 3 uid 4, and equal type and uid returns 0. other is read without a null
        /// check.
        /// </summary>
        public int CompareTo(VNP_BASE_UNIT other)
        {
            return type != other.type ? type.CompareTo(other.type) : uid.CompareTo(other.uid);
        }
    }

    public class VNP_NVR : VNP_BASE_UNIT
    {
        /// <summary>
        /// 16 bytes of binary id, so 32 hex digits in the XML attribute.
        /// </summary>
        public byte[] oid = new byte[16];
        public byte[] model = new byte[32];
        public byte[] address = new byte[64];
        public byte[] address2 = new byte[64];
        public byte[] address3 = new byte[64];
        public byte[] address4 = new byte[64];
        public byte[] address5 = new byte[64];
        /// <summary>
        /// A fixed array of 64 entries; VNP_BACKUP_SCHEDULE.cam_uid has the same count.
        /// </summary>
        public uint[] camera_activate = new uint[64];
        /// <summary>
        /// Control and media each have a plain and an SSL port number, four ports in all.
        /// </summary>
        public int storage_control_port;
        public int storage_control_ssl_port;
        public int storage_media_port;
        public int storage_media_ssl_port;
        public long unit_cap;
    }

    public class VNP_CAMERA : VNP_BASE_UNIT
    {
        public byte[] oid = new byte[16];
        public byte is_activated;
        public byte activate_index;
        public byte video_on;
        public byte audio_on;
        public byte covert_on;
        public long unit_cap;
        public uint ptz_cap;
        public byte audio_encoder;
        public byte audio_codec;
        public uint play_cap;
        public uint speed_cap;
        public uint talk_sample_rate;
        public uint talk_bits_per_sample;
        public uint talk_channel;
        public uint talk_frame_size;
        public byte disk;
        public byte current_disk;
        public uint current_disk_write_bandwidth;
        public byte archive_disk;
        public byte live_video_source;
        public byte live_video_source2;
        public byte record_video_source;
        public byte record_video_source2;
        public byte mobile_video_source;
        /// <summary>
        /// Pre and post values for alarm, audio, motion and iv, but only a pre value for vloss.
        /// </summary>
        public int alarm_post, alarm_pre, audio_post, audio_pre, vloss_pre, motion_post, motion_pre, iv_post, iv_pre;
        public byte audio_rec_on;
        /// <summary>
        /// Frame rate and frame type are kept separately for normal and event recording.
        /// </summary>
        public int normal_rec_fps, normal_rec_frame_type, event_rec_fps, event_rec_frame_type, rec_autodel_duration;
        public uint edge_storage_backup_on;
        public uint rec_encrypt_on;
        public uint event_recording_profile_on;
        public uint schedule_uid;
    }

    public class VNP_DEVICE : VNP_BASE_UNIT
    {
        /// <summary>
        /// A device repeats the oid field instead of inheriting it, because VNP_BASE_UNIT has no
        /// oid.
        /// </summary>
        public byte[] oid = new byte[16];
        public byte[] remote_name = new byte[64];
        public byte[] vendor_name = new byte[32];
        public byte[] model_name = new byte[32];
        public byte[] version = new byte[32];
        /// <summary>
        /// 18 bytes fit a MAC written as six hex pairs with five separators (17 characters) plus
        /// the terminating zero.
        /// </summary>
        public byte[] mac_addr = new byte[18];
        public byte[] address = new byte[64];
        public byte[] user_id = new byte[64];
        public byte[] password = new byte[64];
        public byte[] ddns_id = new byte[64];
        public byte[] display_name = new byte[64];
        public byte[] ip_address = new byte[64];
        /// <summary>
        /// The longest text field of the device, 255 characters plus the terminating zero.
        /// </summary>
        public byte[] setup_uri = new byte[256];
        public long unit_cap;
        public byte addr_type;
        public int device_port;
        public int http_port;
        public byte enc;
        public byte priority;
        public byte protocol_type;
        public uint device_protocol_type;
        public byte reconnect;
    }

    public class VNP_VIDEO : VNP_BASE_UNIT
    {
        public byte[] oid = new byte[16];
        public long unit_cap;
        public uint fisheye_lens_type;
        public uint fisheye_lens_location;
        public uint fisheye_view_mode;
        /// <summary>
        /// One FISHEYE_SUBMENU per entry, each with its own index, type and pan, tilt and zoom; the
        /// list starts empty.
        /// </summary>
        public List<FISHEYE_SUBMENU> lstFishEyeSubMemu = new List<FISHEYE_SUBMENU>();
    }

    public class FISHEYE_SUBMENU
    {
        public uint index;
        public uint type;
        /// <summary>
        /// Float positions, unlike the integer pan, tilt and zoom of VNP_PTZ_POS.
        /// </summary>
        public float pan;
        public float tilt;
        public float zoom;
    }

    public class VNP_ALARM_IN : VNP_BASE_UNIT
    {
        public byte[] oid = new byte[16];
    }

    public class VNP_ALARM_OUT : VNP_BASE_UNIT
    {
        public byte[] oid = new byte[16];
    }

    public class VNP_USER : VNP_BASE_UNIT
    {
        public byte[] password = new byte[64];
        public uint func_permission;
    }

    public class VNP_NETWORK_INFO : VNP_BASE_UNIT
    {
        public int master_control_ssl_port;
        public int multicast_port;
    }

    /// <summary>
    /// TLS setting of a server: use_ssl 1 is on; host_name is the name its certificate is checked against.
    /// </summary>
    public class VNP_SSL_CONFIG : VNP_BASE_UNIT
    {
        public uint use_ssl;
        public string host_name = "";
    }

    public class VNP_SYSTEM_SETTING : VNP_BASE_UNIT
    {
        /// <summary>
        /// Sized as 10 blocks of 129 bytes, 1290 bytes in all.
        /// </summary>
        public byte[] allowed_ip = new byte[129 * 10];
        /// <summary>
        /// Sized as 4 blocks of 289 bytes, 1156 bytes in all.
        /// </summary>
        public byte[] system_nic = new byte[289 * 4];
    }

    public class VNP_DISK_INFO : VNP_BASE_UNIT
    {
        public byte[] disk_name = new byte[64];
    }

    /// <summary>
    /// A network drive: a disk of the storage server and the share it is mounted from.
    /// </summary>
    public class VNP_NAS : VNP_DISK_INFO
    {
        /// <summary>
        /// Inherits disk_name from VNP_DISK_INFO, so a NAS is also a disk object carrying the base
        /// fields.
        /// </summary>
        public byte[] nas_path = new byte[256];
        public byte[] nas_id = new byte[64];
        public byte[] nas_pw = new byte[64];
        public byte[] windows_id = new byte[64];
        public byte[] windows_pw = new byte[64];
        /// <summary>
        /// retry_time and retry_count are plain ints with no range given.
        /// </summary>
        public int retry_time;
        public int retry_count;
    }

    public class VNP_NTP : VNP_BASE_UNIT
    {
        public byte server_status;
    }

    public class VNP_NTP_SERVER : VNP_BASE_UNIT
    {
        public byte status;
    }

    public class VNP_SCHEDULE : VNP_BASE_UNIT
    {
        public byte[] guid = new byte[40];
        public uint revision_number;
    }

    public class VNP_EMAIL_CAMERA : VNP_BASE_UNIT
    {
        public uint camera_uid;
    }

    public class VNP_EMAIL_CAMERA_ALARM : VNP_BASE_UNIT
    {
        public uint email_uid;
    }

    public class VNP_BACKUP_SCHEDULE : VNP_BASE_UNIT
    {
        /// <summary>
        /// A fixed array of 64 camera uids, filled from index 0.
        /// </summary>
        public uint[] cam_uid = new uint[64];
    }

    public class VNP_CAMERA_EXP_HOUR : VNP_BASE_UNIT
    {
        public uint rec_exp_hour;
    }

    public class VNP_ARCHIVING_SCHEDULE : VNP_BASE_UNIT
    {
        public byte[] description = new byte[256];
        public bool overwrite_flag;
        /// <summary>
        /// Both lists start empty; tasks and camera uids are kept in separate lists rather than
        /// nested per task.
        /// </summary>
        public List<VNP_ARCHIVING_TASK> m_lstArchivingTask = new List<VNP_ARCHIVING_TASK>();
        public List<uint> m_lstArchivingCameraUID = new List<uint>();
    }

    /// <summary>
    /// Not a VNP_BASE_UNIT: it declares its own uid, name and parent_l_uid, has no type, and so
    /// cannot be sorted with CompareTo.
    /// </summary>
    public class VNP_ARCHIVING_TASK
    {
        public uint uid;
        public byte[] name = new byte[64];
        public byte[] description = new byte[256];
        public uint parent_l_uid;
        /// <summary>
        /// Held as a string, unlike the zero-terminated byte arrays of name and description.
        /// </summary>
        public string target_disk;
        public int archiving_type;
        public int period;
        public int priority;
        public uint encrypt_enable;
    }

    /// <summary>
    /// These types add no fields; an object of any of them carries only uid, type, sub_type,
    /// event_type, status, the two parent uids and name.
    /// </summary>
    public class VNP_LAYOUT : VNP_BASE_UNIT { }
    public class VNP_SCHEDULE_LINE : VNP_BASE_UNIT { }
    public class VNP_HOLIDAY : VNP_BASE_UNIT { }
    public class VNP_RECORD_INFO : VNP_BASE_UNIT { }
    public class VNP_DDNS_INFO : VNP_BASE_UNIT { }
    public class VNP_EMAIL : VNP_BASE_UNIT { }
    public class VNP_EMAIL_RECEIVER : VNP_BASE_UNIT { }
    public class VNP_EMAIL_CC : VNP_BASE_UNIT { }
    public class VNP_EVENT_SOUND : VNP_BASE_UNIT { }
    public class VNP_EVENT_SOUND_FILE : VNP_BASE_UNIT { }
    public class VNP_BACKUP_REMOTE : VNP_BASE_UNIT { }
    public class VNP_BACKUP_COMMON : VNP_BASE_UNIT { }
    public class VNP_DEVICE_SP : VNP_BASE_UNIT { }
    public class VNP_VENDOR : VNP_BASE_UNIT { }
    public class VNP_SCHEDULE_REMOTE_BACKUP : VNP_BASE_UNIT { }
    public class VNP_SCHEDULE_REMOTE_BACKUP_LINE : VNP_BASE_UNIT { }
    public class VNP_SCHEDULE_REMOTE_BACKUP_COMMON : VNP_BASE_UNIT { }
    public class VNP_CAMERA_RECV_BITRATE : VNP_BASE_UNIT { }

    /// <summary>
    /// Video profile of a VNP_VIDEO (VIDEO_INFO element); its codec and resolutions come from child elements.
    /// </summary>
    public class VNP_VIDEO_INFO
    {
        /// <summary>
        /// Created with the record, so sCodecInfo is never null on a new VNP_VIDEO_INFO.
        /// </summary>
        public VNP_CODEC_INFO sCodecInfo = new VNP_CODEC_INFO();
    }

    public class VNP_CODEC_INFO
    {
        public byte codec_type;
        /// <summary>
        /// Both lists start empty; resolutions and frame rates are separate lists, so nothing ties
        /// a frame rate to one resolution.
        /// </summary>
        public List<VNP_RESOLUTION_INFO> resolutionList = new List<VNP_RESOLUTION_INFO>();
        public List<uint> framerateList = new List<uint>();
        /// <summary>
        /// Not initialized, unlike the lists, so sensorResolution stays null until it is set.
        /// </summary>
        public VNP_SENSOR_RESOLUTION_INFO sensorResolution;
    }

    /// <summary>
    /// Same shape as VNP_SENSOR_RESOLUTION_INFO but a separate type, so the two are not
    /// interchangeable.
    /// </summary>
    public class VNP_RESOLUTION_INFO
    {
        public ushort width;
        public ushort height;
    }

    public class VNP_SENSOR_RESOLUTION_INFO
    {
        public ushort width;
        public ushort height;
    }

    public class VNP_FRAMERATE
    {
        public uint framerate;
    }

    /// <summary>
    /// Video settings of one video (profile) sent with CMD_UPDATE_OBJECT / CMD_SUB_VIDEO_INFO.
    /// </summary>
    public class VNP_VIDEO_SETTING
    {
        /// <summary>
        /// uid names the video (profile) the settings apply to; width and height are ushort, so
        /// each is at most 65535.
        /// </summary>
        public uint uid;
        public byte codec_type;
        public ushort width;
        public ushort height;
        public uint framerate;
        public uint bitrate;
    }

    /// <summary>
    /// Storage server media info, pushed after the storage login: time zone and live transport
    /// (1 TCP, 2 UDP, 3 multicast).
    /// </summary>
    public class VNP_MEDIA_INFO
    {
        /// <summary>
        /// A signed int, so time zones west and east of UTC can both be held.
        /// </summary>
        public int timezone;
        public byte is_daylight;
        public byte protocol;
    }

    /// <summary>
    /// Preset list of one camera (reply to CMD_PRESET list).
    /// </summary>
    public class VNP_PTZ_LIST
    {
        public uint uid;
        /// <summary>
        /// Starts empty; each VNP_PTZ_UNIT pairs a preset index with its name.
        /// </summary>
        public List<VNP_PTZ_UNIT> list = new List<VNP_PTZ_UNIT>();
    }

    public class VNP_PTZ_UNIT
    {
        public int index;
        public string name;
    }

    public class VNP_PTZ_POS
    {
        /// <summary>
        /// Integer positions plus a speed, unlike the float pan, tilt and zoom of PtzPosNormalize.
        /// </summary>
        public int pan;
        public int tilt;
        public int zoom;
        public int speed;
    }

    public class VNP_DEVICE_IPINSTALL
    {
        public byte[] vendor_name = new byte[32];
        public byte[] model_name = new byte[32];
        public byte[] device_name = new byte[64];
        public byte[] mac_addr = new byte[18];
        public byte[] ip_addr = new byte[16];
        public byte[] subnet_addr = new byte[16];
        public byte[] gateway_addr = new byte[16];
        /// <summary>
        /// ushort ports, so each is at most 65535, unlike the int ports of VNP_DEVICE.
        /// </summary>
        public ushort port;
        public ushort http_port;
        public byte[] password = new byte[64];
    }

    public class VNP_DEVICE_EVENT
    {
        public uint uid;
    }

    public class VNP_SNMP_INFO
    {
        public byte[] community = new byte[64];
    }

    public class VNP_RES_LOGIN
    {
        /// <summary>
        /// Text here is held as strings, not the byte arrays of the object list.
        /// </summary>
        public string id;
        public int func_permission;
        public int cur_time;
        public int timezone;
        public byte is_daylight;
        public ushort dataCRC;
        public uint uid;
        public int max_camera_count;
        public ushort model_cap_count;
        /// <summary>
        /// Starts empty; a reply may carry any number of MAC addresses.
        /// </summary>
        public List<string> mac_addr_list = new List<string>();
    }

    public class VNP_RES_TIMEZONE_INFO
    {
        public int timezone;
        public byte is_daylight;
    }

    public class VNP_CONFIG_IMPORT
    {
        public byte[] oid = new byte[16];
        /// <summary>
        /// progress is reported against the object named by the 16-byte oid.
        /// </summary>
        public uint progress;
    }

    public class VNP_CONFIG_EXPORT
    {
        public byte[] oid = new byte[16];
        public byte[] file_name = new byte[256];
        public uint file_size;
    }

    /// <summary>
    /// Pairs the export record with the file bytes; neither field is initialized, so both are null
    /// until filled.
    /// </summary>
    public class VNP_CONFIG_EXPORT_RES
    {
        public VNP_CONFIG_EXPORT vnpCfgExp;
        public byte[] file_data;
    }

    public class FileTransfer
    {
        /// <summary>
        /// uid names the object the progress figure belongs to.
        /// </summary>
        public uint uid;
        public uint progress;
    }

    public class VNP_LOG_ITEM
    {
        public uint time;
        public uint type;
        /// <summary>
        /// 128 bytes of zero-terminated text, so at most 127 characters.
        /// </summary>
        public byte[] description = new byte[128];
    }
}
