/*
 * Reassembles one audio frame from network media packets. AddAudioPacket ignores duplicate
 * sequences and packets whose declared payload length exceeds what follows the VNP_MEDIA_HEADER.
 * It keeps the rest in _packetList in sequence order, with the extension packet at the front. That
 * extension packet's embedded MEDIA_AUDIO_HEADER fixes the expected frame size, and once the
 * summed payload lengths reach it, CompleteAudioFrame joins every payload into _frame, which
 * GetAudioFrame returns and which stays null until then.
 */
using System;
using System.Runtime.InteropServices;

namespace DataMan
{
    using global::DataMan.Structs;
    using global::DataMan.Network;
    using global::DataMan.Utility;
    using global::DataMan.Diagnostics;

    // This class wrap VNP_AUDIO_STREAM_PACKET
    public sealed class AudioStream : MediaStream
    {
        public void AddAudioPacket(Packet<VNP_MEDIA_HEADER> packet)
        {
            VNP_MEDIA_HEADER header = packet.PacketHeader;

            // A packet whose sequence is already stored is dropped here, so a repeated packet
            // never adds its length to _streamLength twice.
            int packetIndex = _packetList.FindIndex(item => item.PacketHeader.packet_sequence == header.packet_sequence);

            if (packetIndex != -1)
            {
                return;
            }

            // The payload sits right after the VNP_MEDIA_HEADER, so its declared length must fit
            // in the bytes left after that header or the later copy would run past the packet.
            if (packet.PacketStream == null ||
                (long)header.length > (long)packet.PacketStream.Length - Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)))
            {
                return;
            }


            // The extension packet carries a MEDIA_AUDIO_HEADER right after the media header, and
            // the expected frame size is that header's size plus its frame_size, so the assembled
            // frame begins with the audio header itself.
            if (header.is_extension == 1)
            {
                _packetList.Insert(0, packet);
                MEDIA_AUDIO_HEADER audioHeader = (MEDIA_AUDIO_HEADER)
                    ObjectByteArrayConverter.ByteArrayToObject(packet.PacketStream, Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)), typeof(MEDIA_AUDIO_HEADER));

                _frameSize = (uint)Marshal.SizeOf(typeof(MEDIA_AUDIO_HEADER)) + audioHeader.frame_size;
                _streamLength += header.length;

                if (_streamLength >= _frameSize)
                {
                    this.StreamComplete = true;

                    this.CompleteAudioFrame();
                }
            }
            else
            {

                // The new packet goes before the first stored packet whose sequence is larger and
                // within MAX_PACKET_GAP. For example, with stored sequences 1, 2, 4, a new 3 goes
                // in before 4; if no such packet exists, it is appended.
                packetIndex = _packetList.FindIndex(item =>
                    Math.Abs((int)(item.PacketHeader.packet_sequence) - (int)(header.packet_sequence)) < Packet<byte>.MAX_PACKET_GAP &&
                    item.PacketHeader.packet_sequence > header.packet_sequence);

                if (packetIndex == -1)
                {
                    packetIndex = _packetList.Count;
                }

                _packetList.Insert(packetIndex, packet);
                _streamLength += header.length;

                // Until the extension packet arrives _frameSize stays 0, so packets that come
                // first only add to _streamLength and cannot complete the frame.
                if (_frameSize > 0 && _streamLength >= _frameSize)
                {
                    this.StreamComplete = true;

                    this.CompleteAudioFrame();
                }
            }
        }

        private void CompleteAudioFrame()
        {
            try
            {
                if(this.StreamComplete == true)
                {
                    _frame = new byte[_frameSize];

                    int frameIndex = 0;
                    // Each payload is copied in list order after skipping the media header. If the
                    // summed lengths exceed _frameSize, Array.Copy throws, the error is logged,
                    // and _frame is left partly filled.
                    int dataOffset = Marshal.SizeOf(typeof(VNP_MEDIA_HEADER));

                    foreach (Packet<VNP_MEDIA_HEADER> packet in _packetList)
                    {
                        VNP_MEDIA_HEADER header = packet.PacketHeader;

                        Array.Copy(packet.PacketStream, dataOffset, _frame, frameIndex, (int)header.length);

                        frameIndex += (int)(header.length);
                    }
                }
            }
            catch(Exception e)
            {
                NiwDebug.WriteLine(string.Format("AudioStream.CompleteAudioFrame() : {0}", e));
            }
        }

        public byte[] GetAudioFrame()
        {
            return _frame;
        }
    }
}
