// Stand-in for a console (or the management server) of the media gateway: a small client of the
// CS protocol as the gateway's ControlSession and MediaSession read it. It logs in on the control
// port, sends one request given on its command line, optionally logs a media session in on the
// next port, and prints the replies, events and frames it receives. --file sends a file as the
// request's extension after the JSON; --save writes a reply's extension (a file) to the path given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CommonLib;
using CommonLib.Network;

namespace ConsoleClient
{
    public class Program
    {
        private static readonly int m_nHeaderSize = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
        private static string m_strSave;

        /// <summary>
        /// ConsoleClient host port [--id ID] [--media VIDEO] [--wait seconds] [--param N] [--file PATH] [--save PATH] [COMMAND [SUBCOMMAND] [json]]
        /// </summary>
        public static int Main(string[] args)
        {
            List<string> lstArg = new List<string>(args);
            string strID = TakeOption(lstArg, "--id", "");
            string strMedia = TakeOption(lstArg, "--media", null);
            int nWait = int.Parse(TakeOption(lstArg, "--wait", "2"));
            int nParam = int.Parse(TakeOption(lstArg, "--param", "0"));
            string strFile = TakeOption(lstArg, "--file", null);
            m_strSave = TakeOption(lstArg, "--save", null);
            string strHost = lstArg[0];
            int nPort = int.Parse(lstArg[1]);

            using (TcpClient control = new TcpClient(strHost, nPort))
            {
                NetworkStream stream = control.GetStream();
                Send(stream, CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.REQ_LOGIN, SUB_REQ_TYPE.NONE, 1,
                     "[{\"TypeName\":\"LogInMedia\",\"SessionType\":0,\"ClientType\":1,\"ID\":\"" + strID + "\"}]");
                CS_HEADER_PACKET reply;
                string strBody = Read(stream, out reply);
                if (strBody == null)
                    return 1;
                uint nSessID = reply.nSessID;
                if ((RES_CODE)reply.nResCode != RES_CODE.RES_SUCCESS)
                    return 2;

                TcpClient media = null;
                if (strMedia != null)
                {
                    media = new TcpClient(strHost, nPort + 1);
                    CS_LOGIN_PACKET login = new CS_LOGIN_PACKET();
                    login.strProtocolVersion = "1.60.00";
                    login.strID = strID;
                    login.strPassword = "";
                    login.nSessType = (STREAM_TYPE)Enum.Parse(typeof(STREAM_TYPE), strMedia);
                    login.nParentSessID = nSessID;
                    byte[] btLogin = CS_HEADER_PACKET.StructureToBytes(login);
                    CS_HEADER_PACKET header = new CS_HEADER_PACKET();
                    header.SetHeader(0, CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY, null, btLogin.Length);
                    header.nCommand = (ushort)REQ_TYPE.REQ_SERV_LIVE_START;
                    byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btLogin);
                    media.GetStream().Write(btPacket, 0, btPacket.Length);
                    NetworkStream mediaStream = media.GetStream();
                    new Thread(() =>
                    {
                        CS_HEADER_PACKET h;
                        try { while (ReadRaw(mediaStream, out h, "media") != null) { } }
                        catch (IOException) { }
                    }) { IsBackground = true }.Start();
                }

                if (lstArg.Count > 2)
                {
                    REQ_TYPE nCommand = (REQ_TYPE)Enum.Parse(typeof(REQ_TYPE), lstArg[2]);
                    SUB_REQ_TYPE nSub = lstArg.Count > 3 ? (SUB_REQ_TYPE)Enum.Parse(typeof(SUB_REQ_TYPE), lstArg[3]) : SUB_REQ_TYPE.NONE;
                    Send(stream, CS_PACKET_TYPE.CS_PACKET_JSON, nCommand, nSub, 2, lstArg.Count > 4 ? lstArg[4] : "[]", nParam, strFile == null ? null : File.ReadAllBytes(strFile));
                }

                control.ReceiveTimeout = nWait * 1000;
                try
                {
                    while (Read(stream, out reply) != null) { }
                }
                catch (IOException)
                {
                }
                if (media != null)
                    media.Close();
            }
            return 0;
        }

