using DataManMS.Structs;

namespace DataManMS
{
    /// <summary>
    /// Pairs a video ID with its VNP_VIDEO_INFO record.
    /// </summary>
    internal class VideoInfo : System.IComparable<VideoInfo>
    {
        public uint VideoID { get; set; }
        public VNP_VIDEO_INFO Data { get; set; }

        // The parsed list is sorted by video id (MasterControlSession.Parsing).
        public int CompareTo(VideoInfo other) { return VideoID.CompareTo(other.VideoID); }
    }
}
