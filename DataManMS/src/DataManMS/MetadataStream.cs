/*
 * Rebuilds a metadata frame from media packets. Each packet is checked for duplicates and for
 * enough bytes. The extension packet carrying MEDIA_METADATA_HEADER goes first and sets the
 * expected size; other packets are ordered by sequence. Once the summed payload lengths reach that
 * size, CompleteMetadataFrame joins the payloads into _frame, which GetMetadataFrame returns and
 * which stays null until then.
 */
using System;
using System.Runtime.InteropServices;
using DataManMS.Diagnostics;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS
{
    public sealed class MetadataStream : MediaStream
    {
        #region Constructor
        public MetadataStream()
        {
        }

        public MetadataStream(Packet<VNP_MEDIA_HEADER> packet)
        {
            // A packet with zero payload length completes the stream at once; _frameSize is still
            // 0, so CompleteMetadataFrame builds a header-only frame.
            if (packet.PacketHeader.length > 0)
            {
                AddMetadataPacket(packet);
            }
            else
            {
                _packetList.Add(packet);
                StreamComplete = true;
                CompleteMetadataFrame();
            }
        }
        #endregion

        #region Method
        public void AddMetadataPacket(Packet<VNP_MEDIA_HEADER> packet)
        {
            var header = packet.PacketHeader;

            // A repeated packet_sequence is dropped so its length is not counted twice.
            int index = _packetList.FindIndex(item => item.PacketHeader.packet_sequence == header.packet_sequence);
            if (index != -1)
                return;

            if (!HasPayload(packet))
                return;

            if (header.is_extension == 1)
            {
                var metadataHeader = (MEDIA_METADATA_HEADER)ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_METADATA_HEADER));
                uint metadataHeaderSize = (uint)Marshal.SizeOf(typeof(MEDIA_METADATA_HEADER));
                // Rejects a frame_size whose sum with the header size would wrap past
                // uint.MaxValue.
                if (metadataHeader.frame_size > uint.MaxValue - metadataHeaderSize)
                    return;

                _packetList.Insert(0, packet);

                // The expected size includes the metadata header, which opens this packet's
                // payload. E.g. frame_size 1000 needs 1000 plus the header size in total payload
                // across all packets, counting any that arrived earlier.
                _frameSize = metadataHeaderSize + metadataHeader.frame_size;
                _streamLength += header.length;

                if (_streamLength >= _frameSize)
                {
                    StreamComplete = true;
                    CompleteMetadataFrame();
                }
            }
            else
            {
                // The new packet goes before the first stored packet whose sequence is larger and
                // less than 31676 away; with stored 10 and 12, a new 11 gives index 1 and the list
                // becomes 10, 11, 12. With no match it is appended.
                index = _packetList.FindIndex(item => Math.Abs(item.PacketHeader.packet_sequence - header.packet_sequence) < 31676 && item.PacketHeader.packet_sequence > header.packet_sequence);
                if (index == -1)
                    index = _packetList.Count;

                _packetList.Insert(index, packet);
                _streamLength += header.length;

                // Until the extension packet arrives _frameSize is 0, so data packets only
                // accumulate.
                if (_frameSize > 0 && _streamLength >= _frameSize)
                {
                    StreamComplete = true;
                    CompleteMetadataFrame();
                }
            }
        }

        private void CompleteMetadataFrame()
        {
            try
            {
                if (StreamComplete)
                {
                    if (_frameSize > 0)
                    {
                        _frame = new byte[_frameSize];

                        int offset = 0;
                        int headerSize = Marshal.SizeOf(typeof(VNP_MEDIA_HEADER));
                        foreach (Packet<VNP_MEDIA_HEADER> packet in _packetList)
                        {
                            VNP_MEDIA_HEADER packetHeader = packet.PacketHeader;
                            byte[] packetBuffer = packet.PacketStream;
                            // Payload bytes start right after the VNP_MEDIA_HEADER in each buffer;
                            // if the lengths total more than _frameSize, Array.Copy throws and the
                            // catch below logs it.
                            Array.Copy(packetBuffer, headerSize, _frame, offset, packetHeader.length);
                            offset += (int)packetHeader.length;
                        }
                    }
                    else
                    {
                        MEDIA_METADATA_HEADER metadataHeader = new MEDIA_METADATA_HEADER()
                        {
                            metadata_type = 3,
                            stream_type = 128,
                            frame_type = 4,
                        };
                        _frame = new byte[Marshal.SizeOf(typeof(MEDIA_METADATA_HEADER))];
                        ObjectByteArrayConverter.ObjectToByteArray(metadataHeader, ref _frame);
                    }
                }
            }
            catch (Exception e)
            {
                string log = string.Format("MetadataStream.CompleteMetadataFrame() : {0}", e);
                SolralixDebug.WriteLine(log);
            }
        }

        public byte[] GetMetadataFrame()
        {
            return _frame;
        }

        private static bool HasPayload(Packet<VNP_MEDIA_HEADER> packet)
        {
            int headerSize = Marshal.SizeOf(typeof(VNP_MEDIA_HEADER));
            return packet.PacketStream != null && packet.PacketStream.Length - headerSize >= packet.PacketHeader.length;
        }
        #endregion
    }
}
