// Records DataManMS hands to its caller as event data: MediaItem (MediaOpen_OK / MediaClose_OK: the
// media session the storage server opened or closed, and the multicast group when the stream is multicast).
namespace DataManMS.InterfaceParams
{
    public class MediaItem
    {
        public uint _mediaID;
        public uint _multicastMediaID;
        public long _multicastAddress;
        public int _serverGroupID;
        public uint _cameraID;
        public int _mediaType;
    }
}
