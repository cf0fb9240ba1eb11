/*
 * Drives a running gateway over the CS protocol. A console adds a management server object. A
 * second connection then logs in with that server's Uuid and asks for a licence update. The test
 * expects a LICENSE_DELIVERY whose first key names TRANSCODER and is not activated, followed by a
 * DATA_UNIT_STATUS.
 */
using System;
using System.Text;
using CommonLib;
using CommonLib.Network;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediaGateway.Tests
{
    /// <summary>
    /// What the hub sends the management server reaches its session, on the running gateway.
    /// </summary>
    public class ManagementServerTests
    {
        /// <summary>
        /// Packets with other commands are skipped. Only nBodySize bytes are decoded, so any
        /// extended body is ignored. The result is null once the link closes or a read times out.
        /// </summary>
        private static string Wait(CsClient client, REQ_TYPE nCommand, out CS_HEADER_PACKET header)
        {
            byte[] btBody;
            while ((btBody = client.Read(out header)) != null)
                if (header.nCommand == (ushort)nCommand)
                    return Encoding.UTF8.GetString(btBody, 0, header.nBodySize);
            return null;
        }

        [Fact]
        public void LicenceUpdateReachesTheManagementServersSession()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            using (CsClient console = new CsClient(gateway.m_nPort))
            {
                RES_CODE nRes;
                Guid sm = Guid.NewGuid();
                console.LogIn("", out nRes);
                console.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + sm + "\"}]");
                // No answer to ADD_OBJECT is awaited, so the pause gives the gateway time to store
                // the server before the server connection logs in.
                System.Threading.Thread.Sleep(300);
                using (CsClient server = new CsClient(gateway.m_nPort))
                {
                    // The login ID is the management server's Uuid, which ties this connection to
                    // the object just added.
                    server.LogIn(sm.ToString(), out nRes);
                    server.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.CMD_UPDATE_LICENSE, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"MediaGateway\",\"Uuid\":\"" + Guid.NewGuid() + "\",\"Name\":\"MG\"}]");
                    CS_HEADER_PACKET header;
                    JToken key = JArray.Parse(Wait(server, REQ_TYPE.LICENSE_DELIVERY, out header))[0]["KeyInfo"][0];
                    Assert.Equal("TRANSCODER", (string)key["strProductName"]);
                    Assert.False((bool)key["bActivation"]);
                    Assert.NotNull(Wait(server, REQ_TYPE.DATA_UNIT_STATUS, out header));
                }
            }
        }
    }
}
