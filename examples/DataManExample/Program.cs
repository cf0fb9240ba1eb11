// Example of the DataMan client: connects a server group to a master server on 127.0.0.1, logs in,
// lists the cameras, opens live video of the first one, prints the frames it gets, then disconnects.
// Usage: DataManExample [master port] [user] [password]
// Without a port it starts the VNP server stand-in (stubs/VnpServer) in this process first.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using DataMan.Enumerations;
using DataMan.Structs;
using DataMan.Utility;

namespace DataManExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            VnpServer.VnpStandIn standIn = null;
            int port;
            if (args.Length == 0)
            {
                standIn = new VnpServer.VnpStandIn();
                standIn.Start(IPAddress.Loopback);
                port = standIn.MasterPort;
                Console.WriteLine("started the VNP stand-in, master port {0}", port);
            }
            else
                port = int.Parse(args[0]);
            // User and password are taken only when both are given; a port with just a user falls
            // back to both defaults.
            string user = args.Length > 2 ? args[1] : "admin", password = args.Length > 2 ? args[2] : "4321";

            const int group = 1;
            DataMan.DataMan dm = new DataMan.DataMan();
            // Each event hands a result from a library callback to Main. A ManualResetEvent stays
            // set, so a signal that arrives before its WaitOne is not lost.
            ManualResetEvent loggedIn = new ManualResetEvent(false), listed = new ManualResetEvent(false), ready = new ManualResetEvent(false);
            int frames = 0;

            dm.Response += (id, e) =>
            {
                Console.WriteLine("response: {0} {1}", e.ResponseCode, e.Description);
                if (e.ResponseCode == ResponseCode.Authenticate_OK) loggedIn.Set();
                // A failed login ends the whole process with code 1 at once, from inside the
                // callback.
                if (e.ResponseCode == ResponseCode.Authenticate_Failed) Environment.Exit(1);
                if (e.ResponseCode == ResponseCode.ObjectList_OK) listed.Set();
            };
            dm.Event += (id, e) =>
            {
                Console.WriteLine("event: {0}", e.EventCode);
                if (e.EventCode == EventCode.MediaReadyEvent) ready.Set();
            };
            dm.Video += (mediaID, video) =>
            {
                // The counter is incremented atomically because the callback may run on another
                // thread; every frame is counted, but only the first 10 are printed.
                if (Interlocked.Increment(ref frames) <= 10)
                    Console.WriteLine("video frame: media {0}, {1}x{2}, type {3}, {4} bytes", mediaID, video.FrameWidth, video.FrameHeight, video.FrameType, video.GetVideoFrame().Length);
                return -1;
            };

            dm.Connect(group, "127.0.0.1", port, user, password, VNPE_MODE.MODE_NORMAL, ConnectType.Connect);
            if (!loggedIn.WaitOne(10000)) { Console.WriteLine("no login"); return 1; }

            dm.RequestObjectList(group, dm.Sequence);
            if (!listed.WaitOne(10000)) { Console.WriteLine("no object list"); return 1; }
            List<VNP_BASE_UNIT> cameras = dm.GetAllCameras(group);
            foreach (VNP_BASE_UNIT camera in cameras)
                Console.WriteLine("camera {0}: {1}", camera.uid, camera.name.ByteArrayToString());

            // MediaReadyEvent may have come at any time since the connect; the event keeps it.
            if (!ready.WaitOne(10000)) { Console.WriteLine("storage media not ready"); return 1; }
            int opened = dm.RequestMediaOpen(group, 1, cameras[0].uid, 0, (int)VNPE_VIDEO_MODE.VNPE_VMODE_LIVE, 0, 0, 0, 0, false, 0, dm.Sequence);
            Console.WriteLine("media open sent ({0})", opened);
            Thread.Sleep(2000);
            // Media 1 is the same id that was opened above.
            dm.RequestMediaClose(group, 1, dm.Sequence);
            Console.WriteLine("{0} video frames received", frames);

            dm.Disconnect(group);
            if (standIn != null) standIn.Dispose();
            // The exit code is 0 only if at least one frame arrived.
            return frames > 0 ? 0 : 1;
        }
    }
}
