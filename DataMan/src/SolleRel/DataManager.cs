/*
 * Static front end over a single DataMan.DataMan instance. The static constructor creates it and
 * relays its device, auto-scan, response, video and audio callbacks to static events. Video and
 * audio frames are handed on together with the media header parsed from their start. Other helpers
 * parse and compare colon-separated hex MAC strings, turn host names into IPv4 text, read the live
 * codec type, and pass version and logging calls through to DataMan utilities.
 */
using System;

using DataMan;
using DataMan.Structs;
using DataMan.EventArgs;
using DataMan.Enumerations;
using DataMan.Utility;

namespace SolleRel
{
    public static class DataManager
    {
        /// <summary>
        /// Created once in the static constructor and shared by every caller through DM.
        /// </summary>
        private static DataMan.DataMan dm;
        public static object excuteLock;
        public static object responseLock;
        public static object eventLock;
        public static object objLock;
        public static object seqLock;

        public static DataMan.DataMan DM 
        {
            get
            {
                return dm;
            }
        }

        public delegate void DeviceEventSink(int serverGroupID, DeviceEventArgs e);
        public delegate int LogEventSink(int level, string str, string str2);
        public delegate int VideoEventSink(uint mediaID, int headerSize, MEDIA_VIDEO_HEADER header, int frameSize, byte[] frame);
        public delegate int AudioEventSink(uint mediaID, int headerSize, MEDIA_AUDIO_HEADER header, int frameSize, byte[] frame);

        public static event DeviceEventSink Event;
        public static event DeviceEventSink Response;
        public static event VideoEventSink Video;
        public static event AudioEventSink Audio;

        public static LogEventSink Log;



        // it must be called before any of callback as this class calling has a static variable
        static DataManager()
        {
            dm = new DataMan.DataMan();
            excuteLock = new object();
            responseLock = new object();
            eventLock = new object();
            objLock = new object();
            seqLock = new object();
            DataManager.dm.Event += new DataMan.DataMan.DeviceEventSink(dm_Event);
            // Auto-scan events are forwarded through the same Event as device events, so a
            // subscriber cannot tell them apart by which event fired.
            dm.AutoScanEvent += new DataMan.DataMan.DeviceEventSink(dm_AutoScanEvent);
            DataManager.dm.Response += new DataMan.DataMan.DeviceEventSink(dm_Response);
            DataManager.dm.Video += new DataMan.DataMan.VideoEventSink(dm_Video);
            DataManager.dm.Audio += new DataMan.DataMan.AudioEventSink(dm_Audio);
        }

        static void dm_AutoScanEvent(int serverGroupID, DeviceEventArgs e)
        {

            DataManager.Event?.Invoke(serverGroupID, e);
        }

