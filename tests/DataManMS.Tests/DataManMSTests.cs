// DataManMS (through DataManMSLib.DataManager.DM) against the VNP server stand-in on 127.0.0.1, as a
// media server: login plain and TLS, object list, live video and metadata, events, heartbeat, config
// requests, and the error paths. Each test owns a connection id and a stand-in on free ports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using DataManMS;
using DataManMS.Enumerations;
using DataManMS.EventArgs;
using DataManMS.Structs;
using DataManMSLib;
using VnpServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public partial class DataManMSTests
{
    /// <summary>
    /// Holds every Event and Response with its connection id and is never drained. A wait therefore
    /// also sees older entries, which is why each test uses its own id.
    /// </summary>
    static readonly ConcurrentQueue<Tuple<int, DeviceEventArgs>> Seen = new ConcurrentQueue<Tuple<int, DeviceEventArgs>>();
    /// <summary>
    /// Collects video and metadata frames from all connections. Tests pick theirs out by media
    /// session id.
    /// </summary>
    static readonly ConcurrentQueue<MediaStream> Frames = new ConcurrentQueue<MediaStream>();
    static DataManager Dm { get { return DataManager.DM; } }

    /// <summary>
    /// Handlers are attached once for the whole class. On Authenticate_OK the object list is
    /// requested at once, so the object queries in the tests have a list to read.
    /// </summary>
    static DataManMSTests()
    {
        ThreadPool.SetMinThreads(64, 64);   // every TCP link runs three pool loops
        Dm.Event += (g, e) => Seen.Enqueue(Tuple.Create(g, e));
        Dm.Response += (g, e) =>
        {
            Seen.Enqueue(Tuple.Create(g, e));
            if (e.ResponseCode == ResponseCode.Authenticate_OK)
                Dm.RequestObjectList(g, Dm.Sequence);
        };
        // Both frame callbacks keep every frame and return 0.
        Dm.Video += (id, m) => { Frames.Enqueue(m); return 0; };
        Dm.Metadata += (id, m) => { Frames.Enqueue(m); return 0; };
    }

    /// <summary>
    /// Polls every 20 ms for the first recorded entry of that connection that matches, and throws
    /// TimeoutException after ms. Because Seen is never cleared, an entry from before the call also
    /// matches.
    /// </summary>
    static DeviceEventArgs Wait(int group, Func<DeviceEventArgs, bool> match, int ms = 15000)
    {
        for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
        {
            DeviceEventArgs hit = Seen.Where(t => t.Item1 == group && match(t.Item2)).Select(t => t.Item2).FirstOrDefault();
            if (hit != null) return hit;
        }
        throw new TimeoutException("no matching event for connection " + group);
    }

    static DeviceEventArgs Wait(int group, ResponseCode code) { return Wait(group, e => e.ResponseCode == code); }

    /// <summary>
    /// A stand-in (with TLS when cert is given) the connection logs in to; returns once the media link is up
    /// (the switch to TLS counts as a reconnect).
    /// </summary>
    static VnpStandIn Ready(int group, X509Certificate2 cert = null)
    {
        // Frames every 20 ms with metadata on, so live tests see frames quickly.
        VnpStandIn s = new VnpStandIn { FrameIntervalMs = 20, Certificate = cert, Metadata = true };
        s.Start(IPAddress.Loopback);
        // The password "4321" logs in here, while WrongPasswordIsRefused sends another one.
        Dm.Connect(group, "127.0.0.1", s.MasterPort, "admin", "4321", VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
        Wait(group, e => e.EventCode == EventCode.MediaReadyEvent || e.EventCode == EventCode.MasterServerReconnectSuccess, 30000);
        return s;
    }

    static void Close(int group, VnpStandIn s)
    {
        Dm.Disconnect(group, false, false, VNPE_SUB_COMMAND_ID.VNPE_DISCONNECT);
        s.Dispose();
    }

    [Fact]
    public void LoginPlainGivesTheCamerasOfTheObjectList()
    {
        VnpStandIn s = Ready(1);
        List<VNP_BASE_UNIT> cameras = Dm.GetAllCameras(1, VnpStandIn.NvrUid);
        Assert.Equal(s.CameraUids, cameras.Select(c => c.uid));
        Assert.Equal("Camera 2", Encoding.UTF8.GetString(cameras[1].name).TrimEnd('\0'));
        Assert.Single(Dm.GetAllVideos(1, 11));
        Close(1, s);
    }

    [Fact]
    public void LoginSwitchesToTlsWhenTheServerAsksForIt()
    {
        string dir = Path.Combine(Path.GetTempPath(), "vnp-tls-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Requires the openssl tool on PATH. It makes a one-day self-signed localhost certificate,
        // then packs it into c.pfx with the password "x".
        Run("req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -subj /CN=localhost -days 1", dir);
        Run("pkcs12 -export -out c.pfx -inkey k.pem -in c.pem -passout pass:x -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1", dir);
        VnpStandIn s = Ready(2, new X509Certificate2(Path.Combine(dir, "c.pfx"), "x"));
        Assert.Equal(1, Wait(2, e => e.ResponseCode == ResponseCode.Connect_OK && (int)e.Data == 1).Data);
        Assert.Equal(s.MasterSslPort, Dm.GetSslCtrlPort(2));
        Assert.NotNull(Dm.GetObject(2, 11));
        Close(2, s);

        // The self-signed certificate is taken for the host name the server names, not for another.
        System.Reflection.MethodInfo validate = typeof(DataManager).Assembly.GetType("DataManMS.Network.TCPConnection").GetMethod("ValidateServerCertificate");
        X509Certificate2 cert = new X509Certificate2(Path.Combine(dir, "c.pem"));
        X509Chain chain = new X509Chain();
        chain.Build(cert);
        // Invoke with a null target works only because the method is static. Its sender argument
        // is null.
        Assert.True((bool)validate.Invoke(null, new object[] { null, cert, chain, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors }));
        Assert.False((bool)validate.Invoke(null, new object[] { null, cert, chain, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors | System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch }));
        // The temp folder is removed only when every assertion before it has passed.
        Directory.Delete(dir, true);
    }

    static void Run(string args, string dir)
    {
        // Standard error is redirected and read to the end before waiting, so openssl cannot block
        // on a full pipe. The test fails on a nonzero exit or after 30 seconds.
        using (Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
        {
            p.StandardError.ReadToEnd();
            Assert.True(p.WaitForExit(30000) && p.ExitCode == 0, "openssl " + args);
        }
    }

    [Fact]
    public void LiveVideoAndMetadataFramesArrive()
    {
        VnpStandIn s = Ready(3);
        // Opens camera 12's primary stream. The returned id is the media session id its frames
        // carry.
        uint media = Dm.RequestMediaOpen(3, 12, 0, (int)MediaType.PRIMARY, Dm.Sequence);
        Wait(3, ResponseCode.MediaOpen_OK);
        DateTime end = DateTime.Now.AddSeconds(10);
        // Polls for up to 10 seconds until this session has both a frame of type 1 and a metadata
        // frame.
        while (DateTime.Now < end && !(Frames.OfType<VideoStream>().Any(f => f.MediaSessionID == media && f.FrameType == 1) && Frames.OfType<MetadataStream>().Any(f => f.MediaSessionID == media)))
            Thread.Sleep(20);
        VideoStream key = Frames.OfType<VideoStream>().First(f => f.MediaSessionID == media && f.FrameType == 1);
        Assert.Equal(640, key.FrameWidth);
        Assert.Equal(28 + 4000, key.GetVideoFrame().Length);
        byte[] meta = Frames.OfType<MetadataStream>().First(f => f.MediaSessionID == media).GetMetadataFrame();
        // The first 8 bytes of the metadata frame are skipped before reading the XML text.
        Assert.StartsWith("<Metadata camera=\"12\"", Encoding.UTF8.GetString(meta, 8, meta.Length - 8));
        Close(3, s);
    }

    [Fact]
    public void CameraDisconnectAlarmAndMotionEventsReachTheClient()
    {
        VnpStandIn s = Ready(4);
        s.ObjectStatus(11, 5, 0, 0);            // camera 1 disconnected
        s.ObjectStatus(31, 4, 2, 1);            // alarm in of camera 1 on
        s.ObjectStatus(12, 4, 2, 0x2000);       // motion on camera 2
        // Searches the whole history for an ObjectEvent of connection 4 listing that uid with that
        // status. Wait's own argument is ignored, so the wait ends once all three have arrived.
        Func<uint, int, bool> seen = (uid, status) => Seen.Any(t => t.Item1 == 4 && t.Item2.EventCode == EventCode.ObjectEvent
            && ((List<VNP_BASE_UNIT>)t.Item2.Data).Any(o => o.uid == uid && o.status == status));
        Wait(4, e => seen(11, 0) && seen(31, 1) && seen(12, 0x2000));
        // GetObject reflects the last status sent for camera 2.
        Assert.Equal(0x2000, Dm.GetObject(4, 12).status);
        Close(4, s);
    }

    [Fact]
    public void HeartbeatKeepsTheLinkWhileIdle()
    {
        VnpStandIn s = Ready(5);
        for (DateTime end = DateTime.Now.AddSeconds(12); s.Heartbeats == 0 && DateTime.Now < end; )
            Thread.Sleep(100);
        Assert.True(s.Heartbeats >= 1);
        Assert.DoesNotContain(Seen, t => t.Item1 == 5 && t.Item2.ResponseCode == ResponseCode.Disconnect_OK);
        Close(5, s);
    }

    [Fact]
    public void SilentLinkIsDroppedAndReconnected()
    {
        VnpStandIn s = Ready(9);
        DateTime silent = DateTime.Now;
        s.SilenceMasterClients();
        Wait(9, e => e.EventCode == EventCode.MasterServerReconnectStart, 50000);
        Assert.True(DateTime.Now - silent > TimeSpan.FromSeconds(29));     // 35 s after the last reply (one 5 s heartbeat before)
        Wait(9, e => e.EventCode == EventCode.MasterServerReconnectSuccess, 40000);
        Close(9, s);
    }

    [Fact]
    public void ConfigRequestsReachTheServerAndAnswerComeBack()
    {
        VnpStandIn s = Ready(6);
        Dm.RequestGetMonitoringInfo(6, Dm.Sequence);
        // The monitoring reply is parsed, and its first application is named "VnpServer".
        Assert.Equal("VnpServer", ((VNPMonitoringInfo)Wait(6, ResponseCode.GetMonitoringInfo_OK).Data).m_lstMonitoringAppInfo[0].m_strName);
        Dm.RequestCheckNasConnection(6, new VNP_NAS { disk_name = Encoding.UTF8.GetBytes("N"), nas_path = Encoding.UTF8.GetBytes(@"\\nas\rec") }, Dm.Sequence);
        // The NAS check answers with a list whose first entry is a VNP_NAS.
        Assert.IsType<VNP_NAS>(((List<VNP_BASE_UNIT>)Wait(6, ResponseCode.CheckNasConnection_OK).Data)[0]);
        Assert.True(Dm.RequestDeviceIpInstall(6, new VNP_DEVICE_IPINSTALL { ip_addr = Encoding.UTF8.GetBytes("127.0.0.1") }, Dm.Sequence));
        Wait(6, ResponseCode.DeviceIpInstall_OK);
        Close(6, s);
    }

    [Fact]
    public void UnreadableReplyBodyIsRefusedAndTheLinkStays()
    {
        VnpStandIn s = Ready(7);
        string good = s.MonitoringXml;
        // With a cpu value of "high" the reply is refused as GetMonitoringInfo_Fail. The same
        // connection then answers OK once the good XML is restored.
        s.MonitoringXml = "<MONITORING_SERVER_INFO cpu=\"high\" />";
        Dm.RequestGetMonitoringInfo(7, Dm.Sequence);
        Wait(7, ResponseCode.GetMonitoringInfo_Fail);
        s.MonitoringXml = good;
        Dm.RequestGetMonitoringInfo(7, Dm.Sequence);
        Wait(7, ResponseCode.GetMonitoringInfo_OK);
        Close(7, s);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        // Ready is not used here, since that helper waits for a media ready that a failed login
        // never gives.
        VnpStandIn s = new VnpStandIn();
        s.Start(IPAddress.Loopback);
        Dm.Connect(8, "127.0.0.1", s.MasterPort, "admin", "wrong", VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
        Assert.Equal(Description.PasswordInvalid, Wait(8, ResponseCode.Authenticate_Failed).Description);
        // After the failed login, no object is known for the connection.
        Assert.Null(Dm.GetObject(8, 11));
        Close(8, s);
    }
}
