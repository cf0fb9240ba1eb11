// DataMan against the VNP server and DDNS stand-ins on 127.0.0.1. One DataMan for the whole run: the one
// SolleRel.DataManager wraps (each DataMan binds the discovery reply port 9045). Each test owns a server
// group id and a stand-in on free ports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using DataMan.Enumerations;
using DataMan.EventArgs;
using DataMan.InterfaceParams;
using DataMan.Structs;
using DataMan.Utility;
using SolleRel;
using SolleRel.Utility;
using VnpServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test shares DataManager.DM and its event log, and tests are told apart by the group id
/// each passes to Connect and Wait. With parallel runs turned off, only one test talks to the
/// shared DataMan at a time.
/// </summary>
public class DataManTests
{
    /// <summary>
    /// Every Event and Response, tagged with its group id. It is never cleared, so an entry seen
    /// before a Wait call still matches it. Tests that log in again therefore compare counts taken
    /// before and after.
    /// </summary>
    static readonly ConcurrentQueue<Tuple<int, DeviceEventArgs>> Seen = new ConcurrentQueue<Tuple<int, DeviceEventArgs>>();
    /// <summary>
    /// Written by the media callback threads. The counts are raised with Interlocked and read by
    /// polling.
    /// </summary>
    static int videoFrames, audioFrames, videoWidth;
    static DataMan.DataMan Dm { get { return DataManager.DM; } }

    /// <summary>
    /// Runs once, before the first test. The search address is set ahead of the first use of
    /// DataManager on the next line.
    /// </summary>
    static DataManTests()
    {
        Environment.SetEnvironmentVariable("DATAMAN_SEARCH_ADDRESS", "127.0.0.1");
        DataManager.Event += (g, e) => Seen.Enqueue(Tuple.Create(g, e));
        DataManager.Response += (g, e) => Seen.Enqueue(Tuple.Create(g, e));
        // Records the frame width of the latest video header and counts frames; the callback
        // returns -1.
        DataManager.Video += (id, size, header, length, frame) => { videoWidth = header.frame_width; Interlocked.Increment(ref videoFrames); return -1; };
        DataManager.Audio += (id, size, header, length, frame) => { Interlocked.Increment(ref audioFrames); return -1; };
    }