        static int dm_Audio(uint medaiID, AudioStream audioStream)
        {
            // An assembled audio frame starts with its MEDIA_AUDIO_HEADER, so the header is parsed
            // from offset 0, and the full frame including the header is passed on with its whole
            // length and a fixed header size of 40. The result is -1 whether or not a frame was
            // present.
            byte[] stream = audioStream.GetAudioFrame();

            if (stream != null)
            {
                MEDIA_AUDIO_HEADER header = (MEDIA_AUDIO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(stream, typeof(MEDIA_AUDIO_HEADER));
                DataManager.Audio?.Invoke(medaiID, 40, header, stream.Length, stream);
            }
            return -1;
        }

        static int dm_Video(uint medaiID, VideoStream videoStream)
        {
            byte[] stream = videoStream.GetVideoFrame();

            if (stream != null)
            {
                // Same relay for video: the header is parsed from the start of the frame and
                // passed with a fixed header size of 28, and the method returns -1 either way.
                MEDIA_VIDEO_HEADER header = (MEDIA_VIDEO_HEADER)ObjectByteArrayConverter.ByteArrayToObject(stream, typeof(MEDIA_VIDEO_HEADER));
                DataManager.Video?.Invoke(medaiID, 28, header, stream.Length, stream);
            }
            return -1;
        }

        static void dm_Response(int serverGroupID, DeviceEventArgs e)
        {
            DataManager.Response?.Invoke(serverGroupID, e);
        }

        static void dm_Event(int serverGroupID, DeviceEventArgs e)
        {
            DataManager.Event?.Invoke(serverGroupID, e);
        }

        /// <summary>
        /// Extension method that splits on ':' and compares the first six fields, read as hex, with
        /// the six bytes. For example, "00:1A:2B:3C:4D:5E" against 0x00, 0x1A, 0x2B, 0x3C, 0x4D,
        /// 0x5E gives true. Fewer than six fields, non-hex text or a null string end in the catch
        /// and return false, and fields after the sixth are ignored.
        /// </summary>
        public static bool IsAddrContain(this string strAddr, byte addr1, byte addr2, byte addr3, byte addr4, byte addr5, byte addr6)
        {
            try
            {
                string[] addr = strAddr.Split(':');

                if (
                    System.Convert.ToInt32(addr[0], 16) == addr1 &&
                    System.Convert.ToInt32(addr[1], 16) == addr2 &&
                    System.Convert.ToInt32(addr[2], 16) == addr3 &&
                    System.Convert.ToInt32(addr[3], 16) == addr4 &&
                    System.Convert.ToInt32(addr[4], 16) == addr5 &&
                    System.Convert.ToInt32(addr[5], 16) == addr6
                    )
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static string GetVersion()
        {
            return DataMan.Utility.Control.GetVersion();
        }

        public static void WriteLine(string msg)
        {
            DataMan.Diagnostics.NiwDebug.WriteLine(msg);
        }

        public static void SetLogPath(string logPath)
        {
            DataMan.Diagnostics.NiwDebug.SetLogPath(logPath);
        }


        public static MEDIA_CODEC_TYPE GetVideoCodecType(int serverGroupID, uint cameraID)
        {
            // Reads the live video info. When there is no info or no codec info,
            // MEDIA_CODEC_UNKNOWN is returned.
            VNP_VIDEO_INFO videoInfo = DM.GetVideoInfo(serverGroupID, cameraID, VideoSource.Live);

            if (videoInfo != null && videoInfo.sCodecInfo != null)
            {
                return (DataMan.Enumerations.MEDIA_CODEC_TYPE)videoInfo.sCodecInfo.codec_type;
            }

            return MEDIA_CODEC_TYPE.MEDIA_CODEC_UNKNOWN;
        }

        public static void SetMacAddress(string strAddr, ref byte addr1, ref byte addr2, ref byte addr3, ref byte addr4, ref byte addr5, ref byte addr6)
        {
            // Unlike IsAddrContain there is no catch. Fewer than six fields, non-hex text or a
            // value above FF throws, and any out bytes set before the failing field keep their new
            // values.
            string[] addr = strAddr.Split(':');

            addr1 = System.Convert.ToByte(addr[0], 16);
            addr2 = System.Convert.ToByte(addr[1], 16);
            addr3 = System.Convert.ToByte(addr[2], 16);
            addr4 = System.Convert.ToByte(addr[3], 16);
            addr5 = System.Convert.ToByte(addr[4], 16);
            addr6 = System.Convert.ToByte(addr[5], 16);
        }

        public static bool IsUseableDns(ref string address)
        {
            try
            {
                // Only text starting with an ASCII letter is looked up, and the first IPv4 result
                // replaces address. The method returns true when address starts with anything
                // else, and also when the lookup finds no IPv4 entry, leaving address unchanged.
                // It returns false only when the lookup throws, or when address is empty or null
                // and indexing it throws.
                if ((address[0] >= 'A' && address[0] <= 'Z') || (address[0] >= 'a' && address[0] <= 'z'))
                {
                    System.Net.IPHostEntry dnsEntry = System.Net.Dns.GetHostEntry(address);

                    for (int i = 0; i < dnsEntry.AddressList.Length; i++)
                    {
                        if (dnsEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            string preAddress = address;

                            address = dnsEntry.AddressList[i].ToString();

                            DataMan.Diagnostics.NiwDebug.WriteLine(string.Format("DNS : URL({0}), IP({1})", preAddress, address));
                            break;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
