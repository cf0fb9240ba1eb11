using System;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;

namespace CommonLib.Network
{
    /// <summary>
    /// Kind of body that follows a CS header.
    /// </summary>
    public enum CS_PACKET_TYPE : uint
    {
        CS_PACKET_JSON = 0,
        CS_PACKET_EVENT,
        CS_PACKET_LEGACY_BINARY,
        CS_PACKET_LEGACY_BINARY_NON_BLOCKED,
        CS_PACKET_MESSAGE_PACK,
    }

    /// <summary>
    /// Header of every packet between a console and the gateway: "TSM\0", the body type, the
    /// session and sequence ids, the command, sub command and result, then the sizes of the body
    /// and of the binary extension that follows it. Little-endian, no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CS_HEADER_PACKET
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] delimeter;
        public CS_PACKET_TYPE nBodyType;
        public uint nSessID;
        public uint nSeqID;
        public ushort nCommand;
        public ushort nSubCommand;
        public ushort nResCode;
        public int nParam;
        public int nBodySize;
        public int nExtBodySize;

        /// <summary>
        /// Fills the header for a reply (RequestObj) or an event (EventObj) with a body of
        /// nBodySize bytes and an extension of nExtBodySize bytes.
        /// </summary>
        public void SetHeader(uint nSessID, CS_PACKET_TYPE nBodyType, object obj, int nBodySize, int nExtBodySize = 0)
        {
            this.delimeter = new byte[] { (byte)'T', (byte)'S', (byte)'M', 0 };
            this.nBodyType = nBodyType;
            this.nSessID = nSessID;
            this.nBodySize = nBodySize;
            this.nExtBodySize = nExtBodySize;

            RequestObj req = obj as RequestObj;
            if (req != null)
            {
                nSeqID = req.m_nSeqID;
                nCommand = (ushort)req.m_nCommand;
                nSubCommand = (ushort)req.m_nSubCommand;
                nResCode = (ushort)req.m_nResCode;
                nParam = req.m_nParam;
            }
            EventObj evt = obj as EventObj;
            if (evt != null)
            {
                nCommand = (ushort)evt.m_nCommand;
                nSubCommand = (ushort)evt.m_nSubCommand;
                nResCode = (ushort)evt.m_nResCode;
                nParam = evt.m_nParam;
            }
        }

        public static CS_HEADER_PACKET Read_BytesToHeader(byte[] btData)
        {
            return BytesToStructure<CS_HEADER_PACKET>(btData, 0);
        }

        /// <summary>
        /// The header's bytes followed by the body's.
        /// </summary>
        public static byte[] Binary_StructuresToBytes(CS_HEADER_PACKET header, byte[] btBody)
        {
            byte[] btHeader = StructureToBytes(header);
            byte[] btPacket = new byte[btHeader.Length + (btBody == null ? 0 : btBody.Length)];
            Buffer.BlockCopy(btHeader, 0, btPacket, 0, btHeader.Length);
            if (btBody != null)
                Buffer.BlockCopy(btBody, 0, btPacket, btHeader.Length, btBody.Length);
            return btPacket;
        }

        /// <summary>
        /// A binary packet carrying the object as JSON.
        /// </summary>
        public static byte[] Marshal_ObjectToBytes(object obj, Type type, uint nSessID)
        {
            byte[] btBody = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, type, null));
            CS_HEADER_PACKET header = new CS_HEADER_PACKET();
            header.SetHeader(nSessID, CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY, null, btBody.Length);
            return Binary_StructuresToBytes(header, btBody);
        }

        public static byte[] StructureToBytes(object obj)
        {
            int nSize = Marshal.SizeOf(obj.GetType());
            byte[] btData = new byte[nSize];
            IntPtr ptr = Marshal.AllocHGlobal(nSize);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, btData, 0, nSize);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return btData;
        }

        public static T BytesToStructure<T>(byte[] btData, int nOffset)
        {
            int nSize = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(nSize);
            try
            {
                Marshal.Copy(btData, nOffset, ptr, nSize);
                return (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }

    /// <summary>
    /// Body of a media session's login: protocol version, the console's ID and password, the
    /// session type and the control session it belongs to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CS_LOGIN_PACKET
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string strProtocolVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strPassword;
        public STREAM_TYPE nSessType;
        public uint nParentSessID;
    }

    /// <summary>
    /// Header of one media frame sent on a media session.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CS_MEDIA_HEADER_PACKET
    {
        public uint nMediaID;
        public STREAM_TYPE nStreamType;
        public MEDIA_TYPE nMediaType;
        public uint nSequence;
        public SYSTEM_TIME tRecTime;
        public uint nTimeStamp;
        public CODEC_TYPE nCodecType;
        public FRAME_TYPE nFrameType;
        public byte nIGroupCount;
        public byte nPGroupCount;
        public ushort nATCEnable;
        public int nFrameRate;
        public int nWidth;
        public int nHeight;
        public int nChannel;
        public int nSampling;
        public int nBits;
    }

    /// <summary>
    /// Media frame header of protocol 1.60.00: the fields of CS_MEDIA_HEADER_PACKET plus the
    /// camera, the media control sequence, the view mode, an error code and whether a metadata
    /// block (4-byte length, then the data) follows the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CS_MEDIA_HEADER_PACKET_EX
    {
        public uint nMediaID;
        public Guid uuid;
        public STREAM_TYPE nStreamType;
        public MEDIA_TYPE nMediaType;
        public uint nSequence;
        public SYSTEM_TIME tRecTime;
        public uint nTimeStamp;
        public CODEC_TYPE nCodecType;
        public FRAME_TYPE nFrameType;
        public byte nIGroupCount;
        public byte nPGroupCount;
        public ushort nATCEnable;
        public int nFrameRate;
        public int nWidth;
        public int nHeight;
        public int nChannel;
        public int nSampling;
        public int nBits;
        public byte nMediaCtrlSeqID;
        public CAMERA_VIEW_MODE nViewMode;
        public byte nErrorCode;
        public byte nXmlExtPktLen;
    }

    /// <summary>
    /// Discovery request and reply: the unit type asked for (4097, media gateway) and the
    /// gateway's MAC, IP, gateway, subnet and port.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CS_AUTOSCAN_PACKET
    {
        public int m_nUnitType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_strMACAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_strIPAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_strGatewayAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_strSubnetMask;
        public int m_nPort;
    }
}