    /// <summary>
    /// Polls the whole log every 20 ms for the first entry of the group that matches, until ms run
    /// out. It then throws TimeoutException instead of returning null, so a missing event fails the
    /// test.
    /// </summary>
    static DeviceEventArgs Wait(int group, Func<DeviceEventArgs, bool> match, int ms = 10000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end)
        {
            DeviceEventArgs hit = Seen.Where(t => t.Item1 == group && match(t.Item2)).Select(t => t.Item2).FirstOrDefault();
            if (hit != null) return hit;
            Thread.Sleep(20);
        }
        throw new TimeoutException("no matching event for group " + group);
    }

    static DeviceEventArgs Wait(int group, ResponseCode code) { return Wait(group, e => e.ResponseCode == code); }

    static VnpStandIn Server()
    {
        // A new VnpStandIn on loopback sending media frames every 20 ms, on ports of its own that
        // are read back through MasterPort.
        VnpStandIn s = new VnpStandIn { FrameIntervalMs = 20 };
        s.Start(IPAddress.Loopback);
        return s;
    }

    /// <summary>
    /// Connects, logs in, loads the object list and waits for the storage media link.
    /// </summary>
    static VnpStandIn Ready(int group)
    {
        VnpStandIn s = Server();
        Dm.Connect(group, "127.0.0.1", s.MasterPort, "admin", "4321", VNPE_MODE.MODE_NORMAL, ConnectType.Connect);
        // The object list is asked for only after login has succeeded.
        Wait(group, ResponseCode.Authenticate_OK);
        Dm.RequestObjectList(group, Dm.Sequence);
        Wait(group, ResponseCode.ObjectList_OK);
        // MediaReadyEvent is waited for last, so callers get a link that is ready for media
        // requests.
        Wait(group, e => e.EventCode == EventCode.MediaReadyEvent);
        return s;
    }

    /// <summary>
    /// Discovery is not tied to a group, so its events are logged under group 0.
    /// </summary>
    [Fact]
    public void DiscoveryFindsTheMasterServer()
    {
        using (VnpStandIn s = Server())
        {
            // The replies target port 9045, the discovery reply port DataMan binds.
            s.StartDiscovery(IPAddress.Loopback, 9046, 9045);
            Dm.RequestMasterServerAutoScan(3);
            DeviceEventArgs e = Wait(0, x => x.EventCode == EventCode.MasterServerAutoScan, 3000);
            // The IP installer packet carries the address as bytes, converted with
            // ByteArrayToString.
            Assert.Equal("127.0.0.1", ((NIW_DATAPACKET_IPINSTALLER)e.Data).chIPAddress.ByteArrayToString());
        }
    }

    [Fact]
    public void LoginLoadsTheObjectCache()
    {
        // Logs in as group 10; the queries below read the cache that the object list filled.
        using (Ready(10))
        {
            List<VNP_BASE_UNIT> cameras = Dm.GetAllCameras(10);
            Assert.Equal(new uint[] { 11, 12 }, cameras.Select(c => c.uid));
            Assert.Equal("Camera 1", cameras[0].name.ByteArrayToString());
            // Camera 11 has one video and one alarm input in the cache.
            Assert.Single(Dm.GetAllVideos(10, 11));
            Assert.Single(Dm.GetAllAlarmIns(10, 11));
            Assert.Equal(2, Dm.GetAllAlarmOuts(10).Count);
            Assert.Equal(1, Dm.GetVideoInfo(10, 11, VideoSource.Live).sCodecInfo.codec_type);
            Assert.Equal("127.0.0.1", Dm.GetNVR(10).address.ByteArrayToString());
            Dm.Disconnect(10);
        }
    }

    [Fact]
    public void WrongPasswordFailsWithItsReason()
    {
        using (VnpStandIn s = Server())
        {
            // Uses ConnectType.Register; the failure comes back as Authenticate_Failed with its
            // reason in Description.
            Dm.Connect(20, "127.0.0.1", s.MasterPort, "admin", "wrong", VNPE_MODE.MODE_NORMAL, ConnectType.Register);
            Assert.Equal(Description.PasswordInvalid, Wait(20, ResponseCode.Authenticate_Failed).Description);
            Dm.Disconnect(20);
        }
    }

    /// <summary>
    /// The 6 s sleep gives the heartbeat time to run before the server drops its master links. A
    /// later Authenticate_OK is then waited for for up to 25 s.
    /// </summary>
    [Fact]
    public void HeartbeatKeepsTheLinkAndADroppedMasterIsReconnected()
    {
        using (VnpStandIn s = Ready(30))
        {
            Thread.Sleep(6000);
            Assert.True(s.Heartbeats > 0);
            // The count of logins so far; the wait below needs a newer one, because the first
            // login is still in the log.
            int logins = Seen.Count(t => t.Item1 == 30 && t.Item2.ResponseCode == ResponseCode.Authenticate_OK);
            s.DropMasterClients();
            Wait(30, e => e.EventCode == EventCode.MasterServerReconnectStart);
            Wait(30, e => e.ResponseCode == ResponseCode.Authenticate_OK && Seen.Count(t => t.Item1 == 30 && t.Item2.ResponseCode == ResponseCode.Authenticate_OK) > logins, 25000);
            Dm.Disconnect(30);
        }
    }

    [Fact]
    public void ConnectAgainOnTheSameGroupKeepsItWorking()
    {
        using (VnpStandIn s = Ready(80))
        {
            // Counts how many responses of a code group 80 has logged so far.
            Func<ResponseCode, int> count = code => Seen.Count(t => t.Item1 == 80 && t.Item2.ResponseCode == code);
            int logins = count(ResponseCode.Authenticate_OK), lists = count(ResponseCode.ObjectList_OK);
            Dm.Connect(80, "127.0.0.1", s.MasterPort, "admin", "4321", VNPE_MODE.MODE_NORMAL, ConnectType.Connect);
            Wait(80, e => e.ResponseCode == ResponseCode.Authenticate_OK && count(ResponseCode.Authenticate_OK) > logins);
            Dm.RequestObjectList(80, Dm.Sequence);
            Wait(80, e => e.ResponseCode == ResponseCode.ObjectList_OK && count(ResponseCode.ObjectList_OK) > lists);
            // The cache is loaded again and still lists both cameras.
            Assert.Equal(new uint[] { 11, 12 }, Dm.GetAllCameras(80).Select(c => c.uid));
            Dm.Disconnect(80);
        }
    }

    [Fact]
    public void SetStringOfAnEmptyTextClearsTheBuffer()
    {
        byte[] name = new byte[16];
        name.SetString("Camera 1");
        Assert.Equal("Camera 1", name.ByteArrayToString());
        // Setting an empty text leaves no part of the old "Camera 1" in the buffer.
        name.SetString("");
        Assert.Equal("", name.ByteArrayToString());
    }

    [Fact]
    public void ServerObjectEventUpdatesTheCache()
    {
        using (VnpStandIn s = Ready(40))
        {
            // A server-side rename of camera 12 reaches the cache through an ObjectEvent.
            s.UpdateCamera(12, "Lobby");
            Wait(40, e => e.EventCode == EventCode.ObjectEvent);
            Assert.Equal("Lobby", Dm.GetObject(40, 12).name.ByteArrayToString());
            Dm.Disconnect(40);
        }
    }

    [Fact]
    public void LiveMediaReachesVideoAndAudioUntilClosed()
    {
        using (Ready(50))
        {
            // Reset here because the counters are shared across tests.
            videoFrames = audioFrames = 0;
            // Opens media id 7 for camera 11 live. An accepted request returns -1, and its
            // MediaOpen_OK carries the camera id.
            Assert.Equal(-1, Dm.RequestMediaOpen(50, 7, 11, 0, (int)VNPE_VIDEO_MODE.VNPE_VMODE_LIVE, 0, 0, 0, 0, false, 0, Dm.Sequence));
            Assert.Equal(11u, ((MediaItem)Wait(50, ResponseCode.MediaOpen_OK).Data)._cameraID);
            DateTime end = DateTime.Now.AddSeconds(10);
            while ((videoFrames < 5 || audioFrames < 1) && DateTime.Now < end) Thread.Sleep(20);
            Assert.True(videoFrames >= 5 && audioFrames >= 1);
            Assert.Equal(640, videoWidth);

            Assert.Equal(-1, Dm.RequestMediaClose(50, 7, Dm.Sequence));
            Wait(50, ResponseCode.MediaClose_OK);
            // Waits 200 ms so that frames already in flight can land, then checks that no new
            // video frame arrives over 300 ms.
            Thread.Sleep(200);
            int after = videoFrames;
            Thread.Sleep(300);
            Assert.Equal(after, videoFrames);
            Dm.Disconnect(50);
        }
    }

    [Fact]
    public void MediaOpenRules()
    {
        using (Ready(60))
        {
            // Returns 0 for an unknown camera (99) and for a group that never connected (61).
            Assert.Equal(0, Dm.RequestMediaOpen(60, 1, 99, 0, 1, 0, 0, 0, 0, false, 0, Dm.Sequence));
            Assert.Equal(0, Dm.RequestMediaOpen(61, 1, 11, 0, 1, 0, 0, 0, 0, false, 0, Dm.Sequence));
            Assert.Equal(-1, Dm.RequestMediaOpen(60, 1, 11, 0, 1, 0, 0, 0, 0, false, 0, Dm.Sequence));
            // -2 when media id 1, already open on camera 11, is asked for again with camera 12.
            Assert.Equal(-2, Dm.RequestMediaOpen(60, 1, 12, 0, 1, 0, 0, 0, 0, false, 0, Dm.Sequence));
            Dm.Disconnect(60);
        }
    }

    [Fact]
    public void PtzPresetRecordingAndSearches()
    {
        using (Ready(70))
        {
            Dm.RequestReadyToPreset(70);
            // Presets are ready when camera 12's Preset_OK comes in; camera 11 then lists presets
            // 1 and 2.
            Wait(70, e => e.ResponseCode == ResponseCode.Preset_OK && ((VNP_PTZ_LIST)e.Data).uid == 12);
            int count; int[] presets;
            Dm.GetPreset(70, 11, out count, out presets);
            Assert.Equal(new[] { 1, 2 }, presets.Take(count));

            Dm.RequestPTZControl(70, 11, 1, 5);
            Wait(70, ResponseCode.PTZ_OK);
            Dm.RequestStartRecording(70, 11, 500);
            Wait(70, e => e.ResponseCode == ResponseCode.Recording_OK && e.Seq == 500);
            Dm.RequestStartRecording(70, 11, 501);
            // A second start on the recording camera fails; the sequence numbers tell the two
            // answers apart.
            Wait(70, e => e.ResponseCode == ResponseCode.Recording_Failed && e.Seq == 501);

            // The current time in Unix seconds. The searches span two hours back to one minute
            // ahead.
            int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Dm.RequestTimeSearch(70, new uint[] { 11 }, 1, now - 7200, now + 60, 0, 502);
            Assert.Equal(2, ((List<VNP_SEARCH_ITEM>)Wait(70, e => e.ResponseCode == ResponseCode.TimeSearch_OK && e.Seq == 502).Data).Count);
            Dm.RequestEventSearch(70, new uint[] { 11, 12 }, 1, (int)XNSE_IV_EVENT.XNSE_RTYPE_MANUAL, now - 7200, now + 60, 0, 503);
            VNP_SEARCH_ITEM manual = Assert.Single((List<VNP_SEARCH_ITEM>)Wait(70, e => e.ResponseCode == ResponseCode.EventSearch_OK && e.Seq == 503).Data);
            Assert.Equal(11u, manual.uid);
            Dm.RequestDaySearch(70, new uint[] { 12 }, 1, now - 7200, now + 60, 504);
            // Every day-search item starts on a multiple of 86400 s, which is a UTC midnight.
            Assert.All((List<VNP_SEARCH_ITEM>)Wait(70, e => e.ResponseCode == ResponseCode.DaySearch_OK && e.Seq == 504).Data, d => Assert.Equal(0, d.start % 86400));
            Dm.Disconnect(70);
        }
    }

    [Fact]
    public void DdnsResolvesAKnownIdOnly()
    {
        // Set before IPolisDDNS is called so that it resolves on loopback.
        Environment.SetEnvironmentVariable("IPOLIS_DDNS_ADDRESS", "127.0.0.1");
        using (IPolisDDNS.DdnsStandIn ddns = new IPolisDDNS.DdnsStandIn())
        {
            ddns.Register("cam-1", new IPolisDDNS.DdnsStandIn.Entry { Address = "127.0.0.1", StreamPort = 4520, WebPort = 80, Location = "Hall" });
            // Started on port 0; the port in use is read back from ddns.Port.
            ddns.Start(IPAddress.Loopback, 0);
            IPolisInfo known = SolleRel.Utility.IPolisDDNS.GetAddress(ddns.Port, "cam-1");
            Assert.True(known.IsSuccess);
            Assert.Equal("127.0.0.1", known.Address);
            // The registered StreamPort comes back as nSystemPort.
            Assert.Equal(4520, known.nSystemPort);
            // An id that was never registered fails.
            Assert.False(SolleRel.Utility.IPolisDDNS.GetAddress(ddns.Port, "nobody").IsSuccess);
        }
    }
}
