// Stand-in (not the product): the DDNS directory SolleRel.Utility.IPolisDDNS asks (BMSP/0.3 text
// protocol over TCP). It holds a table of registered ids and answers "DIRGETSVRINFO BMSP/0.3\r\nID: <id>"
// with the id's address, location, description and ports, or "BMSP/0.3 400 No ID Exist".
// Usage: IPolisDDNS [port (7026)] [id=ip:stream_port:web_port ...]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IPolisDDNS
{
    public class DdnsStandIn : IDisposable
    {
        public class Entry
        {
            public string Address, Location = "", Description = "";
            public int StreamPort, WebPort;
        }

        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();
        private TcpListener _listener;

        public int Port { get; private set; }

        public void Register(string id, Entry entry)
        {
            lock (_entries) _entries[id] = entry;
        }

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Answer(client));
                }
            }) { IsBackground = true, Name = "DDNS stand-in" }.Start();
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                stream.ReadTimeout = 5000;
                StringBuilder request = new StringBuilder();
                byte[] buffer = new byte[1024];
                try
                {
                    while (!request.ToString().Contains("\r\n\r\n"))
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n == 0) return;
                        request.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                }
                catch (Exception) { return; }

                string id = null;
                foreach (string line in request.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None))
                    if (line.StartsWith("ID:")) id = line.Substring(3).Trim();

                Entry entry = null;
                lock (_entries)
                    if (request.ToString().StartsWith("DIRGETSVRINFO BMSP/0.3") && id != null) _entries.TryGetValue(id, out entry);
                string reply = entry == null ? "BMSP/0.3 400 No ID Exist\r\n\r\n"
                    : string.Format("BMSP/0.3 200 OK\r\nIP: {0}\r\nLOCATION: {1}\r\nDESCRIPTION: {2}\r\nSTREAM_PORT: {3}\r\nWEB_PORT: {4}\r\n\r\n",
                        entry.Address, entry.Location, entry.Description, entry.StreamPort, entry.WebPort);
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            if (_listener != null) _listener.Stop();
        }

        public static int Main(string[] args)
        {
            using (DdnsStandIn server = new DdnsStandIn())
            {
                for (int i = 1; i < args.Length; i++)
                {
                    string[] kv = args[i].Split('='), v = kv[1].Split(':');
                    server.Register(kv[0], new Entry { Address = v[0], StreamPort = int.Parse(v[1]), WebPort = int.Parse(v[2]) });
                }
                server.Start(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 7026);
                Console.WriteLine("DDNS stand-in on 127.0.0.1:{0}", server.Port);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
