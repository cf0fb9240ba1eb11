// VNP wire headers of the DataManMS client. Every packet starts with "VNP" and a packet type byte
// (1 request, 2 response, 3 event, 4 media), then the header of its type, then `length` body bytes.
// Layouts (little endian, packed):
//   VNP_CMD_HEADER   24 bytes: VNP type major minor command command_sub | length(4) session(2) sequence(2)
//                              rescode(4) reserved2 headerCRC reserved3(2)
//   VNP_EVT_HEADER   12 bytes: VNP type event_id reserved1 reserved2 headerCRC | length(4)
//   VNP_MEDIA_HEADER 38 bytes: VNP type major minor media_type is_extension is_marker reserved
//                              frame_sequence(2) packet_sequence(2) media_session(4) length(4) dev_id(16)
using System.Runtime.InteropServices;

namespace DataManMS.Structs
{
    /// <summary>
    /// Packet types (byte 3 of every VNP header): 1 request, 2 response, 3 event, 4 media.
    /// </summary>
    public enum PACKET_TYPE : byte { REQUEST = 1, RESPONSE = 2, EVENT = 3, MEDIA = 4 }

    /// <summary>
    /// VNP_MEDIA_HEADER.media_type: 1 video (H.264), 2 audio, 3 JPEG, 4 metadata, 5 single-packet metadata.
    /// </summary>
    public enum MEDIA_TYPE : byte { MEDIA_TYPE_VIDEO = 1, MEDIA_TYPE_AUDIO = 2, MEDIA_TYPE_JPEG = 3, MEDIA_TYPE_METADATA = 4, MEDIA_TYPE_METADATA_SINGLE = 5 }

    /// <summary>
    /// Common start of every packet: the "VNP" delimiter and the packet type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_HEADER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] delimiter = { (byte)'V', (byte)'N', (byte)'P' };
        public byte type;
    }

    /// <summary>
    /// Request and response header. A new header is a version 2.0 request.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_CMD_HEADER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] delimiter = { (byte)'V', (byte)'N', (byte)'P' };
        public byte type = 1;
        public byte majorversion = 2;
        public byte minorversion = 0;
        public byte command;
        public byte command_sub;
        public uint length;
        public ushort session;
        public ushort sequence;
        public uint rescode;
        public byte reserved2;
        public byte headerCRC;
        public ushort reserved3;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_EVT_HEADER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] delimiter = { (byte)'V', (byte)'N', (byte)'P' };
        public byte type = 3;
        public byte event_id;
        public byte reserved1;
        public byte reserved2;
        public byte headerCRC;
        public uint length;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VNP_MEDIA_HEADER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] delimiter = { (byte)'V', (byte)'N', (byte)'P' };
        public byte type = 4;
        public byte majorversion = 2;
        public byte minorversion = 0;
        public byte media_type;
        public byte is_extension;
        public byte is_marker;
        public byte reserved;
        public ushort frame_sequence;
        public ushort packet_sequence;
        public uint media_session;
        public uint length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] dev_id = new byte[16];
    }

    /// <summary>
    /// Leads the first packet of a video frame (28 bytes); rec_time_high is seconds since 1970, rec_time_low milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MEDIA_VIDEO_HEADER
    {
        public uint frame_size;
        public ushort frame_width;
        public ushort frame_height;
        public byte codec_type;
        public byte frame_type;
        public byte stream_type;
        public byte reserved;
        public long rec_time_high;
        public uint rec_time_low;
        public uint reserved2;
    }

    /// <summary>
    /// Leads the first packet of an audio frame (40 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MEDIA_AUDIO_HEADER
    {
        public uint frame_size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] reserved = new byte[36];
    }

    /// <summary>
    /// Leads the first packet of a metadata frame (8 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MEDIA_METADATA_HEADER
    {
        public uint frame_size;
        public byte metadata_type;
        public byte stream_type;
        public byte frame_type;
        public byte reserved;
    }

    /// <summary>
    /// Body of CMD_MEDIA_LINK: the media type the link carries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VNP_MEDIA_LINK
    {
        public byte mtype;
    }
}
