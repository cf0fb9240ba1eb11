// Stand-in for the managed wrapper of the native DASH segmenter (namespace DllDasherWrapper); not the
// vendor's library. It holds only the members MediaAgent calls. It makes no DASH segments: it appends
// each frame it is given, as it comes, to <root>/<unit uuid>/video.<codec> or audio.<codec>
// (e.g. video.h264, an H.264 elementary stream; audio.ulaw).
using System;
using System.Collections.Generic;
using System.IO;

using CommonLib;

namespace DllDasherWrapper
{
    public class DasherWrapper
    {
        private string m_strRootDir = "";
        private Dictionary<string, FileStream> m_dicFiles = new Dictionary<string, FileStream>();

        public DasherWrapper()
        {
        }

        /// <summary>
        /// Folder under which the output goes; empty is the current folder.
        /// </summary>
        public void SetRootDirPrefix(string strRootDir)
        {
            m_strRootDir = strRootDir ?? "";
        }

        public void InputMedia(MediaObj MedObj)
        {
            lock (m_dicFiles)
            {
                foreach (BaseFrame frame in MedObj.m_lstFrame)
                {
                    if (frame.m_btFrame == null || (frame.nMediaType != MEDIA_TYPE.VIDEO && frame.nMediaType != MEDIA_TYPE.AUDIO))
                    {
                        continue;
                    }
                    string path = Path.Combine(m_strRootDir, MedObj.m_Uuid.ToString(),
                        (frame.nMediaType == MEDIA_TYPE.VIDEO ? "video." : "audio.") + Extension(frame.m_nCodecType));
                    FileStream file;
                    if (!m_dicFiles.TryGetValue(path, out file))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                        file = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        m_dicFiles.Add(path, file);
                    }
                    file.Write(frame.m_btFrame, 0, frame.m_btFrame.Length);
                }
            }
        }

        /// <summary>
        /// File extension of a codec; a codec without one here is named by its number.
        /// </summary>
        private static string Extension(CODEC_TYPE codec)
        {
            switch (codec)
            {
                case CODEC_TYPE.H264: return "h264";
                case CODEC_TYPE.H265: return "h265";
                case CODEC_TYPE.MJPEG: return "mjpeg";
                case CODEC_TYPE.G711_ULAW: return "ulaw";
                case CODEC_TYPE.G711_ALAW: return "alaw";
                default: return ((uint)codec).ToString();
            }
        }

        public void Destroy()
        {
            lock (m_dicFiles)
            {
                foreach (FileStream file in m_dicFiles.Values)
                {
                    file.Dispose();
                }
                m_dicFiles.Clear();
            }
        }
    }
}
