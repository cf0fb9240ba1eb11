using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NetworkLib;
using Xunit;

// A session that answers its first packet with a refusal and closes at once, as the gateway's
// RTSP and console sessions do.
class RefuseSession : EchoSession
{
    public RefuseSession(Socket s) : base(s) { }
    public override void OnReceived(RecvPacket p)
    {
        BeginSend(new SendPacket(Client, Frame("refused")), true);
        Close();
    }
}

public class CloseAfterReplyTests
{
    [Fact]
    public void A_reply_sent_right_before_Close_reaches_the_client_before_the_close()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        try
        {
            for (int i = 0; i < 10; i++)
                using (var c = new TcpClient("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port) { ReceiveTimeout = 5000 })
                {
                    var s = new RefuseSession(l.AcceptSocket());
                    s.OnAccepted();
                    byte[] btLogin = EchoSession.Frame("login"), bt = new byte[64];
                    c.GetStream().Write(btLogin, 0, btLogin.Length);
                    int n = 0;
                    for (int r; (r = c.GetStream().Read(bt, n, bt.Length - n)) > 0; n += r) { }
                    Assert.Equal("refused", Encoding.UTF8.GetString(bt, 4, Math.Max(n - 4, 0)));
                    GC.KeepAlive(s);   // the gateway's sessions are held by their register
                }
        }
        finally { l.Stop(); }
    }
}
