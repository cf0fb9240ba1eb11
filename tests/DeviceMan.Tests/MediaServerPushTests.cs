using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using CommonLib;
using Newtonsoft.Json.Linq;
using VnpServer;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The hub's media-server configurations go to the server through Module1: its own pushes at the
    /// server's connect and a console's schedule; a schedule list read back is not synced while the management
    /// server's list can't be read at once.
    /// </summary>
    public class MediaServerPushTests
    {
        [Fact]
        public void PushesReachTheServerAndItsScheduleListIsLeftWithoutTheManagementServersList()
        {
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid(), schedule = Guid.NewGuid(), sm = Guid.NewGuid();
                RES_CODE nRes;
                // The management server stored and registered: the hub pushes its discard duration at the connect.
                console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\",\"m_nEventDiscardDuration\":3}]", out nRes);
                console.Send(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\"}]");
                MediaServerTests.Register(console, ms, device);
                // The connect's reply and its event each push the duration and ask for the server's schedule list.
                Func<int> skips = () => Regex.Matches(gw.Log, "Record Schedule Update Skip").Count;
                for (int i = 0; i < 100 && skips() < 2; i++) Thread.Sleep(100);
                Assert.Equal(3u, ms.DiscardDuration);
                Func<int, int, string, string> config = (nCmd, nSub, strXml) => new JArray(new JObject { { "TypeName", "MediaServerConfig" }, { "Uuid", device }, { "MsCommand", nCmd }, { "MsSubCommand", nSub }, { "XmlData", strXml } }).ToString();

                // An added schedule is held; the hub reads the server's list (sub 12), but with the management
                // server not logged in it has no list of its own and leaves the server's as it is.
                console.Send(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, config(6, 12, "<MsSchedule><GUID>" + schedule + "</GUID><RevisionNumber>1</RevisionNumber></MsSchedule>"));
                for (int i = 0; i < 100 && ms.Schedules.Length == 0; i++) Thread.Sleep(100);
                Assert.Equal(schedule.ToString(), (string)ms.Schedules.Single().Element("GUID"));
                console.Send(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, config(5, 12, ""));
                for (int i = 0; i < 100 && skips() < 3; i++) Thread.Sleep(100);
                Assert.Equal(3, skips());
                Assert.Single(ms.Schedules);
                Assert.DoesNotContain("DELETE_SCHEDULE", gw.Log);
            }
        }

        /// <summary>
        /// A console's SSL setting (8/70) carries the gateway's certificate to the server, and the
        /// gateway keeps no handle of the certificate file open afterwards.
        /// </summary>
        [Fact]
        public void SslPushSendsTheCertificateAndLeavesItsFileClosed()
        {
            string strCert = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DEF_VALUE.CERTIFICATION_FILENAME);
            using (VnpStandIn ms = new VnpStandIn())
            using (Gateway gw = new Gateway())
            using (Console console = new Console(gw.m_nPort))
            {
                ms.Start(IPAddress.Loopback);
                Guid device = Guid.NewGuid();
                RES_CODE nRes;
                System.IO.File.WriteAllBytes(strCert, new byte[100]);
                try
                {
                    console.Ask(REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"NetInfo\":{\"m_bUseSSL\":true}}]", out nRes);
                    MediaServerTests.Register(console, ms, device);
                    console.Ask(REQ_TYPE.CMD_MEDIA_SERVER_CONFIG, SUB_REQ_TYPE.NONE, new JArray(new JObject { { "TypeName", "MediaServerConfig" }, { "Uuid", device }, { "MsCommand", 8 }, { "MsSubCommand", 70 }, { "XmlData", "<ObjectList><MsSSLCfg><UseSSL>1</UseSSL></MsSSLCfg></ObjectList>" } }).ToString(), out nRes, 30000);
                    Assert.Equal(100, ms.SslCertificate.Length);
                    System.Diagnostics.Process ls = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ls", "-l /proc/" + gw.m_Process.Id + "/fd") { RedirectStandardOutput = true, UseShellExecute = false });
                    Assert.DoesNotContain(strCert, ls.StandardOutput.ReadToEnd());
                }
                finally { System.IO.File.Delete(strCert); }
            }
        }
    }
}
