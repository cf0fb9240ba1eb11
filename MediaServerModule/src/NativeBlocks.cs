using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Module1 is internal: the owner of the CDevice blocks (the gateway's device side) and the tests reach it.
[assembly: InternalsVisibleTo("DllDeviceMan")]
[assembly: InternalsVisibleTo("MediaServerModule.Tests")]

/// <summary>
/// The native per-media-server block Module1 reads at fixed byte offsets (32-bit layout: 42,556 bytes).
/// Module1 hands out pointers into it (ReqSeq slots), so a block must not move: Create allocates it in
/// unmanaged memory, zeroed, and Free releases it.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 42556)]
internal unsafe struct CDevice
{
    [FieldOffset(4)] public int m_nCnxID;
    [FieldOffset(212)] public fixed byte m_btOID[6];
    [FieldOffset(218)] public fixed sbyte m_szAddress[256];
    [FieldOffset(476)] public int m_nPort;
    [FieldOffset(3608)] public fixed byte m_ReqSeq[36 * 1024];
    [FieldOffset(40472)] public int m_nConnectionSeq;
    [FieldOffset(40492)] public int m_nTalkUID;
    [FieldOffset(40496)] public int m_nCurrentSeqPos;
    [FieldOffset(40500)] public fixed int m_nActivateUID[512];
    [FieldOffset(42548)] public ushort m_nReconnecting;
    [FieldOffset(42550)] public byte m_bInitialized;
    [FieldOffset(42551)] public byte m_bUseSsl;
    [FieldOffset(42552)] public int m_nSslPort;

    /// <summary>
    /// A zeroed block for connection id nCnxID to address:nPort; btOID (6 bytes) is the middle of every
    /// object id the block hands out.
    /// </summary>
    public static CDevice* Create(int nCnxID, string strAddress, int nPort, byte[] btOID)
    {
        CDevice* e = (CDevice*)Marshal.AllocHGlobal(sizeof(CDevice));
        byte* p = (byte*)e;
        for (int i = 0; i < sizeof(CDevice); i++)
        {
            p[i] = 0;
        }

        e->m_nCnxID = nCnxID;
        e->m_nPort = nPort;
        for (int i = 0; i < 6 && btOID != null && i < btOID.Length; i++)
        {
            e->m_btOID[i] = btOID[i];
        }

        byte[] address = System.Text.Encoding.ASCII.GetBytes(strAddress ?? "");
        for (int i = 0; i < address.Length && i < 255; i++)
        {
            e->m_szAddress[i] = (sbyte)address[i];
        }

        return e;
    }

    public static void Free(CDevice* e)
    {
        Marshal.FreeHGlobal((IntPtr)e);
    }
}

/// <summary>
/// One request-sequence slot (36 bytes) of the ring at CDevice+3608: the VNP sequence sent, the data
/// type and pointer, the XNS command, the XNS sequence id it answers and the connection id.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
internal struct ReqSeq
{
    [FieldOffset(0)] public ushort m_nSeq;
    [FieldOffset(4)] public int m_nDataType;
    [FieldOffset(8)] public int m_pData;
    [FieldOffset(12)] public int m_nCommand;
    [FieldOffset(16)] public ushort m_nSeqID;
    [FieldOffset(20)] public int m_nCnxID;
    [FieldOffset(28)] public int m_pParam;
}

/// <summary>
/// The device event the XNS side receives; Module1 writes only the event object id at +12.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe struct xns_device_event_tag
{
    [FieldOffset(12)] public fixed byte oid[10];
}

/// <summary>
/// The media-server configuration request of the XNS side; Module1 passes it through unread (the XML
/// travels as a string beside it).
/// </summary>
internal struct xns_ms_config_tag
{
}
