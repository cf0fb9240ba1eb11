// Records DataMan hands to its caller as event data: MediaItem (MediaOpen_OK / MediaClose_OK: the media
// session the storage server opened or closed, its id being the MediaList key, and the multicast group
// when the stream is multicast) and the master server discovery datagram (AutoScanEvent).
using System.Runtime.InteropServices;

namespace DataMan.InterfaceParams
{
    /// <summary>
    /// Master server discovery datagram, probe (all zero) and answer (the answering server's address,
    /// zero-terminated text).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class NIW_DATAPACKET_IPINSTALLER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] chIPAddress = new byte[16];
    }

    public class MediaItem
    {
        public uint _mediaID;
        public uint _multicastMediaID;
        public long _multicastAddress;
        public uint _tileID;
        public int _serverGroupID;
        public uint _cameraID;
        public int _mediaType;
    }
}
