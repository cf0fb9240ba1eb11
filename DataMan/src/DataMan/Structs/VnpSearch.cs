// VNP reply record of the storage server's searches (CMD_DATA_SEARCH): one recorded span of a camera
// (calendar search: one day that holds recordings).
namespace DataMan.Structs
{
    public class VNP_SEARCH_ITEM
    {
        public uint uid;
        public int start;
        public int end;
        public int type;
        public uint record_id;
        public int track_id;
    }
}
