/*
 * Shared state for rebuilding one media frame from numbered packets, filled by the derived stream
 * classes: the ordered packet list, the summed payload length, the expected frame size and the
 * built frame bytes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DataManMS.Diagnostics;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS
{
    public abstract class MediaStream
    {
        #region Variables
        [DefaultValue(false)]
        public bool StreamComplete { get; protected set; }

        public uint MediaSessionID
        {
            get 
            { 
                // Reads the first packet in the list, where derived classes put the extension
                // packet once it arrives; 0 while the list is empty.
                return _packetList.Count > 0 ? _packetList[0].PacketHeader.media_session : 0;
            }
        }

        public ushort FrameSequence
        {
            get
            {
                return _packetList.Count > 0 ? _packetList[0].PacketHeader.frame_sequence : (ushort)0;
            }
        }

        public uint _streamLength;
        public uint _frameSize;

        public List<Packet<VNP_MEDIA_HEADER>> _packetList = new List<Packet<VNP_MEDIA_HEADER>>();

        public byte[] _frame;
        #endregion
    }
}
