/*
 * Runs the multicast test inside a fresh network namespace whose loopback carries the multicast
 * groups, starting the device program, a Python receiver and the gateway there, then a console
 * client that connects the device and opens a camera with multicast. The test checks that the open
 * reply names a group from the configured pool and port, and that the receiver saw RTP packets
 * with payload type 26. When the namespace can't be made, the test returns without checking
 * anything. The finally block kills the started processes and deletes the namespace.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// Multicast media, inside a network namespace this test makes (its loopback carries the
    /// multicast groups), so nothing goes onto the machine's network: the recorder stand-in, the
    /// gateway, two console stand-in runs and a receiver joined to the pool's groups.
    /// </summary>
    public class MulticastTests
    {
        /// <summary>
        /// Runs a command through "ip netns exec"; with keep, it stores the process and returns
        /// null at once, otherwise it reads all output, which blocks until the process closes it,
        /// then waits up to nWait ms.
        /// </summary>
        private static string Run(string strNs, string strCmd, string strArgs, int nWait, Process[] keep = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo("ip", "netns exec " + strNs + " " + strCmd + " " + strArgs);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Both variables are set for every program run here, not only for mono.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = "registry";
            Process p = Process.Start(psi);
            if (keep != null)
            {
                keep[0] = p;
                return null;
            }
            string strOut = p.StandardOutput.ReadToEnd();
            p.WaitForExit(nWait);
            return strOut;
        }

        [Fact]
        public void MulticastOpenTakesAGroupAndSendsRtpThere()
        {
            // Eight hex characters of a new guid keep the namespace name unique between runs.
            string strNs = "mgmc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ProcessStartInfo add = new ProcessStartInfo("sh", "-c \"ip netns add " + strNs + " && ip netns exec " + strNs + " ip link set lo up && ip netns exec " + strNs +
                                                         " ip link set lo multicast on && ip netns exec " + strNs + " ip route add 224.0.0.0/4 dev lo\"") { UseShellExecute = false };
            using (Process p = Process.Start(add))
            {
                p.WaitForExit(10000);
                // A failing setup ends the test without any assertion.
                if (p.ExitCode != 0)
                    return;   // no network namespaces here (not root): nothing to test without touching the machine's network
            }
            Process[] device = new Process[1], gateway = new Process[1], receiver = new Process[1];
            try
            {
                string strDir = Path.Combine(Path.GetTempPath(), "mg-mc-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(strDir);
                File.WriteAllText(Path.Combine(strDir, "gw.ini"), "LogFile=gw.log\nMGPort=4510\nMacAddress=02:00:00:00:00:01\nMulticastStart=239.255.0.1\nMulticastEnd=239.255.0.9\nMulticastPort=5000\n");
                File.WriteAllText(Path.Combine(strDir, "recv.py"),
                    "import socket,struct,sys,time\ns=socket.socket(socket.AF_INET,socket.SOCK_DGRAM)\ns.setsockopt(socket.SOL_SOCKET,socket.SO_REUSEADDR,1)\ns.bind(('',5000))\n" +
                    "for i in range(1,10): s.setsockopt(socket.IPPROTO_IP,socket.IP_ADD_MEMBERSHIP,struct.pack('4s4s',socket.inet_aton('239.255.0.%d'%i),socket.inet_aton('127.0.0.1')))\n" +
                    "s.settimeout(1)\nn=0\npt=-1\nend=time.time()+12\nwhile time.time()<end:\n  try:\n    d=s.recv(2000)\n    n+=1\n    pt=d[1]&0x7f\n  except socket.timeout: pass\nprint('RTP %d %d'%(n,pt))\n");

                // The device listens on 4600, the port given to DeviceJson below.
                Run(strNs, "mono", "CameraDevice.exe 4600 2 0", 0, device);
                Run(strNs, "python3", "\"" + Path.Combine(strDir, "recv.py") + "\"", 0, receiver);
                Run(strNs, "mono", "MediaGateway.exe \"" + Path.Combine(strDir, "gw.ini") + "\"", 0, gateway);
                // Waits up to about 10 s for the gateway log to report it is running.
                for (int i = 0; i < 100 && !(File.Exists(Path.Combine(strDir, "gw.log")) && File.ReadAllText(Path.Combine(strDir, "gw.log")).Contains("Media gateway running")); i++)
                    Thread.Sleep(100);

                string strConnect = Run(strNs, "mono", "ConsoleClient.exe 127.0.0.1 4510 --wait 2 CMD_DEVICE_CONNECT REGISTER '" +
                    Gateway.DeviceJson(Guid.NewGuid(), 4600) + "'", 15000);
                // Takes the first Camera's uuid from the client's printed JSON, whose "key":
                // "value" spacing the pattern requires.
                string strCamera = Regex.Matches(strConnect, "\"TypeName\": \"Camera\"[^}]*?\"Uuid\": \"([0-9a-f-]+)\"")[0].Groups[1].Value;

                string strOpen = Run(strNs, "mono", "ConsoleClient.exe 127.0.0.1 4510 --wait 4 MEDIA_OPEN NONE '[{\"TypeName\":\"MediaReq\",\"Uuid\":\"" + strCamera +
                    "\",\"StreamType\":1,\"Profile\":1,\"ProtocolType\":2}]'", 15000);
                // The open reply must name a group from the pool and the pool's port.
                Assert.Matches("\"MulticastIP\": \"239\\.255\\.0\\.[1-9]\"", strOpen);
                Assert.Contains("\"MulticastVideoPort\": 5000", strOpen);

                // Blocks until the receiver ends its 12 s window and prints its result.
                string strReceived = receiver[0].StandardOutput.ReadToEnd();
                Match m = Regex.Match(strReceived, "RTP (\\d+) (-?\\d+)");
                Assert.True(int.Parse(m.Groups[1].Value) > 0, strReceived);
                Assert.Equal("26", m.Groups[2].Value);
            }
            finally
            {
                // Processes not started yet are still null.
                foreach (Process p in new[] { gateway[0], device[0], receiver[0] })
                {
                    if (p != null && !p.HasExited)
                        p.Kill();
                }
                // The namespace is deleted even when an assertion failed.
                Process.Start(new ProcessStartInfo("ip", "netns del " + strNs) { UseShellExecute = false }).WaitForExit(10000);
            }
        }
    }
}
