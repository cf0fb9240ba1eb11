// Module1 as the gateway's device side drives it, against the VNP server stand-in on 127.0.0.1:
// only Module1's own rules that neither DataManMS.Tests (the library) nor DeviceMan.Tests'
// MediaServerTests (the gateway's job) reach: the TLS port it names, the wrong password's result and
// the alarm-in object. Each test owns a connection id and a stand-in on free ports.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using DataManMS.Enumerations;
using DataManMSLib;
using VnpServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Marked unsafe because the tests hold CDevice pointers. The static state is shared by all tests,
/// which do not run in parallel. Each test therefore uses its own connection id and filters
/// Module1's output by it.
/// </summary>
public unsafe class MediaServerModuleTests
{
    static readonly byte[] Mac = { 0, 1, 2, 3, 4, 5 };
    /// <summary>
    /// Pointer types cannot be generic type arguments, so the CDevice pointers are kept as IntPtr.
    /// </summary>
    static readonly ConcurrentDictionary<int, IntPtr> Devices = new ConcurrentDictionary<int, IntPtr>();
    /// <summary>
    /// Outputs are never removed. Wait scans the whole queue, so only a connection id not used by
    /// another test keeps an earlier test's outputs from matching.
    /// </summary>
    static readonly ConcurrentQueue<MsOutput> Out = new ConcurrentQueue<MsOutput>();
    static DataManager Dm { get { return DataManager.DM; } }

    static MediaServerModuleTests()
    {
        ThreadPool.SetMinThreads(64, 64);
        Module1.OnOutput = (d, o) => Out.Enqueue(o);
        // A callback for a connection id with no registered device is dropped. After Close removes
        // the id, late callbacks no longer reach Module1.
        Dm.Event += (g, e) => { IntPtr d; if (Devices.TryGetValue(g, out d)) Module1.OnEvent((CDevice*)d, e); };
        Dm.Response += (g, e) => { IntPtr d; if (Devices.TryGetValue(g, out d)) Module1.OnResponse((CDevice*)d, e); };
    }

    static MsOutput Wait(int id, Func<MsOutput, bool> match, int ms = 30000)
    {
        // Polls every 20 ms until the deadline, 30 s by default, and throws instead of returning
        // null.
        for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
        {
            MsOutput hit = Out.FirstOrDefault(o => o.m_nCnxID == id && match(o));
            if (hit != null) return hit;
        }
        throw new TimeoutException("no matching output for connection " + id);
    }

    static string Oid(byte type, int index, int sub)
    {
        // Example: Oid(6, 1, 1) gives "06" + "000102030405" + "01" + "01" + "01" =
        // "06000102030405010101". The fixed middle is the hex of the Mac bytes.
        return string.Format("{0:X2}000102030405{1:X2}{2:X2}{3:X2}", type, 1, index, sub);
    }

    /// <summary>
    /// What the owner does: a CDevice block, the connection request (seq 77) started, DataManMS connected
    /// to the port Module1 names; returns once Module1 answers the request.
    /// </summary>
    static CDevice* Connect(int id, VnpStandIn s)
    {
        CDevice* d = CDevice.Create(id, "127.0.0.1", s.MasterPort, Mac);
        // The device is registered before any connection starts, so DataManager callbacks from the
        // first moment find it.
        Devices[id] = (IntPtr)d;
        Module1.StartConnection(d, 77);
        // DataManMS connects to the port Module1 reports; the TLS test expects that port to become
        // MasterSslPort after login.
        Dm.Connect(id, "127.0.0.1", Module1.GetPort(d), s.User, s.Password, VNPE_MODE.MODE_MEDIA_GATEWAY, ConnectType.Connect);
        MsOutput answer = Wait(id, o => o.m_nKind == MS_OUTPUT.CONNECT);
        Assert.Equal(77, answer.m_nSeqID);
        Assert.Equal(0u, answer.m_nResult);
        return d;
    }

    static VnpStandIn Server(X509Certificate2 cert = null)
    {
        VnpStandIn s = new VnpStandIn { Certificate = cert };
        s.Start(IPAddress.Loopback);
        return s;
    }

    static void Close(int id, VnpStandIn s)
    {
        IntPtr d;
        // The id is removed before the block is freed, so no callback can reach the freed pointer.
        Devices.TryRemove(id, out d);
        Module1.DisconnectDevice((CDevice*)d);
        CDevice.Free((CDevice*)d);
        s.Dispose();
    }

    [Fact]
    public void LoginSwitchesToTlsAndModule1NamesTheSslPort()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ms-tls-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Makes a self-signed key and certificate valid for one day, then packs them into c.pfx
        // with the password "x" that the X509Certificate2 load below uses.
        Run("req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -subj /CN=localhost -days 1", dir);
        Run("pkcs12 -export -out c.pfx -inkey k.pem -in c.pem -passout pass:x -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1", dir);
        VnpStandIn s = Server(new X509Certificate2(Path.Combine(dir, "c.pfx"), "x"));
        CDevice* d = Connect(102, s);
        Assert.Equal(1, d->m_bUseSsl);
        Assert.Equal(s.MasterSslPort, Module1.GetPort(d));
        // Waits for the object list before closing.
        Wait(102, o => o.m_nKind == MS_OUTPUT.OBJECT_LIST);
        Close(102, s);
        Directory.Delete(dir, true);
    }

    static void Run(string args, string dir)
    {
        using (Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
        {
            // Standard error is drained before WaitForExit, so openssl cannot block on a full
            // pipe.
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
    public void AlarmInEventComesThroughAsTheAlarmObject()
    {
        VnpStandIn s = Server();
        Connect(105, s);
        s.ObjectStatus(31, 4, 2, 1);            // alarm in of camera 1 on
        // Matches the event by the alarm object's OID built by Oid and by status 1.
        Wait(105, o => o.m_nKind == MS_OUTPUT.EVENT && o.m_strOID == Oid(6, 1, 1) && o.m_nStatus == 1);
        Close(105, s);
    }
}
