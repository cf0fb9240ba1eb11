// Short example of DataManMoxa: connects to an I/O box, reads the modules and network info, sets an
// output and disconnects; prints what the library answers (ERR_NETWORK where no box answers).
// Usage: DataManMoxaExample [box address] [port=502]
// Without an address it starts the stand-in I/O box (stubs/MoxaMxio) on 127.0.0.1 in this process
// first, and raises one of its inputs.
using System;
using System.Threading;

using DataManMoxa;
using DataManMoxa.DataStructure;
using DataManMoxa.Enumerations;
using DataManMoxa.EventArgs;
using MoxaMxio;

class Program
{
    /// <summary>
    /// These events are set from the library callbacks and waited on by Main, each for at most 5
    /// seconds.
    /// </summary>
    static ManualResetEvent m_alarmIn = new ManualResetEvent(false);
    static ManualResetEvent m_alarmOut = new ManualResetEvent(false);
    static ManualResetEvent m_connected = new ManualResetEvent(false);
    /// <summary>
    /// Starts as ERR_NETWORK, so if no DEVICE_CONNECT answer comes within the wait, the connect
    /// counts as failed.
    /// </summary>
    static MOXA_RES_CODE m_nConnect = MOXA_RES_CODE.ERR_NETWORK;

    static int Main(string[] args)
    {
        IoBox box = null;
        string strAddress = args.Length > 0 ? args[0] : "127.0.0.1";
        int nPort = args.Length > 1 ? int.Parse(args[1]) : 502;
        if (args.Length == 0)
        {
            // Head unit, one 16-input module (slot 1), one 16-output module (slot 2).
            box = new IoBox(strAddress, 0, new ushort[] { 0x4010, 0x1601, 0x2601 });
            box.Subnet = "255.255.255.0";
            box.Gateway = strAddress;
            box.MacAddress = "02:00:00:00:00:01";
            nPort = box.Port;
            MoxaDevice.webPort = box.Port;
            Console.WriteLine("started the stand-in I/O box, port " + nPort);
        }

        DataMan dm = new DataMan();
        dm.Response += OnResponse;
        dm.Event += OnEvent;

        // Connection id 1 is used for every later call and in the disconnect.
        dm.Connect(1, "NA-4010", strAddress, nPort, "admin", "", 0);
        // The result of the wait is ignored: m_nConnect alone decides, and it stays ERR_NETWORK on
        // a timeout.
        m_connected.WaitOne(5000);
        if (m_nConnect != MOXA_RES_CODE.NOERR)
        {
            dm.Disconnect(1);
            return 1;
        }
        dm.GetMoxaDevice(1);

        if (box != null)
        {
            box.SetInput(1, 3, true);
            m_alarmIn.WaitOne(5000);
            box.SetInput(1, 3, false);
        }

        dm.AlarmOutControl(1, new AlarmOutControl { Module = 0, Channel = 2, Action = true });
        m_alarmOut.WaitOne(5000);
        if (box != null)
            Console.WriteLine("box output slot 2 channel 2: " + box.GetOutput(2, 2));

        dm.Disconnect(1);
        if (box != null)
            box.Stop();
        Console.WriteLine("disconnected");
        return 0;
    }

    static void OnResponse(int cnxID, DeviceEventArgs e)
    {
        // Only these three commands are printed; any other response is ignored.
        switch ((MOXA_COMMAND)e.Command)
        {
            case MOXA_COMMAND.DEVICE_CONNECT:
                Console.WriteLine("DEVICE_CONNECT: " + e.Data);
                // For DEVICE_CONNECT, Data carries the result code that Main checks.
                m_nConnect = (MOXA_RES_CODE)e.Data;
                m_connected.Set();
                break;
            case MOXA_COMMAND.OBJECT_LIST:
                MoxaInfo info = (MoxaInfo)e.Data;
                Console.WriteLine("OBJECT_LIST: " + info.ModelType + " " + info.ModelName + " at " + info.IpAddress + ":" + info.Port);
                foreach (ModuleInfo module in info.moduleList)
                    Console.WriteLine("  module " + module.moduleType + " #" + module.moduleNumber + " channels " + module.channelCount);
                Console.WriteLine("  subnet " + info.Subnet + ", gateway " + info.Gateway + ", MAC " + info.MacAddress);
                break;
            case MOXA_COMMAND.ALARMOUT_CONTROL:
                AlarmOutControl control = (AlarmOutControl)e.Data;
                Console.WriteLine("ALARMOUT_CONTROL result: module " + control.Module + " channel " + control.Channel + " " + control.Action + " " + control.ResCode);
                break;
        }
    }

    static void OnEvent(int cnxID, DeviceEventArgs e)
    {
        // WaitOne(0) tests without blocking whether the trigger was already seen, so only the
        // first ALARM_TRIGGER is printed; any later one is skipped.
        if (e.Command == (uint)MOXA_COMMAND.ALARM_TRIGGER && !m_alarmIn.WaitOne(0))
        {
            AlarmStatus status = (AlarmStatus)e.Data;
            Console.WriteLine("ALARM_TRIGGER: module " + status.Module + " channel " + status.Channel);
            m_alarmIn.Set();
        }
        else if (e.Command == (uint)MOXA_COMMAND.ALARMOUT_CONTROL)
        {
            AlarmOutControl control = (AlarmOutControl)e.Data;
            Console.WriteLine("ALARMOUT_CONTROL event: module " + control.Module + " channel " + control.Channel + " " + control.Action);
            // ALARMOUT_CONTROL comes both as a response and as an event; only the event releases
            // Main's wait.
            m_alarmOut.Set();
        }
    }
}
