/*
 * Runs a loopback echo protocol over the network library. Each packet is a 4-byte length in
 * machine byte order followed by a UTF-8 body, and a session answers every complete packet with a
 * new packet holding "re:" plus the body. A server is a NetServerMan holding one TestAcceptor,
 * which turns each accepted socket into an EchoSession and adds it before calling its OnAccepted.
 * For the outbound case an EchoSession connects by itself. The tests drive these sessions through
 * plain TcpClient streams and the static helpers, whose waits are bounded to about 5 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NetworkLib;
using Xunit;

// Test framing: 4-byte length, then the body. Each packet is answered with "re:" + body.
class EchoSession : BaseSession
{
    public BlockingCollection<string> Received = new BlockingCollection<string>();
    /// <summary>
    /// Set by OnConnected after a successful outbound connect; the client test waits on it before
    /// sending.
    /// </summary>
    public ManualResetEventSlim Connected = new ManualResetEventSlim();
    public EchoSession() { m_bThreadPool = false; }
    public EchoSession(Socket s) : base(s) { m_bThreadPool = false; }
    public EchoSession(Socket s, SslStream ssl) : base(s, ssl, PROTOCOL_TYPE.TCP_SSL) { m_bThreadPool = false; }
    /// <summary>
    /// Builds one frame from the length of the UTF-8 bytes and then the bytes; "ping" gives 4
    /// length bytes plus 4 body bytes, 8 in all.
    /// </summary>
    public static byte[] Frame(string s) { var b = Encoding.UTF8.GetBytes(s); return BitConverter.GetBytes(b.Length).Concat(b).ToArray(); }
    protected override bool IsDoneRecvPacket(RecvPacket p)
    {
        // With fewer than 4 bytes the length prefix is not in yet, so the packet cannot be
        // complete.
        if (p.RecvLength < 4) return false;
        // n is the whole packet size, prefix included: a 5000-byte body gives 5004.
        int n = 4 + BitConverter.ToInt32(p.Buffer, 0);
        // The header is in but the body is not: Length is raised to n when it is smaller, which
        // the 5004-byte packet of the split test needs.
        if (p.RecvLength < n) { if (p.Length < n) p.Length = n; return false; }
        // PacketLength marks where this packet ends, so bytes received past n belong to the
        // following packet.
        p.PacketLength = n;
        return true;
    }
    public override void OnReceived(RecvPacket p)
    {
        // The body is the bytes after the 4-byte prefix, up to RecvLength.
        string s = Encoding.UTF8.GetString(p.Buffer, 4, p.RecvLength - 4);
        Received.Add(s);
        BeginSend(new SendPacket(Client, Frame("re:" + s)), true);
    }
    /// <summary>
    /// Any nonzero error code leaves Connected unset, so a failed connect shows up as a timeout in
    /// the test.
    /// </summary>
    public override void OnConnected(int nErrCode, object state) { if (nErrCode == 0) Connected.Set(); }
    public override void OnDisConnected() { }
    public override void OnSent(SendPacket p) { }
    public override void OnBlockSendBuffer() { }
}

class TestAcceptor : BaseAcceptor
{
    public TestAcceptor(PROTOCOL_TYPE t, int port, string pfx = null)
    {
        // Without a certificate file the acceptor is plain; with one it is initialised with that
        // file and the password "pw".
        if (pfx == null) Init(typeof(EchoSession), t, "127.0.0.1", port);
        else Init(typeof(EchoSession), t, "127.0.0.1", port, pfx, "pw");
    }
    protected override void OnAccepted(AcceptInfo i)
    {
        // An SSL accept hands both the socket and its SslStream to the session; otherwise the
        // session gets only the socket.
        var s = i.m_nPtclType == PROTOCOL_TYPE.TCP_SSL ? new EchoSession(i.m_Client, i.m_SslClient) : new EchoSession(i.m_Client);
        AddSession(s);
        s.OnAccepted();
    }
}

public class NetworkLibTests
{
    /// <summary>
    /// Binding port 0 on loopback lets the system pick a free port, which is read and then released
    /// for the server.
    /// </summary>
    static int FreePort() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }
    static void Write(Stream st, byte[] f) { st.Write(f, 0, f.Length); st.Flush(); }
    /// <summary>
    /// Loops until exactly n bytes are in, since one Read may return fewer; a 0 return means the
    /// peer closed early and throws EndOfStreamException.
    /// </summary>
    static byte[] ReadN(Stream st, int n) { var b = new byte[n]; for (int o = 0, r; o < n; o += r) if ((r = st.Read(b, o, n - o)) == 0) throw new EndOfStreamException(); return b; }
    static string Read(Stream st) => Encoding.UTF8.GetString(ReadN(st, BitConverter.ToInt32(ReadN(st, 4), 0)));
    /// <summary>
    /// Polls f every 20 ms and returns false after 5 seconds.
    /// </summary>
    static bool WaitFor(Func<bool> f) { var sw = Stopwatch.StartNew(); while (!f()) { if (sw.ElapsedMilliseconds > 5000) return false; Thread.Sleep(20); } return true; }

    static NetServerMan Server(PROTOCOL_TYPE t, int port, string pfx = null)
    {
        var man = new NetServerMan();
        man.AddAcceptor(new TestAcceptor(t, port, pfx));
        man.StartListen();
        return man;
    }
    /// <summary>
    /// The constructor connects at once; the 5-second receive timeout makes a missing reply fail
    /// instead of hang.
    /// </summary>
    static TcpClient Client(int port) => new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };

    [Fact]
    public void Server_accepts_client_and_its_session_answers()
    {
        int port = FreePort();
        var man = Server(PROTOCOL_TYPE.TCP, port);
        try
        {
            using (var c = Client(port))
            {
                Write(c.GetStream(), EchoSession.Frame("ping"));
                Assert.Equal("re:ping", Read(c.GetStream()));
                // Once the echo has arrived, the accepted session must be registered, so exactly
                // one EchoSession is listed.
                Assert.Single(man.GetSessionListWithType(typeof(EchoSession)));
            }
        }
        finally { man.StopListen(); }
    }

    [Fact]
    public void Client_session_connects_out_and_exchanges_data()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var s = new EchoSession();
        try
        {
            // Connect must return 0; the listener then polls Pending until the connection is
            // queued, and only then accepts.
            Assert.Equal(0, s.Connect("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port, null));
            Assert.True(WaitFor(l.Pending));
            using (var c = l.AcceptTcpClient())
            {
                c.ReceiveTimeout = 5000;
                Assert.True(s.Connected.Wait(5000));
                Write(c.GetStream(), EchoSession.Frame("hi"));
                Assert.Equal("re:hi", Read(c.GetStream()));
            }
        }
        finally { s.Dispose(); l.Stop(); }
    }

    [Fact]
    public void Closing_removes_the_session_from_the_register()
    {
        int port = FreePort();
        var man = Server(PROTOCOL_TYPE.TCP, port);
        try
        {
            using (var c = Client(port))
                Assert.True(WaitFor(() => man.GetSessionListWithType(typeof(EchoSession)).Count == 1));
            Assert.True(WaitFor(() => man.GetSessionListWithType(typeof(EchoSession)).Count == 0));
        }
        finally { man.StopListen(); }
    }

    // A packet split across reads, then the rest of it in one read with a packet larger than the
    // first buffer (1600 bytes) and a third packet: each is cut out whole and in order.
    [Fact]
    public void Packets_split_and_joined_across_reads_are_framed_in_order()
    {
        int port = FreePort();
        var man = Server(PROTOCOL_TYPE.TCP, port);
        try
        {
            using (var c = Client(port))
            {
                string big = new string('x', 5000);
                byte[] a = EchoSession.Frame("a");
                // Only 3 of the 4 length bytes are sent, so the server first sees an incomplete
                // prefix; the pause lets that partial read arrive on its own.
                Write(c.GetStream(), a.Take(3).ToArray());
                Thread.Sleep(100);
                // The last length byte and "a", then the 5004-byte frame and the "c" frame, all in
                // one write.
                Write(c.GetStream(), a.Skip(3).Concat(EchoSession.Frame(big)).Concat(EchoSession.Frame("c")).ToArray());
                Assert.Equal("re:a", Read(c.GetStream()));
                Assert.Equal("re:" + big, Read(c.GetStream()));
                Assert.Equal("re:c", Read(c.GetStream()));
            }
        }
        finally { man.StopListen(); }
    }

    [Fact]
    public void Deleting_an_acceptor_closes_its_port()
    {
        int port = FreePort();
        var man = Server(PROTOCOL_TYPE.TCP, port);
        try
        {
            man.DeleteAcceptor(typeof(EchoSession), PROTOCOL_TYPE.TCP, port);
            // The TcpClient constructor connects, so a closed port throws SocketException before
            // Dispose is reached.
            Assert.Throws<SocketException>(() => Client(port).Dispose());
        }
        finally { man.StopListen(); }
    }

}
