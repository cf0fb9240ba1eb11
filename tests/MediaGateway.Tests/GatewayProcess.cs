/*
 * Runs MediaGateway.exe under mono as a child process, in its own temporary directory with its own
 * INI giving the log file and port. The constructor returns only after the gateway prints its
 * "Media gateway running" line. Stop writes "stop" to its standard input. Dispose kills the
 * process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace MediaGateway.Tests
{
    /// <summary>
    /// The gateway started as a user starts it (README), with its own settings and free ports.
    /// </summary>
    class GatewayProcess : IDisposable
    {
        public Process m_Process;
        public string m_strDir;
        public int m_nPort;
        private ManualResetEvent m_evtRunning = new ManualResetEvent(false);

        public GatewayProcess(string strExtraSettings = "")
        {
            m_strDir = Path.Combine(Path.GetTempPath(), "mg-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strDir);
            // Two consecutive ports must be free; the first is written as MGPort.
            m_nPort = CsClient.FreePorts(2);
            string strIni = Path.Combine(m_strDir, "MediaGateway.ini");
            // Extra settings are appended as they are, so each one must end with its own newline.
            File.WriteAllText(strIni, "LogFile=gw.log\nMGPort=" + m_nPort + "\n" + strExtraSettings);

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaGateway.exe") + "\" \"" + strIni + "\"");
            psi.UseShellExecute = false;
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = "registry";
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            m_Process = Process.Start(psi);
            // The handler is attached before BeginOutputReadLine, so the running line cannot be
            // missed. The constructor throws if that line does not appear within 20 s.
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Media gateway running")) m_evtRunning.Set(); };
            m_Process.BeginOutputReadLine();
            if (!m_evtRunning.WaitOne(20000))
                throw new TimeoutException("the gateway did not start");
        }

        /// <summary>
        /// Sends "stop"; the exit code, or -1 when it did not end in time.
        /// </summary>
        public int Stop()
        {
            m_Process.StandardInput.WriteLine("stop");
            m_Process.StandardInput.Flush();
            // The exit code, or -1 if the process has not exited within 20 s.
            return m_Process.WaitForExit(20000) ? m_Process.ExitCode : -1;
        }

        public string Log
        {
            get { return File.ReadAllText(Path.Combine(m_strDir, "gw.log")); }
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
                m_Process.Kill();
            m_Process.Dispose();
        }
    }
}