        private static string TakeOption(List<string> lstArg, string strName, string strDefault)
        {
            int nIndex = lstArg.IndexOf(strName);
            if (nIndex < 0)
                return strDefault;
            string strValue = lstArg[nIndex + 1];
            lstArg.RemoveRange(nIndex, 2);
            return strValue;
        }

        private static void Send(Stream stream, CS_PACKET_TYPE nType, REQ_TYPE nCommand, SUB_REQ_TYPE nSub, uint nSeqID, string strJson, int nParam = 0, byte[] btExt = null)
        {
            RequestObj req = new RequestObj(nCommand, nSub);
            req.m_nSeqID = nSeqID;
            req.m_nParam = nParam;
            byte[] btBody = Encoding.UTF8.GetBytes(strJson);
            CS_HEADER_PACKET header = new CS_HEADER_PACKET();
            header.SetHeader(0, nType, req, btBody.Length, btExt == null ? 0 : btExt.Length);
            byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btBody);
            stream.Write(btPacket, 0, btPacket.Length);
            if (btExt != null)
                stream.Write(btExt, 0, btExt.Length);
        }

        private static string Read(Stream stream, out CS_HEADER_PACKET header)
        {
            return ReadRaw(stream, out header, "control");
        }

        /// <summary>
        /// Reads one packet and prints it; null when the link is closed.
        /// </summary>
        private static string ReadRaw(Stream stream, out CS_HEADER_PACKET header, string strLink)
        {
            header = new CS_HEADER_PACKET();
            byte[] btHeader = ReadExactly(stream, m_nHeaderSize);
            if (btHeader == null)
                return null;
            header = CS_HEADER_PACKET.Read_BytesToHeader(btHeader);
            byte[] btBody = ReadExactly(stream, header.nBodySize + header.nExtBodySize);
            if (btBody == null)
                return null;

            if (header.nBodyType == CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY_NON_BLOCKED)
            {
                CS_MEDIA_HEADER_PACKET_EX media = CS_HEADER_PACKET.BytesToStructure<CS_MEDIA_HEADER_PACKET_EX>(btBody, 0);
                int nMediaHeader = Marshal.SizeOf(typeof(CS_MEDIA_HEADER_PACKET_EX));
                lock (m_nHeaderSize.GetType())
                    Console.WriteLine("[{0}] FRAME session {1} camera {2} media {3} {4} {5} {6}x{7} {8} bytes", strLink, header.nSessID, media.uuid,
                                      media.nMediaID, media.nMediaType, media.nCodecType, media.nWidth, media.nHeight, btBody.Length - nMediaHeader);
                return "";
            }

            string strBody = header.nBodyType == CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY ? "" : Encoding.UTF8.GetString(btBody, 0, header.nBodySize);
            if (m_strSave != null && header.nBodyType == CS_PACKET_TYPE.CS_PACKET_JSON && header.nExtBodySize > 0)
                using (FileStream file = new FileStream(m_strSave, FileMode.Create, FileAccess.Write))
                    file.Write(btBody, header.nBodySize, header.nExtBodySize);
            lock (m_nHeaderSize.GetType())
                Console.WriteLine("[{0}] {1} {2}/{3} session {4} seq {5} result {6} ext {7}: {8}", strLink,
                                  header.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT ? "EVENT" : "REPLY",
                                  header.nBodyType == CS_PACKET_TYPE.CS_PACKET_EVENT ? ((EVENT_TYPE)header.nCommand).ToString() : ((REQ_TYPE)header.nCommand).ToString(),
                                  header.nSubCommand, header.nSessID, header.nSeqID, (RES_CODE)header.nResCode, header.nExtBodySize, strBody);
            return strBody;
        }

        private static byte[] ReadExactly(Stream stream, int nLength)
        {
            byte[] btData = new byte[nLength];
            int nRead = 0;
            while (nRead < nLength)
            {
                int n = stream.Read(btData, nRead, nLength - nRead);
                if (n <= 0)
                    return null;
                nRead += n;
            }
            return btData;
        }
    }
}
