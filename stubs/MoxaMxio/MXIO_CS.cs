// Stand-in for the I/O SDK's C# wrapper (namespace MOXA_CSharp_MXIO, class MXIO_CS); not the vendor's
// library. It holds only the nine calls DataManMoxa makes and carries each one as a text line over TCP
// to the stand-in box (IoBox.cs). Return codes: 0 is success, as the callers test; the others are this
// stand-in's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MOXA_CSharp_MXIO
{
    public static class MXIO_CS
    {
        public const int MXIO_OK = 0;
        public const int ERR_REFUSED = 1002;    // the box refused the request (no such slot, bad command)
        public const int ERR_CONNECT = 2003;    // connect failed or timed out
        public const int ERR_LINK = 2005;       // the link broke or the box did not answer in time
        public const int ERR_HANDLE = 4001;     // no such connection handle

        private const int CALL_TIMEOUT = 2000;

        private class Link
        {
            public TcpClient m_client;
            public StreamReader m_reader;
            public StreamWriter m_writer;
        }

        private static Dictionary<int, Link> s_links = new Dictionary<int, Link>();
        private static int s_nNextHandle = 0;

        public static int MXEIO_Init()
        {
            return MXIO_OK;
        }

        /// <summary>
        /// Connects to the box at szIP (text, UTF-8) and wPort; the new handle is written to hConnection[0].
        /// </summary>
        public static int MXEIO_Connect(byte[] szIP, ushort wPort, int dwTimeOut, int[] hConnection)
        {
            TcpClient client = new TcpClient();
            try
            {
                string strIP = Encoding.UTF8.GetString(szIP).TrimEnd('\0');
                if (!client.ConnectAsync(strIP, wPort).Wait(dwTimeOut))
                {
                    client.Close();
                    return ERR_CONNECT;
                }
            }
            catch (Exception)
            {
                client.Close();
                return ERR_CONNECT;
            }

            Link link = new Link();
            link.m_client = client;
            link.m_reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            link.m_writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
            link.m_writer.AutoFlush = true;
            lock (s_links)
            {
                hConnection[0] = ++s_nNextHandle;
                s_links[hConnection[0]] = link;
            }
            return MXIO_OK;
        }

        /// <summary>
        /// Returns 0 for a known handle; bytStatus[0] is 0 while the box answers and 1 once the link is lost.
        /// </summary>
        public static int MXEIO_CheckConnection(int hConnection, int dwTimeOut, byte[] bytStatus)
        {
            string[] reply;
            int ret = Call(hConnection, dwTimeOut, "PING", out reply);
            if (ret == ERR_HANDLE)
                return ret;

            bytStatus[0] = (byte)(ret == MXIO_OK ? 0 : 1);
            return MXIO_OK;
        }

        public static int MXEIO_Disconnect(int hConnection)
        {
            Link link;
            lock (s_links)
            {
                if (!s_links.TryGetValue(hConnection, out link))
                    return ERR_HANDLE;
                s_links.Remove(hConnection);
            }
            link.m_client.Close();
            return MXIO_OK;
        }

        /// <summary>Number of I/O slots behind the head unit (slot 0).</summary>
        public static int Adp4K_ReadSlotAmount(int hConnection, ushort[] wSlotAmount)
        {
            uint value;
            int ret = Read(hConnection, "SLOTS", out value);
            if (ret == MXIO_OK)
                wSlotAmount[0] = (ushort)value;
            return ret;
        }

        public static int MXIO_GetModuleType(int hConnection, byte bytSlot, ushort[] wType)
        {
            uint value;
            int ret = Read(hConnection, "TYPE " + bytSlot, out value);
            if (ret == MXIO_OK)
                wType[0] = (ushort)value;
            return ret;
        }

        /// <summary>Digital inputs bytStartChannel .. +bytCount of a slot, channel n in bit n - start.</summary>
        public static int DI_Reads(int hConnection, byte bytSlot, byte bytStartChannel, byte bytCount, uint[] dwValue)
        {
            return Read(hConnection, "DI " + bytSlot + " " + bytStartChannel + " " + bytCount, out dwValue[0]);
        }

        public static int DO_Reads(int hConnection, byte bytSlot, byte bytStartChannel, byte bytCount, uint[] dwValue)
        {
            return Read(hConnection, "DO " + bytSlot + " " + bytStartChannel + " " + bytCount, out dwValue[0]);
        }

        public static int DO_Writes(int hConnection, byte bytSlot, byte bytStartChannel, byte bytCount, uint dwValue)
        {
            string[] reply;
            return Call(hConnection, CALL_TIMEOUT, "DOW " + bytSlot + " " + bytStartChannel + " " + bytCount + " " + dwValue, out reply);
        }

        private static int Read(int hConnection, string strCommand, out uint value)
        {
            string[] reply;
            value = 0;
            int ret = Call(hConnection, CALL_TIMEOUT, strCommand, out reply);
            if (ret == MXIO_OK)
                value = uint.Parse(reply[1]);
            return ret;
        }

        /// <summary>Sends one command line and reads the one answer line: "code [value]".</summary>
        private static int Call(int hConnection, int nTimeout, string strCommand, out string[] reply)
        {
            reply = null;
            Link link;
            lock (s_links)
            {
                if (!s_links.TryGetValue(hConnection, out link))
                    return ERR_HANDLE;
            }
            lock (link)
            {
                try
                {
                    link.m_client.ReceiveTimeout = nTimeout;
                    link.m_writer.WriteLine(strCommand);
                    string strLine = link.m_reader.ReadLine();
                    if (strLine == null)
                        return ERR_LINK;
                    reply = strLine.Split(' ');
                    return int.Parse(reply[0]);
                }
                catch (Exception)
                {
                    return ERR_LINK;
                }
            }
        }
    }
}
