// VNP objects of the DataMan client: the configuration objects of a master server's object list
// (read from and written to XML by XMLHelper.XmlToObj / XMLHelperEx.ObjToXml, attribute name = field
// name) and the small reply records of the storage server. Byte-array fields hold zero-terminated
// text, except `oid`, which is the object's binary id (hex in XML).
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DataMan.Structs
{
    /// <summary>
    /// Base of every object in the object list.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_BASE_UNIT
    {
        /// <summary>
        /// Every field here is fixed size, so the packed base takes 86 bytes when marshalled:
        /// 4+1+1+4+4+4+4 plus the 64-byte name.
        /// </summary>
        public uint uid;
        public byte type;
        public byte sub_type;
        public uint event_type;
        public uint status;
        public uint parent_p_uid;
        public uint parent_l_uid;
        /// <summary>
        /// As zero-terminated text, the 64-byte name holds at most 63 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] name = new byte[64];
    }

    /// <summary>
    /// Sequential layout puts the 86 base bytes first, which gives 718 bytes in all: 86 + 16 oid +
    /// 320 for five addresses + 256 camera_activate + 8 ports + 32 model.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_NVR : VNP_BASE_UNIT
    {
        /// <summary>
        /// A 16-byte binary id, which in XML hex is 32 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
        /// <summary>
        /// Five separate 64-byte address slots, each holding up to 63 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] address = new byte[64];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] address2 = new byte[64];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] address3 = new byte[64];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] address4 = new byte[64];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] address5 = new byte[64];
        /// <summary>
        /// Holds 64 uints, 256 bytes when marshalled, not bytes like the text fields.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public uint[] camera_activate = new uint[64];
        public int storage_control_port;
        public int storage_media_port;
        /// <summary>
        /// Up to 31 characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] model = new byte[32];
    }

    /// <summary>
    /// Marshals to 111 bytes: the 86 base bytes + 16 oid + five single-byte fields + the 4-byte
    /// current_disk.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_CAMERA : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
        public byte live_video_source;
        public byte live_video_source2;
        public byte record_video_source;
        public byte is_activated;
        public byte activate_index;
        public uint current_disk;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_DEVICE : VNP_BASE_UNIT
    {
        /// <summary>
        /// Same 16-byte binary id as the other list objects, followed by a single reconnect byte.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
        public byte reconnect;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_VIDEO : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_ALARM_IN : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_ALARM_OUT : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] oid = new byte[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_USER : VNP_BASE_UNIT
    {
        /// <summary>
        /// Each text field keeps one byte for its terminator, so the password holds up to 63
        /// characters and the description up to 127.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] password = new byte[64];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public byte[] description = new byte[128];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] phone = new byte[32];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] email = new byte[64];
        public uint depth_l;
        public uint func_permission;
        public uint auth_cam_count;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_NETWORK_INFO : VNP_BASE_UNIT
    {
        public int multicast_port;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_SYSTEM_SETTING : VNP_BASE_UNIT
    {
        /// <summary>
        /// Both buffers are fixed size, so this object marshals to 86 + 1290 + 1156 = 2532 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1290)] public byte[] allowed_ip = new byte[1290];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1156)] public byte[] system_nic = new byte[1156];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_DISK_INFO : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] disk_name = new byte[64];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_NTP : VNP_BASE_UNIT
    {
        public byte server_status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_NTP_SERVER : VNP_BASE_UNIT
    {
        public byte status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_EMAIL_CAMERA : VNP_BASE_UNIT
    {
        public uint camera_uid;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_EMAIL_CAMERA_ALARM : VNP_BASE_UNIT
    {
        public uint email_uid;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_BACKUP_SCHEDULE : VNP_BASE_UNIT
    {
        /// <summary>
        /// Holds 64 uints, 256 bytes when marshalled, without a count of how many are used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public uint[] cam_uid = new uint[64];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_BACKUP_MANUAL : VNP_BASE_UNIT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public uint[] cam_uid = new uint[64];
    }

    /// <summary>
    /// The empty subclasses below carry only the base fields, so XmlToObj fills nothing beyond the
    /// base attributes for them.
    /// </summary>
    public class VNP_LAYOUT : VNP_BASE_UNIT { }
    public class VNP_SCHEDULE : VNP_BASE_UNIT { }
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
        /// Created up front so the codec info is never null, even when the XML has no codec
        /// element.
        /// </summary>
        public VNP_CODEC_INFO sCodecInfo = new VNP_CODEC_INFO();
    }

    public class VNP_CODEC_INFO
    {
        public byte codec_type;
        /// <summary>
        /// Starts empty and gains one entry per resolution read.
        /// </summary>
        public List<VNP_RESOLUTION_INFO> resolutionList = new List<VNP_RESOLUTION_INFO>();
    }

    public class VNP_RESOLUTION_INFO
    {
        public ushort width;
        public ushort height;
    }

    /// <summary>
    /// Storage server media info, pushed after the storage login: time zone and live transport
    /// (1 TCP, 2 UDP, 3 multicast).
    /// </summary>
    public class VNP_MEDIA_INFO
    {
        /// <summary>
        /// The storage session copies timezone and is_daylight into the event args. It takes
        /// protocol into LiveMediaProtocol only on the first push after a login.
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
        /// <summary>
        /// The storage session fills uid from the reply's "uid" attribute, and the list from its
        /// PRESET elements in document order.
        /// </summary>
        public uint uid;
        public List<VNP_PTZ_UNIT> list = new List<VNP_PTZ_UNIT>();
    }

    public class VNP_PTZ_UNIT
    {
        public int index;
        /// <summary>
        /// A managed string, unlike the byte-array text fields of the list objects.
        /// </summary>
        public string name;
    }

    public class VNP_PTZ_POS
    {
        public int pan;
        public int tilt;
        public int zoom;
        public int speed;
    }

    /// <summary>
    /// Extends the position with a focus value; all five fields are ints.
    /// </summary>
    public class VNP_PTZ_POS_FOCUS : VNP_PTZ_POS
    {
        public int focus;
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
        public ushort port;
        public ushort http_port;
        public byte[] password = new byte[64];
    }

    public class VNP_RES_LOGIN
    {
        public string id;
        public int func_permission;
        public int cur_time;
        public int timezone;
        public byte is_daylight;
        public ushort dataCRC;
        public uint uid;
        public byte max_camera_count;
        public ushort model_cap_count;
        /// <summary>
        /// Starts empty, so a reply without MAC entries leaves an empty list rather than null.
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
        public uint progress;
    }

    public class VNP_CONFIG_EXPORT
    {
        public byte[] oid = new byte[16];
        /// <summary>
        /// Holds up to 255 characters plus the terminator.
        /// </summary>
        public byte[] file_name = new byte[256];
        public uint file_size;
        public uint progress;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_VIDEO_SETTING
    {
        public uint uid;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_LOG_ITEM
    {
        public uint time;
        public uint type;
        /// <summary>
        /// Marshals to 136 bytes: 4 + 4 + 128.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public byte[] description = new byte[128];
    }

    /// <summary>
    /// No fields, so XmlToObj has nothing to fill.
    /// </summary>
    public class VNP_SNMP_INFO { }
}
