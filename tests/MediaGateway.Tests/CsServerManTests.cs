/*
 * Starts a fresh console server for each test and drives it the way a console would. The server
 * listens on several ports taken from one block: the base port for control sessions, base+1 for
 * media sessions and base+2 for TLS, plus the fixed UDP autoscan ports. xUnit builds a new
 * instance of the test class for every test, so the constructor loads a temporary ini file and
 * starts the service, and Dispose stops it. Tests run one at a time because every server binds the
 * same fixed autoscan ports.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Network;
using DataCenterLib;
using DllCsServerMan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaGateway.Tests
{
    /// <summary>
    /// The console server of the gateway, driven over its ports as a console does.
    /// </summary>
    public class CsServerManTests : IDisposable
    {
        private CsServerMan m_Cs;
        private int m_nPort;

        public CsServerManTests()
        {
            // FreePorts(4) gives the base of a block of four ports; the tests use the base, base+1
            // and base+2, and the ini's SSLPort is set to base+2.
            m_nPort = CsClient.FreePorts(4);
            string strIni = Path.GetTempFileName();
            // These MAC, NIC and reply addresses are the values that the discovery test expects to
            // come back in the autoscan answer.
            File.WriteAllText(strIni, string.Format("MGPort={0}\nSSLPort={1}\nMacAddress=02:00:00:00:00:01\nMGNIC1=127.0.0.1\nAutoScanReplyAddress=127.0.0.1\n", m_nPort, m_nPort + 2));
            SystemConfig.Load(strIni);
            m_Cs = new CsServerMan(new MGDataCenter());
            m_Cs.StartService();
        }

        public void Dispose()
        {
            // Runs after each test so that the next test's server can open its listeners.
            m_Cs.StopService();
        }

        [Fact]
        public void ConsoleLogsInAndGetsSessionId()
        {
            using (CsClient client = new CsClient(m_nPort))
            {
                RES_CODE nRes;
                // With no management server registered, an empty ID logs in and gets a non-zero
                // session id.
                Assert.NotEqual(0u, client.LogIn("", out nRes));
                Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
            }
        }

        [Fact]
        public void RegisteredManagementServerDecidesWhoLogsIn()
        {
            Guid smUuid = Guid.NewGuid();
            using (CsClient sm = new CsClient(m_nPort))
            {
                RES_CODE nRes;
                sm.LogIn("", out nRes);
                sm.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER,
                        "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + smUuid + "\"}]");
                // Send waits for no reply, so the pause gives the server time to store the
                // management server before the next logins.
                System.Threading.Thread.Sleep(300);

                using (CsClient other = new CsClient(m_nPort))
                {
                    other.LogIn(Guid.NewGuid().ToString(), out nRes);
                    // Once a management server is registered, an ID other than its Uuid is
                    // refused, and after the refusal the client reads no further packet.
                    Assert.Equal(RES_CODE.ERR_AUTHORITY, nRes);
                    CS_HEADER_PACKET header;
                    Assert.Null(other.Read(out header));
                }
                using (CsClient same = new CsClient(m_nPort))
                {
                    Assert.NotEqual(0u, same.LogIn(smUuid.ToString(), out nRes));
                    Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                }

                // Deleting the management server (the body is an empty array) lifts the
                // restriction, so an empty ID succeeds again.
                sm.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.DELETE_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER, "[]");
                System.Threading.Thread.Sleep(300);
                using (CsClient anyone = new CsClient(m_nPort))
                {
                    anyone.LogIn("", out nRes);
                    Assert.Equal(RES_CODE.RES_SUCCESS, nRes);
                }
            }
        }

        [Fact]
        public void ManagementServerWithSslOpensTheTlsPorts()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            // Creates a self-signed certificate with CN mg-test, then a PKCS#12 file whose
            // password is the gateway's GetMgOID value.
            foreach (string strArgs in new[] {
                "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -subj /CN=mg-test -days 2",
                "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey k.pem -in c.pem -out c.pfx -passout pass:" + m_Cs.GetMgOID() })
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("openssl", strArgs) { WorkingDirectory = strDir, UseShellExecute = false, RedirectStandardError = true };
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
                {
                    // Drains stderr before WaitForExit so a full pipe cannot block the child
                    // process.
                    p.StandardError.ReadToEnd();
                    Assert.True(p.WaitForExit(30000) && p.ExitCode == 0);
                }
            }

            Guid smUuid = Guid.NewGuid();
            using (CsClient sm = new CsClient(m_nPort))
            {
                RES_CODE nRes;
                sm.LogIn("", out nRes);
                sm.Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.ADD_OBJECT, SUB_REQ_TYPE.OBJECT_MANAGEMENT_SERVER,
                        "[{\"TypeName\":\"ManagementServer\",\"Uuid\":\"" + smUuid + "\",\"NetInfo\":{\"m_bUseSSL\":true},\"m_strCertFileName\":\"" + Path.Combine(strDir, "c.pfx") + "\"}]");
                // Allows time for the server to load the certificate and open the TLS port at
                // base+2.
                System.Threading.Thread.Sleep(1000);
            }

            using (TcpClient tcp = new TcpClient("127.0.0.1", m_nPort + 2))
            using (System.Net.Security.SslStream ssl = new System.Net.Security.SslStream(tcp.GetStream(), false, (o, cert, chain, err) => true))
            {
                // The host name matches the certificate's CN.
                ssl.AuthenticateAsClient("mg-test");
                CS_HEADER_PACKET header = new CS_HEADER_PACKET();
                byte[] btBody = Encoding.UTF8.GetBytes("[{\"TypeName\":\"LogInMedia\",\"SessionType\":0,\"ID\":\"" + smUuid + "\"}]");
                header.SetHeader(0, CS_PACKET_TYPE.CS_PACKET_JSON, new RequestObj(REQ_TYPE.REQ_LOGIN), btBody.Length);
                byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btBody);
                ssl.Write(btPacket, 0, btPacket.Length);
                byte[] btReply = new byte[CsClient.HeaderSize];
                int nRead = 0;
                // A single SslStream.Read may return only part of the header, so reading repeats
                // until all HeaderSize bytes have arrived.
                while (nRead < btReply.Length)
                    nRead += ssl.Read(btReply, nRead, btReply.Length - nRead);
                header = CS_HEADER_PACKET.Read_BytesToHeader(btReply);
                Assert.Equal((ushort)REQ_TYPE.REQ_LOGIN, header.nCommand);
                Assert.Equal((ushort)RES_CODE.RES_SUCCESS, header.nResCode);
                Assert.NotEqual(0u, header.nSessID);
            }
        }

        [Fact]
        public void MediaSessionGetsFramesOfItsControlSessionAndClosesWithIt()
        {
            // Not inside a using block because the test closes this session on purpose later on.
            CsClient control = new CsClient(m_nPort);
            RES_CODE nRes;
            uint nSessID = control.LogIn("", out nRes);

            using (CsClient media = new CsClient(m_nPort + 1))
            {
                // A login naming no control session is refused.
                CS_LOGIN_PACKET login = new CS_LOGIN_PACKET { strProtocolVersion = "1.60.00", strID = "", strPassword = "", nSessType = STREAM_TYPE.VIDEO, nParentSessID = 0 };
                // A media login whose parent session id is 0 names no control session and is
                // answered with ERR_AUTHORITY.
                media.Send(CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY, (ushort)REQ_TYPE.REQ_SERV_LIVE_START, SUB_REQ_TYPE.NONE, CS_HEADER_PACKET.StructureToBytes(login));
                CS_HEADER_PACKET header;
                Assert.NotNull(media.Read(out header));
                Assert.Equal((ushort)RES_CODE.ERR_AUTHORITY, header.nResCode);

                login.nParentSessID = nSessID;
                media.Send(CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY, (ushort)REQ_TYPE.REQ_SERV_LIVE_START, SUB_REQ_TYPE.NONE, CS_HEADER_PACKET.StructureToBytes(login));
                Assert.NotNull(media.Read(out header));
                // The accepted media login is answered with the REGIST_MEDIA_SRC command rather
                // than echoing the login command.
                Assert.Equal((ushort)REQ_TYPE.REQ_SERV_REGIST_MEDIA_SRC, header.nCommand);
                Assert.Equal((ushort)RES_CODE.RES_SUCCESS, header.nResCode);

                MediaObj medObj = new MediaObj { m_Uuid = Guid.NewGuid(), m_nSessID = nSessID, m_nMediaID = 7, m_nStreamType = STREAM_TYPE.VIDEO };
                medObj.m_lstFrame.Add(new VideoFrame { m_nCodecType = CODEC_TYPE.MJPEG, m_nWidth = 320, m_nHeight = 240, m_btFrame = new byte[] { 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 } });
                // The frame is fed straight into the server; it reaches this media session because
                // m_nSessID matches its parent control session.
                m_Cs.OnMedia(medObj);

                byte[] btBody = media.Read(out header);
                Assert.Equal(CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY_NON_BLOCKED, header.nBodyType);
                Assert.Equal(nSessID, header.nSessID);
                CS_MEDIA_HEADER_PACKET_EX mediaHeader = CS_HEADER_PACKET.BytesToStructure<CS_MEDIA_HEADER_PACKET_EX>(btBody, 0);
                Assert.Equal(medObj.m_Uuid, mediaHeader.uuid);
                Assert.Equal(7u, mediaHeader.nMediaID);
                Assert.Equal(320, mediaHeader.nWidth);
                // The body is the media header followed by the raw frame. Here the header is
                // followed by 6 bytes, exactly the JPEG bytes of the frame.
                Assert.Equal(6, btBody.Length - System.Runtime.InteropServices.Marshal.SizeOf(typeof(CS_MEDIA_HEADER_PACKET_EX)));

                // Closing the control session also closes its media session, so the next read
                // returns null.
                control.Dispose();
                Assert.Null(media.Read(out header));
            }
        }

        [Fact]
        public void HeaderAnnouncingANegativeOrHugeBodyClosesTheConnection()
        {
            // The announced body sizes are -100 and 2,000,000,000; each one must make the server
            // drop the connection rather than wait for a body.
            foreach (int nBodySize in new[] { -100, 2000000000 })
            {
                using (CsClient client = new CsClient(m_nPort))
                {
                    CS_HEADER_PACKET header = new CS_HEADER_PACKET();
                    header.SetHeader(0, CS_PACKET_TYPE.CS_PACKET_JSON, new RequestObj(REQ_TYPE.REQ_LOGIN, SUB_REQ_TYPE.NONE), nBodySize);
                    byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, null);
                    // Only the header is written, directly to the stream, and a read result of 0
                    // shows that the server has closed the connection.
                    client.m_Stream.Write(btPacket, 0, btPacket.Length);
                    Assert.Equal(0, client.m_Stream.Read(new byte[1], 0, 1));
                }
            }
        }

        [Fact]
        public void DiscoveryAnswersAGatewayScan()
        {
            // The server sends its answer to AutoScanReplyAddress on the client autoscan port, so
            // the test listens there.
            using (UdpClient reply = new UdpClient(new IPEndPoint(IPAddress.Loopback, (int)DEF_VALUE.AUTOSCAN_CLIENT_MG_PORT)))
            using (UdpClient scan = new UdpClient())
            {
                // With the 5-second timeout, Receive throws instead of hanging when no answer
                // arrives.
                reply.Client.ReceiveTimeout = 5000;
                byte[] btOther = CS_HEADER_PACKET.StructureToBytes(new CS_AUTOSCAN_PACKET { m_nUnitType = 1, m_strMACAddress = "", m_strIPAddress = "", m_strGatewayAddress = "", m_strSubnetMask = "" });
                // The unit-type-1 scan is sent first. Since the first datagram received must carry
                // unit type 4097, the type-1 scan must not draw an answer before the 4097 scan
                // does.
                scan.Send(btOther, btOther.Length, new IPEndPoint(IPAddress.Loopback, (int)DEF_VALUE.AUTOSCAN_SERVER_MG_PORT));
                byte[] btScan = CS_HEADER_PACKET.StructureToBytes(new CS_AUTOSCAN_PACKET { m_nUnitType = 4097, m_strMACAddress = "", m_strIPAddress = "", m_strGatewayAddress = "", m_strSubnetMask = "" });
                scan.Send(btScan, btScan.Length, new IPEndPoint(IPAddress.Loopback, (int)DEF_VALUE.AUTOSCAN_SERVER_MG_PORT));

                IPEndPoint from = null;
                CS_AUTOSCAN_PACKET answer = CS_HEADER_PACKET.BytesToStructure<CS_AUTOSCAN_PACKET>(reply.Receive(ref from), 0);
                Assert.Equal(4097, answer.m_nUnitType);
                // The answer carries the MAC address, NIC address and MGPort that were written to
                // the ini file.
                Assert.Equal("02:00:00:00:00:01", answer.m_strMACAddress);
                Assert.Equal("127.0.0.1", answer.m_strIPAddress);
                Assert.Equal(m_nPort, answer.m_nPort);
            }
        }
    }
}
