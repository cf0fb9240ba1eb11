// Stand-in (not the product): a network video recorder with a few cameras, as the camera SDK
// stand-in (stubs/XnsSdk) reaches it. TCP control link, one text line per message
// ("<id> <COMMAND> args" in, "REPLY <id> <code> <text>" / "EVENT <ch> <type> <on>" /
// "FRAME <stream> <seq> <width> <height> <bytes> [<recording time>]" + JPEG out); it answers LOGIN
// with its channels and their codec, streams JPEG frames drawn with System.Drawing on OPEN until
// CLOSE, takes PTZ, keeps the recordings made between RECORD START and STOP (with the frames drawn
// for the channel meanwhile; a RECORD event as each starts and stops) and lists them on TIMELIST,
// streams a recording's frames of a time range back on PLAYBACK, keeps the talk audio
// ("<id> AUDIO <ch> <codec> <base64>", not answered) a channel gets between TALK START and STOP,
// raises events on request, and answers discovery datagrams
// ("XNS-DISCOVER") on its UDP port. It keeps what a recorder keeps: its configuration (name,
// passwords, alarm outputs on, cameras off), given out on CONFIGEXPORT and taken on CONFIGIMPORT;
// its passwords (PASSWORD; LOGIN then needs the first); the firmware last received (UPGRADE);
// its alarm outputs (ALARMOUT, with an ALARM_OUT event as one switches); its cameras on or off
// (CAMERA; a camera off streams nothing). DELETEREC deletes a channel's recordings; VIDEOINFO and
// NETINFO tell a channel's video settings and the device's address. A live stream listened to
// (LISTEN <stream> START until STOP or CLOSE) of a channel with audio also carries a 1 kHz tone,
// G.711 u-law ("AUDIOFRAME <stream> <bytes>" + the audio, each half frame interval); a codec
// change of a channel (ChangeCodec) doubles its frame rate, or halves it back, before its CODEC
// event. Passwords go in base64 on the line (LOGIN, PASSWORD), so any text passes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CameraDevice
{
    public class Device : IDisposable
    {
        public string Name = "NVR";
        public string Model = "SIM-NVR4";
        public string MacAddress = "02:00:00:00:10:01";
        public int Channels = 4;
        public int FrameInterval = 200;
        /// <summary>
        /// Channels that can talk (audio out), as LOGIN tells them.
        /// </summary>
        public string TalkChannels = "1";
        /// <summary>
        /// Channels with audio (a microphone) to listen to, as LOGIN tells them.
        /// </summary>
        public string AudioChannels = "1";
        /// <summary>
        /// Talk audio received per channel, frame after frame; TalkReceived is told of each frame.
        /// </summary>
        public Dictionary<int, List<byte[]>> Talk = new Dictionary<int, List<byte[]>>();
        public event Action<int, byte[]> TalkReceived;
        /// <summary>
        /// Commands received, one line each ("PTZ 1 LEFT" ...), for whoever drives the device.
        /// </summary>
        public List<string> Received = new List<string>();
        /// <summary>
        /// When each discovery datagram came.
        /// </summary>
        public List<DateTime> Probes = new List<DateTime>();
        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }
        /// <summary>
        /// Passwords (admin first); none set: any is taken.
        /// </summary>
        public string[] Passwords = new string[0];
        public HashSet<int> AlarmOut = new HashSet<int>();
        public HashSet<int> CameraOff = new HashSet<int>();
        public string FirmwareName;
        public byte[] Firmware;

        private TcpListener m_Listener;
        private UdpClient m_Discovery;
        private List<Client> m_lstClient = new List<Client>();
        private Dictionary<int, DateTime> m_dicRecording = new Dictionary<int, DateTime>();
        private List<string> m_lstRecord = new List<string>();
        // channel -> the frames drawn while it recorded (UTC time, JPEG), oldest first
        private Dictionary<int, List<KeyValuePair<DateTime, byte[]>>> m_dicRecFrame = new Dictionary<int, List<KeyValuePair<DateTime, byte[]>>>();
        private int m_nNextStream = 0;
        private HashSet<int> m_setTalk = new HashSet<int>();
        // channels whose codec change doubled their frame rate
        private HashSet<int> m_setFast = new HashSet<int>();
        private volatile bool m_bRun = true;

        class Client
        {
            public TcpClient m_Tcp;
            public Stream m_Stream;
            public Dictionary<int, int> m_dicStream = new Dictionary<int, int>();   // stream -> channel
            public HashSet<int> m_setPlayback = new HashSet<int>();                 // playback streams
            public HashSet<int> m_setSearch = new HashSet<int>();                   // open searches
            public HashSet<int> m_setListen = new HashSet<int>();                   // listened live streams
        }

        public void Start(int nPort, int nDiscoveryPort = 0)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, nPort);
            m_Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            new Thread(FrameLoop) { IsBackground = true }.Start();
            if (nDiscoveryPort != 0)
            {
                m_Discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, nDiscoveryPort));
                new Thread(DiscoveryLoop) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Number of streams open on all links.
        /// </summary>
        public int OpenStreams
        {
            get { lock (m_lstClient) { int n = 0; foreach (Client c in m_lstClient) n += c.m_dicStream.Count + c.m_setPlayback.Count; return n; } }
        }

        /// <summary>
        /// Number of searches open on all links.
        /// </summary>
        public int OpenSearches
        {
            get { lock (m_lstClient) { int n = 0; foreach (Client c in m_lstClient) n += c.m_setSearch.Count; return n; } }
        }

        /// <summary>
        /// Sends an event (MOTION, ALARM_IN, ALARM_OUT, VIDEO_LOSS, RECORD, DEFOCUS, FOG, AUDIO,
        /// AUDIO_ANALYTICS, IV, CAMERA, CODEC, PTZ_POSITION, PTZ_PRESET) of a channel to every
        /// logged-in link.
        /// </summary>
        public void RaiseEvent(int nChannel, string strType, bool bOn = true)
        {
            RaiseEvent(nChannel, strType, bOn ? 1 : 0);
        }

        /// <summary>
        /// An event with its status (1 on, 0 off, or a PTZ preset or position number).
        /// </summary>
        public void RaiseEvent(int nChannel, string strType, int nStatus)
        {
            Broadcast(string.Format("EVENT {0} {1} {2}", nChannel, strType, nStatus));
        }

        /// <summary>
        /// Changes a setting of the channel's stream: its frame rate doubles (or halves back); then
        /// the CODEC event tells it.
        /// </summary>
        public void ChangeCodec(int nChannel)
        {
            lock (m_setFast)
                if (!m_setFast.Remove(nChannel))
                    m_setFast.Add(nChannel);
            RaiseEvent(nChannel, "CODEC");
        }

        private int FrameRate(int nChannel)
        {
            lock (m_setFast) return 1000 / FrameInterval * (m_setFast.Contains(nChannel) ? 2 : 1);
        }

        private void Broadcast(string strLine)
        {
            foreach (Client c in ClientList())
                Send(c, strLine, null);
        }

        private Client[] ClientList()
        {
            lock (m_lstClient) return m_lstClient.ToArray();
        }

        private void AcceptLoop()
        {
            while (m_bRun)
            {
                TcpClient tcp;
                try { tcp = m_Listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Client c = new Client { m_Tcp = tcp, m_Stream = tcp.GetStream() };
                new Thread(() => ReadLoop(c)) { IsBackground = true }.Start();
            }
        }

        private void ReadLoop(Client c)
        {
            StreamReader reader = new StreamReader(c.m_Stream, Encoding.ASCII);
            try
            {
                string strLine;
                while ((strLine = reader.ReadLine()) != null)
                {
                    string[] arg = strLine.Split(' ');
                    if (arg.Length < 2)
                        continue;
                    if (arg[1] == "AUDIO" && arg.Length > 4)
                    {
                        OnAudio(ParseInt(arg[2]), Convert.FromBase64String(arg[4]));
                        continue;
                    }
                    string strCmd = string.Join(" ", arg, 1, arg.Length - 1);
                    lock (Received) Received.Add(strCmd);
                    Send(c, "REPLY " + arg[0] + " " + Handle(c, arg), null);
                }
            }
            catch (Exception) { }
            lock (m_lstClient) m_lstClient.Remove(c);
            c.m_Tcp.Close();
        }

        /// <summary>
        /// Does one command; the reply's code (0 done) and text.
        /// </summary>
        private string Handle(Client c, string[] arg)
        {
            int nChannel = arg.Length > 2 ? ParseInt(arg[2]) : 0;
            bool bChannel = nChannel >= 1 && nChannel <= Channels;
            switch (arg[1])
            {
                case "LOGIN":
                    if (Passwords.Length > 0 && (arg.Length < 4 || FromBase64(arg[3]) != Passwords[0])) return "3 wrong password";
                    lock (m_lstClient) m_lstClient.Add(c);
                    return string.Format("0 name={0};model={1};mac={2};channels={3};tz=UTC;talk={4};codec=JPEG;fps={5};audio={6}", Name, Model, MacAddress, Channels, TalkChannels, 1000 / FrameInterval, AudioChannels);
                case "OPEN":
                    if (!bChannel || CameraOff.Contains(nChannel)) return "2 no such channel";
                    int nStream = Interlocked.Increment(ref m_nNextStream);
                    lock (m_lstClient) c.m_dicStream[nStream] = nChannel;
                    return "0 " + nStream;
                case "CLOSE":
                    lock (m_lstClient)
                    {
                        c.m_setListen.Remove(nChannel);
                        return c.m_dicStream.Remove(nChannel) || c.m_setPlayback.Remove(nChannel) ? "0" : "2 no such stream";
                    }
                case "LISTEN":
                    // LISTEN <stream> START|STOP: the audio of a live stream whose channel has audio.
                    lock (m_lstClient)
                    {
                        int nListened;
                        if (!c.m_dicStream.TryGetValue(nChannel, out nListened) || Array.IndexOf(AudioChannels.Split(','), nListened.ToString()) < 0) return "2 no audio on stream";
                        if (arg[3] == "START") c.m_setListen.Add(nChannel);
                        else c.m_setListen.Remove(nChannel);
                    }
                    return "0";
                case "PLAYBACK":
                    // PLAYBACK <channel> <from> <to>: the recorded frames of the channel in the range.
                    List<KeyValuePair<DateTime, byte[]>> lstFrame;
                    lock (m_dicRecording)
                        lstFrame = m_dicRecFrame.ContainsKey(nChannel) ? m_dicRecFrame[nChannel].FindAll(f => f.Key >= DateTime.Parse(arg[3]) && f.Key <= DateTime.Parse(arg[4])) : null;
                    if (lstFrame == null || lstFrame.Count == 0) return "2 no recording";
                    int nPlayback = Interlocked.Increment(ref m_nNextStream);
                    lock (m_lstClient) c.m_setPlayback.Add(nPlayback);
                    new Thread(() => Playback(c, nPlayback, lstFrame)) { IsBackground = true }.Start();
                    return "0 " + nPlayback;
                case "PTZ":
                    // PTZ <channel> <command> <action> <x> <y> <z> <speed> [<preset>]: printed as asked.
                    if (bChannel) Console.WriteLine("ptz {0} {1}", nChannel, arg.Length > 9 ? "preset " + arg[9] : string.Join(" ", arg, 3, arg.Length - 3));
                    return bChannel ? "0" : "2 no such channel";
                case "RECORD":
                    if (!bChannel) return "2 no such channel";
                    bool bRecording;
                    lock (m_dicRecording)
                    {
                        DateTime tStart;
                        bRecording = m_dicRecording.ContainsKey(nChannel);
                        if (arg[3] == "START")
                            m_dicRecording[nChannel] = DateTime.UtcNow;
                        else if (m_dicRecording.TryGetValue(nChannel, out tStart))
                        {
                            m_dicRecording.Remove(nChannel);
                            m_lstRecord.Add(string.Format("{0},{1},{2}", nChannel, tStart.ToString("s"), DateTime.UtcNow.ToString("s")));
                        }
                    }
                    if (bRecording != (arg[3] == "START"))
                        RaiseEvent(nChannel, "RECORD", !bRecording);
                    return "0";
                case "TALK":
                    // TALK <channel> START|STOP, on a channel that can talk.
                    if (Array.IndexOf(TalkChannels.Split(','), arg[2]) < 0) return "2 no talk on channel";
                    lock (m_setTalk)
                    {
                        if (arg[3] == "START") m_setTalk.Add(nChannel);
                        else m_setTalk.Remove(nChannel);
                    }
                    return "0";
                case "SEARCH":
                    int nSearch = Interlocked.Increment(ref m_nNextStream);
                    lock (m_lstClient) c.m_setSearch.Add(nSearch);
                    return "0 " + nSearch;
                case "SEARCHCLOSE":
                    // SEARCHCLOSE <search>: only a search this link opened and has not closed.
                    lock (m_lstClient) return c.m_setSearch.Remove(nChannel) ? "0" : "2 no such search";
                case "TIMELIST":
                    // TIMELIST <channel> <from> <to>: the recordings of the channel that overlap.
                    DateTime tFrom = DateTime.Parse(arg[3]), tTo = DateTime.Parse(arg[4]);
                    List<string> lstFound = new List<string>();
                    lock (m_dicRecording)
                        foreach (string strRec in m_lstRecord)
                        {
                            string[] rec = strRec.Split(',');
                            if (ParseInt(rec[0]) == nChannel && DateTime.Parse(rec[1]) <= tTo && DateTime.Parse(rec[2]) >= tFrom)
                                lstFound.Add(strRec);
                        }
                    return "0 " + string.Join(";", lstFound.ToArray());
                case "CONFIGEXPORT":
                    return "0 " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Config));
                case "CONFIGIMPORT":
                    Config = Encoding.UTF8.GetString(Convert.FromBase64String(arg[2]));
                    return "0";
                case "UPGRADE":
                    // UPGRADE <file name> <base64>
                    Firmware = Convert.FromBase64String(arg[3]);
                    FirmwareName = arg[2];
                    return "0 " + Firmware.Length;
                case "DELETEREC":
                    if (!bChannel) return "2 no such channel";
                    lock (m_dicRecording)
                    {
                        m_dicRecFrame.Remove(nChannel);
                        return "0 " + m_lstRecord.RemoveAll(r => ParseInt(r.Split(',')[0]) == nChannel);
                    }
                case "PASSWORD":
                    if (arg.Length < 5) return "2 three passwords";
                    Passwords = new string[] { FromBase64(arg[2]), FromBase64(arg[3]), FromBase64(arg[4]) };
                    return "0";
                case "ALARMOUT":
                    if (!bChannel) return "2 no such channel";
                    bool bOn = arg[3] == "ON";
                    lock (m_lstClient)
                        if (!(bOn ? AlarmOut.Add(nChannel) : AlarmOut.Remove(nChannel)))
                            return "0";
                    RaiseEvent(nChannel, "ALARM_OUT", bOn);
                    return "0";
                case "VIDEOINFO":
                    // One profile (1): the JPEG pictures FrameLoop draws.
                    if (!bChannel || arg[3] != "1") return "2 no such profile";
                    return string.Format("0 codec=JPEG;width=320;height=240;fps={0}", FrameRate(nChannel));
                case "CAMERA":
                    if (!bChannel) return "2 no such channel";
                    lock (m_lstClient)
                    {
                        if (arg[3] == "ON") CameraOff.Remove(nChannel);
                        else if (CameraOff.Add(nChannel))
                            foreach (Client cl in m_lstClient)
                                foreach (int nOpen in new List<int>(cl.m_dicStream.Keys))
                                    if (cl.m_dicStream[nOpen] == nChannel) cl.m_dicStream.Remove(nOpen);
                    }
                    return "0";
                case "NETINFO":
                    return string.Format("0 ip=127.0.0.1;port={0};mac={1}", Port, MacAddress);
                default:
                    return "1 unknown command";
            }
        }

        /// <summary>
        /// The configuration as "name=..;passwords=a,b,c;alarmout=1,2;cameraoff=3", the passwords in
        /// base64 (set: each part given is taken).
        /// </summary>
        public string Config
        {
            get { lock (m_lstClient) return string.Format("name={0};passwords={1};alarmout={2};cameraoff={3}", Name, string.Join(",", Array.ConvertAll(Passwords, p => Convert.ToBase64String(Encoding.UTF8.GetBytes(p)))), string.Join(",", AlarmOut), string.Join(",", CameraOff)); }
            set
            {
                foreach (string strPair in value.Split(';'))
                {
                    string[] kv = strPair.Split(new char[] { '=' }, 2);
                    string[] lst = kv.Length > 1 && kv[1] != "" ? kv[1].Split(',') : new string[0];
                    if (kv[0] == "name") Name = kv[1];
                    else if (kv[0] == "passwords") Passwords = Array.ConvertAll(lst, FromBase64);
                    else if (kv[0] == "alarmout") lock (m_lstClient) AlarmOut = new HashSet<int>(Array.ConvertAll(lst, ParseInt));
                    else if (kv[0] == "cameraoff") lock (m_lstClient) CameraOff = new HashSet<int>(Array.ConvertAll(lst, ParseInt));
                }
            }
        }

        /// <summary>
        /// A talk frame of a channel: kept while the channel's talk is started, else dropped.
        /// </summary>
        private void OnAudio(int nChannel, byte[] btFrame)
        {
            lock (m_setTalk)
                if (!m_setTalk.Contains(nChannel))
                    return;
            lock (Talk)
            {
                if (!Talk.ContainsKey(nChannel))
                    Talk[nChannel] = new List<byte[]>();
                Talk[nChannel].Add(btFrame);
            }
            if (TalkReceived != null)
                TalkReceived(nChannel, btFrame);
        }

        private static string FromBase64(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        private static int ParseInt(string s)
        {
            int n;
            return int.TryParse(s, out n) ? n : -1;
        }

        private void FrameLoop()
        {
            uint nSeq = 0;
            while (m_bRun)
            {
                // Ticks of half the frame interval: a channel at twice the rate draws on each.
                Thread.Sleep(FrameInterval / 2);
                nSeq++;
                byte[] btTone = Tone(8 * FrameInterval / 2);
                // One picture per channel and tick, for its live streams and its recording.
                Dictionary<int, byte[]> dicFrame = new Dictionary<int, byte[]>();
                lock (m_dicRecording)
                    foreach (int nChannel in m_dicRecording.Keys)
                    {
                        if (nSeq % 2 != 0 && FrameRate(nChannel) == 1000 / FrameInterval)
                            continue;
                        if (!m_dicRecFrame.ContainsKey(nChannel))
                            m_dicRecFrame[nChannel] = new List<KeyValuePair<DateTime, byte[]>>();
                        m_dicRecFrame[nChannel].Add(new KeyValuePair<DateTime, byte[]>(DateTime.UtcNow, dicFrame[nChannel] = DrawFrame(nChannel, nSeq)));
                    }
                foreach (Client c in ClientList())
                {
                    KeyValuePair<int, int>[] streams;
                    HashSet<int> setListen;
                    lock (m_lstClient)
                    {
                        streams = new List<KeyValuePair<int, int>>(c.m_dicStream).ToArray();
                        setListen = new HashSet<int>(c.m_setListen);
                    }
                    foreach (KeyValuePair<int, int> s in streams)
                    {
                        if (setListen.Contains(s.Key))
                            Send(c, string.Format("AUDIOFRAME {0} {1}", s.Key, btTone.Length), btTone);
                        if (nSeq % 2 != 0 && FrameRate(s.Value) == 1000 / FrameInterval)
                            continue;
                        byte[] btJpeg;
                        if (!dicFrame.TryGetValue(s.Value, out btJpeg))
                            btJpeg = dicFrame[s.Value] = DrawFrame(s.Value, nSeq);
                        Send(c, string.Format("FRAME {0} {1} 320 240 {2}", s.Key, nSeq, btJpeg.Length), btJpeg);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the recorded frames of a playback stream as they were recorded, until the last one
        /// or until the stream is closed.
        /// </summary>
        private void Playback(Client c, int nStream, List<KeyValuePair<DateTime, byte[]>> lstFrame)
        {
            for (int i = 0; i < lstFrame.Count; i++)
            {
                Thread.Sleep(i == 0 ? FrameInterval : (int)(lstFrame[i].Key - lstFrame[i - 1].Key).TotalMilliseconds);
                lock (m_lstClient)
                    if (!c.m_setPlayback.Contains(nStream))
                        return;
                Send(c, string.Format("FRAME {0} {1} 320 240 {2} {3:yyyy-MM-dd'T'HH:mm:ss.fff}", nStream, i + 1, lstFrame[i].Value.Length, lstFrame[i].Key), lstFrame[i].Value);
            }
        }

        /// <summary>
        /// nSamples of a 1 kHz tone at 8 kHz, G.711 u-law.
        /// </summary>
        private static byte[] Tone(int nSamples)
        {
            byte[] btTone = new byte[nSamples];
            for (int i = 0; i < nSamples; i++)
            {
                int nSample = (int)(8000 * Math.Sin(2 * Math.PI * 1000 * i / 8000));
                int nSign = nSample < 0 ? 0x80 : 0;
                nSample = Math.Min(Math.Abs(nSample), 32635) + 0x84;
                int nExp = 7;
                for (int nMask = 0x4000; (nSample & nMask) == 0 && nExp > 0; nMask >>= 1)
                    nExp--;
                btTone[i] = (byte)~(nSign | (nExp << 4) | ((nSample >> (nExp + 3)) & 0x0F));
            }
            return btTone;
        }

        /// <summary>
        /// A 320x240 JPEG picture naming the channel, the frame and the time.
        /// </summary>
        public byte[] DrawFrame(int nChannel, uint nSeq)
        {
            using (Bitmap bmp = new Bitmap(320, 240))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(40, 40 + 40 * nChannel % 200, 90));
                g.FillEllipse(Brushes.Orange, (int)(nSeq * 8 % 300), 150, 20, 20);
                g.DrawString(string.Format("{0} CH{1}\nframe {2}\n{3:HH:mm:ss.fff}", Name, nChannel, nSeq, DateTime.Now), font, Brushes.White, 10, 10);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        private void Send(Client c, string strLine, byte[] btData)
        {
            byte[] btLine = Encoding.ASCII.GetBytes(strLine + "\n");
            try
            {
                lock (c)
                {
                    c.m_Stream.Write(btLine, 0, btLine.Length);
                    if (btData != null)
                        c.m_Stream.Write(btData, 0, btData.Length);
                }
            }
            catch (Exception) { }
        }

        private void DiscoveryLoop()
        {
            while (m_bRun)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] btProbe = m_Discovery.Receive(ref from);
                    if (Encoding.ASCII.GetString(btProbe) != "XNS-DISCOVER")
                        continue;
                    lock (Probes) Probes.Add(DateTime.UtcNow);
                    byte[] btAnswer = Encoding.ASCII.GetBytes(string.Format("XNS-DEVICE name={0};model={1};mac={2};ip=127.0.0.1;port={3};channels={4}", Name, Model, MacAddress, Port, Channels));
                    m_Discovery.Send(btAnswer, btAnswer.Length, from);
                }
                catch (Exception) { if (!m_bRun) return; }
            }
        }

        public void Dispose()
        {
            m_bRun = false;
            m_Listener.Stop();
            if (m_Discovery != null) m_Discovery.Close();
            foreach (Client c in ClientList())
                c.m_Tcp.Close();
        }
    }
}
