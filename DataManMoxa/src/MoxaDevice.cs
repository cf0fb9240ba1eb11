/*
 * Manages one MXIO connection to an I/O adapter and reports through two events: Response answers a
 * call, and Event reports what background work notices. Connect opens the handle and fills devInfo
 * from module types read over MXIO and from the adapter's web page. GetObject then hands devInfo
 * out and starts a thread that polls every module. When the poll sees the link drop, or a Connect
 * with reconnect fails, a timer retries every five seconds until it succeeds. Disconnect stops the
 * thread and the timer before closing the handle.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Diagnostics;

using MOXA_CSharp_MXIO;
using DataManMoxa.EventArgs;
using DataManMoxa.DataStructure;
using DataManMoxa.Enumerations;

namespace DataManMoxa
{
    public class MoxaDevice : IDisposable
    {
        /// <summary>
        /// DataMan looks devices up by this ID, and it is the first argument of every event raised
        /// here.
        /// </summary>
        public int connectionID;
        public MoxaInfo devInfo;
        public Thread connectionSensorThread = null;
        /// <summary>
        /// The poll loop runs while this is true; clearing it makes the thread leave after its
        /// current pass.
        /// </summary>
        public bool bConnectionSensorThread = false;
        /// <summary>
        /// StartTimer creates a timer only while this is null, and EndTimer disposes the timer and
        /// sets the field back to null.
        /// </summary>
        public System.Threading.Timer connectTimer = null;

        /// <summary>
        /// Saved by Connect so that ConnectTimer can reconnect to the same address and port.
        /// </summary>
        public string ipAddress;
        public int port;
        public string userID;
        public string password;

        public const int CHANNEL_COUNT = 16;
        /// <summary>
        /// Port of the box's web page (network_adapter); 80 on a box, a setting may point it elsewhere.
        /// </summary>
        public static int webPort = 80;
        public delegate void DeviceEventSink(int serverGroupID, DeviceEventArgs e);
        public event DeviceEventSink Event = null;
        public event DeviceEventSink Response = null;
        /// <summary>
        /// One-element array because MXEIO_Connect writes the new handle into it; every other MXIO
        /// call reads element 0.
        /// </summary>
        public int[] hConnection = new int[1];
        //MXIO_CS
        public MoxaDevice(int CnxID)
        {
            connectionID = CnxID;
            devInfo = new MoxaInfo();
            bConnectionSensorThread = false;

            MXIO_CS.MXEIO_Init();
        }
        //MXIO_CS
        public void Dispose()
        {
            // Stops the timer, then only clears the poll flag without waiting for the thread;
            // Disconnect is what joins the thread.
            EndTimer();
            EndThread();            
        }
        /// <summary>
        /// Each call creates and starts a new thread; here it is called from GetObject.
        /// </summary>
        public void StartThread()
        {
            bConnectionSensorThread = true;
            ThreadStart sensorThreadDelegate = new ThreadStart(Thread_ConnectionSensorChecker);
            connectionSensorThread = new Thread(sensorThreadDelegate);
            connectionSensorThread.Name = "SensorChecker";
            connectionSensorThread.Start();           
        }
        public void EndThread()
        {
            bConnectionSensorThread = false;            
        }
        //MXJO_CS
        private void Thread_ConnectionSensorChecker()
        {
            while (bConnectionSensorThread)
            {
                byte[] pbAlarmInfo = new byte[1];
                int ret = MXIO_CS.MXEIO_CheckConnection(hConnection[0], 100, pbAlarmInfo);
                // A zero return with a nonzero flag byte counts as a lost link. The loop then
                // raises DEVICE_DISCONNECT with no data, arms the reconnect timer and exits, so
                // polling stays off until GetObject starts a new thread.
                if (pbAlarmInfo[0] != 0 && ret == 0)
                {
                    Trace.WriteLine("[MOXA_SP] ReadCoilStatus - AlarmIn Fail");
                    bConnectionSensorThread = false;
                    DeviceEventArgs deviceEvent = new DeviceEventArgs();
                    deviceEvent.Command = (uint)MOXA_COMMAND.DEVICE_DISCONNECT;
                    Event(connectionID, deviceEvent);
                    StartTimer();
                    break;
                }
                // Locked so that AlarmOutControl cannot build its output word from the cache while
                // this pass reads and updates it; Event handlers run while the lock is held.
                lock (devInfo)
                {
                    for (int i = 0; i < devInfo.moduleList.Count; i++)
                    {
                        if (devInfo.moduleList[i].moduleType == MODULE_TYPE.ALARM_IN)
                        {
                            int j;
                            uint[] pData = new uint[1];
                            // The module at list index i is addressed as slot i + 1, because slot
                            // 0 is the adapter itself.
                            ret = MXIO_CS.DI_Reads(hConnection[0], (byte)(i + 1), 0, CHANNEL_COUNT, pData);
                            if (ret == (int)MOXA_RES_CODE.NOERR)
                            {
                                for (j = 0; j < CHANNEL_COUNT; j++)
                                {
                                    // Raises ALARM_TRIGGER for every set input on every pass, so
                                    // an input held on repeats after each 100 ms sleep; a read of
                                    // 0x0005 reports channels 0 and 2.
                                    if ((pData[0] & (1 << j)) != 0)
                                    {
                                        DeviceEventArgs deviceEvent = new DeviceEventArgs();
                                        AlarmStatus alarmStatus = new AlarmStatus();

                                        alarmStatus.Module = (int)devInfo.moduleList[i].moduleNumber;
                                        alarmStatus.Channel = j;

                                        deviceEvent.Command = (uint)MOXA_COMMAND.ALARM_TRIGGER;
                                        deviceEvent.Data = alarmStatus;
                                        Event(connectionID, deviceEvent);
                                    }
                                }
                            }
                        }
                        else if (devInfo.moduleList[i].moduleType == MODULE_TYPE.ALARM_OUT)
                        {
                            int j;
                            uint[] pData = new uint[1];
                            ret = MXIO_CS.DO_Reads(hConnection[0], (byte)(i + 1), 0, CHANNEL_COUNT, pData);
                            if (ret == (int)MOXA_RES_CODE.NOERR)
                            {
                                for (j = 0; j < CHANNEL_COUNT; j++)
                                {
                                    bool action = ((pData[0] & (1 << j)) == 0) ? false : true;
                                    // Reports an output only when it differs from the cache, which
                                    // is updated right after, so each change is raised once;
                                    // writes made through AlarmOutControl appear here as
                                    // ALARMOUT_CONTROL events.
                                    if (action != devInfo.moduleList[i].alarmOutArray[j])
                                    {
                                        DeviceEventArgs deviceEvent = new DeviceEventArgs();
                                        AlarmOutControl alarmOutstatus = new AlarmOutControl();

                                        alarmOutstatus.Module = (int)devInfo.moduleList[i].moduleNumber;
                                        alarmOutstatus.Channel = j;
                                        alarmOutstatus.Action = action;

                                        deviceEvent.Command = (uint)MOXA_COMMAND.ALARMOUT_CONTROL;
                                        deviceEvent.Data = alarmOutstatus;
                                        Event(connectionID, deviceEvent);
                                        devInfo.moduleList[i].alarmOutArray[j] = action;
                                    }
                                }
                            }
                        }
                    }
                }
                Thread.Sleep(100);
            }
        }
        //MXIO_CS
        public void Connect(string modelName, string ipAddress, int port, string userID, string password, uint bReconnect)
        {
            string[] modelNum = new string[2];
            modelNum = modelName.Split('-');

            this.ipAddress = ipAddress;
            this.port = port;
            this.userID = userID;
            this.password = password;

            DeviceEventArgs deviceEvent = new DeviceEventArgs();
            deviceEvent.Command = (uint)MOXA_COMMAND.DEVICE_CONNECT;

            int ret = MXIO_CS.MXEIO_Connect(System.Text.Encoding.UTF8.GetBytes(ipAddress), (ushort)port, 2000, hConnection);
            if (ret == (int)MOXA_RES_CODE.NOERR)
            {
                Console.WriteLine("MXEIO_Connect Success.");
                deviceEvent.Data = MOXA_RES_CODE.NOERR;
                // SetDeviceInfo runs before Response reports NOERR, so devInfo is ready by the
                // time subscribers hear of the connection.
                SetDeviceInfo(ipAddress, port);
                Response(connectionID, deviceEvent);
            }
            else
            {
                // A failure with any user ID other than "admin" is reported as ERR_LOGIN_ID and
                // never retried; only with "admin" is it ERR_NETWORK, and the timer starts only
                // when bReconnect is 1.
                if (userID != "admin")
                {
                    deviceEvent.Data = MOXA_RES_CODE.ERR_LOGIN_ID;
                    Response(connectionID, deviceEvent);
                    return;
                }

                deviceEvent.Data = MOXA_RES_CODE.ERR_NETWORK;

                Response(connectionID, deviceEvent);
                
                if (bReconnect == 1)
                {
                    StartTimer();
                }
            }
        }
        //MXIO_CS
        public void Disconnect()
        {
            // Waits up to 5 s for the poll thread and aborts it only if it is still alive; the
            // handle is closed last so that neither the thread nor the timer uses it afterwards.
            bConnectionSensorThread = false;

            if (connectionSensorThread != null)
            {
                if (!connectionSensorThread.Join(5000))
                {
                    if (connectionSensorThread.IsAlive)
                    {
                        connectionSensorThread.Abort();
                        connectionSensorThread.Join();
                    }
                }
            }

            EndTimer();

            MXIO_CS.MXEIO_Disconnect(hConnection[0]);
        }

        //MXIO_CS
        // Name, IP, Port, Model, About 
        public void SetDeviceInfo(string ipAddress, int port)
        {
            int ret = 0;

            devInfo.DeviceName = "1";
            // Cleared so that a reconnect rebuilds the list instead of appending to it.
            devInfo.moduleList.Clear();

            ushort[] pwSlotAmt = new ushort[1];
            ret = MXIO_CS.Adp4K_ReadSlotAmount(hConnection[0], pwSlotAmt);
            // Runs slot amount + 1 times because slot 0 is the adapter and modules start at slot
            // 1; a slot whose type read fails is skipped and adds no module.
            for (int i = 0; (i < pwSlotAmt[0] + 1); i++)
            {
                ushort[] pwModuleType = new ushort[1];
                ret = MXIO_CS.MXIO_GetModuleType(hConnection[0], (byte)(i), pwModuleType);
                if (ret == 0)
                {
                    string moduleName;
                    // Formatting in hex turns 0x1601 into "1601", the form ModuleInfo matches.
                    moduleName = String.Format("{0:X}", pwModuleType[0]);

                    if (i == 0)
                    {
                        devInfo.ModelName = "NA-" + moduleName;
                    }
                    else
                    {
                        ModuleInfo moduleInfo = new ModuleInfo(moduleName);
                        devInfo.moduleList.Add(moduleInfo);
                    }
                }
            }
            devInfo.SetModuleNumber();
            devInfo.IpAddress = ipAddress;
            devInfo.Port = port;
            devInfo.ModelType = "MOXA";

            string url = "http://" + ipAddress + ":" + webPort + "/cgi/network_adapter";
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

            request.Method = "GET";

            // This runs synchronously with no try/catch, so an HTTP failure throws out of Connect
            // after the MXIO connection has already succeeded; the timer callback catches it and
            // tries again.
            WebResponse response = request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            string output = reader.ReadToEnd();

            reader.Close();
            response.Close();

            // Splitting on '\n' alone leaves a trailing '\r' on each line, which is why the
            // closing tag removed below includes it; any other markup stays in the stored value.
            string[] streams = output.Split('\n');

            foreach (string stream in streams)
            {
                if (stream.Contains("Subnet Mask"))
                {
                    string str1 = stream.Replace("<tr><td></td><td>Subnet Mask : ", "");
                    devInfo.Subnet = str1.Replace("</td></tr>\r", "");
                }
                else if (stream.Contains("Gateway"))
                {
                    string str1 = stream.Replace("<tr><td></td><td>Gateway : ", "");
                    devInfo.Gateway = str1.Replace("</td></tr>\r", "");
                }
                else if (stream.Contains("MAC Address"))
                {
                    string str1 = stream.Replace("<tr><td></td><td>MAC Address : ", "");
                    devInfo.MacAddress = str1.Replace("</td></tr>\r", "");
                }
            }

            // Seeds the output cache from the hardware so that the poll thread reports only
            // changes made after connecting.
            for (int i = 0; i < devInfo.moduleList.Count; i++)
            {
                if (devInfo.moduleList[i].moduleType == MODULE_TYPE.ALARM_OUT)
                {
                    int j;
                    uint[] pData = new uint[1];
                    ret = MXIO_CS.DO_Reads(hConnection[0], (byte)(i + 1), 0, CHANNEL_COUNT, pData);
                    if (ret == (int)MOXA_RES_CODE.NOERR)
                    {
                        for (j = 0; j < CHANNEL_COUNT; j++)
                        {
                            devInfo.moduleList[i].alarmOutArray[j] = ((pData[0] & (1 << j)) == 0) ? false : true;
                        }
                    }
                }
            }
        }
        //MXIO_CS
        public void GetObject()
        {
            // Stops any reconnect timer before polling starts; after a reconnect, this call
            // restarts the poll thread.
            EndTimer();

            DeviceEventArgs deviceEvent = new DeviceEventArgs();
            // Passes devInfo itself, so subscribers holding it see the cache updates the poll
            // thread makes later.
            deviceEvent.Data = devInfo;
            deviceEvent.Command = (uint)MOXA_COMMAND.OBJECT_LIST;
            Response(connectionID, deviceEvent);
            StartThread();
        }

        public void AlarmOutControl(AlarmOutControl alarmOutControl)
        {
            DeviceEventArgs deviceEvent = new DeviceEventArgs();
            deviceEvent.Command = (uint)MOXA_COMMAND.ALARMOUT_CONTROL;
            lock (devInfo)
            {
                // Finds the module by its number among ALARM_OUT modules and changes one bit of
                // the cached word: a cache of 0x0009 with channel 2 on gives 0x000D, and with
                // channel 0 off gives 0x0008. The cache itself is left for the poll thread to
                // update.
                ModuleInfo moduleInfo = devInfo.GetModule((uint)alarmOutControl.Module, MODULE_TYPE.ALARM_OUT);
                int WData = moduleInfo.GetAlarmOutHex();

                if (alarmOutControl.Action == true)
                    WData = WData | (1 << alarmOutControl.Channel);
                else
                    WData = WData & ~(1 << alarmOutControl.Channel);

                // Writes all 16 channels to the slot given by moduleSequence; any nonzero return
                // becomes ERR_NETWORK, and the same request object goes back through Response.
                int ret = MXIO_CS.DO_Writes(hConnection[0], (byte)moduleInfo.moduleSequence, 0, CHANNEL_COUNT, (uint)WData);
                string hex = String.Format("{0:X}", WData);
                if (ret == (int)MOXA_RES_CODE.NOERR)
                    alarmOutControl.ResCode = MOXA_RES_CODE.NOERR;
                else
                    alarmOutControl.ResCode = MOXA_RES_CODE.ERR_NETWORK;

                deviceEvent.Data = alarmOutControl;
                Response(connectionID, deviceEvent);
            }
        }


        //MXIO_CS
        private void ConnectTimer(object state)
        {
            // Retries the saved address and port. If SetDeviceInfo throws, the new handle is
            // closed and one retry is scheduled in 5 s, just as after a failed connect.
            int ret = MXIO_CS.MXEIO_Connect(System.Text.Encoding.UTF8.GetBytes(ipAddress), (ushort)port, 2000, hConnection);
            if (ret == (int)MOXA_RES_CODE.NOERR)
            {
                try
                {
                    SetDeviceInfo(ipAddress, port);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("[MOXA_SP - Connection Timer] Device Info Error : " + ex.Message);
                    MXIO_CS.MXEIO_Disconnect(hConnection[0]);
                    connectTimer?.Change(5000, 0);
                    return;
                }
                DeviceEventArgs deviceEvent = new DeviceEventArgs();
                deviceEvent.Command = (uint)MOXA_COMMAND.DEVICE_CONNECT;

                // Success is announced through Event, not Response, and polling is not resumed
                // here; GetObject disposes this timer and starts the thread.
                Event(connectionID, deviceEvent);
                // An infinite due time stops further runs but leaves connectTimer non-null, so
                // StartTimer creates no new timer until EndTimer has run.
                connectTimer?.Change(Timeout.Infinite, 0);
            }
            else
            {
                Trace.WriteLine("[MOXA_SP - Connection Timer] Network Error");
                if (connectTimer != null)
                {
                    connectTimer.Change(5000, 0);
                }
            }
        }
        public void StartTimer()
        {
            if (connectTimer == null)
            {
                // The first run comes after 5 s; each run then sets its own next time through
                // Change.
                connectTimer = new Timer(new TimerCallback(ConnectTimer), this, 5000, 5000);
            }
        }
        public void EndTimer()
        {
            if (connectTimer != null)
            {
                // Dispose(WaitHandle) signals once any running callback finishes. The field is
                // nulled before the wait, capped at 5 s, so a callback still running sees null
                // through its checks.
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                connectTimer.Dispose(waitHandle);
                connectTimer = null;
                waitHandle.WaitOne(5000, false);
                waitHandle.Close();
                waitHandle = null;
            }
        }
    }
}
