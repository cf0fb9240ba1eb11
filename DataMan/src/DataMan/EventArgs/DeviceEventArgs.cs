// Event arguments DataMan hands to its caller: DeviceEventArgs for events and responses (the code,
// the reason, the echoed sequence and the data), MediaEventArgs for a received media frame.
using DataMan.Enumerations;

namespace DataMan.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public EventCode EventCode { get; set; }
        public ResponseCode ResponseCode { get; set; }
        public Description Description { get; set; }
        public object Data { get; set; }
        public ushort Seq { get; set; }
        public byte Command { get; set; }
        public byte SubCommand { get; set; }
        public int Timezone { get; set; }
        public byte Daylight { get; set; }
    }

    public class MediaEventArgs : System.EventArgs
    {
        public MediaStream MediaStream { get; set; }
        public int Timezone { get; set; }
        public byte Daylight { get; set; }
    }
}
