using System;
using System.IO;
using System.Threading;
using CommonLib;
using DataCenterLib;
using CommonLib.IManager;
using DllCsServerMan;
using DllDeviceMan;
using DllRtspServerMan;
using DllSystemMan;
using LogLib;

namespace MediaGateway
{
    /// <summary>
    /// The media gateway host: reads the settings, creates the data center and the managers, runs
    /// until it is told to stop (Ctrl+C, or "stop" on its input) and then stops them.
    /// </summary>
    public class Program
    {
        private MGDataCenter m_DataCenter = null;
        private SystemMan m_SystemMan = null;
        private CsServerMan m_CsServerMan = null;
        private DeviceMan m_DeviceMan = null;
        private RtspServerMan m_RtspServerMan = null;

        public static int Main(string[] args)
        {
            string strConfig = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaGateway.ini");
            Program gateway = new Program();
            ManualResetEvent evtStop = new ManualResetEvent(false);

            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e) { e.Cancel = true; evtStop.Set(); };
            Thread inputThread = new Thread(delegate ()
            {
                string strLine;
                while ((strLine = Console.ReadLine()) != null)
                {
                    if (strLine.Trim() == "stop")
                    {
                        evtStop.Set();
                        break;
                    }
                }
            });
            inputThread.IsBackground = true;

            gateway.Start(strConfig);
            inputThread.Start();
            evtStop.WaitOne();
            gateway.Stop();
            return 0;
        }

        public void Start(string strConfig)
        {
            SystemConfig.Load(strConfig);
            string strLogFile = SystemConfig.GetValue("LogFile", "");
            if (strLogFile != "")
                LogManager.LogFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(strConfig)), strLogFile);
            NetworkLib.Util.D_OutputDebugString = LogManager.OutputDebugString;
            GlobalValue.MediaGatewayUuid = new Guid(SystemConfig.GetValue("MediaGatewayUuid", Guid.Empty.ToString()));

            m_DataCenter = new MGDataCenter();
            m_SystemMan = new SystemMan(m_DataCenter);
            m_CsServerMan = new CsServerMan(m_DataCenter);
            m_DeviceMan = new DeviceMan(m_DataCenter, MAN_TYPE.DM_MAN);
            m_RtspServerMan = new RtspServerMan(m_DataCenter);

            // Consoles' requests go to the hub; the hub reaches the console server (where the
            // consoles and the management server are clients: PROXY_MAN, SM_MAN) through its input.
            m_SystemMan.AcceptInput(m_CsServerMan.GetInputList()[0]);
            m_CsServerMan.AcceptInput(m_SystemMan.GetInput(MAN_TYPE.PROXY_MAN));
            // The hub sends device work to DM_MAN; the device manager's events, frames and
            // replies come back through the same link.
            m_DeviceMan.AcceptInput(m_SystemMan.GetInput(MAN_TYPE.DM_MAN));
            // RTSP clients' requests go to the hub (as MD_MAN); replies, events and frames come back.
            m_SystemMan.AcceptInput(m_RtspServerMan.GetInput(MAN_TYPE.MAN_SYSTEM));

            m_DeviceMan.StartService();
            m_SystemMan.StartService();
            m_CsServerMan.StartService();
            m_RtspServerMan.StartService();

            LogManager.OutputDebugString(LOG_TYPE.INFO, this, "[INFO] Media gateway running");
        }

        public void Stop()
        {
            m_RtspServerMan.StopService();
            m_DeviceMan.StopService();
            m_CsServerMan.StopService();
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, "[INFO] Media gateway stopped");
            // The hub's stop ends the process, so it goes last; its finalizer (which stops it
            // again) must not run while the process ends.
            GC.SuppressFinalize(m_SystemMan);
            m_SystemMan.StopService();
        }
    }
}
