using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataManMS
{
    using global::DataManMS.Network;

    // this list will be sorted by frame_sequence
    // Audio frame 시퀀스가 이전 frame 시퀀스보다 +-31676 (MAX_PACKET_GAP)이내에 있으면.
    // 해당 frame을 현재 frame의 다음 위치에 Insert.
    // +-31676가 넘어가면, 시퀀스는 UShort의 Min 또는 Max 값으로 인식하며. 비디오 Frame의 위치로 Insert.
    internal sealed class AudioStreamList : List<AudioStream>
    {
        [DefaultValue(0)]
        public uint MediaID { get; private set; }

        public void InsertSorted(AudioStream audioStream)
        {
            int index = this.FindIndex(item => Math.Abs((int)(item.FrameSequence) - (int)(audioStream.FrameSequence)) < Packet<byte>.MAX_PACKET_GAP
                && item.FrameSequence > audioStream.FrameSequence);
            if(index == -1)
            {
                index = this.Count;
            }
            this.Insert(index, audioStream);

            if(MediaID == 0)
            {
                MediaID =  audioStream.MediaSessionID;
            }
        }

    }
}
