using CommonLib;
using CommonLib.Network;
using Xunit;

namespace MediaGateway.Tests
{
    /// <summary>
    /// Requests of consoles that the console server hands to the hub, on the running gateway.
    /// </summary>
    public class SystemManTests
    {
        private static RES_CODE Ask(CsClient client, REQ_TYPE nCommand, SUB_REQ_TYPE nSub = SUB_REQ_TYPE.NONE)
        {
            client.Send(CS_PACKET_TYPE.CS_PACKET_JSON, nCommand, nSub, "[]");
            CS_HEADER_PACKET header;
            Assert.NotNull(client.Read(out header));
            Assert.Equal((ushort)nCommand, header.nCommand);
            return (RES_CODE)header.nResCode;
        }

        [Fact]
        public void LoginHeartbeatAndLogoutGoThroughTheHubAndASecondLoginIsADuplicate()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            using (CsClient first = new CsClient(gateway.m_nPort))
            using (CsClient second = new CsClient(gateway.m_nPort))
            {
                RES_CODE nRes;
                first.LogIn("", out nRes);
                second.LogIn("", out nRes);
                Assert.Equal(RES_CODE.RES_SUCCESS, Ask(first, REQ_TYPE.CMD_LOGIN));
                Assert.Equal(RES_CODE.LOGIN_USER_DUP, Ask(second, REQ_TYPE.CMD_LOGIN));
                // A heartbeat of a type other than 0 goes through the hub and is answered.
                first.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.REQ_HEARTBEAT, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"HeartBeat\",\"HeartbeatType\":1}]");
                CS_HEADER_PACKET header;
                Assert.NotNull(first.Read(out header));
                Assert.Equal((ushort)REQ_TYPE.REQ_HEARTBEAT, header.nCommand);
                Assert.Equal(RES_CODE.RES_SUCCESS, Ask(first, REQ_TYPE.CMD_LOGOUT));
                Assert.Equal(RES_CODE.RES_SUCCESS, Ask(second, REQ_TYPE.CMD_LOGIN));
                Assert.Equal(0, gateway.Stop());
            }
        }

        /// <summary>
        /// Channel and init-config queries with an empty list are answered as an invalid UUID, and
        /// a channel query naming a channel that is not a camera leaves the connection open.
        /// </summary>
        [Fact]
        public void GetObjectWithAnEmptyListOrANonCameraIsAnsweredAndKeepsTheConnection()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            using (CsClient console = new CsClient(gateway.m_nPort))
            {
                RES_CODE nRes;
                string strSm = "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + System.Guid.NewGuid() + "\"}]";
                console.LogIn("", out nRes);
                console.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.FORCE_ADD_OBJECT, strSm);
                CS_HEADER_PACKET header;
                Assert.NotNull(console.Read(out header));
                console.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GET_CHANNELS, strSm);
                Assert.Equal(RES_CODE.RES_OBJECT_UUID_INVALID, Ask(console, REQ_TYPE.GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GET_CHANNELS));
                Assert.Equal(RES_CODE.RES_OBJECT_UUID_INVALID, Ask(console, REQ_TYPE.GET_OBJECT, SUB_REQ_TYPE.SUB_REQ_GET_CFG_INITILIZE));
            }
        }

        /// <summary>
        /// A hub never started and dropped is finalized without ending the process.
        /// </summary>
        [Fact]
        public void ACollectedHubThatWasNeverStartedLeavesTheProcessRunning()
        {
            Drop();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void Drop()
        {
            new DllSystemMan.SystemMan(new DataCenterLib.MGDataCenter());
        }
    }
}
