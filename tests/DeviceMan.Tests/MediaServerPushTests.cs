using System;
using System.Linq;
using System.Net;
using System.Threading;
using CommonLib;
using Newtonsoft.Json.Linq;
using VnpServer;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The hub's media-server configurations go to the server through Module1 and its schedule list comes back.
    /// </summary>
    public class MediaServerPushTests
    {
        [Fact]
        public void PushesReachTheServerAndItsScheduleListComesBackToTheHub()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid(), schedule = Guid.NewGuid();
                MediaServerTests.Register(console, ms, device);
                Func<int, int, string, string> config = (nCmd, nSub, strXml) => new JArray(new JObject { { "TypeName", "MediaServerConfig" }, { "Uuid", device }, { "MsCommand", nCmd }, { "MsSubCommand", nSub }, { "XmlData", strXml } }).ToString();
                RES_CODE nRes;
                console.Ask(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, config(8, 60, "<SystemSettingInfo><EventDiscardDuration>7</EventDiscardDuration></SystemSettingInfo>"), out nRes, 30000);
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                Assert.Equal(7u, ms.DiscardDuration);

                // An added schedule is held; the hub reads the server's list (sub 12) and, holding no
                // schedules itself, has the server delete it.
                console.Send(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, config(6, 12, "<MsSchedule><GUID>" + schedule + "</GUID><RevisionNumber>1</RevisionNumber></MsSchedule>"));
                for (int i = 0; i < 100 && ms.Schedules.Length == 0; i++) Thread.Sleep(100);
                Assert.Equal(schedule.ToString(), (string)ms.Schedules.Single().Element("GUID"));
                console.Send(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, config(5, 12, ""));
                for (int i = 0; i < 100 && ms.Schedules.Length > 0; i++) Thread.Sleep(100);
                Assert.Empty(ms.Schedules);
                Assert.Contains("DELETE_SCHEDULE  MediaServerUID(" + device + ") MS[GUID(" + schedule + "), Revision(1)]", gw.Log);
            }
        }
    }
}
