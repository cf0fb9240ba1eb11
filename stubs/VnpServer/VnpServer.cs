// Stand-in (not the product): a master (management) server and its storage (recording) server speaking
// VNP on loopback, for the DataMan client and its DataManMS fork. The master answers login
// (right / wrong user or password), heartbeat, logout and the object list (one NVR, its cameras, their
// live video channels, alarm ins and outs) and sends object events; the storage server answers login,
// pushes the media info (TCP live media), opens and closes media sessions, streams generated video and
// audio frames on the media link, keeps presets and recordings per camera and answers PTZ, recording and
// calendar / time / event searches from them. It also answers the master discovery datagram.
// For the DataManMS client (media servers) it also: listens with TLS on a second port of each server
// (master, storage, media) once Certificate is set, and names those ports and the TLS setting in the
// object list; streams metadata frames when Metadata is set; sends camera disconnect / reconnect,
// alarm and motion events (ObjectStatus) and events of the server itself (ServerEvent); answers the
// monitoring info (this machine's CPU and memory use from /proc, or MonitoringXml when set), the
// network drive check (the drive's status 1 when its path is a folder reached from here, else 0), the
// camera IP install and auto scan. It keeps what the gateway sets (Configure): schedules, holidays, the
// event discard duration, SSL use and certificate, and answers the schedule list with the schedules held. The NVR is object 9 and lists its cameras in activate order
// (ACTIVATE_CAMERA), each camera naming its 1-based activate index and its status (bit 0x0001 link
// up: 1 until an ObjectStatus gives another). Frames carry the codec (1, H.264) and recording time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace VnpServer
{
    public class VnpStandIn : IDisposable
    {
        public const uint RES_OK = 0, RES_FAILED = 1, RES_LOGIN_INVALID_ID = 0x1001, RES_LOGIN_INVALID_PASSWORD = 0x1002, RES_NOTCONNECT = 0x1008, RES_MEDIA_NO_SESSION = 0x1101;
        public const uint NvrUid = 9;   // the media-server module looks the NVR up as object 9

        public string User = "admin";
        public string Password = "4321";
        public int CameraCount = 2;
        public int FrameIntervalMs = 40;
        public int Heartbeats;
        public bool Metadata;
        public X509Certificate2 Certificate;
        public string MonitoringXml;     // when set, the monitoring answer as it is
        public TimeSpan ClockOffset;     // how far the server's clock (its frames' recording time) is from this machine's
        public uint DiscardDuration;     // kept as the gateway sets them
        public bool UseSsl;
        public byte[] SslCertificate;
        public int MasterSslPort { get; private set; }
        public int StorageSslPort { get; private set; }
        public int MediaSslPort { get; private set; }

        public int MasterPort { get; private set; }
        public int StoragePort { get; private set; }
        public int MediaPort { get; private set; }

        private IPAddress _address;
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<Client> _masterClients = new List<Client>();
        private readonly List<StorageClient> _storageClients = new List<StorageClient>();
        private readonly Dictionary<uint, string> _names = new Dictionary<uint, string>();
        private readonly Dictionary<uint, int> _status = new Dictionary<uint, int>();
        private readonly Dictionary<uint, SortedDictionary<int, string>> _presets = new Dictionary<uint, SortedDictionary<int, string>>();
        private readonly List<int[]> _recordings = new List<int[]>();   // uid, start, end (0 = running), type
        private readonly List<XElement> _schedules = new List<XElement>();   // MsSchedule, MsUnit/UID the server's id of it
        private XElement[] _holidays = new XElement[0];
        private uint _nextScheduleUid = 1000;
        private UdpClient _discovery;
        private volatile bool _stopped;
        private int _nextSession;

        private class Client
        {
            public TcpClient Tcp;
            public Stream Stream;
            public readonly object Gate = new object();
            public volatile bool Silent;    // requests are read and left unanswered
            public void Send(byte[] bytes) { try { Wire.Write(Stream, Gate, bytes); } catch (Exception) { Tcp.Close(); } }
            public void Send(VnpCommand c) { Send(c.ToBytes()); }
        }

        private class StorageClient : Client
        {
            public ushort Session;
            public Client LiveLink;
            public readonly Dictionary<uint, uint> Streams = new Dictionary<uint, uint>();   // media session -> camera
            public readonly Dictionary<uint, ushort> FrameSequences = new Dictionary<uint, ushort>();   // media session -> its next frame
        }

        public XElement[] Schedules { get { lock (_schedules) return _schedules.ToArray(); } }

        public IEnumerable<uint> CameraUids { get { return Enumerable.Range(0, CameraCount).Select(i => (uint)(11 + i)); } }

        public void Start(IPAddress address)
        {
            _address = address;
            foreach (uint uid in CameraUids)
            {
                _names[uid] = "Camera " + (uid - 10);
                _status[uid] = 1;
                _presets[uid] = new SortedDictionary<int, string> { { 1, "Gate" }, { 2, "Door" } };
                int now = Now();
                _recordings.Add(new[] { (int)uid, now - 3600, now - 60, 32 });
            }
            MasterPort = Listen(ServeMaster);
            StoragePort = Listen(ServeStorage);
            MediaPort = Listen(ServeMedia);
            if (Certificate != null)
            {
                MasterSslPort = Listen(ServeMaster, true);
                StorageSslPort = Listen(ServeStorage, true);
                MediaSslPort = Listen(ServeMedia, true);
            }
            new Thread(Stream) { IsBackground = true, Name = "VnpServer media" }.Start();
        }

        /// <summary>
        /// Answers the master discovery datagram on listenPort of bindAddress with this server's address,
        /// sent to the asker's replyPort.
        /// </summary>
        public void StartDiscovery(IPAddress bindAddress, int listenPort, int replyPort)
        {
            _discovery = new UdpClient(new IPEndPoint(bindAddress, listenPort));
            new Thread(() =>
            {
                while (!_stopped)
                {
                    try
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        _discovery.Receive(ref from);
                        byte[] answer = new byte[16];
                        Encoding.ASCII.GetBytes(_address.ToString()).CopyTo(answer, 0);
                        _discovery.Send(answer, answer.Length, new IPEndPoint(from.Address, replyPort));
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true, Name = "VnpServer discovery" }.Start();
        }

        /// <summary>
        /// Renames a camera and tells every logged-in master client (object event, update).
        /// </summary>
        public void UpdateCamera(uint uid, string name)
        {
            lock (_names) _names[uid] = name;
            XElement list = new XElement("OBJECT_LIST", CameraXml(uid, 9));
            byte[] evt = Wire.Event(11, 0, list);
            lock (_masterClients)
                foreach (Client c in _masterClients) c.Send(evt);
        }

        /// <summary>
        /// Leaves every master link open but silent (nothing more is sent on it), as a master that hangs;
        /// links made afterwards are answered.
        /// </summary>
        public void SilenceMasterClients()
        {
            lock (_masterClients)
            {
                foreach (Client c in _masterClients) c.Silent = true;
                _masterClients.Clear();
            }
        }

        /// <summary>
        /// Closes every master link, as a master that went away.
        /// </summary>
        public void DropMasterClients()
        {
            lock (_masterClients)
            {
                foreach (Client c in _masterClients) c.Tcp.Close();
                _masterClients.Clear();
            }
        }

        public void Dispose()
        {
            _stopped = true;
            foreach (TcpListener l in _listeners) l.Stop();
            if (_discovery != null) _discovery.Close();
            DropMasterClients();
            lock (_storageClients)
                foreach (StorageClient c in _storageClients) { c.Tcp.Close(); if (c.LiveLink != null) c.LiveLink.Tcp.Close(); }
        }

        /// <summary>
        /// Sends an object event to every logged-in master client: the object uid (camera or alarm in)
        /// with its new status; sub is the event parameter (5 disconnect, 11 reconnect, 4 record status
        /// with detail 2 start / 3 stop, as alarm and motion are reported).
        /// </summary>
        public void ObjectStatus(uint uid, byte sub, byte detail, int status)
        {
            XElement obj = ObjectList().Elements().FirstOrDefault(e => (uint)e.Attribute("uid") == uid && (string)e.Attribute("type") != "8");
            if (obj == null)
            {
                Console.WriteLine("VnpServer: no object {0}", uid);
                return;
            }
            lock (_names) _status[uid] = status;
            obj.SetAttributeValue("status", status);
            obj.SetAttributeValue("event_type", 9);
            byte[] evt = Wire.Event(13, sub, detail, new XElement("OBJECT_LIST", obj));
            lock (_masterClients)
                foreach (Client c in _masterClients) c.Send(evt);
        }

        /// <summary>
        /// Sends an event of the server itself (e.g. 27 service start, 28 service stop, 31 network
        /// disconnect) with the time it happened to every logged-in master client.
        /// </summary>
        public void ServerEvent(byte eventId)
        {
            byte[] evt = Wire.Event(eventId, 0, new XElement("EVENT", new XAttribute("event_datetime", Now())));
            lock (_masterClients)
                foreach (Client c in _masterClients) c.Send(evt);
        }

        private int Listen(Action<Client> serve)
        {
            return Listen(serve, false);
        }

        private int Listen(Action<Client> serve, bool tls)
        {
            TcpListener listener = new TcpListener(_address, 0);
            listener.Start();
            _listeners.Add(listener);
            new Thread(() =>
            {
                while (!_stopped)
                {
                    TcpClient tcp;
                    try { tcp = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    tcp.NoDelay = true;
                    new Thread(() =>
                    {
                        try
                        {
                            Stream stream = tcp.GetStream();
                            if (tls)
                            {
                                SslStream ssl = new SslStream(stream);
                                ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
                                stream = ssl;
                            }
                            serve(new StorageClient { Tcp = tcp, Stream = stream });
                        }
                        catch (Exception e) { Console.WriteLine("VnpServer: link closed: " + e.Message); }
                        tcp.Close();
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = "VnpServer accept" }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static int Now() { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

        /// <summary>
        /// Checks the REQ_LOGIN body; 0 when the user and password are right.
        /// </summary>
        private uint CheckLogin(VnpCommand request)
        {
            XElement xml = request.Xml;
            if (xml == null || (string)xml.Attribute("id") != User)
                return RES_LOGIN_INVALID_ID;
            return (string)xml.Attribute("password") == Password ? RES_OK : RES_LOGIN_INVALID_PASSWORD;
        }

        /// <summary>
        /// This machine's figures as a server's monitoring info: CPU use in percent over 100 ms (of all CPUs,
        /// and of this process), memory in MB (total and in use) from /proc, this process's memory in KB.
        /// </summary>
        private static XElement Monitoring()
        {
            Func<long[]> cpuTimes = () =>
            {
                long[] ticks = File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(8).Select(long.Parse).ToArray();
                return new[] { ticks.Sum(), ticks[3] + ticks[4] };
            };
            System.Diagnostics.Process self = System.Diagnostics.Process.GetCurrentProcess();
            long[] first = cpuTimes();
            TimeSpan selfFirst = self.TotalProcessorTime;
            Thread.Sleep(100);
            long[] second = cpuTimes();
            self.Refresh();
            long total = Math.Max(1, second[0] - first[0]);
            Dictionary<string, long> mem = File.ReadLines("/proc/meminfo").Select(l => l.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries)).ToDictionary(f => f[0], f => long.Parse(f[1]));
            return new XElement("MONITORING_SERVER_INFO", new XAttribute("cpu", 100 * (total - (second[1] - first[1])) / total), new XAttribute("occurence_time", Now()),
                new XAttribute("total_memory", mem["MemTotal"] / 1024), new XAttribute("memory", (mem["MemTotal"] - mem["MemAvailable"]) / 1024),
                new XElement("MONITORING_APP_INFO", new XAttribute("name", "VnpServer"), new XAttribute("cpu", (int)((self.TotalProcessorTime - selfFirst).TotalMilliseconds * 100 / (100 * Environment.ProcessorCount))),
                    new XAttribute("virtual_bytes", self.VirtualMemorySize64 / 1024), new XAttribute("working_set_private", self.WorkingSet64 / 1024)));
        }

        #region Master

        private void ServeMaster(Client client)
        {
            bool loggedIn = false;
            VnpCommand request;
            while ((request = VnpCommand.Read(client.Stream)) != null)
            {
                if (client.Silent)
                    continue;
                switch (request.Command)
                {
                    case 1: // login
                        uint res = CheckLogin(request);
                        VnpCommand reply = request.Reply(res, res != RES_OK ? null : new XElement("RES_LOGIN",
                            new XAttribute("id", User), new XAttribute("uid", 1), new XAttribute("cur_time", Now()),
                            new XAttribute("timezone", 0), new XAttribute("is_daylight", 0), new XAttribute("max_camera_count", CameraCount),
                            new XElement("MAC", new XAttribute("mac_addr", "02:00:00:00:00:01")),
                            new XElement("TIMEZONE", new XAttribute("timezone", 0), new XAttribute("is_daylight", 0)),
                            new XElement("USER_GROUP", new XAttribute("uid", 100), CameraUids.Select(uid => new XElement("CAMERA", new XAttribute("uid", uid))))));
                        reply.Session = (ushort)Interlocked.Increment(ref _nextSession);
                        client.Send(reply);
                        if (res == RES_OK && !loggedIn)
                        {
                            loggedIn = true;
                            lock (_masterClients) _masterClients.Add(client);
                        }
                        break;
                    case 2: // logout
                        client.Send(request.Reply(RES_OK, null));
                        return;
                    case 50: // heartbeat
                        Interlocked.Increment(ref Heartbeats);
                        client.Send(request.Reply(loggedIn ? RES_OK : RES_NOTCONNECT, null));
                        break;
                    case 110: // monitoring info
                        client.Send(loggedIn ? new VnpCommand { Command = 110, Session = request.Session, Sequence = request.Sequence, Body = Encoding.UTF8.GetBytes(MonitoringXml ?? Monitoring().ToString(SaveOptions.DisableFormatting)) } : request.Reply(RES_NOTCONNECT, null));
                        break;
                    case 116: // network drive check: the drive comes back mounted (status 1) when its path is a folder reached from here
                        XElement nas = request.Xml;
                        client.Send(request.Reply(loggedIn && nas != null ? RES_OK : RES_NOTCONNECT, nas == null ? null : new XElement("OBJECT_LIST",
                            new XElement("NAS", new XAttribute("uid", 500), new XAttribute("type", 39), new XAttribute("parent_p_uid", NvrUid),
                                new XAttribute("disk_name", (string)nas.Attribute("disk_name") ?? ""), new XAttribute("nas_path", (string)nas.Attribute("nas_path") ?? ""), new XAttribute("status", Directory.Exists((string)nas.Attribute("nas_path") ?? "") ? 1 : 0)))));
                        break;
                    case 31: // auto scan; of cameras (sub 4): the scan of scan_waittime seconds is started
                        XElement scan = request.Sub == 4 ? request.Xml : null;
                        client.Send(request.Reply(loggedIn && (request.Sub != 4 || (scan != null && (int?)scan.Attribute("scan_waittime") != null)) ? RES_OK : RES_NOTCONNECT, null));
                        break;
                    case 32: // camera IP install
                        client.Send(request.Reply(loggedIn && request.Xml != null && (string)request.Xml.Attribute("ip_addr") != null ? RES_OK : RES_NOTCONNECT, null));
                        break;
                    case 5: // get object: 1 object list, 12 schedule list, 2 disk info list
                        client.Send(request.Reply(loggedIn ? RES_OK : RES_NOTCONNECT, request.Sub == 1 ? ObjectList() : request.Sub == 12 ? new XElement("ObjectList", Schedules) : new XElement("OBJECT_LIST")));
                        break;
                    case 6: case 7: case 8: // add / delete / set
                        client.Send(request.Reply(!loggedIn ? RES_NOTCONNECT : Configure(request) ? RES_OK : RES_FAILED, null));
                        break;
                    default:
                        client.Send(request.Reply(loggedIn ? RES_OK : RES_NOTCONNECT, null));
                        break;
                }
            }
            lock (_masterClients) _masterClients.Remove(client);
        }

        /// <summary>
        /// Keeps what the gateway adds (6), deletes (7) or sets (8): schedules (sub 12; an added one gets
        /// the server's uid, an update or delete names it by that uid), the holidays (13, the whole list),
        /// the event discard duration (60), SSL use and certificate (70, CertFileSize bytes after the
        /// XML). False when the XML is not readable or names no schedule held; other subs are taken.
        /// </summary>
        private bool Configure(VnpCommand request)
        {
            try
            {
                Match cert = Regex.Match(Encoding.ASCII.GetString(request.Body), "<CertFileSize>(\\d+)</CertFileSize>");
                int size = request.Sub == 70 && cert.Success ? int.Parse(cert.Groups[1].Value) : 0;
                XElement xml = size == 0 ? request.Xml : XElement.Parse(Encoding.UTF8.GetString(request.Body, 0, request.Body.Length - size));
                lock (_schedules)
                {
                    switch (request.Command * 100 + request.Sub)
                    {
                        case 612:
                            if (xml.Element("MsUnit") == null) xml.AddFirst(new XElement("MsUnit"));
                            xml.Element("MsUnit").SetElementValue("UID", ++_nextScheduleUid);
                            _schedules.Add(xml);
                            break;
                        case 712: case 812:
                            XElement held = _schedules.FirstOrDefault(e => (uint)e.Element("MsUnit").Element("UID") == (uint)xml.Element("MsUnit").Element("UID"));
                            if (held == null) return false;
                            _schedules[_schedules.IndexOf(held)] = xml;
                            if (request.Command == 7) _schedules.Remove(xml);
                            break;
                        case 613: _holidays = xml.Elements("Holiday").ToArray(); break;
                        case 860: DiscardDuration = (uint)xml.Element("EventDiscardDuration"); break;
                        case 870:
                            UseSsl = (uint)xml.Element("MsSSLCfg").Element("UseSSL") != 0;
                            SslCertificate = request.Body.Skip(request.Body.Length - size).ToArray();
                            break;
                    }
                    Console.WriteLine("VnpServer: {0}/{1} kept: {2} schedule(s) [{3}], {4} holiday(s), discard duration {5}, SSL {6} ({7} certificate bytes)", request.Command, request.Sub,
                        _schedules.Count, string.Join(" ", _schedules.Select(e => (string)e.Element("GUID"))), _holidays.Length, DiscardDuration, UseSsl ? 1 : 0, SslCertificate == null ? 0 : SslCertificate.Length);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        private XElement ObjectList()
        {
            XElement list = new XElement("OBJECT_LIST",
                new XElement("NVR", new XAttribute("uid", NvrUid), new XAttribute("type", 32), new XAttribute("name", "NVR"),
                    new XAttribute("oid", Oid(NvrUid, 0)), new XAttribute("model", "VNP-STANDIN"),
                    new XAttribute("storage_control_port", StoragePort), new XAttribute("storage_media_port", MediaPort),
                    new XAttribute("storage_control_ssl_port", StorageSslPort), new XAttribute("storage_media_ssl_port", MediaSslPort),
                    new XElement("ADDRESS", new XAttribute("address", _address.ToString())),
                    new XElement("NETWORK_INFO", new XAttribute("uid", NvrUid), new XAttribute("type", 42), new XAttribute("multicast_port", 0),
                        new XAttribute("master_control_ssl_port", MasterSslPort)),
                    CameraUids.Select(uid => new XElement("ACTIVATE_CAMERA", new XAttribute("camera_activate", uid)))));
            if (Certificate != null)
                list.Add(new XElement("SSL_CONFIG", new XAttribute("uid", NvrUid), new XAttribute("type", 64), new XAttribute("use_ssl", 1),
                    new XAttribute("host_name", Certificate.GetNameInfo(X509NameType.SimpleName, false))));
            foreach (uint uid in CameraUids)
            {
                list.Add(CameraXml(uid, 0));
                list.Add(new XElement("CHANNEL", new XAttribute("uid", uid + 10), new XAttribute("type", 8), new XAttribute("parent_p_uid", uid),
                    new XAttribute("parent_l_uid", uid), new XAttribute("oid", Oid(uid + 10, 0)),
                    new XElement("VIDEO_INFO", new XElement("CODEC_INFO", new XAttribute("codec_type", 1),
                        new XElement("RESOLUTION", new XAttribute("width", 640), new XAttribute("height", 360))))));
                list.Add(new XElement("ALARM_IN", new XAttribute("uid", uid + 20), new XAttribute("type", 6), new XAttribute("parent_p_uid", uid), new XAttribute("name", "Alarm in " + (uid - 10))));
                list.Add(new XElement("ALARM_OUT", new XAttribute("uid", uid + 30), new XAttribute("type", 7), new XAttribute("parent_p_uid", uid), new XAttribute("name", "Alarm out " + (uid - 10))));
            }
            return list;
        }

        private XElement CameraXml(uint uid, int eventType)
        {
            string name;
            int status;
            lock (_names) { name = _names[uid]; status = _status[uid]; }
            return new XElement("CAMERA", new XAttribute("uid", uid), new XAttribute("type", 4), new XAttribute("event_type", eventType), new XAttribute("status", status),
                new XAttribute("parent_p_uid", NvrUid), new XAttribute("parent_l_uid", NvrUid), new XAttribute("name", name),
                new XAttribute("oid", Oid(uid, 0)), new XAttribute("is_activated", 1), new XAttribute("activate_index", uid - 10));
        }

        /// <summary>
        /// 16-byte object id in hex: the uid in the first four bytes, byte 8 the video source.
        /// </summary>
        private static string Oid(uint uid, byte source)
        {
            byte[] oid = new byte[16];
            BitConverter.GetBytes(uid).CopyTo(oid, 0);
            oid[8] = source;
            return BitConverter.ToString(oid).Replace("-", "");
        }

        #endregion

        #region Storage

        private void ServeStorage(Client plain)
        {
            StorageClient client = (StorageClient)plain;
            bool loggedIn = false;
            VnpCommand request;
            while ((request = VnpCommand.Read(client.Stream)) != null)
            {
                XElement xml = request.Xml;
                uint uid = xml == null ? 0 : (uint?)xml.Attribute("uid") ?? 0;
                bool known = _names.ContainsKey(uid);
                if (request.Command == 1)
                {
                    uint res = CheckLogin(request);
                    VnpCommand reply = request.Reply(res, null);
                    if (res == RES_OK)
                    {
                        client.Session = reply.Session = (ushort)Interlocked.Increment(ref _nextSession);
                        loggedIn = true;
                        lock (_storageClients) _storageClients.Add(client);
                    }
                    client.Send(reply);
                    if (res == RES_OK)
                        client.Send(Wire.Event(4, 0, new XElement("MEDIA_INFO", new XAttribute("timezone", 0), new XAttribute("is_daylight", 0), new XAttribute("protocol", 1))));
                    continue;
                }
                if (!loggedIn)
                {
                    client.Send(request.Reply(RES_NOTCONNECT, null));
                    continue;
                }
                switch (request.Command)
                {
                    case 2: // logout
                        client.Send(request.Reply(RES_OK, null));
                        lock (_storageClients) _storageClients.Remove(client);
                        return;
                    case 13: // media request: cmd 1 start, 2 stop
                        {
                            uint session = (uint?)xml.Attribute("media_session_id") ?? 0;
                            bool start = (int?)xml.Attribute("cmd") != 2;
                            lock (client.Streams)
                            {
                                if (start && known) client.Streams[session] = uid;
                                else if (!start) known = client.Streams.Remove(session);
                                client.FrameSequences.Remove(session);
                            }
                            client.Send(request.Reply(known ? RES_OK : RES_NOTCONNECT, new XElement("CMD_MEDIA_REQUEST", new XAttribute("media_session_id", session),
                                new XAttribute("uid", uid), new XAttribute("mtype", (int?)xml.Attribute("mtype") ?? 1), new XAttribute("cmd", start ? 1 : 2))));
                        }
                        break;
                    case 11: // data search: 1 calendar, 2 time, 3 event
                        client.Send(request.Reply(RES_OK, Search(request.Sub, xml)));
                        break;
                    case 20: // preset: 1 set, 2 delete, 5 list, other go to
                        if (!known) { client.Send(request.Reply(RES_NOTCONNECT, null)); break; }
                        SortedDictionary<int, string> presets = _presets[uid];
                        int action = (int?)xml.Attribute("command_sub") ?? 0, index = (int?)xml.Attribute("index") ?? 0;
                        XElement body = null;
                        lock (presets)
                        {
                            if (action == 1) presets[index] = (string)xml.Attribute("name") ?? "";
                            else if (action == 2) presets.Remove(index);
                            else if (action == 5) body = new XElement("PTZ_LIST", new XAttribute("uid", uid), presets.Select(p => new XElement("PRESET", new XAttribute("index", p.Key), new XAttribute("name", p.Value))));
                            else if (!presets.ContainsKey(index)) { client.Send(request.Reply(RES_NOTCONNECT, null)); break; }
                        }
                        client.Send(request.Reply(RES_OK, body));
                        break;
                    case 29: // record: mode 1 start, 0 stop
                        bool on = (int?)xml.Attribute("mode") == 1;
                        lock (_recordings)
                        {
                            int[] running = _recordings.FirstOrDefault(r => r[0] == uid && r[2] == 0);
                            if (on && running == null && known) _recordings.Add(new[] { (int)uid, Now(), 0, 16 });
                            else if (!on && running != null) running[2] = Now();
                            else known = false;
                        }
                        client.Send(request.Reply(known ? RES_OK : RES_NOTCONNECT, new XElement("RECORD", new XAttribute("uid", uid))));
                        break;
                    case 17: case 18: case 19: case 21: case 22: case 23: case 54: case 55: case 58: case 59: case 63: case 72: case 74: case 77: case 82:
                        client.Send(request.Reply(known ? RES_OK : RES_NOTCONNECT, null)); // PTZ moves
                        break;
                    default:
                        client.Send(request.Reply(RES_OK, null));
                        break;
                }
            }
            lock (_storageClients) _storageClients.Remove(client);
        }

        /// <summary>
        /// The recordings of the asked cameras overlapping start..end; a calendar search gives one item per
        /// day (UTC) holding recordings, an event search only recordings of the asked type bits.
        /// </summary>
        private XElement Search(byte sub, XElement xml)
        {
            int start = (int?)xml.Attribute("start") ?? 0, end = (int?)xml.Attribute("end") ?? int.MaxValue, type = (int?)xml.Attribute("type") ?? 0;
            HashSet<int> cameras = new HashSet<int>(xml.Elements("CAMERA").Select(c => (int)c.Attribute("uid")));
            XElement result = new XElement("SEARCH_RESULT", new XAttribute("is_daylight", 0));
            lock (_recordings)
            {
                foreach (int[] r in _recordings.Where(r => cameras.Contains(r[0]) && r[1] <= end && (r[2] == 0 ? Now() : r[2]) >= start && (sub != 3 || type == 0 || (r[3] & type) != 0)))
                {
                    int rEnd = r[2] == 0 ? Now() : r[2];
                    if (sub == 1)
                    {
                        for (int day = Math.Max(r[1], start) / 86400 * 86400; day <= Math.Min(rEnd, end); day += 86400)
                            if (!result.Elements().Any(e => (int)e.Attribute("uid") == r[0] && (int)e.Attribute("start") == day))
                                result.Add(new XElement("ITEM", new XAttribute("uid", r[0]), new XAttribute("start", day), new XAttribute("end", day + 86399), new XAttribute("type", r[3])));
                    }
                    else
                        result.Add(new XElement("ITEM", new XAttribute("uid", r[0]), new XAttribute("start", r[1]), new XAttribute("end", rEnd), new XAttribute("type", r[3])));
                }
            }
            return result;
        }

        private void ServeMedia(Client link)
        {
            VnpCommand request = VnpCommand.Read(link.Stream);
            if (request == null || request.Command != 28)
                return;
            StorageClient owner;
            lock (_storageClients) owner = _storageClients.FirstOrDefault(c => c.Session == request.Session);
            link.Send(request.Reply(owner == null ? RES_MEDIA_NO_SESSION : RES_OK, null));
            if (owner == null)
                return;
            if (request.Body.Length > 0 && request.Body[0] == 1)
                owner.LiveLink = link;
            while (VnpCommand.Read(link.Stream) != null) { }  // talk-back audio and the like are read and dropped
        }

        /// <summary>
        /// Sends a video frame (a key frame every tenth) and every fourth period an audio frame to each open
        /// live media session.
        /// </summary>
        private void Stream()
        {
            for (int tick = 0; !_stopped; tick++)
            {
                Thread.Sleep(FrameIntervalMs);
                StorageClient[] clients;
                lock (_storageClients) clients = _storageClients.ToArray();
                foreach (StorageClient c in clients)
                {
                    Client link = c.LiveLink;
                    if (link == null)
                        continue;
                    KeyValuePair<uint, uint>[] streams;
                    lock (c.Streams) streams = c.Streams.ToArray();
                    foreach (KeyValuePair<uint, uint> s in streams)
                    {
                        ushort seq;
                        lock (c.Streams)
                        {
                            c.FrameSequences.TryGetValue(s.Key, out seq);
                            c.FrameSequences[s.Key] = (ushort)(seq + 1);
                        }
                        bool key = seq % 10 == 0;
                        byte[] frame = new byte[key ? 4000 : 900];
                        frame[3] = 1; frame[4] = (byte)(key ? 0x65 : 0x41);
                        for (int i = 5; i < frame.Length; i++) frame[i] = (byte)(seq + i);
                        foreach (byte[] p in Wire.Frame(1, s.Key, seq, frame, 640, 360, key, DateTime.UtcNow + ClockOffset, 1400)) link.Send(p);
                        if (tick % 4 == 0)
                            foreach (byte[] p in Wire.Frame(2, s.Key, seq, new byte[320], 0, 0, false, DateTime.UtcNow, 1400)) link.Send(p);
                        if (Metadata && tick % 4 == 2)
                            foreach (byte[] p in Wire.Frame(4, s.Key, seq, Encoding.UTF8.GetBytes("<Metadata camera=\"" + s.Value + "\" frame=\"" + seq + "\" />"), 0, 0, false, DateTime.UtcNow, 1400)) link.Send(p);
                    }
                }
            }
        }

        #endregion
    }
}
