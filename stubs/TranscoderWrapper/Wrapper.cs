// Stand-in for the managed wrapper of the native transcoder (namespace DllTranscoderWrapper); not the
// vendor's library. It holds only the members MediaAgent calls. It does no coding: every frame given
// to InputMedia comes back unchanged, as all three renditions (high, mid, low), through the delegate
// set with SetDeleOnMedia. IsAvailable reads the machine's CPU and memory use (Linux /proc) against
// the limits it is given.
using System;
using System.IO;
using System.Linq;
using System.Threading;

using CommonLib;

namespace DllTranscoderWrapper
{
    /// <summary>
    /// Receives the transcoder's output: one frame in the high, mid and low profile.
    /// </summary>
    public delegate int DeleTranscodedMedia(MediaObj MedObjHigh, MediaObj MedObjMid, MediaObj MedObjLow);

    /// <summary>
    /// Transcoder settings of a media agent: on/off, CPU and memory limits in percent, profile.
    /// </summary>
    public class TranscoderOutParameter
    {
        public bool m_bEnable;
        public int m_nMaxCpuUsage;
        public int m_nMaxMemoryUsage;
        public TRANSCODER_PROFILE_TYPE m_ProfileType;
    }

    public class Wrapper
    {
        private DeleTranscodedMedia m_DeleOnMedia;

        /// <summary>
        /// The two values configure the native transcoder (the gateway passes true, 4); a
        /// transcoder that does no coding needs neither.
        /// </summary>
        public Wrapper(bool bOption, int nOption)
        {
        }

        public void SetDeleOnMedia(DeleTranscodedMedia deleOnMedia)
        {
            m_DeleOnMedia = deleOnMedia;
        }

        /// <summary>
        /// True when the machine's CPU use (over 100 ms) and memory use, in percent, are within
        /// the limits. Where /proc cannot be read the use counts as 0.
        /// </summary>
        public bool IsAvailable(int nMaxCpuUsage, int nMaxMemoryUsage)
        {
            return CpuUsage() <= nMaxCpuUsage && MemoryUsage() <= nMaxMemoryUsage;
        }

        /// <summary>
        /// Frames are skipped (sent on untranscoded) while there is nobody to hand the output to.
        /// </summary>
        public bool IsSkipTranscoding()
        {
            return m_DeleOnMedia == null;
        }

        /// <summary>
        /// The output keeps the input's size, so no profile ever scales a frame up.
        /// </summary>
        public bool IsUpscaleTranscoding(TRANSCODER_PROFILE_TYPE profileType, MediaObj MedObj)
        {
            return false;
        }

        public void InputMedia(MediaObj MedObj, TRANSCODER_PROFILE_TYPE profileType)
        {
            DeleTranscodedMedia deleOnMedia = m_DeleOnMedia;
            if (deleOnMedia != null)
            {
                deleOnMedia(MedObj, MedObj, MedObj);
            }
        }

        public void Destroy()
        {
            m_DeleOnMedia = null;
        }

        private static int CpuUsage()
        {
            long[] first = CpuTimes();
            if (first == null)
            {
                return 0;
            }
            Thread.Sleep(100);
            long[] second = CpuTimes();
            long total = second[0] - first[0];
            long idle = second[1] - first[1];
            return total > 0 ? (int)(100 * (total - idle) / total) : 0;
        }

        /// <summary>
        /// Total (user .. steal) and idle (idle + iowait) ticks of all CPUs from the first line of /proc/stat.
        /// </summary>
        private static long[] CpuTimes()
        {
            if (!File.Exists("/proc/stat"))
            {
                return null;
            }
            long[] ticks = File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                               .Skip(1).Take(8).Select(long.Parse).ToArray();
            return new[] { ticks.Sum(), ticks[3] + ticks[4] };
        }

        private static int MemoryUsage()
        {
            if (!File.Exists("/proc/meminfo"))
            {
                return 0;
            }
            long total = 0, available = 0;
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "MemTotal") total = long.Parse(parts[1]);
                else if (parts[0] == "MemAvailable") available = long.Parse(parts[1]);
            }
            return total > 0 ? (int)(100 * (total - available) / total) : 0;
        }
    }
}
