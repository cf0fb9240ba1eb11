/*
 * Answers UDP auto-scan requests: a receive socket bound to the server port on every local address
 * runs a chain of asynchronous receives, and each datagram received is marshalled into a
 * CS_AUTOSCAN_PACKET. For requests of the matching unit type, that same struct is refilled with
 * this host's configured MAC, resolved IP address and port, then sent from the second socket to
 * the reply address. DoWork binds and posts the first receive. Each completion callback handles
 * its datagram and then posts the next, so one receive is outstanding at a time. RequestStop
 * closes both sockets, which is what stops the receive chain.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using LogLib;
using CommonLib;
using CommonLib.Network;

namespace DllCsServerMan
{
    internal class AutoSearchServer
    {
        /// <summary>
        /// Each receive gets a fresh buffer of this size, and OnResponseOfScan reads only the
        /// struct's marshalled size from the front of it.
        /// </summary>
        private const int DATA_PACKET_SIZE = 1024;
        private const byte SCAN = 0x01;

        /// <summary>
        /// ReuseAddress lets other sockets bind the same auto-scan port alongside this one.
        /// </summary>
        Socket m_RecvSock;
        /// <summary>
        /// Broadcast must be enabled, or SendTo to a broadcast address is refused.
        /// </summary>
        Socket m_SendSock;

        string m_strSmOid = "";
        public string SmOid { get { return m_strSmOid; } set { m_strSmOid = value; } }

        public AutoSearchServer()
        {
            m_RecvSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_RecvSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

            m_SendSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_SendSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
        }

        /// <summary>
        /// Closes the same two sockets as RequestStop.
        /// </summary>
        ~AutoSearchServer()
        {
            m_RecvSock.Close();
            m_SendSock.Close();
        }

        public void DoWork()
        {
            // IPAddress.Any accepts datagrams on every interface, and this endpoint also seeds the
            // by-reference sender endpoint that BeginReceiveFrom requires.
            IPEndPoint recvEP = new IPEndPoint(IPAddress.Any, (int)DEF_VALUE.AUTOSCAN_SERVER_MG_PORT);

            EndPoint senderEP = (EndPoint)recvEP;

            try
            {
                // Bind must come before BeginReceiveFrom. If binding throws, no receive chain is
                // started and DoWork simply returns after logging.
                m_RecvSock.Bind(recvEP);

                ReceiveNext(ref senderEP);
            }
            catch (System.Net.Sockets.SocketException sockExp)
            {
                LogManager.OutputDebugString(LogManager.LOG_LEVEL_ERROR, this, sockExp.ToString());

                // Both checks must match for the abort branch, which also closes the receive
                // socket; every other socket error just returns.
                if (sockExp.SocketErrorCode == System.Net.Sockets.SocketError.OperationAborted &&
                    sockExp.NativeErrorCode == 995)
                {
                    m_RecvSock.Close();
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// AsyncState is the buffer passed in ReceiveNext, so it already holds the bytes this
        /// receive wrote.
        /// </summary>
        private void ReceiveDataPacket(IAsyncResult iar)
        {
            byte[] recvBuffer = (byte[])iar.AsyncState;

            // Placeholder only; EndReceiveFrom overwrites it with the actual sender's endpoint.
            IPEndPoint senderEP = new IPEndPoint(IPAddress.Any, (int)DEF_VALUE.AUTOSCAN_SERVER_MG_PORT);
            EndPoint tmpSenderEP = (EndPoint)senderEP;

            try
            {
                // The returned byte count is not used, so parsing always starts at offset 0 of the
                // full buffer.
                m_RecvSock.EndReceiveFrom(iar, ref tmpSenderEP);

                LogManager.OutputDebugString(LogManager.LOG_LEVEL_INFO, this, string.Format("[REQ] Media Gateway Autoscan from IP({0}), Port({1})", ((IPEndPoint)tmpSenderEP).Address, ((IPEndPoint)tmpSenderEP).Port));

                // The reply is built and sent synchronously before the next receive is posted, so
                // requests are handled one after another.
                OnResponseOfScan(recvBuffer);

                ReceiveNext(ref tmpSenderEP);
            }
            catch (System.Net.Sockets.SocketException sockExp)
            {
                LogManager.OutputDebugString(LogManager.LOG_LEVEL_ERROR, this, sockExp.ToString());

                if (sockExp.SocketErrorCode == System.Net.Sockets.SocketError.OperationAborted &&
                    sockExp.NativeErrorCode == 995)
                {
                    m_RecvSock.Close();
                    return;
                }

                // For socket errors other than the abort, listening resumes. If posting the new
                // receive throws too, that exception is swallowed and the chain ends.
                try
                {
                    ReceiveNext(ref tmpSenderEP);
                }
                catch (Exception)
                {
                }
                return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A new buffer per call means a completed buffer is never overwritten by a later receive.
        /// The buffer is passed both as the target and as the callback state.
        /// </summary>
        private void ReceiveNext(ref EndPoint senderEP)
        {
            byte[] dataPacket = new byte[DATA_PACKET_SIZE];

            m_RecvSock.BeginReceiveFrom(
                dataPacket,
                0,
                DATA_PACKET_SIZE,
                SocketFlags.None,
                ref senderEP,
                ReceiveDataPacket,
                dataPacket);
        }

        /// <summary>
        /// Builds the reply by reusing the request struct: it overwrites the address fields with
        /// this host's values and returns without sending on any failed check. Any exception is
        /// logged and swallowed.
        /// </summary>
        private void OnResponseOfScan(byte[] abytData)
        {
            try
            {
                // Marshal.Copy reads exactly the struct size from the buffer, so a struct larger
                // than DATA_PACKET_SIZE would throw here and be caught below.
                int nAutoscanPacketSize = Marshal.SizeOf(typeof(CS_AUTOSCAN_PACKET));
                IntPtr pPacket = Marshal.AllocHGlobal(nAutoscanPacketSize);
                Marshal.Copy(abytData, 0, pPacket, nAutoscanPacketSize);

                CS_AUTOSCAN_PACKET autoscanPacket =
                    (CS_AUTOSCAN_PACKET)Marshal.PtrToStructure(pPacket, typeof(CS_AUTOSCAN_PACKET));
                // The block can be freed at once because PtrToStructure produced a managed copy
                // that no longer refers to it.
                Marshal.FreeHGlobal(pPacket);

                // Requests with any other unit type are dropped without a reply or a log entry.
                if ((int)autoscanPacket.m_nUnitType != 4097) return;

                autoscanPacket.m_strMACAddress = SystemConfig.GetValue("MacAddress", "");
                if (autoscanPacket.m_strMACAddress == "")
                {
                    LogManager.OutputDebugString("[ERROR] AutoSearchServer MG MAC Address == \"\" ");
                    return;
                }

                // The resolved address is written straight into the struct field through ref.
                if (GetAddressInfo(ref autoscanPacket.m_strIPAddress) == false)
                {
                    LogManager.OutputDebugString(LogManager.LOG_LEVEL_INFO, this, "[ERROR] Media Gateway Autoscan Broadcast : Failed GetAddressInfo");
                    return;
                }

                autoscanPacket.m_nPort = SystemConfig.GetValue("MGPort", DEF_VALUE.DEFAULT_REMOTE_PORT);
                
                autoscanPacket.m_strGatewayAddress = "";
                autoscanPacket.m_strSubnetMask = "";

                if (string.IsNullOrEmpty(autoscanPacket.m_strIPAddress) || autoscanPacket.m_strIPAddress == "0.0.0.0")
                {
                    LogManager.OutputDebugString(string.Format("[ERROR] AutoSearchServer MG IP Address [{0}]", autoscanPacket.m_strIPAddress));
                    return;
                }

                // Replies go to the address of the AutoScanReplyAddress setting (the broadcast
                // address by default), not to the sender, so any listener on the client port there
                // receives them.
                IPEndPoint destEP =
                    new IPEndPoint(IPAddress.Parse(SystemConfig.GetValue("AutoScanReplyAddress", IPAddress.Broadcast.ToString())), (int)DEF_VALUE.AUTOSCAN_CLIENT_MG_PORT);

                // This reverses the parsing steps: struct to unmanaged memory to byte array, with
                // the block freed after copying.
                int nAutoscanRspPacketSize = Marshal.SizeOf(typeof(CS_AUTOSCAN_PACKET));
                byte[] abytPacket = new byte[nAutoscanRspPacketSize];

                IntPtr pBufAlloch = Marshal.AllocHGlobal(nAutoscanRspPacketSize);
                Marshal.StructureToPtr(autoscanPacket, pBufAlloch, false);
                Marshal.Copy(pBufAlloch, abytPacket, 0, nAutoscanRspPacketSize);
                Marshal.FreeHGlobal(pBufAlloch);

                m_SendSock.SendTo(
                    abytPacket,
                    (EndPoint)destEP
                );

                LogManager.OutputDebugString(LogManager.LOG_LEVEL_INFO, this, string.Format("[REQ] Media Gateway Autoscan Broadcast {0}:{1}", autoscanPacket.m_strIPAddress, autoscanPacket.m_nPort));
            }
            catch (Exception exp)
            {
                LogManager.OutputDebugString(LogManager.LOG_LEVEL_ERROR, this, "OnResponseOfScan error : " + exp.Message);
            }

        }

        private bool GetAddressInfo(ref string ipAddress)
        {
            string strNICName = "";
            string strIPAddress = "";

            strNICName = SystemConfig.GetValue("MGNIC1", "Any Address");
            if (strNICName.Length > 0)
            {
                if (strNICName == "Any Address" || strNICName.Length == 0)
                {
                    strIPAddress = "127.0.0.1";

                    List<string> listIPAddress = CommUtil.GetIPAddressList();
                    for (int i = 0; i < listIPAddress.Count; i++)
                    {
                        strIPAddress = listIPAddress[i];
                        ipAddress = strIPAddress;
                        if (strIPAddress != "0.0.0.0")
                            break;
                    }
                }
                else if (strNICName.Contains("."))
                {
                    List<string> listIPAddress = CommUtil.GetIPAddressList();
                    // The dotted value is not checked against the listed addresses; only an empty
                    // list rejects it.
                    if (listIPAddress.Count == 0 && strNICName != "127.0.0.1") return false;
                    
                    ipAddress = strNICName;
                }
                else
                {
                    strIPAddress = CommUtil.GetIPAddressFromMac(strNICName);
                    ipAddress = strIPAddress;
                }
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Fills a 10-byte id: 0x00, the six MAC bytes, then 0x01, 0x00, 0x00. For example,
        /// "00:1A:2B:3C:4D:5E" gives 00 00 1A 2B 3C 4D 5E 01 00 00. mgOID needs at least 10
        /// elements and the MAC needs 12 hex digits once colons are removed; otherwise Substring or
        /// Parse throws, uncaught here.
        /// </summary>
        private bool GetMgOID(ref byte[] mgOID, ref string macAddress)
        {
            // 로컬에서 읽기
            string strMac = "";

            strMac = SystemConfig.GetValue("MacAddress", "");
            LogManager.OutputDebugString(LogManager.LOG_LEVEL_ERROR, this, "[INFO]  AutoSearchServer::GetMgOID() Read Success - MG MacAddress : " + strMac);

            // With no configured MAC, the first MAC from the local list is used.
            if (strMac.Length == 0)
            {
                List<string> listMacAddress = CommUtil.GetMacAddressList();
                if (listMacAddress.Count > 0)
                    strMac = listMacAddress[0];
            }
            macAddress = strMac;


            mgOID[0] = 0x00;

            strMac = strMac.Replace(":", "");
            mgOID[1] = Byte.Parse(strMac.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            mgOID[2] = Byte.Parse(strMac.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            mgOID[3] = Byte.Parse(strMac.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            mgOID[4] = Byte.Parse(strMac.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            mgOID[5] = Byte.Parse(strMac.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
            mgOID[6] = Byte.Parse(strMac.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);

            mgOID[7] = 0x01;
            mgOID[8] = 0x00;
            mgOID[9] = 0x00;

            return true;
        }

        /// <summary>
        /// Closing the receive socket cancels the pending receive, and the callback's error
        /// handling then stops posting new ones.
        /// </summary>
        public void RequestStop()
        {
            m_RecvSock.Close();
            m_SendSock.Close();
        }
    }
}
