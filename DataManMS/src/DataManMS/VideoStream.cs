/*
 * Rebuilds a video frame from media packets the same way as the metadata stream. Here the
 * extension packet carries MEDIA_VIDEO_HEADER and also supplies the width, height, codec, frame
 * type and frame time exposed as properties. The media_type passed with each packet decides how
 * CompleteVideoFrame builds the finished frame. GetVideoFrame returns the result, which is null
 * until a frame is built.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DataManMS.Diagnostics;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS
{
    public sealed class VideoStream : MediaStream
    {
        #region Constructor
        public VideoStream()
        {
        }

        public VideoStream(Packet<VNP_MEDIA_HEADER> packet, byte media_type)
        {
            // A zero-length packet completes the stream at once. Because _frameSize is 0,
            // CompleteVideoFrame then builds a header-only frame for media_type 3 and leaves
            // _frame null for any other type.
            if (packet.PacketHeader.length > 0)
            {
                AddVideoPacket(packet, media_type);
            }
            else
            {
                _packetList.Add(packet);
                StreamComplete = true;
                CompleteVideoFrame(media_type);
            }
        }
        #endregion

        #region Variables
        public ushort FrameWidth { get; private set; }
        public ushort FrameHeight { get; private set; }
        public byte VideoFormat { get; private set; }
        public long FrameTime { get; private set; }
        public byte FrameType { get; private set; }
        #endregion

        #region Method
        public void AddVideoPacket(Packet<VNP_MEDIA_HEADER> packet, byte media_type)
        {
            var header = packet.PacketHeader;

            // Duplicate sequences are ignored so a resent packet is not counted twice in
            // _streamLength.
            int index = _packetList.FindIndex(item => item.PacketHeader.packet_sequence == header.packet_sequence);
            if (index != -1)
                return;

            // Requires the buffer to hold length bytes after the transport header, so the later
            // header read and copy stay in range.
            if (!HasPayload(packet))
                return;

            if (header.is_extension == 1)
            {
                var videoHeader = (MEDIA_VIDEO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_VIDEO_HEADER));
                uint videoHeaderSize = (uint)Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER));
                // Guards the addition below against wrapping past uint.MaxValue.
                if (videoHeader.frame_size > uint.MaxValue - videoHeaderSize)
                    return;

                // The header-bearing packet goes first, so its payload, which starts with
                // MEDIA_VIDEO_HEADER, opens the frame, and MediaSessionID and FrameSequence read
                // it.
                _packetList.Insert(0, packet);
               
                _frameSize = videoHeaderSize + videoHeader.frame_size;
                FrameWidth = videoHeader.frame_width;
                FrameHeight = videoHeader.frame_height;
                VideoFormat = videoHeader.codec_type;
                // E.g. rec_time_high 5 and rec_time_low 250 give a FrameTime of 5250.
                FrameTime = videoHeader.rec_time_high * 1000 + videoHeader.rec_time_low;
                FrameType = videoHeader.frame_type;

                _streamLength += header.length;

                if (_streamLength >= _frameSize)
                {
                    StreamComplete = true;
                    CompleteVideoFrame(media_type);
                }
            }
            else
            {
                // Inserts before the first stored packet with a larger sequence less than 31676
                // away; with stored 3 and 5, a new 4 gives index 1. With no such packet the new
                // one is appended.
                index = _packetList.FindIndex(item => Math.Abs(item.PacketHeader.packet_sequence - header.packet_sequence ) < 31676 && item.PacketHeader.packet_sequence > header.packet_sequence);

                if (index == -1)
                    index = _packetList.Count;

                _packetList.Insert(index, packet);
                _streamLength += header.length;

                // Data packets that arrive before the extension packet only accumulate, since
                // _frameSize is still 0; the check runs again when the header arrives.
                if (_frameSize > 0 && _streamLength >= _frameSize)
                {
                    StreamComplete = true;
                    CompleteVideoFrame(media_type);
                }
            }
        }

        private void CompleteVideoFrame(byte media_type)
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
                            if (media_type == 6)
                            {
                                MEDIA_VIDEO_HEADER vHeader = (MEDIA_VIDEO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_VIDEO_HEADER));
                                vHeader.frame_type = 5;
                                _frame = new byte[Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER))];
                                ObjectByteArrayConverter.ObjectToByteArray(vHeader, ref _frame);
                            }
                            else if (media_type == 7)
                            {
                                MEDIA_VIDEO_HEADER vHeader = (MEDIA_VIDEO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_VIDEO_HEADER));
                                vHeader.frame_type = 6;
                                _frame = new byte[Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER))];
                                ObjectByteArrayConverter.ObjectToByteArray(vHeader, ref _frame);
                            }
                            else
                            {
                                // For other media types each payload after VNP_MEDIA_HEADER is
                                // appended at offset; payloads totalling more than _frameSize make
                                // Array.Copy throw, and the catch logs it.
                                VNP_MEDIA_HEADER packetHeader = packet.PacketHeader;
                                byte[] packetBuffer = packet.PacketStream;
                                Array.Copy(packetBuffer, headerSize, _frame, offset, packetHeader.length);
                                offset += (int)packetHeader.length;
                            }
                        }
                    }
                    else
                    {
                        // An empty frame gets a made-up header only for media_type 3; for other
                        // types _frame stays unset.
                        if (media_type == 3)
                        {
                            MEDIA_VIDEO_HEADER vHeader = new MEDIA_VIDEO_HEADER()
                            {
                                stream_type = 0x04,
                                frame_type = 4,
                            };
                            _frame = new byte[Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER))];
                            ObjectByteArrayConverter.ObjectToByteArray(vHeader, ref _frame);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from a header read or copy are logged and not rethrown, so
                // AddVideoPacket returns normally with StreamComplete already true.
                SolralixDebug.WriteLine(string.Format("Exception : {0} - {1}", e.GetBaseException().StackTrace, e));
            }
        }

        public byte[] GetVideoFrame()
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
