// Stand-in (not the product): the camera/NVR SDK DeviceMan is written against, a native
// library with xns_* structs and C callbacks. Only the calls DeviceCenter makes are here. Callbacks
// are given as function pointers, as to the native library; replies to requests come back through
// the response callback with the caller's request id. It speaks to a device over TCP in the text
// protocol of the recorder stand-in (stubs/CameraDevice) and finds devices by a UDP datagram.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace XnsSdk
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct xns_request_tag
    {
        public uint nRequestID;
        public uint hDevice;
        public uint nCommand;
        public int nResult;
        /// <summary>
        /// Number the reply carries: channel count (connect), media handle (open), search handle.
        /// </summary>
        public uint nParam;
        public int nDataSize;
        /// <summary>
        /// Text of the reply (ASCII, nDataSize bytes, not terminated).
        /// </summary>
        public sbyte* pData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct xns_event_tag
    {
        public uint hDevice;
        public uint nChannel;
        public uint nEventType;
        public uint nStatus;
        public long tTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct xns_video_header2_tag
    {
        public uint nCodecType;
        public ushort nFrameType;
        public ushort nGOPSize;
        public ushort nPGroupCount;
        public ushort nWidth;
        public ushort nHeight;
        public uint nSequence;
        public uint nTimeStamp;
        public int nDataSize;
        public byte* pData;
        /// <summary>
        /// Recording time of a recorded (playback) frame, ms since 1970-01-01 UTC; 0 for live.
        /// </summary>
        public long tRecTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct xns_audio_header2_tag
    {
        public uint nCodecType;
        public uint nSampleRate;
        public uint nTimeStamp;
        public int nDataSize;
        public byte* pData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct xns_metadata_header_tag
    {
        public uint nTimeStamp;
        public int nDataSize;
        public byte* pData;
    }

    public static class Xns
    {
        public const int XNS_OK = 0;
        public const int XNS_ERR_DEVICE = 1;
        public const int XNS_ERR_CONNECT = 100;
        public const int XNS_ERR_TIMEOUT = 101;

        public const uint XNS_CMD_CONNECT = 1, XNS_CMD_OPEN_MEDIA = 2, XNS_CMD_CLOSE_MEDIA = 3, XNS_CMD_PTZ = 4,
                          XNS_CMD_RECORD = 5, XNS_CMD_SEARCH_OPEN = 6, XNS_CMD_SEARCH_CLOSE = 7, XNS_CMD_TIMELIST = 8;

        public const uint XNS_EVENT_MOTION = 1, XNS_EVENT_ALARM_IN = 2, XNS_EVENT_VIDEO_LOSS = 3, XNS_EVENT_DISCONNECTED = 4;
        public const uint XNS_CODEC_JPEG = 3;
        public const uint XNS_CMD_TALK = 20;
        public const uint XNS_EVENT_ALARM_OUT = 10, XNS_EVENT_RECORD = 11;
        public const uint XNS_CODEC_G711U = 7;
        public const ushort XNS_FRAME_I = 1;
        public const uint XNS_CMD_CONFIG_EXPORT = 21, XNS_CMD_CONFIG_IMPORT = 22, XNS_CMD_UPGRADE = 23, XNS_CMD_DELETE_RECORD = 24, XNS_CMD_PASSWORD = 25,
                          XNS_CMD_ALARM_OUT = 26, XNS_CMD_VIDEO_INFO = 27, XNS_CMD_CAMERA = 28, XNS_CMD_NETWORK_INFO = 29, XNS_CMD_LISTEN = 30;
        /// <summary>
        /// Events of a channel beside motion, alarms, loss and recording; nStatus 1 on, 0 off (camera:
        /// 1 on, 0 off; PTZ: the preset or position number).
        /// </summary>
        public const uint XNS_EVENT_DEFOCUS = 12, XNS_EVENT_FOG = 13, XNS_EVENT_AUDIO = 14, XNS_EVENT_AUDIO_ANALYTICS = 15, XNS_EVENT_IV = 16,
                          XNS_EVENT_CAMERA = 17, XNS_EVENT_CODEC = 18, XNS_EVENT_PTZ_POSITION = 19, XNS_EVENT_PTZ_PRESET = 20;
        private static readonly Dictionary<string, uint> m_dicEvent = new Dictionary<string, uint> {
            { "MOTION", XNS_EVENT_MOTION }, { "ALARM_IN", XNS_EVENT_ALARM_IN }, { "VIDEO_LOSS", XNS_EVENT_VIDEO_LOSS }, { "ALARM_OUT", XNS_EVENT_ALARM_OUT },
            { "RECORD", XNS_EVENT_RECORD }, { "DEFOCUS", XNS_EVENT_DEFOCUS }, { "FOG", XNS_EVENT_FOG }, { "AUDIO", XNS_EVENT_AUDIO },
            { "AUDIO_ANALYTICS", XNS_EVENT_AUDIO_ANALYTICS }, { "IV", XNS_EVENT_IV }, { "CAMERA", XNS_EVENT_CAMERA }, { "CODEC", XNS_EVENT_CODEC },
            { "PTZ_POSITION", XNS_EVENT_PTZ_POSITION }, { "PTZ_PRESET", XNS_EVENT_PTZ_PRESET } };

        private unsafe delegate int OnResponse(xns_request_tag* request);
        private unsafe delegate int OnEvent(xns_event_tag* eventInfo);
        private unsafe delegate int OnVideo(uint handle, xns_video_header2_tag* videoHeader);
        private unsafe delegate int OnAudio(uint handle, xns_audio_header2_tag* audioHeader);
        private unsafe delegate int OnLog(uint level, sbyte* category, sbyte* message);

        private static OnResponse m_OnResponse;
        private static OnEvent m_OnEvent;
        private static OnVideo m_OnVideo;
        private static OnAudio m_OnAudio;
        private static OnLog m_OnLog;
        private static int m_nTimeout = 3000;
        private static uint m_nNextDevice = 0;
        private static Dictionary<uint, Link> m_dicLink = new Dictionary<uint, Link>();

        class Pending
        {
            public uint m_nRequestID, m_nCommand;
            public int m_nTick;
        }

        class Link
        {
            public uint m_hDevice;
            public TcpClient m_Tcp;
            public Stream m_Stream;
            public List<Pending> m_lstPending = new List<Pending>();
            public volatile bool m_bClosed;
        }

        /// <summary>
        /// Takes the callbacks (function pointers); nTimeout (ms) bounds a connect and each reply.
        /// </summary>
        public static int xns_initialize(IntPtr onResponse, IntPtr onEvent, IntPtr onVideo, IntPtr onAudio, IntPtr onLog, int nTimeout)
        {
            m_OnResponse = Callback<OnResponse>(onResponse);
            m_OnEvent = Callback<OnEvent>(onEvent);
            m_OnVideo = Callback<OnVideo>(onVideo);
            m_OnAudio = Callback<OnAudio>(onAudio);
            m_OnLog = Callback<OnLog>(onLog);
            m_nTimeout = nTimeout;
            return XNS_OK;
        }

        /// <summary>
        /// The callback behind a function pointer. Mono hands back the caller's own delegate for a
        /// pointer made from one, which is then bound to this library's delegate type.
        /// </summary>
        private static T Callback<T>(IntPtr pCallback) where T : class
        {
            Delegate callback = Marshal.GetDelegateForFunctionPointer(pCallback, typeof(T));
            return callback as T ?? (T)(object)Delegate.CreateDelegate(typeof(T), callback.Target, callback.Method);
        }

        /// <summary>
        /// Connects and logs in; returns the device handle at once, the result comes as a
        /// XNS_CMD_CONNECT response (nParam: channels, data: "name=..;model=..;mac=..;channels=..;tz=..;talk=..;codec=..;fps=..;audio=..").
        /// The password goes as base64, so any text passes.
        /// </summary>
        public static uint xns_connect(uint nRequestID, string strAddress, int nPort, string strUser, string strPassword)
        {
            Link link = new Link();
            lock (m_dicLink)
            {
                link.m_hDevice = ++m_nNextDevice;
                m_dicLink[link.m_hDevice] = link;
            }
            new Thread(() =>
            {
                try
                {
                    link.m_Tcp = new TcpClient();
                    if (!link.m_Tcp.ConnectAsync(strAddress, nPort).Wait(m_nTimeout))
                        throw new TimeoutException();
                    link.m_Stream = link.m_Tcp.GetStream();
                }
                catch (Exception e)
                {
                    Log(2, "connect " + strAddress + ":" + nPort + ": " + e.Message);
                    Close(link);
                    Respond(link.m_hDevice, nRequestID, XNS_CMD_CONNECT, XNS_ERR_CONNECT, 0, "");
                    return;
                }
                new Thread(() => ReadLoop(link)) { IsBackground = true }.Start();
                Send(link, nRequestID, XNS_CMD_CONNECT, "LOGIN " + strUser + " " + Base64(strPassword));
            }) { IsBackground = true }.Start();
            return link.m_hDevice;
        }

        public static int xns_disconnect(uint hDevice)
        {
            Link link = GetLink(hDevice);
            if (link == null)
                return XNS_ERR_DEVICE;
            Close(link);
            return XNS_OK;
        }

        /// <summary>
        /// Opens a live stream; the response's nParam is the media handle the video callback names.
        /// </summary>
        public static int xns_open_media(uint nRequestID, uint hDevice, uint nChannel, uint nProfile)
        {
            return Request(hDevice, nRequestID, XNS_CMD_OPEN_MEDIA, "OPEN " + nChannel + " " + nProfile);
        }

        /// <summary>
        /// Opens a playback of a channel's recordings between two UTC times; answered as a
        /// XNS_CMD_OPEN_MEDIA response whose nParam is the media handle the video callback names
        /// (its frames carry their recording time).
        /// </summary>
        public static int xns_open_playback(uint nRequestID, uint hDevice, uint nChannel, DateTime tFrom, DateTime tTo)
        {
            return Request(hDevice, nRequestID, XNS_CMD_OPEN_MEDIA, "PLAYBACK " + nChannel + " " + tFrom.ToString("s") + " " + tTo.ToString("s"));
        }

        public static int xns_close_media(uint nRequestID, uint hMedia)
        {
            return Request(hMedia >> 16, nRequestID, XNS_CMD_CLOSE_MEDIA, "CLOSE " + (hMedia & 0xFFFF));
        }

        /// <summary>
        /// Starts or stops the audio of a live stream (the open's media handle) whose channel has
        /// audio (the connect reply's "audio=1,2,.."); its G.711 u-law frames come through the audio
        /// callback under the media handle.
        /// </summary>
        public static int xns_listen(uint nRequestID, uint hMedia, bool bStart)
        {
            return Request(hMedia >> 16, nRequestID, XNS_CMD_LISTEN, "LISTEN " + (hMedia & 0xFFFF) + (bStart ? " START" : " STOP"));
        }

        public static int xns_ptz(uint nRequestID, uint hDevice, uint nChannel, string strCommand)
        {
            return Request(hDevice, nRequestID, XNS_CMD_PTZ, "PTZ " + nChannel + " " + strCommand);
        }

        public static int xns_record(uint nRequestID, uint hDevice, uint nChannel, bool bStart)
        {
            return Request(hDevice, nRequestID, XNS_CMD_RECORD, "RECORD " + nChannel + (bStart ? " START" : " STOP"));
        }

        /// <summary>
        /// Opens a search session on the device; nParam of the response is its handle.
        /// </summary>
        public static int xns_search_open(uint nRequestID, uint hDevice)
        {
            return Request(hDevice, nRequestID, XNS_CMD_SEARCH_OPEN, "SEARCH");
        }

        /// <summary>
        /// Closes the search whose handle xns_search_open's response gave (device in the high 16
        /// bits, the device's search id in the low 16, as a media handle).
        /// </summary>
        public static int xns_search_close(uint nRequestID, uint hDevice, uint hSearch)
        {
            return Request(hDevice, nRequestID, XNS_CMD_SEARCH_CLOSE, "SEARCHCLOSE " + (hSearch & 0xFFFF));
        }

        /// <summary>
        /// Recordings of a channel between two UTC times; data: "channel,start,end;..." (ISO times).
        /// </summary>
        public static int xns_timelist(uint nRequestID, uint hDevice, uint nChannel, DateTime tFrom, DateTime tTo)
        {
            return Request(hDevice, nRequestID, XNS_CMD_TIMELIST, "TIMELIST " + nChannel + " " + tFrom.ToString("s") + " " + tTo.ToString("s"));
        }

        /// <summary>
        /// Starts or stops talk (audio to the device) on a channel that can talk (the connect
        /// reply's "talk=1,2,..").
        /// </summary>
        public static int xns_talk(uint nRequestID, uint hDevice, uint nChannel, bool bStart)
        {
            return Request(hDevice, nRequestID, XNS_CMD_TALK, "TALK " + nChannel + (bStart ? " START" : " STOP"));
        }

        /// <summary>
        /// The device's configuration; the response's data is it as base64 text.
        /// </summary>
        public static int xns_config_export(uint nRequestID, uint hDevice)
        {
            return Request(hDevice, nRequestID, XNS_CMD_CONFIG_EXPORT, "CONFIGEXPORT");
        }

        /// <summary>
        /// Gives the device a configuration exported before (its bytes).
        /// </summary>
        public static int xns_config_import(uint nRequestID, uint hDevice, byte[] btConfig)
        {
            return Request(hDevice, nRequestID, XNS_CMD_CONFIG_IMPORT, "CONFIGIMPORT " + Convert.ToBase64String(btConfig));
        }

        /// <summary>
        /// Sends a firmware file to the device; the response's nParam is the bytes it took.
        /// </summary>
        public static int xns_upgrade(uint nRequestID, uint hDevice, string strName, byte[] btFirmware)
        {
            return Request(hDevice, nRequestID, XNS_CMD_UPGRADE, "UPGRADE " + strName.Replace(' ', '_') + " " + Convert.ToBase64String(btFirmware));
        }

        /// <summary>
        /// Deletes the recordings of a channel; the response's nParam is how many went.
        /// </summary>
        public static int xns_delete_record(uint nRequestID, uint hDevice, uint nChannel)
        {
            return Request(hDevice, nRequestID, XNS_CMD_DELETE_RECORD, "DELETEREC " + nChannel);
        }

        /// <summary>
        /// Sets the device's passwords (admin first), each as base64, so any text passes.
        /// </summary>
        public static int xns_set_password(uint nRequestID, uint hDevice, string[] arrPassword)
        {
            return Request(hDevice, nRequestID, XNS_CMD_PASSWORD, "PASSWORD " + string.Join(" ", Array.ConvertAll(arrPassword, Base64)));
        }

        private static string Base64(string strText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(strText ?? ""));
        }

        /// <summary>
        /// Switches the alarm output of a channel on or off.
        /// </summary>
        public static int xns_alarm_out(uint nRequestID, uint hDevice, uint nChannel, bool bOn)
        {
            return Request(hDevice, nRequestID, XNS_CMD_ALARM_OUT, "ALARMOUT " + nChannel + (bOn ? " ON" : " OFF"));
        }

        /// <summary>
        /// The video settings of a channel's profile; data: "codec=..;width=..;height=..;fps=..".
        /// </summary>
        public static int xns_video_info(uint nRequestID, uint hDevice, uint nChannel, uint nProfile)
        {
            return Request(hDevice, nRequestID, XNS_CMD_VIDEO_INFO, "VIDEOINFO " + nChannel + " " + nProfile);
        }

        /// <summary>
        /// Connects (turns on) or disconnects a channel's camera at the device.
        /// </summary>
        public static int xns_camera(uint nRequestID, uint hDevice, uint nChannel, bool bOn)
        {
            return Request(hDevice, nRequestID, XNS_CMD_CAMERA, "CAMERA " + nChannel + (bOn ? " ON" : " OFF"));
        }

        /// <summary>
        /// The device's network settings; data: "ip=..;port=..;mac=..".
        /// </summary>
        public static int xns_network_info(uint nRequestID, uint hDevice)
        {
            return Request(hDevice, nRequestID, XNS_CMD_NETWORK_INFO, "NETINFO");
        }

        /// <summary>
        /// Sends one talk frame to a channel; not answered.
        /// </summary>
        public static unsafe int xns_send_audio(uint hDevice, uint nChannel, xns_audio_header2_tag* audioHeader)
        {
            Link link = GetLink(hDevice);
            if (link == null || link.m_Stream == null || link.m_bClosed)
                return XNS_ERR_DEVICE;
            byte[] btData = new byte[audioHeader->nDataSize];
            Marshal.Copy((IntPtr)audioHeader->pData, btData, 0, btData.Length);
            byte[] btLine = Encoding.ASCII.GetBytes("0 AUDIO " + nChannel + " " + audioHeader->nCodecType + " " + Convert.ToBase64String(btData) + "\n");
            try
            {
                lock (link) link.m_Stream.Write(btLine, 0, btLine.Length);
            }
            catch (Exception)
            {
                return XNS_ERR_CONNECT;
            }
            return XNS_OK;
        }

        /// <summary>
        /// Sends the discovery datagram to strAddress:nPort and collects the answers for nWait ms;
        /// one "name=..;model=..;mac=..;ip=..;port=..;channels=.." per device found.
        /// </summary>
        public static string[] xns_search_device(string strAddress, int nPort, int nWait)
        {
            List<string> lstFound = new List<string>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                udp.EnableBroadcast = true;
                byte[] btProbe = Encoding.ASCII.GetBytes("XNS-DISCOVER");
                udp.Send(btProbe, btProbe.Length, new IPEndPoint(IPAddress.Parse(strAddress), nPort));
                DateTime tEnd = DateTime.UtcNow.AddMilliseconds(nWait);
                while (DateTime.UtcNow < tEnd)
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(tEnd - DateTime.UtcNow).TotalMilliseconds);
                    try
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        string strAnswer = Encoding.ASCII.GetString(udp.Receive(ref from));
                        if (strAnswer.StartsWith("XNS-DEVICE ") && !lstFound.Contains(strAnswer.Substring(11)))
                            lstFound.Add(strAnswer.Substring(11));
                    }
                    catch (SocketException) { }
                }
            }
            return lstFound.ToArray();
        }

        private static Link GetLink(uint hDevice)
        {
            Link link;
            lock (m_dicLink) m_dicLink.TryGetValue(hDevice, out link);
            return link;
        }

        private static int Request(uint hDevice, uint nRequestID, uint nCommand, string strLine)
        {
            Link link = GetLink(hDevice);
            if (link == null || link.m_Stream == null || link.m_bClosed)
                return XNS_ERR_DEVICE;
            Send(link, nRequestID, nCommand, strLine);
            return XNS_OK;
        }

        private static void Send(Link link, uint nRequestID, uint nCommand, string strLine)
        {
            lock (link.m_lstPending)
                link.m_lstPending.Add(new Pending { m_nRequestID = nRequestID, m_nCommand = nCommand, m_nTick = Environment.TickCount });
            byte[] btLine = Encoding.ASCII.GetBytes(nRequestID + " " + strLine + "\n");
            try
            {
                lock (link) link.m_Stream.Write(btLine, 0, btLine.Length);
            }
            catch (Exception) { }
            // A reply that does not come within the timeout is answered with XNS_ERR_TIMEOUT.
            Timer timer = null;
            timer = new Timer(_ => { timer.Dispose(); Complete(link, nRequestID, XNS_ERR_TIMEOUT, ""); }, null, m_nTimeout, Timeout.Infinite);
        }

        private static void Complete(Link link, uint nRequestID, int nResult, string strText)
        {
            Pending pending;
            lock (link.m_lstPending)
            {
                pending = link.m_lstPending.Find(p => p.m_nRequestID == nRequestID);
                if (pending == null)
                    return;
                link.m_lstPending.Remove(pending);
            }
            uint nParam = 0;
            if (nResult == XNS_OK && pending.m_nCommand == XNS_CMD_CONNECT)
                nParam = uint.Parse(Field(strText, "channels") ?? "0");
            else if (nResult == XNS_OK && (pending.m_nCommand == XNS_CMD_OPEN_MEDIA || pending.m_nCommand == XNS_CMD_SEARCH_OPEN))
                nParam = (link.m_hDevice << 16) | uint.Parse(strText);
            else if (nResult == XNS_OK && (pending.m_nCommand == XNS_CMD_UPGRADE || pending.m_nCommand == XNS_CMD_DELETE_RECORD))
                nParam = uint.Parse(strText);
            if (nResult != XNS_OK && pending.m_nCommand == XNS_CMD_CONNECT)
                Close(link);
            Respond(link.m_hDevice, nRequestID, pending.m_nCommand, nResult, nParam, strText);
        }

        /// <summary>
        /// Value of "key=value" in a ';'-separated text, or null.
        /// </summary>
        public static string Field(string strText, string strKey)
        {
            foreach (string strPair in strText.Split(';'))
                if (strPair.StartsWith(strKey + "="))
                    return strPair.Substring(strKey.Length + 1);
            return null;
        }

        private static unsafe void Respond(uint hDevice, uint nRequestID, uint nCommand, int nResult, uint nParam, string strText)
        {
            byte[] btText = Encoding.ASCII.GetBytes(strText);
            fixed (byte* pText = btText.Length == 0 ? new byte[1] : btText)
            {
                xns_request_tag request = new xns_request_tag { nRequestID = nRequestID, hDevice = hDevice, nCommand = nCommand, nResult = nResult, nParam = nParam, nDataSize = btText.Length, pData = (sbyte*)pText };
                m_OnResponse(&request);
            }
        }

        private static unsafe void Log(uint nLevel, string strMessage)
        {
            byte[] btCategory = Encoding.ASCII.GetBytes("xns\0"), btMessage = Encoding.ASCII.GetBytes(strMessage + "\0");
            fixed (byte* pCategory = btCategory, pMessage = btMessage)
                m_OnLog(nLevel, (sbyte*)pCategory, (sbyte*)pMessage);
        }

        private static void Close(Link link)
        {
            link.m_bClosed = true;
            lock (m_dicLink) m_dicLink.Remove(link.m_hDevice);
            if (link.m_Tcp != null)
                link.m_Tcp.Close();
        }

        private static unsafe void ReadLoop(Link link)
        {
            try
            {
                string strLine;
                while ((strLine = ReadLine(link.m_Stream)) != null)
                {
                    string[] arg = strLine.Split(new char[] { ' ' }, 4);
                    if (arg[0] == "REPLY")
                    {
                        Complete(link, uint.Parse(arg[1]), int.Parse(arg[2]) == 0 ? XNS_OK : XNS_ERR_DEVICE, arg.Length > 3 ? arg[3] : "");
                    }
                    else if (arg[0] == "EVENT")
                    {
                        xns_event_tag evt = new xns_event_tag { hDevice = link.m_hDevice, nChannel = uint.Parse(arg[1]), nStatus = uint.Parse(arg[3]), tTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                        if (m_dicEvent.TryGetValue(arg[2], out evt.nEventType))
                            m_OnEvent(&evt);
                    }
                    else if (arg[0] == "FRAME")
                    {
                        // FRAME <stream> <seq> <width> <height> <bytes> [<recording time>], then the JPEG picture.
                        string[] f = strLine.Split(' ');
                        byte[] btData = new byte[int.Parse(f[5])];
                        for (int nRead = 0, n; nRead < btData.Length; nRead += n)
                            if ((n = link.m_Stream.Read(btData, nRead, btData.Length - nRead)) <= 0)
                                throw new EndOfStreamException();
                        fixed (byte* pData = btData)
                        {
                            xns_video_header2_tag header = new xns_video_header2_tag { nCodecType = XNS_CODEC_JPEG, nFrameType = XNS_FRAME_I, nGOPSize = 1, nWidth = ushort.Parse(f[3]), nHeight = ushort.Parse(f[4]), nSequence = uint.Parse(f[2]), nTimeStamp = (uint)Environment.TickCount, nDataSize = btData.Length, pData = pData };
                            if (f.Length > 6)
                                header.tRecTime = new DateTimeOffset(DateTime.Parse(f[6], null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal)).ToUnixTimeMilliseconds();
                            m_OnVideo((link.m_hDevice << 16) | uint.Parse(f[1]), &header);
                        }
                    }
                    else if (arg[0] == "AUDIOFRAME")
                    {
                        // AUDIOFRAME <stream> <bytes>, then the G.711 u-law audio (8 kHz).
                        byte[] btData = new byte[int.Parse(arg[2])];
                        for (int nRead = 0, n; nRead < btData.Length; nRead += n)
                            if ((n = link.m_Stream.Read(btData, nRead, btData.Length - nRead)) <= 0)
                                throw new EndOfStreamException();
                        fixed (byte* pData = btData)
                        {
                            xns_audio_header2_tag header = new xns_audio_header2_tag { nCodecType = XNS_CODEC_G711U, nSampleRate = 8000, nTimeStamp = (uint)Environment.TickCount, nDataSize = btData.Length, pData = pData };
                            m_OnAudio((link.m_hDevice << 16) | uint.Parse(arg[1]), &header);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!link.m_bClosed)
                    Log(2, "link " + link.m_hDevice + ": " + e.Message);
            }
            if (!link.m_bClosed)
            {
                // The device went away: every request still open fails.
                Close(link);
                Pending[] lstPending;
                lock (link.m_lstPending) lstPending = link.m_lstPending.ToArray();
                foreach (Pending p in lstPending)
                    Complete(link, p.m_nRequestID, XNS_ERR_CONNECT, "");
                xns_event_tag evt = new xns_event_tag { hDevice = link.m_hDevice, nEventType = XNS_EVENT_DISCONNECTED, tTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                m_OnEvent(&evt);
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                sb.Append((char)b);
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }
    }
}
