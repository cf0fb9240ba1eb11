// Stand-in (not the product): console host of the recorder stand-in (CameraDevice.cs).
// Usage: CameraDevice [port (4600)] [channels (4)] [discovery UDP port (4602), 0: none]
// stdin: "motion <ch>", "alarm <ch>", "alarmout <ch>", "loss <ch>" raise that event; "quit" ends it.
// Each talk frame received is printed as "talk <ch> <bytes>", each command as it came ("CLOSE 5").
using System;

namespace CameraDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (Device device = new Device())
            {
                if (args.Length > 1) device.Channels = int.Parse(args[1]);
                device.Start(args.Length > 0 ? int.Parse(args[0]) : 4600, args.Length > 2 ? int.Parse(args[2]) : 4602);
                device.TalkReceived += (ch, bt) => Console.WriteLine("talk {0} {1}", ch, bt.Length);
                new System.Threading.Thread(() => { for (int n = 0; ; System.Threading.Thread.Sleep(100)) lock (device.Received) for (; n < device.Received.Count; n++) Console.WriteLine(device.Received[n]); }) { IsBackground = true }.Start();
                Console.WriteLine("Recorder stand-in on 127.0.0.1:{0}, {1} cameras", device.Port, device.Channels);
                string strLine;
                while ((strLine = Console.ReadLine()) != null && strLine != "quit")
                {
                    string[] arg = strLine.Split(' ');
                    string strType = arg[0] == "motion" ? "MOTION" : arg[0] == "alarm" ? "ALARM_IN" : arg[0] == "alarmout" ? "ALARM_OUT" : arg[0] == "loss" ? "VIDEO_LOSS" : null;
                    if (strType != null && arg.Length > 1)
                        device.RaiseEvent(int.Parse(arg[1]), strType);
                }
            }
            return 0;
        }
    }
}
