/*
 * Pairs a video ID with its VNP_VIDEO_INFO data.
 */
using DataMan.Structs;

namespace DataMan
{
    internal class VideoInfo
    {
        public uint VideoID { get; set; }
        public VNP_VIDEO_INFO Data { get; set; }
    }
}
