// Short example of DataManMoxa: starts the stand-in I/O box (stubs/MoxaMxio) at the address of the
// MoxaAddress setting, connects, reads the modules and network info, raises an input, sets an output
// and disconnects.
using System;
using System.Configuration;
using System.Threading;

using DataManMoxa;
using DataManMoxa.DataStructure;
using DataManMoxa.Enumerations;
using DataManMoxa.EventArgs;
using MoxaMxio;

class Program
{
    static ManualResetEvent m_alarmIn = new ManualResetEvent(false);
    static ManualResetEvent m_alarmOut = new ManualResetEvent(false);

    static void Main()
    {
        string strAddress = ConfigurationManager.AppSettings["MoxaAddress"];
        // Head unit, one 16-input module (slot 1), one 16-output module (slot 2).
        IoBox box = new IoBox(strAddress, 0, new ushort[] { 0x4010, 0x1601, 0x2601 });
        box.Subnet = "255.255.255.0";
        box.Gateway = strAddress;
        box.MacAddress = "02:00:00:00:00:01";
        MoxaDevice.webPort = box.Port;

        DataMan dm = new DataMan();
        dm.Response += OnResponse;
        dm.Event += OnEvent;

        dm.Connect(1, "NA-4010", strAddress, box.Port, "admin", "", 0);
        dm.GetMoxaDevice(1);

        box.SetInput(1, 3, true);
        m_alarmIn.WaitOne(5000);
        box.SetInput(1, 3, false);

        dm.AlarmOutControl(1, new AlarmOutControl { Module = 0, Channel = 2, Action = true });
        m_alarmOut.WaitOne(5000);
        Console.WriteLine("box output slot 2 channel 2: " + box.GetOutput(2, 2));

        dm.Disconnect(1);
        box.Stop();
        Console.WriteLine("disconnected");
    }

    static void OnResponse(int cnxID, DeviceEventArgs e)
    {
        switch ((MOXA_COMMAND)e.Command)
        {
            case MOXA_COMMAND.DEVICE_CONNECT:
                Console.WriteLine("DEVICE_CONNECT: " + e.Data);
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
            m_alarmOut.Set();
        }
    }
}
