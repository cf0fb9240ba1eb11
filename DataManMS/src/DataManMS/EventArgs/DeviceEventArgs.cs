// Event arguments DataManMS hands to its caller: DeviceEventArgs for events and responses (the code,
// the reason, the echoed sequence, command and sub-command, and the data), MediaEventArgs for a
// received media frame. Both carry the server's time zone.
using DataManMS.Enumerations;

namespace DataManMS.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public EventCode EventCode { get; set; }
        public ResponseCode ResponseCode { get; set; }
        public Description Description { get; set; }
        public object Data { get; set; }
        public ushort Seq { get; set; }
        public int Command { get; set; }
        public int SubCommand { get; set; }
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
