using System;
using DataManMS.Structs;

namespace DataManMS
{
    class MetaTransfer
    {
        private VNP_MEDIA_HEADER _packetHeader;
        private byte[] _frame;
        private int _position;
        private int _transferSize;

        public VNP_MEDIA_HEADER PacketHeader { get { return _packetHeader; } }

        public int TransferSize { set { _transferSize = value; } }

        /// <summary>
        /// The camera ID is copied into the header's dev_id, so it must not be longer than that
        /// array. The frame is kept by reference, not copied.
        /// </summary>
        public void SetMetaFrame(byte[] cameraID, ushort frameSequence, byte[] frame)
        {
            _packetHeader = new VNP_MEDIA_HEADER()
            {
                majorversion = 2,
                minorversion = 0,
                type = 4,
                media_type = 4,
                frame_sequence = frameSequence                
            };

            cameraID.CopyTo(_packetHeader.dev_id, 0);

            _frame = frame;
            _position = 0;
        }

        /// <summary>
        /// Call repeatedly after SetMetaFrame; each call returns the next chunk and updates
        /// PacketHeader, and returns null once the whole frame is out.
        /// </summary>
        public byte[] GetMetaBytes()
        {
            // If no bytes have been sent, then this is the first packet
            // Pack the header and the first N bytes of media into a packet.
            // N == transfer size
            if (_position == 0)
            {
                // The first packet carries the extension flag and sequence 0; the marker flag is
                // set on whichever packet is last.
                _packetHeader.is_extension = 1;
                _packetHeader.is_marker = 0;
                _packetHeader.packet_sequence = 0;

                // If transfer size is set, then use transfer size, otherwise send the entire packet buffer.
                if (_transferSize > 0)
                {
                    // Check to see if there is only one packet.  If so return.
                    if (_frame.Length <= _transferSize)
                    {
                        _packetHeader.is_marker = 1;
                        _packetHeader.length = (uint)_frame.Length;

                        // Moving the position to the end makes the next call return null.
                        _position = _frame.Length > 0 ? _frame.Length : -1;

                        return _frame;
                    }

                    _packetHeader.length = (uint)_transferSize;

                    // Example: a 2500-byte frame with transfer size 1000 gives 1000, 1000 and 500
                    // bytes, with sequences 0, 1, 2 and the marker on the third.
                    byte[] headerFrame = new byte[_transferSize];

                    Array.Copy(_frame, headerFrame, _transferSize);

                    _position = _transferSize;

                    return headerFrame;
                }
                
                _packetHeader.is_marker = 1;
                _packetHeader.length = (uint)_frame.Length;

                _position = _frame.Length > 0 ? _frame.Length : -1;

                return _frame;
            }

            // If the buffer has been sent partially but it is not done, the send N bytes of media.
            // N == transfer size    
            if (_position > 0 && _position < _frame.Length)
            {
                _packetHeader.is_extension = 0;
                _packetHeader.is_marker = 0;
                // With no transfer size set, the first call sends the whole frame, so this branch
                // is reached only when chunking.
                _packetHeader.packet_sequence++;

                int length = _frame.Length - _position;

                // Means this is the last chunk of data to send for the buffer.  
                if (length <= _transferSize)
                {
                    _packetHeader.is_marker = 1;
                    _packetHeader.length = (uint)length;

                    byte[] lastData = new byte[length];
                    Array.Copy(_frame, _position, lastData, 0, length);

                    _position += length;

                    return lastData;
                }

                _packetHeader.length = (uint)_transferSize;

                byte[] frame = new byte[_transferSize];

                Array.Copy(_frame, _position, frame, 0, _transferSize);

                _position += _transferSize;

                return frame;
            }

            // _position is reset only by SetMetaFrame, so a new frame starts again at packet zero;
            // an empty frame leaves it at -1 after its one packet.
            return null;
        }
    }
}
