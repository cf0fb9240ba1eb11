/*
 * Collects the network packets of one video frame and joins their payloads into a single buffer.
 * AddVideoPacket drops duplicate sequence numbers, puts the extension packet first and keeps the
 * others in sequence order. The extension's MEDIA_VIDEO_HEADER sets the expected frame size and
 * the frame properties. Once the summed payload lengths reach that size, StreamComplete is set,
 * and CompleteVideoFrame builds the buffer that GetVideoFrame returns.
 */
using System;
using System.Runtime.InteropServices;
using DataMan.Diagnostics;
using DataMan.Network;
using DataMan.Structs;
using DataMan.Utility;

namespace DataMan
{
    /// <summary>
    /// Video stream class that holds all the packets for each stream
    /// </summary>
    public sealed class VideoStream : MediaStream
    {
        /// <summary>
        /// The default constructor
        /// </summary>
        public VideoStream()
            : base()
        {
        }

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="packet"></param>
        public VideoStream(Packet<VNP_MEDIA_HEADER> packet)
        {
            // A zero-length packet ends the stream at once without header parsing. If no frame
            // size is known, CompleteVideoFrame then yields a header-only placeholder frame.
            if (packet.PacketHeader.length > 0)
            {
                this.AddVideoPacket(packet);
            }
            else
            {
                _packetList.Add(packet);
                StreamComplete = true;
                CompleteVideoFrame();
            }
        }

        /// <summary>
        /// The frame width
        /// </summary>
        public UInt16 FrameWidth { get; private set; }

        /// <summary>
        /// The frame height
        /// </summary>
        public UInt16 FrameHeight { get; private set; }

        /// <summary>
        /// The video format
        /// </summary>
        public Byte VideoFormat { get; private set; }

        /// <summary>
        /// The frame time
        /// </summary>
        public Int64 FrameTime { get; private set; }

        /// <summary>
        /// The frame type
        /// </summary>
        public Byte FrameType { get; private set; }

        /// <summary>
        /// Add a packet to the stream
        /// </summary>
        /// <param name="packet"></param>
        public void AddVideoPacket(Packet<VNP_MEDIA_HEADER> packet)
        {
            var newPacketHeader = packet.PacketHeader;
            // A packet whose sequence number is already held is ignored, so resent packets do not
            // inflate the stream length.
            int i = _packetList.FindIndex(item => item.PacketHeader.packet_sequence == newPacketHeader.packet_sequence);
            if (i != -1)
            {
                return;
            }

            if (newPacketHeader.is_extension == 1)
            {
                _packetList.Insert(0, packet);
                MEDIA_VIDEO_HEADER newVideoHeader = (MEDIA_VIDEO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_VIDEO_HEADER));
                // The video header sits right after the VNP_MEDIA_HEADER. The expected size counts
                // that header plus frame_size, because the header is copied into the frame too.
                _frameSize = (UInt32)Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER)) + newVideoHeader.frame_size;
                this.FrameWidth = newVideoHeader.frame_width;
                this.FrameHeight = newVideoHeader.frame_height;
                this.VideoFormat = newVideoHeader.codec_type;
                // e.g. rec_time_high 5 and rec_time_low 250 give a FrameTime of 5250.
                this.FrameTime = newVideoHeader.rec_time_high * 1000 + newVideoHeader.rec_time_low;
                this.FrameType = newVideoHeader.frame_type;
                _streamLength += newPacketHeader.length;

                // The extension may arrive last, so completion is checked here as well.
                if (_streamLength >= _frameSize)
                {
                    this.StreamComplete = true;
                    this.CompleteVideoFrame();
                }
            }
            else
            {
                // Inserts before the first held packet whose sequence number is larger and closer
                // than 31676; a farther one counts as across the wrap. E.g. with 3 and 5 held, a
                // new 4 goes before 5; with no larger one, the packet is appended.
                i = _packetList.FindIndex(item => Math.Abs(item.PacketHeader.packet_sequence - newPacketHeader.packet_sequence) < 31676 && item.PacketHeader.packet_sequence > newPacketHeader.packet_sequence);
                if (i == -1)
                {
                    i = _packetList.Count;
                }
                _packetList.Insert(i, packet);
                _streamLength += newPacketHeader.length;

                // Without a frame size from the extension packet, data packets alone never
                // complete the stream.
                if (_frameSize > 0 && _streamLength >= _frameSize)
                {
                    this.StreamComplete = true;
                    this.CompleteVideoFrame();
                }
            }
        }

        /// <summary>
        /// Called when the video stream has finished downloading
        /// </summary>
        private void CompleteVideoFrame()
        {
            try
            {
                if (StreamComplete)
                {
                    if (_frameSize > 0)
                    {
                        _frame = new byte[_frameSize];
                        int rest = 0;
                        int sizeOfNiwHeader = Marshal.SizeOf(typeof(VNP_MEDIA_HEADER));
                        // Payloads are copied in list order, skipping each VNP_MEDIA_HEADER. If
                        // they sum past _frameSize, Array.Copy throws and the exception is only
                        // logged, leaving the frame partly filled.
                        foreach (var thisPacket in _packetList)
                        {
                            var thisHeader = thisPacket.PacketHeader;
                            Array.Copy(thisPacket.PacketStream, sizeOfNiwHeader, _frame, rest, (int)thisHeader.length);
                            rest += (int)thisHeader.length;
                        }
                    }
                    else
                    {
                        // With no frame size, the frame is just a MEDIA_VIDEO_HEADER with
                        // stream_type and frame_type set to 4.
                        MEDIA_VIDEO_HEADER notAvailableHeader = new MEDIA_VIDEO_HEADER();
                        notAvailableHeader.stream_type = 4;
                        notAvailableHeader.frame_type = 4;
                        _frame = new byte[Marshal.SizeOf(typeof(MEDIA_VIDEO_HEADER))];
                        notAvailableHeader.ObjectToByteArray(ref _frame);
                    }
                }
            }
            catch (Exception e)
            {
                NiwDebug.WriteLine(string.Format("Exception : {0} - {1}", e.GetBaseException().StackTrace, e));
            }
        }

        /// <summary>
        /// Get the video frame for this stream
        /// </summary>
        /// <returns></returns>
        public Byte[] GetVideoFrame()
        {
            return _frame;
        }
    }
}
