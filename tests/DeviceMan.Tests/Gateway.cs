using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CameraDevice;
using CommonLib;
using CommonLib.Network;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The gateway started as a user starts it, with its own settings and free ports, and a
    /// recorder stand-in on 127.0.0.1 whose discovery port the gateway's DeviceScanPort names.
    /// </summary>
    class Gateway : IDisposable
    {
        public Process m_Process;
        public string m_strDir;
        public int m_nPort;
        public Device m_Device = new Device();
        private ManualResetEvent m_evtRunning = new ManualResetEvent(false);

        /// <param name="strSettings">more lines of the gateway's settings</param>
        public Gateway(string strSettings = "")
        {
            // A fresh GUID name keeps parallel or leftover runs from sharing a folder or its
            // gw.ini.
            m_strDir = Path.Combine(Path.GetTempPath(), "mg-dm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strDir);
            // Each port comes from FreePort, which lets the OS choose a loopback port and then
            // releases it, so the gateway can bind it afterwards.
            m_nPort = FreePort();
            int nScanPort = FreePort();
            m_Device.Start(0, nScanPort);
            // strSettings is appended after the fixed keys, so a test adds lines such as
            // MEDIA_REOPEN_TIMEOUT=1 without rebuilding the format.
            File.WriteAllText(Path.Combine(m_strDir, "gw.ini"), string.Format("LogFile=gw.log\nMGPort={0}\nSSLPort={1}\nDeviceScanAddress=127.0.0.1\nDeviceScanPort={2}\nPath={3}\n", m_nPort, FreePort(), nScanPort, m_strDir) + strSettings);

            ProcessStartInfo psi = new ProcessStartInfo("mono", "MediaGateway.exe \"" + Path.Combine(m_strDir, "gw.ini") + "\"");
            psi.UseShellExecute = false;
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // MONO_IOMAP=all makes Mono ignore case and path-separator differences in file names.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = "registry";
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            m_Process = Process.Start(psi);
            // The handler is attached before BeginOutputReadLine, and lines are delivered only
            // after that call, so the running line cannot be missed.
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Media gateway running")) m_evtRunning.Set(); };
            m_Process.BeginOutputReadLine();
            // A gateway that never prints the line within 20 s fails the test here.
            if (!m_evtRunning.WaitOne(20000))
                throw new TimeoutException("the gateway did not start");
        }

        public string Log
        {
            // FileShare.ReadWrite lets the log be read while the running gateway still has it open
            // for writing.
            get { using (StreamReader r = new StreamReader(new FileStream(Path.Combine(m_strDir, "gw.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return r.ReadToEnd(); }
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return nPort;
        }

        /// <summary>
        /// The JSON of a recorder at 127.0.0.1:nPort, for CMD_DEVICE_CONNECT / REGISTER.
        /// </summary>
        public static string DeviceJson(Guid uuid, int nPort)
        {
            return "[{\"TypeName\":\"BaseComponent\",\"Uuid\":\"" + uuid + "\",\"Name\":\"NVR\",\"NetInfo\":{\"m_lstAddress\":{\"DEVICE_CONTROL\":\"127.0.0.1\"},\"m_lstPort\":{\"DEVICE_CONTROL\":" + nPort + "}}}]";
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.StandardInput.WriteLine("stop");
                if (!m_Process.WaitForExit(10000))
                    m_Process.Kill();
            }
            m_Device.Dispose();
        }
    }

    /// <summary>
    /// A console of the gateway: its control session and, once asked, its media session.
    /// </summary>
    class Console : IDisposable
    {
        /// <summary>
        /// The fixed byte size of the packet header, used to read exactly one header before its
        /// body.
        /// </summary>
        static readonly int HeaderSize = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
        TcpClient m_Control, m_Media;
        public uint m_nSessID;
        uint m_nSeqID = 1;
        public byte[] m_btExt;

        public Console(int nPort)
        {
            m_Control = new TcpClient("127.0.0.1", nPort);
            // The login JSON goes out as sequence 1, and the first packet that comes back is taken
            // as its reply.
            Send(REQ_TYPE.REQ_LOGIN, SUB_REQ_TYPE.NONE, "[{\"TypeName\":\"LogInMedia\",\"SessionType\":0,\"ClientType\":1,\"ID\":\"\"}]");
            CS_HEADER_PACKET header;
            Read(m_Control, out header, 10000);
            m_nSessID = header.nSessID;
        }

        /// <param name="btExt">the packet's extension after the JSON (a file)</param>
        public void Send(REQ_TYPE nCommand, SUB_REQ_TYPE nSub, string strJson, byte[] btExt = null)
        {
            RequestObj req = new RequestObj(nCommand, nSub);
            // Each packet gets the next sequence number, so a repeated Send never reuses one.
            req.m_nSeqID = m_nSeqID++;
            byte[] btBody = Encoding.UTF8.GetBytes(strJson);
            CS_HEADER_PACKET header = new CS_HEADER_PACKET();
            header.SetHeader(0, CS_PACKET_TYPE.CS_PACKET_JSON, req, btBody.Length, btExt == null ? 0 : btExt.Length);
            // The extension bytes follow the JSON directly, and the header carries both lengths so
            // the reader can split them again.
            byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btExt == null ? btBody : btBody.Concat(btExt).ToArray());
            m_Control.GetStream().Write(btPacket, 0, btPacket.Length);
        }

        /// <summary>
        /// Sends a request and waits for its reply (events on the way are skipped): the result
        /// and the reply's JSON; null JSON when none came within nWait ms.
        /// </summary>
        public string Ask(REQ_TYPE nCommand, SUB_REQ_TYPE nSub, string strJson, out RES_CODE nRes, int nWait = 10000, byte[] btExt = null)
        {
            Send(nCommand, nSub, strJson, btExt);
            return Wait(h => h.nBodyType != CS_PACKET_TYPE.CS_PACKET_EVENT && h.nCommand == (ushort)nCommand, out nRes, nWait);
        }

        /// <summary>
        /// The body of the next control packet that matches (its extension in m_btExt); null after nWait ms.
        /// </summary>
        public string Wait(Func<CS_HEADER_PACKET, bool> match, out RES_CODE nRes, int nWait = 10000)
        {
            nRes = RES_CODE.RES_FAILED;
            DateTime tEnd = DateTime.UtcNow.AddMilliseconds(nWait);
            // Packets that do not match are read and dropped, so an event arriving before the
            // reply is skipped.
            while (DateTime.UtcNow < tEnd)
            {
                CS_HEADER_PACKET header;
                // The time left becomes the socket's receive timeout, at least 1 ms. A timeout
                // makes Read return null, which ends Wait with null straight away.
                byte[] btBody = Read(m_Control, out header, (int)Math.Max(1, (tEnd - DateTime.UtcNow).TotalMilliseconds));
                if (btBody == null)
                    return null;
                if (match(header))
                {
                    nRes = (RES_CODE)header.nResCode;
                    // Example: nBodySize 20 with 5 extension bytes gives a 25-byte btBody. The
                    // JSON is read from bytes 0 to 19, and m_btExt holds the last 5.
                    m_btExt = btBody.Skip(header.nBodySize).ToArray();
                    return Encoding.UTF8.GetString(btBody, 0, header.nBodySize);
                }
            }
            return null;
        }

        /// <summary>
        /// Logs the media session in on the next port, as the console's live video session.
        /// </summary>
        public void OpenMediaSession(int nPort, STREAM_TYPE nType = STREAM_TYPE.VIDEO)
        {
            // The media session connects to the port one above the control port and names the
            // control session as its parent.
            m_Media = new TcpClient("127.0.0.1", nPort + 1);
            CS_LOGIN_PACKET login = new CS_LOGIN_PACKET { strProtocolVersion = "1.60.00", strID = "", strPassword = "", nSessType = nType, nParentSessID = m_nSessID };
            byte[] btLogin = CS_HEADER_PACKET.StructureToBytes(login);
            CS_HEADER_PACKET header = new CS_HEADER_PACKET();
            header.SetHeader(0, CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY, null, btLogin.Length);
            header.nCommand = (ushort)REQ_TYPE.REQ_SERV_LIVE_START;
            byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btLogin);
            m_Media.GetStream().Write(btPacket, 0, btPacket.Length);
            // No reply to the media login is read; the call only pauses 300 ms before returning.
            Thread.Sleep(300);
        }

        /// <summary>
        /// The next video frame on the media session: its header and picture; null after nWait ms.
        /// </summary>
        public byte[] ReadFrame(out CS_MEDIA_HEADER_PACKET_EX media, int nWait = 10000)
        {
            media = new CS_MEDIA_HEADER_PACKET_EX();
            DateTime tEnd = DateTime.UtcNow.AddMilliseconds(nWait);
            while (DateTime.UtcNow < tEnd)
            {
                CS_HEADER_PACKET header;
                byte[] btBody = Read(m_Media, out header, (int)Math.Max(1, (tEnd - DateTime.UtcNow).TotalMilliseconds));
                if (btBody == null)
                    return null;
                // Only non-blocked binary packets carry frames; any other packet on the media
                // session is skipped.
                if (header.nBodyType != CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY_NON_BLOCKED)
                    continue;
                media = CS_HEADER_PACKET.BytesToStructure<CS_MEDIA_HEADER_PACKET_EX>(btBody, 0);
                int nSize = Marshal.SizeOf(typeof(CS_MEDIA_HEADER_PACKET_EX));
                // The frame is whatever follows the fixed-size media header in the body.
                byte[] btFrame = new byte[btBody.Length - nSize];
                Array.Copy(btBody, nSize, btFrame, 0, btFrame.Length);
                return btFrame;
            }
            return null;
        }

        private static byte[] Read(TcpClient client, out CS_HEADER_PACKET header, int nWait)
        {
            header = new CS_HEADER_PACKET();
            // The timeout covers each read below. A header that does not arrive in time yields
            // null and leaves header at its default value.
            client.ReceiveTimeout = nWait;
            byte[] btHeader = ReadExactly(client.GetStream(), HeaderSize);
            if (btHeader == null)
                return null;
            header = CS_HEADER_PACKET.Read_BytesToHeader(btHeader);
            // The body and the extension are read in one piece, and their split is left to the
            // caller.
            return ReadExactly(client.GetStream(), header.nBodySize + header.nExtBodySize);
        }

        private static byte[] ReadExactly(Stream stream, int nLength)
        {
            byte[] btData = new byte[nLength];
            // A single Read may return fewer bytes than asked, so the loop continues until nLength
            // bytes are in. With nLength 0 the empty array is returned at once.
            for (int nRead = 0, n; nRead < nLength; nRead += n)
            {
                try { n = stream.Read(btData, nRead, nLength - nRead); }
                catch (IOException) { return null; }
                // A return of 0 means the peer closed the connection. That, or an IOException such
                // as a receive timeout, gives null instead of a short array.
                if (n <= 0)
                    return null;
            }
            return btData;
        }

        public void Dispose()
        {
            // The media connection exists only once OpenMediaSession has run.
            if (m_Media != null) m_Media.Close();
            m_Control.Close();
        }
    }
}
