/*
 * Tests three rules the device side rests on: when MediaSession.IsValidFrameSequence accepts a
 * frame, how MediaCenter keys and finds stream sessions, and how events reach a system manager
 * joined to DeviceMan. The event test joins DeviceMan to SystemStandIn through its Input.
 * SystemStandIn records each response and event it is handed in one locked list. WaitFor polls
 * that list from the test thread until a matching object shows up.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using DataCenterLib;
using DllDeviceMan;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the frame sequence check, the media table, and DeviceMan joined
    /// to a system manager as the hub joins it.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Plays the MG_MAN side. Everything DeviceMan sends back lands in m_lstGot. The list is
        /// locked on each add, so WaitFor can scan it while deliveries keep arriving.
        /// </summary>
        class SystemStandIn : BaseMan
        {
            public List<object> m_lstGot = new List<object>();
            public SystemStandIn() { m_nManType = MAN_TYPE.MG_MAN; AddInput(new Input(this)); }
            public override int OnResponse(RequestObj ResObj) { lock (m_lstGot) m_lstGot.Add(ResObj); return 0; }
            public override int OnEvent(EventObj EvtObj) { lock (m_lstGot) m_lstGot.Add(EvtObj); return 0; }
        }

        /// <summary>
        /// Relays responses and events unchanged to the owning manager. It accepts media and drops
        /// it, returning 0.
        /// </summary>
        class Input : IManInput
        {
            public Input(BaseMan owner) { m_nManType = MAN_TYPE.MG_MAN; m_nDestManType = MAN_TYPE.DM_MAN; m_BaseMan = owner; }
            public override int OnResponse(RequestObj ResObj) { return m_BaseMan.OnResponse(ResObj); }
            public override int OnEvent(EventObj EvtObj) { return m_BaseMan.OnEvent(EvtObj); }
            public override int OnMedia(MediaObj MedObj) { return 0; }
        }

        /// <summary>
        /// Checks up to 100 times. The sleep sits in the loop's increment, so the first check runs
        /// at once and the later ones follow 50 ms apart, about 5 s in all. It returns the first
        /// recorded object of type T that match accepts, or null when none appears.
        /// </summary>
        private static T WaitFor<T>(SystemStandIn sys, Func<T, bool> match) where T : class
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
                lock (sys.m_lstGot)
                    foreach (object o in sys.m_lstGot)
                        if (o is T && match((T)o))
                            return (T)o;
            return null;
        }

        [Fact]
        public void FrameSequenceRestartsOnlyOnAKeyFrame()
        {
            // Trace of the expected results. A first argument of 1 is accepted at any sequence
            // number (100, and later 7), and the next number follows it (101, and later 8). After
            // the gap from 101 to 103, every call is rejected until the next call with 1. That
            // includes 104, and 102 with 0, even though 102 would have followed 101.
            MediaSession session = new MediaSession();
            Assert.True(session.IsValidFrameSequence(1, 30, 29, 100));
            Assert.True(session.IsValidFrameSequence(2, 30, 29, 101));
            Assert.False(session.IsValidFrameSequence(2, 30, 29, 103));
            Assert.False(session.IsValidFrameSequence(2, 30, 29, 104));
            Assert.False(session.IsValidFrameSequence(0, 30, 29, 102));
            Assert.True(session.IsValidFrameSequence(1, 30, 29, 7));
            Assert.True(session.IsValidFrameSequence(3, 30, 29, 8));
        }

        [Fact]
        public void MediaTableReplacesTheStreamOfAnAgentAndFindsItByDeviceHandle()
        {
            MGDataCenter dc = new MGDataCenter();
            // An NVR recorder in the data center gives the session's ParentUuid a device to refer
            // to.
            BaseUnit device = new Recorder(Guid.NewGuid(), Guid.Empty, RECORDER_TYPE.NVR) { m_TimeZone = new TimeZoneInfo2(TimeZoneInfo.Utc) };
            dc.AddChannel(ref device);
            using (DllDeviceMan.DeviceMan dm = new DllDeviceMan.DeviceMan(dc, MAN_TYPE.DM_MAN))
            {
                // The DeviceCenter is built over the same data center and DeviceMan as the table.
                MediaCenter table = new MediaCenter(dm, new DeviceCenter(dc, dm), dc);
                MediaReq req = new MediaReq { ParentUuid = device.Uuid, Uuid = Guid.NewGuid(), m_nAgentMID = 7, m_nStreamType = STREAM_TYPE.VIDEO };
                table.AddMediaSession(req, 0x10001);
                table.AddMediaSession(req, 0x10002);
                // The table is keyed by the agent id: a second stream of the agent closes and
                // replaces the first.
                Assert.Single(table.m_dicMediaSess);
                // Lookup goes by device handle and stream type. The replaced handle 0x10001 is
                // gone. Handle 0x10002 carries the agent id 7 as m_nMediaID. The same handle under
                // PLAYBACK finds nothing.
                Assert.Null(table.GetMediaSession(0x10001, STREAM_TYPE.VIDEO));
                Assert.Equal(7u, table.GetMediaSession(0x10002, STREAM_TYPE.VIDEO).m_nMediaID);
                Assert.Null(table.GetMediaSession(0x10002, STREAM_TYPE.PLAYBACK));
                // Deletion goes by agent id: the unknown id 8 gives -1, and the stored id 7 gives
                // 0.
                Assert.Equal(-1, table.DeleteMediaSession(8));
                Assert.Equal(0, table.DeleteMediaSession(7));
                table.Release();
            }
        }

        [Fact]
        public void DeviceEventsReachTheSystemAsTheHubsEvents()
        {
            using (CameraDevice.Device device = new CameraDevice.Device())
            {
                device.Start(0);
                SystemStandIn sys = new SystemStandIn();
                DllDeviceMan.DeviceMan dm = new DllDeviceMan.DeviceMan(new MGDataCenter(), MAN_TYPE.DM_MAN);
                dm.AcceptInput(sys.GetInput(MAN_TYPE.DM_MAN));
                BaseComponent recorder = new BaseComponent(Guid.NewGuid(), Guid.Empty, CHANNEL_TYPE.RECORDER);
                // The recorder's control address points DeviceMan at the simulated camera device
                // on loopback.
                recorder.NetInfo.SetAddress(ADDRESS_TYPE.DEVICE_CONTROL, "127.0.0.1", (ushort)device.Port);
                RequestObj req = new RequestObj(REQ_TYPE.CMD_DEVICE_CONNECT);
                req.m_lstData.Add(recorder);
                sys.RequestEx(ref req, MAN_TYPE.DM_MAN);
                // No other request is pending at this point, so the first RequestObj recorded is
                // taken as the connect answer.
                RequestObj res = WaitFor<RequestObj>(sys, r => true);
                Assert.Equal(RES_CODE.RES_SUCCESS, res.m_nResCode);

                device.RaiseEvent(3, "MOTION");
                device.RaiseEvent(3, "ALARM_IN");
                device.RaiseEvent(3, "VIDEO_LOSS", false);
                // Each raised event must arrive with the Uuid of item 3 of the connect answer's
                // data, matching the 3 passed to RaiseEvent. A VIDEO_LOSS raised with false is
                // expected to arrive as DEVICE_DETECT_NO_VIDEO_RELEASE.
                foreach (EVENT_TYPE nType in new[] { EVENT_TYPE.VIDEO_MOTION, EVENT_TYPE.ALARM_IN, EVENT_TYPE.DEVICE_DETECT_NO_VIDEO_RELEASE })
                    Assert.Equal(res.m_lstData[3].Uuid, WaitFor<EventObj>(sys, e => e.m_nCommand == nType).m_Uuid);
                // DeviceMan sits outside a using block, so it is stopped and disposed here, before
                // the simulated device's using block ends.
                dm.StopService();
                dm.Dispose();
            }
        }
    }
}
