/*
 * Holds metadata streams in frame-sequence order and remembers the first nonzero media session ID
 * it sees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataManMS
{
    internal sealed class MetadataStreamList : List<MetadataStream>
    {
        [DefaultValue(0)]
        public UInt32 MediaID { get; private set; }

        public void InsertSorted(MetadataStream metaStream)
        {
            // Inserts before the first item whose sequence is larger and within 31676 of the new
            // one, otherwise appends; for example, [10, 20] plus 15 gives [10, 15, 20].
            int index = this.FindIndex(item => (Math.Abs(item.FrameSequence - metaStream.FrameSequence) < 31676) && (item.FrameSequence > metaStream.FrameSequence));
            if (index == -1)
                index = this.Count;

            this.Insert(index, metaStream);
            if (MediaID == 0)
                MediaID = metaStream.MediaSessionID;
        }
    }
}
