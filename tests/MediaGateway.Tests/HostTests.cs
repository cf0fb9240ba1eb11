using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace MediaGateway.Tests
{
    public class HostTests
    {
        /// <summary>
        /// The gateway started as a user starts it logs that it runs, and stops cleanly on "stop".
        /// </summary>
        [Fact]
        public void StartsAndStopsOnStopCommand()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "mg-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            string strIni = Path.Combine(strDir, "MediaGateway.ini");
            File.WriteAllText(strIni, "LogFile=gw.log\nMGPort=" + CsClient.FreePorts(2) + "\n");

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaGateway.exe") + "\" \"" + strIni + "\"");
            psi.UseShellExecute = false;
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = "registry";
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            ManualResetEvent evtRunning = new ManualResetEvent(false);
            using (Process p = Process.Start(psi))
            {
                p.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Media gateway running")) evtRunning.Set(); };
                p.BeginOutputReadLine();
                Assert.True(evtRunning.WaitOne(20000));

                p.StandardInput.WriteLine("stop");
                p.StandardInput.Flush();
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Contains("Media gateway stopped", File.ReadAllText(Path.Combine(strDir, "gw.log")));
        }
    }
}
