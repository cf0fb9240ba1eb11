using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataMan
{
    /// <summary>
    /// The list of streams for a frame
    /// </summary>
    internal sealed class VideoStreamList : List<VideoStream>
    {
        /// <summary>
        /// Gets the media id for the list
        /// </summary>
        [DefaultValue(0)]
        public UInt32 MediaID { get; private set; }

        /// <summary>
        /// Inserts the stream into list in the correct order as defined by the sequence numbers
        /// </summary>
        /// <param name="videoStream"></param>
        public void InsertSorted(VideoStream videoStream)
        {
            // Uses the same ordering as packets: before the first stream with a higher
            // FrameSequence less than 31676 away, otherwise at the end. With frames 5 and 7,
            // inserting 6 lands before 7.
            int i = FindIndex(item => Math.Abs(item.FrameSequence - videoStream.FrameSequence) < 31676 && item.FrameSequence > videoStream.FrameSequence);
            if (i == -1)
            {
                i = Count;
            }
            Insert(i, videoStream);
            
            // The first stream with a non-zero MediaSessionID fixes MediaID, and later streams
            // never change it.
            if(MediaID == 0)
            {
                MediaID = videoStream.MediaSessionID;
            }        
        }
    }
}
