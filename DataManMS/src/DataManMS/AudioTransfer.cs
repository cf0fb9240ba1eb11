/*
 * Splits one audio frame into the payloads of VNP media packets for sending. SetAudioFrame fills
 * the header (version 2.0, audio media type, frame sequence, dev_id) and rewinds. Each
 * GetAudioBytes call then returns the next payload and sets the header's length, flags and
 * packet_sequence to match, so PacketHeader is read after every call. A TransferSize of 0 or less
 * sends the frame whole, and null means the frame is done.
 */
using System;
using System.Collections.Generic;

namespace DataManMS
{
    using global::DataManMS.Structs;
    using global::DataManMS.Network;
    using global::DataManMS.Utility;

    internal class AudioTransfer
    {
        private VNP_MEDIA_HEADER _packetHeader;
        public VNP_MEDIA_HEADER PacketHeader { get { return _packetHeader; } }

        private byte[] _frame;
        /// <summary>
        /// The next byte to send: 0 before the first chunk, the frame length once all is sent, and
        /// -1 after an empty frame.
        /// </summary>
        private int _position;
        private int _transferSize;
        public int TransferSize { set { _transferSize = value; } }

        public void SetAudioFrame(byte[] cameraID2, ushort frameSequence, byte[] frame)
        {
            _packetHeader = new VNP_MEDIA_HEADER()
            {
                majorversion = 2,
                minorversion = 0, // VNP MAKE_VERSION(2, 0)
                type = (byte)PACKET_TYPE.MEDIA,
                media_type = (byte)MEDIA_TYPE.MEDIA_TYPE_AUDIO,
                frame_sequence = frameSequence
            };

            cameraID2.CopyTo(_packetHeader.dev_id, 0);

            _frame = frame;
            _position = 0;
        }

        public byte[] GetAudioBytes()
        {
            // The first chunk is the extension packet with packet_sequence 0. A 2500-byte frame
            // with TransferSize 1000 goes out as 1000 (sequence 0), 1000 (1) and 500 (2, marker),
            // then null.
            if (_position == 0)
            {
                _packetHeader.is_extension = 1;
                _packetHeader.is_marker = 0;
                _packetHeader.packet_sequence = 0;

                if (_transferSize > 0)
                {
                    if (_frame.Length <= _transferSize)
                    {
                        _packetHeader.is_marker = 1;
                        _packetHeader.length = (UInt32)_frame.Length;

                        // An empty frame sets -1 rather than 0, so the next call returns null
                        // instead of sending the frame again.
                        _position = _frame.Length > 0 ? _frame.Length : -1;
                        return _frame;
                    }
                    else
                    {
                        _packetHeader.length = (uint)_transferSize;

                        byte[] buffer = new byte[_transferSize];
                        Array.Copy(_frame, buffer, _transferSize);

                        _position = _transferSize;
                        return buffer;
                    }
                }
                else
                {
                    _packetHeader.is_marker = 1;
                    _packetHeader.length = (UInt32)_frame.Length;

                    _position = _frame.Length > 0 ? _frame.Length : -1;
                    return _frame;
                }
            }
            else if (_position > 0 && _position < _frame.Length)
            {
                _packetHeader.is_extension = 0;
                _packetHeader.is_marker = 0;
                // Each later chunk takes the next packet_sequence and has is_extension cleared.
                _packetHeader.packet_sequence++;

                int sizeRemained = _frame.Length - _position;
                
                // The chunk that reaches the end of the frame is the one that carries is_marker 1.
                if (sizeRemained <= _transferSize)
                {
                    _packetHeader.is_marker = 1;
                    _packetHeader.length = (UInt32)sizeRemained;

                    byte[] buffer = new byte[sizeRemained];
                    Array.Copy(_frame, _position, buffer, 0, sizeRemained);

                    _position += sizeRemained;
                    return buffer;
                }
                else
                {
                    _packetHeader.length = (UInt32)_transferSize;

                    byte[] buffer = new byte[_transferSize];
                    Array.Copy(_frame, _position, buffer, 0, _transferSize);

                    _position += _transferSize;
                    return buffer;
                }
            }
            // Reached once _position is -1 or equal to the frame length.
            return null;
        }
    }

    /// <summary>
    /// Talk audio to several cameras at once: as AudioTransfer, but dev_id holds the uids of the
    /// microphones (cameras) addressed, four bytes each (at most four).
    /// </summary>
    internal class AudioTransferBraoadcast : AudioTransfer
    {
        public void SetAudioFrame(uint[] micIdx, ushort frameSequence, byte[] frame)
        {
            // Up to four uids fill the 16-byte dev_id, four bytes each in BitConverter's byte
            // order. Further uids are ignored, and missing ones leave zeros.
            byte[] devId = new byte[16];
            for (int i = 0; i < micIdx.Length && i < devId.Length / 4; i++)
                BitConverter.GetBytes(micIdx[i]).CopyTo(devId, i * 4);
            SetAudioFrame(devId, frameSequence, frame);
        }
    }
}
