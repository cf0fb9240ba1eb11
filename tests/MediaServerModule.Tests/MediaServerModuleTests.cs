// Module1 (008) as the gateway's device side drives it: a CDevice block per media server, DataManMS's
// events, replies and frames handed to Module1, Module1's outputs checked, against the VNP server
// stand-in on 127.0.0.1. Each test owns a connection id and a stand-in on free ports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using DataManMS.Enumerations;
using DataManMSLib;
using VnpServer;
using XmlLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class MediaServerModuleTests
{
    static readonly byte[] Mac = { 0, 1, 2, 3, 4, 5 };
    static readonly ConcurrentDictionary<int, IntPtr> Devices = new ConcurrentDictionary<int, IntPtr>();
    static readonly ConcurrentDictionary<uint, IntPtr> Media = new ConcurrentDictionary<uint, IntPtr>();
    static readonly ConcurrentQueue<MsOutput> Out = new ConcurrentQueue<MsOutput>();
    static DataManager Dm { get { return DataManager.DM; } }

    static MediaServerModuleTests()
    {
        ThreadPool.SetMinThreads(64, 64);
        Module1.OnOutput = (d, o) => Out.Enqueue(o);
        Dm.Event += (g, e) => { IntPtr d; if (Devices.TryGetValue(g, out d)) Module1.OnEvent((CDevice*)d, e); };
        Dm.Response += (g, e) => { IntPtr d; if (Devices.TryGetValue(g, out d)) Module1.OnResponse((CDevice*)d, e); };
        Dm.Video += (id, m) => { IntPtr d; return Media.TryGetValue(id, out d) ? Module1.OnVideo((CDevice*)d, id, m) : -1; };
        Dm.Metadata += (id, m) => { IntPtr d; return Media.TryGetValue(id, out d) ? Module1.OnMetadata((CDevice*)d, id, m) : -1; };
    }

    static MsOutput Wait(int id, Func<MsOutput, bool> match, int ms = 30000)
    {
        for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
        {
            MsOutput hit = Out.FirstOrDefault(o => o.m_nCnxID == id && match(o));
            if (hit != null) return hit;
        }
        throw new TimeoutException("no matching output for connection " + id);
    }

    static string Oid(byte type, int index, int sub)
    {
        return string.Format("{0:X2}000102030405{1:X2}{2:X2}{3:X2}", type, 1, index, sub);
    }

    /// <summary>
    /// What the owner does: a CDevice block, the connection request (seq 77) started, DataManMS connected
    /// to the port Module1 names; returns once Module1 answers the request.
    /// </summary>
    static CDevice* Connect(int id, VnpStandIn s)
    {
        CDevice* d = CDevice.Create(id, "127.0.0.1", s.MasterPort, Mac);
        Devices[id] = (IntPtr)d;
        Module1.StartConnection(d, 77);
        Dm.Connect(id, "127.0.0.1", Module1.GetPort(d), s.User, s.Password, VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
        MsOutput answer = Wait(id, o => o.m_nKind == MS_OUTPUT.CONNECT);
        Assert.Equal(77, answer.m_nSeqID);
        Assert.Equal(0u, answer.m_nResult);
        return d;
    }

    static VnpStandIn Server(X509Certificate2 cert = null)
    {
        VnpStandIn s = new VnpStandIn { FrameIntervalMs = 20, Certificate = cert, Metadata = true };
        s.Start(IPAddress.Loopback);
        return s;
    }

    static void Close(int id, VnpStandIn s)
    {
        IntPtr d;
        Devices.TryRemove(id, out d);
        Module1.DisconnectDevice((CDevice*)d);
        CDevice.Free((CDevice*)d);
        s.Dispose();
    }

    [Fact]
    public void LoginGivesTheCamerasAsTheObjectListHasThem()
    {
        Assert.Equal(42556, sizeof(CDevice));
        Assert.Equal(36, sizeof(ReqSeq));
        VnpStandIn s = Server();
        CDevice* d = Connect(101, s);
        ObjectList list = XMLSerializeManager.DeserializeObject<ObjectList>(Wait(101, o => o.m_nKind == MS_OUTPUT.OBJECT_LIST).m_strXml);
        Assert.Equal(new[] { Oid(4, 1, 0), Oid(4, 2, 0) }, list.MsCamera.Select(c => c.OID));
        Assert.Equal(new[] { "NVR-01", "NVR-02" }, list.MsCamera.Select(c => c.MsUnit.Name));
        Assert.Equal(11, d->m_nActivateUID[1]);
        Assert.Equal(1, d->m_bInitialized);
        Close(101, s);
    }

    [Fact]
    public void LoginSwitchesToTlsAndModule1NamesTheSslPort()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ms-tls-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Run("req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -subj /CN=localhost -days 1", dir);
        Run("pkcs12 -export -out c.pfx -inkey k.pem -in c.pem -passout pass:x -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1", dir);
        VnpStandIn s = Server(new X509Certificate2(Path.Combine(dir, "c.pfx"), "x"));
        CDevice* d = Connect(102, s);
        Assert.Equal(1, d->m_bUseSsl);
        Assert.Equal(s.MasterSslPort, Module1.GetPort(d));
        Wait(102, o => o.m_nKind == MS_OUTPUT.OBJECT_LIST);
        Close(102, s);
        Directory.Delete(dir, true);
    }

    static void Run(string args, string dir)
    {
        using (Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
        {
            p.StandardError.ReadToEnd();
            Assert.True(p.WaitForExit(30000) && p.ExitCode == 0, "openssl " + args);
        }
    }

    [Fact]
    public void WrongPasswordFailsTheConnectionRequest()
    {
        VnpStandIn s = Server();
        s.Password = "other";
        CDevice* d = CDevice.Create(103, "127.0.0.1", s.MasterPort, Mac);
        Devices[103] = (IntPtr)d;
        Module1.StartConnection(d, 78);
        Dm.Connect(103, "127.0.0.1", Module1.GetPort(d), "admin", "4321", VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
        MsOutput answer = Wait(103, o => o.m_nKind == MS_OUTPUT.CONNECT);
        Assert.Equal(78, answer.m_nSeqID);
        Assert.Equal(20u, answer.m_nResult);   // PasswordInvalid as ConvertDescription gives it
        Close(103, s);
    }

    [Fact]
    public void LiveVideoAndMetadataFramesComeThrough()
    {
        VnpStandIn s = Server();
        CDevice* d = Connect(104, s);
        byte* oid = stackalloc byte[10];
        Module1.HexToOid(Oid(4, 2, 0), oid);
        uint media = Dm.RequestMediaOpen(104, Module1.GetCameraUid(d, oid), 0, (int)MediaType.PRIMARY, Dm.Sequence);
        Media[media] = (IntPtr)d;
        MsOutput video = Wait(104, o => o.m_nKind == MS_OUTPUT.VIDEO && o.m_nMediaID == media && o.m_nFrameType == 1, 15000);
        Assert.Equal(Module1.vnp2xns_CodecType(1), video.m_nCodecType);
        Assert.Equal(28 + 4000, video.m_btFrame.Length);
        Assert.NotEmpty(Wait(104, o => o.m_nKind == MS_OUTPUT.METADATA && o.m_nMediaID == media, 15000).m_btFrame);
        Close(104, s);
    }

    [Fact]
    public void CameraConnectionAlarmAndMotionEventsComeThrough()
    {
        VnpStandIn s = Server();
        Connect(105, s);
        s.ObjectStatus(11, 5, 0, 0);            // camera 1 disconnected
        Wait(105, o => o.m_nKind == MS_OUTPUT.EVENT && o.m_strOID == Oid(4, 1, 0) && (o.m_nStatus & 1) == 0);
        s.ObjectStatus(11, 11, 0, 1);           // and back
        Wait(105, o => o.m_nKind == MS_OUTPUT.EVENT && o.m_strOID == Oid(4, 1, 0) && (o.m_nStatus & 1) == 1);
        s.ObjectStatus(31, 4, 2, 1);            // alarm in of camera 1 on
        Wait(105, o => o.m_nKind == MS_OUTPUT.EVENT && o.m_strOID == Oid(6, 1, 1) && o.m_nStatus == 1);
        s.ObjectStatus(12, 4, 2, 0x2000);       // motion on camera 2
        Wait(105, o => o.m_nKind == MS_OUTPUT.EVENT && o.m_strOID == Oid(4, 2, 0) && (o.m_nEventStatus & 0x10000) != 0);
        Close(105, s);
    }

    static ReqSeq* Slot(CDevice* d, ushort seqId)
    {
        return Module1.GetCurrentSeq(d, Dm.Sequence, 300, seqId, Module1.GetConnectionId(d), 0, null);
    }

    [Fact]
    public void ConfigRequestsReachTheServerAndTheirResultsAnswerTheRequest()
    {
        VnpStandIn s = Server();
        CDevice* d = Connect(106, s);
        ReqSeq* slot = Slot(d, 501);
        Assert.Equal(0u, Module1.ConfigDeviceIpInstall(d, null, slot, XMLSerializeManager.SerializeString(new MsDeviceIpInstall { IpAddr = "127.0.0.1", Port = 80, Password = "pw" })));
        MsOutput ip = Wait(106, o => o.m_nKind == MS_OUTPUT.RESPONSE && o.m_nSeqID == 501);
        Assert.Equal((int)ResponseCode.DeviceIpInstall_OK, ip.m_nCode);
        Assert.Equal(300u, ip.m_nCommand);
        Assert.Equal(0, slot->m_nCommand);     // the answered slot is free again

        Module1.ConfigGetMonitoringInfo(d, null, Slot(d, 502), null);
        MONITORING_SERVER_INFO info = XMLSerializeManager.DeserializeObject<MONITORING_SERVER_INFO>(Wait(106, o => o.m_nKind == MS_OUTPUT.RESPONSE && o.m_nSeqID == 502).m_strXml);
        Assert.Equal("VnpServer", info.MONITORING_APP_INFO[0].name);

        Module1.ConfigCheckNasConnection(d, null, Slot(d, 503), XMLSerializeManager.SerializeString(new NASInfo { DiskName = "N", NASPath = @"\\nas\rec" }));
        MsOutput nas = Wait(106, o => o.m_nKind == MS_OUTPUT.RESPONSE && o.m_nSeqID == 503);
        Assert.Equal(0u, nas.m_nResult);
        Assert.Equal(@"\\nas\rec", XMLSerializeManager.DeserializeObject<NASInfo>(nas.m_strXml).NASPath);

        Assert.Equal(0u, Module1.ConfigDeviceAutoScan(d, null, Slot(d, 504), XMLSerializeManager.SerializeString(new AutoScan { ScanWaitTime = 5 })));
        Assert.Equal((int)ResponseCode.DeviceAutoScan_OK, Wait(106, o => o.m_nKind == MS_OUTPUT.RESPONSE && o.m_nSeqID == 504).m_nCode);
        Close(106, s);
    }

    [Fact]
    public void BadXmlIsRefusedAndTheLinkStays()
    {
        VnpStandIn s = Server();
        CDevice* d = Connect(107, s);
        Assert.Equal(5u, Module1.ConfigCheckNasConnection(d, null, Slot(d, 601), "<NASInfo><RetryTime>soon"));
        Assert.Equal(5u, Module1.ConfigDeviceIpInstall(d, null, Slot(d, 602), "not xml"));
        Assert.Equal(5u, Module1.ConfigDeviceAutoScan(d, null, Slot(d, 604), "<AutoScan><ScanWaitTime>soon"));
        Module1.ConfigGetMonitoringInfo(d, null, Slot(d, 603), null);
        Wait(107, o => o.m_nKind == MS_OUTPUT.RESPONSE && o.m_nSeqID == 603);
        Assert.DoesNotContain(Out, o => o.m_nCnxID == 107 && (o.m_nSeqID == 601 || o.m_nSeqID == 602 || o.m_nSeqID == 604));
        Close(107, s);
    }
}
