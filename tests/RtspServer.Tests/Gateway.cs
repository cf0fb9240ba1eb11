/*
 * Launches the media gateway under mono with its own ini file and free ports, and waits for it to
 * print that it is running. It then registers a device listening on loopback through the console
 * client, so the gateway learns a camera. The fixture keeps the gateway process, the device and
 * the camera id found in the console output. Start runs every child program from the test
 * directory with the same environment. RtspClient speaks RTSP on one TCP connection and answers
 * the digest challenge with the nonce from the last reply, so a request without a password must
 * come before the first one with it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CameraDevice;
using Xunit;

namespace RtspServer.Tests
{
    /// <summary>
    /// A test that needs ffprobe (Debian package ffmpeg) is skipped when it is not installed.
    /// </summary>
    public class FfprobeFactAttribute : FactAttribute
    {
        public FfprobeFactAttribute()
        {
            if (!File.Exists("/usr/bin/ffprobe"))
                Skip = "ffprobe is not installed (Debian package ffmpeg)";
        }
    }

    /// <summary>
    /// The gateway started as a user starts it, on free ports, with the recorder stand-in
    /// connected through a console (stubs/ConsoleClient); m_strCamera is its first camera. The job
    /// tests share one, so few gateways hold the fixed discovery port other test assemblies use.
    /// </summary>
    public class Gateway : IDisposable
    {
        public Device m_Device = new Device();
        public int m_nRtspPort = FreePort();
        /// <summary>
        /// The gateway's own port, which the console client connects to.
        /// </summary>
        public int m_nPort = FreePort();
        public string m_strCamera;
        /// <summary>
        /// A unique temporary directory for the ini file and the SDP files of the tests.
        /// </summary>
        public string m_strDir = Path.Combine(Path.GetTempPath(), "mg-rtsp-" + Guid.NewGuid().ToString("N"));
        Process m_Process;

        public Gateway()
        {
            Directory.CreateDirectory(m_strDir);
            m_Device.Start(0);
            // The SSL and RTP UDP ports are fresh free ports that no test reads back; RTSP access
            // is user admin with password secret.
            File.WriteAllText(Path.Combine(m_strDir, "gw.ini"), string.Format("LogFile=gw.log\nMGPort={0}\nSSLPort={1}\nRtspPort={2}\nRtspUser=admin\nRtspPassword=secret\nRtpUdpPort={3}\n", m_nPort, FreePort(), m_nRtspPort, FreePort()));
            m_Process = Start("mono", "MediaGateway.exe \"" + Path.Combine(m_strDir, "gw.ini") + "\"");
            ManualResetEvent evtRunning = new ManualResetEvent(false);
            // The handler is attached before BeginOutputReadLine so the running line cannot be
            // missed; the wait below allows 20 seconds.
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Media gateway running")) evtRunning.Set(); };
            m_Process.BeginOutputReadLine();
            Assert.True(evtRunning.WaitOne(20000), "the gateway did not start");

            string strOut = Console(string.Format("CMD_DEVICE_CONNECT REGISTER [{{\\\"TypeName\\\":\\\"BaseComponent\\\",\\\"Uuid\\\":\\\"{0}\\\",\\\"NetInfo\\\":{{\\\"m_lstAddress\\\":{{\\\"DEVICE_CONTROL\\\":\\\"127.0.0.1\\\"}},\\\"m_lstPort\\\":{{\\\"DEVICE_CONTROL\\\":{1}}}}}}}]", Guid.NewGuid(), m_Device.Port));
            // The camera id is the first Uuid following a "Camera" value in the output; no match
            // gives an empty string, which fails the next assertion.
            m_strCamera = Regex.Match(strOut, "\"Camera\",\\s*\"Uuid\": \"([0-9a-f-]+)\"").Groups[1].Value;
            Assert.NotEqual("", m_strCamera);
        }

        /// <summary>
        /// What the console stand-in prints for one request (its arguments after host and port).
        /// </summary>
        public string Console(string strArgs)
        {
            Process console = Start("mono", "ConsoleClient.exe 127.0.0.1 " + m_nPort + " " + strArgs);
            // Reading all output before WaitForExit keeps a full output pipe from blocking the
            // child.
            string strOut = console.StandardOutput.ReadToEnd();
            console.WaitForExit(20000);
            return strOut;
        }

        public static Process Start(string strFile, string strArgs)
        {
            ProcessStartInfo psi = new ProcessStartInfo(strFile, strArgs);
            psi.UseShellExecute = false;
            // Relative program names such as MediaGateway.exe resolve against the test output
            // directory.
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = "registry";
            // Standard input is redirected so Dispose can send stop, and standard output so
            // callers can read it.
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            return Process.Start(psi);
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return nPort;
        }

        public string Url(string strPath, bool bCredentials = false)
        {
            return string.Format("rtsp://{0}127.0.0.1:{1}/{2}", bCredentials ? "admin:secret@" : "", m_nRtspPort, strPath);
        }

        /// <summary>
        /// Waits (at most 10 s) until the device has no stream open.
        /// </summary>
        public bool StreamsClosed()
        {
            // Polls at most 100 times, 100 ms apart.
            for (int i = 0; i < 100 && m_Device.OpenStreams > 0; i++)
                Thread.Sleep(100);
            return m_Device.OpenStreams == 0;
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                // A stop line on standard input ends the gateway; if it is still running after 10
                // seconds it is killed.
                m_Process.StandardInput.WriteLine("stop");
                if (!m_Process.WaitForExit(10000))
                    m_Process.Kill();
            }
            m_Device.Dispose();
        }
    }

    /// <summary>
    /// An RTSP client on one connection that answers the digest challenge with user admin.
    /// </summary>
    class RtspClient : IDisposable
    {
        TcpClient m_Tcp;
        /// <summary>
        /// Incremented before each request, so the first CSeq is 1.
        /// </summary>
        int m_nSeq = 0;
        public string m_strNonce;

        public RtspClient(int nPort)
        {
            m_Tcp = new TcpClient("127.0.0.1", nPort);
            m_Tcp.ReceiveTimeout = 10000;
        }

        public string Ask(string strMethod, string strUrl, string strHeaders = "", string strPassword = null)
        {
            if (strPassword != null)
            {
                // Digest response as MD5(MD5(user:realm:password):nonce:MD5(method:uri)) without
                // qop, with realm MediaGateway and the stored nonce.
                string strResponse = Md5(Md5("admin:MediaGateway:" + strPassword) + ":" + m_strNonce + ":" + Md5(strMethod + ":" + strUrl));
                strHeaders += string.Format("Authorization: Digest username=\"admin\", realm=\"MediaGateway\", nonce=\"{0}\", uri=\"{1}\", response=\"{2}\"\r\n", m_strNonce, strUrl, strResponse);
            }
            byte[] btRequest = Encoding.ASCII.GetBytes(string.Format("{0} {1} RTSP/1.0\r\nCSeq: {2}\r\n{3}\r\n", strMethod, strUrl, ++m_nSeq, strHeaders));
            m_Tcp.GetStream().Write(btRequest, 0, btRequest.Length);
            string strReply = "";
            // Reads byte by byte up to the blank line that ends the headers, then Content-Length
            // more bytes for the body.
            while (!strReply.Contains("\r\n\r\n"))
                strReply += (char)m_Tcp.GetStream().ReadByte();
            Match length = Regex.Match(strReply, "Content-Length: (\\d+)");
            for (int n = length.Success ? int.Parse(length.Groups[1].Value) : 0; n > 0; n--)
                strReply += (char)m_Tcp.GetStream().ReadByte();
            // Any reply carrying a nonce replaces the stored one, so a 401 prepares the next
            // authorised request.
            Match nonce = Regex.Match(strReply, "nonce=\"(\\w+)\"");
            if (nonce.Success)
                m_strNonce = nonce.Groups[1].Value;
            return strReply;
        }

        static string Md5(string s)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        }

        public void Dispose()
        {
            m_Tcp.Close();
        }
    }
}
